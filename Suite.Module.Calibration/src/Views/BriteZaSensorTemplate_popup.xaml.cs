/*
 * Code-behind for a sensor popup that hides its sensor value display in Field mode and, on load,
 * passes a calibration view model's sensor to the DeviceViewModel held by
 * calibrationData.DeviceViewCtrl. The DataContext is matched by exact type against the nitrate and
 * general BriteZa calibration view models, and any other type is cast to
 * SensorNCalibrationViewModel. Each result is held as ACalibrationViewModel, so only its Sensor is
 * used afterwards. The application mode then decides which DeviceViewModel selection method
 * receives that sensor. A missing DataContext or sensor leaves the selection unchanged.
 */
using log4net;
using Suite.Module.BriteZa.Dashboard.ViewModels;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Suite.Module.Calibration.Views
{
    public partial class BriteZaSensorTemplate_popup : UserControl
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public BriteZaSensorTemplate_popup()
        {
            InitializeComponent();

            // The mode is checked once here, so the visibility matches the mode at construction.
            if (ApplicationContext.Holder.Get().Mode == ApplicationContext.Mode.Field)
            {
                SensorValueControl.Visibility = Visibility.Collapsed;
            }
        }

        private void OnLoad(object sender, RoutedEventArgs e)
        {

            Log.Debug("BriteZaSensor template onLoad 1");
            // The device view model is read from the calibrationData element before the
            // DataContext checks below.
            DeviceViewModel vm = ((DeviceViewModel)calibrationData.DeviceViewCtrl.DataContext);

            ViewModels.ACalibrationViewModel vmSpecificCal;
            // A null DataContext returns before any GetType call, which would need an instance.
            if ((e.Source as BriteZaSensorTemplate_popup).DataContext == null)
            {
                Log.Debug("BriteZaSensor template onLoad 1.1");
                return;
            }

            Log.Debug("BriteZaSensor template onLoad 2");
            // Types are compared exactly, so a subclass of either BriteZa view model falls to the
            // SensorNCalibrationViewModel cast.
            if ((e.Source as BriteZaSensorTemplate_popup).DataContext.GetType() == typeof(ViewModels.SensorBriteZaNitrateCalibrationViewModel))
            {
                vmSpecificCal = ((ViewModels.SensorBriteZaNitrateCalibrationViewModel)(e.Source as BriteZaSensorTemplate_popup).DataContext);
            }
            else if (((e.Source as BriteZaSensorTemplate_popup).DataContext.GetType() == typeof(ViewModels.SensorBriteZaCalibrationViewModel)))
            {
                Log.Debug("BriteZaSensor template onLoad 3");
                vmSpecificCal = ((ViewModels.SensorBriteZaCalibrationViewModel)(e.Source as BriteZaSensorTemplate_popup).DataContext);
            }
            else
            {
                Log.Debug("BriteZaSensor template onLoad 3.2");
                // Any other DataContext type falls through to this cast.
                vmSpecificCal = ((ViewModels.SensorNCalibrationViewModel)(e.Source as BriteZaSensorTemplate_popup).DataContext);
            }

            if (ApplicationContext.Holder.Get().Mode == ApplicationContext.Mode.Field)
            {
                Log.Debug("BriteZaSensor template onLoad 4");
                // The null-conditional read and check mean a view model without a sensor makes no
                // selection.
                var sensor = vmSpecificCal?.Sensor;
                if (sensor != null)
                    vm.SetSelectedBriteZaDeviceLoaded(sensor);
            }
            else
            {
                Log.Debug("BriteZaSensor template onLoad 5");
                // Outside Field mode the same sensor goes to SetSelectedBriteZa instead of the
                // device-loaded selection.
                var sensor = vmSpecificCal?.Sensor;
                if (sensor != null)
                    vm.SetSelectedBriteZa(sensor);
            }

            Log.Debug("BriteZaSensor template onLoad 6");
        }
    }
}
