using System.Windows.Controls;

namespace Suite.Module.Instruments.Views
{
    public partial class MainView : UserControl
    {
        /// <summary>
        /// Markup-only view; its behaviour lives in the bound InstrumentsViewModel.
        /// </summary>
        public MainView()
        {
            InitializeComponent();
        }
    }
}
