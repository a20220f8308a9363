/*
 * Code-behind for the calibration window. It blocks typed text in inputs wired to its text
 * handler, shows the concentration without digit grouping, and builds a BriteZaConfiguration when
 * its BriteZa button is clicked.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using Suite.Module.BriteZa.Dashboard.Views;

namespace Suite.Module.Calibration.Views
{
    /// <summary>
    /// Interaction logic for CalibrationWindow.xaml
    /// </summary>
    public partial class CalibrationWindow
    {
        public CalibrationWindow()
        {
            InitializeComponent();
            // An empty group separator shows, say, 25000 as 25000 instead of 25,000.
            concentrationNum.NumberFormatInfo = new NumberFormatInfo() { NumberGroupSeparator = "" };
        }

        private void UIElement_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Handling the event discards the typed characters before the control sees them.
            e.Handled = true;
        }

        private void SaveAndUseCalibrationClick(object sender, RoutedEventArgs e)
        {
        }

        private void ChartView_Loaded(object sender, RoutedEventArgs e)
        { }

        private void BriteZaButton_Click(object sender, RoutedEventArgs e)
        {
            var unidev = new BriteZaConfiguration();
        }


    }
}
