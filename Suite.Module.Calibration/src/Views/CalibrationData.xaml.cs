/*
 * Code-behind for the calibration data view, with the same concentration formatting and text-input
 * handling as the BriteZa configuration view.
 */
namespace Suite.Module.Calibration.Views
{
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for CalibrationData.xaml
    /// </summary>
    public partial class CalibrationData : UserControl
    {
        public CalibrationData()
        {
            this.InitializeComponent();

            // Invariant defaults plus an empty group separator mean the concentration displays
            // without thousands grouping, such as 2500.
            concentrationNum.NumberFormatInfo = new NumberFormatInfo();
            concentrationNum.NumberFormatInfo.NumberGroupSeparator = "";
        }

        private void UIElement_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled swallows all typed text for the attached element.
            e.Handled = true;
        }
    }
}
