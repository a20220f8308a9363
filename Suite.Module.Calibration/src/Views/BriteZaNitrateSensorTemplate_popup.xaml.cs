/*
 * Code-behind for a sensor popup that hides its sensor value display in Field mode and, on load,
 * hands the calibration view model's sensor to the DeviceViewModel taken from
 * calibrationData.DeviceViewCtrl. Field mode uses SetSelectedBriteZaDeviceLoaded and other modes
 * use SetSelectedBriteZa. Loading stops early when the DataContext is not an ACalibrationViewModel
 * or has no sensor.
 */
using log4net;
using Suite.Module.BriteZa.Dashboard.ViewModels;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Suite.Module.Calibration.Views
{
    public partial class BriteZaNitrateSensorTemplate_popup : UserControl
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public BriteZaNitrateSensorTemplate_popup()
        {
            InitializeComponent();

            // The mode is read once at construction, so the collapsed value display reflects the
            // mode when the popup was created.
            if (ApplicationContext.Holder.Get().Mode == ApplicationContext.Mode.Field)
            {
                SensorValueControl.Visibility = Visibility.Collapsed;
            }
        }

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            Log.Debug("BriteZaSensor template onLoad 1");
            // The device view model comes from the calibrationData element's DeviceViewCtrl, not
            // from this popup's DataContext, and is read before the checks below.
            DeviceViewModel vm = ((DeviceViewModel)calibrationData.DeviceViewCtrl.DataContext);

            // A null Source, a source that is not a FrameworkElement, or a DataContext that is not
            // an ACalibrationViewModel or a subclass all give null here.
            ViewModels.ACalibrationViewModel vmSpecificCal = (e.Source as FrameworkElement)?.DataContext as ViewModels.ACalibrationViewModel;
            if (vmSpecificCal == null)
            {
                Log.Debug("BriteZaSensor template onLoad 1.1");
                return;
            }

            var sensor = vmSpecificCal.Sensor;
            // Without a sensor no selection is made on the device view model.
            if (sensor == null) return;

            // Field mode selects through the device-loaded path, other modes through
            // SetSelectedBriteZa.
            if (ApplicationContext.Holder.Get().Mode == ApplicationContext.Mode.Field)
            {
                Log.Debug("BriteZaSensor template onLoad 4");
                vm.SetSelectedBriteZaDeviceLoaded(sensor);
            }
            else
            {
                Log.Debug("BriteZaSensor template onLoad 5");
                vm.SetSelectedBriteZa(sensor);
            }

            Log.Debug("BriteZaSensor template onLoad 6");
        }
    }
}
