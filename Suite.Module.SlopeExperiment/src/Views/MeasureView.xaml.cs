/*
 * Code-behind for the measure view; its constructor only loads the XAML-defined content, with no
 * other logic.
 */
namespace Suite.Module.SlopeExperiment.Views
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for MeasureView.xaml
    /// </summary>
    public partial class MeasureView : UserControl
    {
        public MeasureView()
        {
            this.InitializeComponent();
        }
    }
}
