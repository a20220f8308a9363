/*
 * Code-behind for a calibration panel that selects the sensor being calibrated on the device view
 * and lets the user sort a calibration grid by time. On load it reads the sensor from the
 * calibration view model and passes it to the device view model, but only for five listed device
 * and sensor types. Radio buttons register themselves in a list while they initialise, and a new
 * calibration clears all of them. Finished row edits send the edited calibration back to the
 * SensorTwoCalibrationViewModel.
 */
#pragma warning disable 1591

namespace Suite.Module.Calibration.Views {
    using Suite.Device.Interfaces;
    using Suite.Module.Calibration.ViewModels;
    using Suite.Module.Calibration.ViewModels.DataViewModels;
    using Telerik.Windows.Controls;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Reflection;
    using System.Windows;
    using System.Linq;
    using log4net;
    using Suite.Device.BriteZa.Multimeter;
    using Suite.Device.BriteZa.BriteZaDevice;
    using Suite.Module.BriteZa.Dashboard.ViewModels;
    using Suite.Device.Firesting;
    
    
    /// <summary>
    /// Interaction logic for FirestingSensorTemplate_popup.xaml
    /// </summary>
    public partial class FirestingSensorTemplate_popup : System.Windows.Controls.UserControl {
        
        /// <summary>
        /// Filled by OnRadioButtonInitialized; it must be created before any radio button registers
        /// itself.
        /// </summary>
        private System.Collections.Generic.List<System.Windows.Controls.RadioButton> _radioButtons;
        
        public FirestingSensorTemplate_popup() {
            this.InitializeComponent();
        }
        
        private void FirestingSensorTemplate_OnInitialized(object sender, EventArgs e) {
            this._radioButtons = new System.Collections.Generic.List<System.Windows.Controls.RadioButton>();
        }
        
        private void OnLoad(object sender, System.Windows.RoutedEventArgs e) {
            // The cast runs before any check, so a DataContext of another type throws here even
            // when the sensor would be skipped.
            var dvm = (Suite.Module.BriteZa.Dashboard.ViewModels.DeviceViewModel)this.DeviceViewCtrl.DataContext;

            // The view model is taken from the element that raised the event, and loading does
            // nothing if it is not an ACalibrationViewModel.
            var determineDataContext = (e.Source as FrameworkElement)?.DataContext as ACalibrationViewModel;
            if (determineDataContext == null) return;

            var toBeCalibratedSensor = determineDataContext.Sensor;

            Type type = toBeCalibratedSensor?.GetType();
            // A null sensor gives a null type, which matches none of the five types, so this
            // returns, and past it the sensor is never null.
            if (type != typeof(MultimeterDevice) && type != typeof(SwBriteZaMmmSensor) && type != typeof(FirestingDeviceV2) && type != typeof(FirestingSensorV2) && type != typeof(FirestingV2TemperatureSensor))
                return;

            if (toBeCalibratedSensor != null)
                dvm.SetSelectedBriteZa(toBeCalibratedSensor);
        }
        
        private void NewCalibrationClick(object sender, System.Windows.RoutedEventArgs e) {
            // Every radio button registered so far is unchecked, leaving no selection for the new
            // calibration.
            foreach (var radioButton in this._radioButtons) {
                radioButton.IsChecked = false;
            }
        }

        private void OnRadioButtonInitialized(object sender, EventArgs e) {
            var radioButton = sender as System.Windows.Controls.RadioButton;
            if (radioButton != null) {
                this._radioButtons.Add(radioButton);
            }
        }
        
        private void Hyperlink_OnClick(object sender, RoutedEventArgs e) {
            RadWindow.Alert(new DialogParameters {
                Content = "The sensor code can be found on the sensor.\nOlder sensors may not have a sensor code, in this case use:\n430 µm optode = 20\n230 or 50 µm optode = 84",
                Header = "Sensor codes info",
                Owner = Application.Current.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive)
            });
        }
        
        private void calibratoinGridView_Sorting(object sender, GridViewSortingEventArgs e) {
            // Only the Time column, matched case-insensitively, is handled here; other columns
            // keep the grid's own sorting.
            if (e.Column.Header.ToString().ToLower() != "time") {
                return;
            }

            var dataSource = e.DataControl.ItemsSource as IEnumerable<ICalibrationDataViewModel>;
            if (dataSource == null) {
                // A source that is not of the expected element type has its sort cancelled and
                // stays as it is.
                e.Cancel = true;
                return;
            }

            // Cycle: descending to none, none to ascending, ascending to descending. "Ascending"
            // sorts oldest first, "Descending" newest first, and "None" by calibration number.
            if (e.OldSortingState == SortingState.Descending) {
                e.NewSortingState = SortingState.None;
                dataSource = dataSource.OrderBy(a => a.CalibrationNumber);
            } else if (e.OldSortingState == SortingState.None) {
                e.NewSortingState = SortingState.Ascending;
                // Times must match the day-month-year format exactly, for example 05-03-2021
                // 14:07:09; any other text throws FormatException from ParseExact.
                dataSource = dataSource.OrderBy(a => DateTime.ParseExact(a.Time, "dd-MM-yyyy HH:mm:ss", CultureInfo.InvariantCulture));
            } else {
                e.NewSortingState = SortingState.Descending;
                dataSource = dataSource.OrderByDescending(a => DateTime.ParseExact(a.Time, "dd-MM-yyyy HH:mm:ss", CultureInfo.InvariantCulture));
            }

            // The sorted list replaces the items source, and cancelling the event stops the grid
            // from applying its own sort as well.
            e.DataControl.ItemsSource = dataSource.ToList();
            e.Cancel = true;
        }
        
        private void CalibratoinGridView_RowEditEnded(object sender, GridViewRowEditEndedEventArgs e) {
            // Added check for new data (after delete, there is no new data).
            if (e.NewData == null) {
                Log.Error("e.NewData was == null ?");
                return;
            }
            // The direct cast gives null only for a null DataContext; a DataContext of another
            // type throws InvalidCastException.
            var dataContext = (SensorTwoCalibrationViewModel)this.DataContext;
            if (dataContext == null) {
                Log.Error("DataContext and ViewModel results in null ?");
                return;
            }
            var calViewModel = (ICalibrationDataViewModel)e.NewData;
            // Rows without a calibration object are skipped, so only real calibrations reach
            // UpdateCalibrationData.
            if (calViewModel?.Calibration == null) return;
            dataContext.UpdateCalibrationData(calViewModel.Calibration);

        }
        
        /// <summary>
        /// The logger is named after the declaring class, found by reflection from the static
        /// initializer.
        /// </summary>
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}

#pragma warning restore 1591
