// Stands in for Telerik UI for WPF: the splash screen manager, a plain WPF Window showing the image and texts.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls.SplashScreen;

namespace Telerik.Windows.Controls.SplashScreen
{
    public class SplashScreenDataContext
    {
        public string ImagePath { get; set; }
        public object Content { get; set; }
        public object Footer { get; set; }
    }
}

namespace Telerik.Windows.Controls
{
    public static class RadSplashScreenManager
    {
        private static Window _window;

        public static object SplashScreenDataContext { get; } = new SplashScreenDataContext();

        public static bool IsSplashScreenActive => _window != null;

        public static void Show()
        {
            var data = (SplashScreenDataContext)SplashScreenDataContext;
            var panel = new StackPanel();
            if (!string.IsNullOrEmpty(data.ImagePath))
                panel.Children.Add(new Image { Source = new BitmapImage(new System.Uri(data.ImagePath)) });
            panel.Children.Add(new TextBlock { Text = data.Content?.ToString() });
            panel.Children.Add(new TextBlock { Text = data.Footer?.ToString() });
            // This window runs on the calling thread, whereas Telerik's manager shows the splash
            // screen on a thread of its own.
            _window = new Window { Content = panel, WindowStyle = WindowStyle.None, SizeToContent = SizeToContent.WidthAndHeight, WindowStartupLocation = WindowStartupLocation.CenterScreen, Topmost = true };
            _window.Show();
        }

        public static void Close()
        {
            _window?.Close();
            _window = null;
        }
    }
}
