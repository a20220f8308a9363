/*
 * Code-behind for a calibration data control whose one text-input handler cancels every typed
 * character in the elements that use it.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace Suite.Module.Calibration.Views
{
    /// <summary>
    /// Interaction logic for CalibrationDataNitrate.xaml
    /// </summary>
    public partial class CalibrationDataNitrate : UserControl
    {
        public CalibrationDataNitrate()
        {
            InitializeComponent();
        }

        private void UIElement_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled keeps the text from reaching the control, so nothing can
            // be typed into it.
            e.Handled = true;
        }
    }
}
