/*
 * Code-behind for the main window; its constructor only loads the XAML-defined content.
 */
namespace Suite.Module.ExperimentSettings
{
    using System.Windows;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            this.InitializeComponent();
        }
    }
}
