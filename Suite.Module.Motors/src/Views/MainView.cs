/*
 * Code-behind for the main view; it only loads its markup.
 */
using System.Windows.Controls;

namespace Suite.Module.Motors.Views
{
    public partial class MainView : UserControl
    {
        public MainView()
        {
            InitializeComponent();
        }
    }
}
