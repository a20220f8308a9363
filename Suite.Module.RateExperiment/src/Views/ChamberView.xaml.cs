/*
 * Gives the start and end date pickers one shared culture with a 24-hour time pattern that
 * includes seconds, and reruns the chamber calculation on any key press in a picker.
 */
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Input;
using Suite.Module.RateExperiment.ViewModels;

namespace Suite.Module.RateExperiment.Views
{
    /// <summary>
    /// Interaction logic for ChamberView.xaml
    /// </summary>
    public partial class ChamberView : UserControl
    {
        public ChamberView()
        {
            InitializeComponent();
            // The invariant culture is read-only, so a clone is needed before its time pattern can
            // be changed.
            datePickerStart.Culture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            datePickerStart.Culture.DateTimeFormat.ShortTimePattern = "HH:mm:ss";
            datePickerEnd.Culture = datePickerStart.Culture;
        }

        private void DatePickerOnKeyDown(object sender, KeyEventArgs e)
        {
                (DataContext as ChamberViewModel)?.CalculateCommand.Execute(null);
        }
    }
}
