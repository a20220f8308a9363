using System.Windows.Controls;

namespace Suite.Module.DataLogger.Views
{
    /// <summary>
    /// The STOX analysis of a logger: calculate, save and export, with the results of
    /// StoxAnalyzeViewModel.
    /// </summary>
    public partial class StoxAnalyzeView : UserControl
    {
        public StoxAnalyzeView()
        {
            InitializeComponent();
        }
    }
}
