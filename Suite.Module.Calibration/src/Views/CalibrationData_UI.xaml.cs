/*
 * Code-behind for a calibration data control that blocks typed text and shows the concentration
 * value without digit grouping.
 */
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Input;

namespace Suite.Module.Calibration.Views
{
    /// <summary>
    /// Interaction logic for CalibrationData.xaml
    /// </summary>
    public partial class CalibrationData_UI : UserControl
    {
        public CalibrationData_UI()
        {
            InitializeComponent();
            // With an empty group separator, a value such as 1234.5 shows as 1234.5 rather than
            // 1,234.5.
            concentrationNum.NumberFormatInfo = new NumberFormatInfo() { NumberGroupSeparator = "" };
        }

        private void UIElement_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = true;
        }
    }
}
