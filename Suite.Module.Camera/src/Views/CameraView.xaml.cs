/*
 * When the camera window loads, its hosting WPF Window is shown in the taskbar with the module's
 * camera icon, loaded from a pack resource.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls;

namespace Suite.Module.Camera.Views
{
    /// <summary>
    /// Interaction logic for CameraView.xaml
    /// </summary>
    public partial class CameraView : RadWindow
    {
        public CameraView() => InitializeComponent();

        /// <summary>
        /// ShowInTaskbar and change the icon of the window
        /// </summary>
        void ShowInTaskbar()
        {
            var window = this.ParentOfType<Window>();
            window.ShowInTaskbar = true;
            var uri = new Uri("pack://application:,,,/Suite.Module.Camera;component/Images/camera.png", UriKind.RelativeOrAbsolute);
            window.Icon = BitmapFrame.Create(uri);
        }

        /// <summary>
        /// This runs on Loaded because the hosting Window is found by walking up the visual tree,
        /// which is connected only once the RadWindow has loaded.
        /// </summary>
        private void RadWindow_Loaded(object sender, RoutedEventArgs e)
        {
            ShowInTaskbar();
        }
    }
}
