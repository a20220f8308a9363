/*
 * Code-behind for the measure edit view; its constructor only loads the XAML-defined content and
 * adds no further logic.
 */
namespace Suite.Module.SlopeExperiment.Views
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for MeasureEditView.xaml
    /// </summary>
    public partial class MeasureEditView : UserControl
    {
        public MeasureEditView()
        {
            this.InitializeComponent();
        }
    }
}
