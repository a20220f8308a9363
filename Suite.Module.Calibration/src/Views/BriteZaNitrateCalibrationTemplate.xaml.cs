/*
 * Code-behind for a calibration template control whose load handler checks the control's
 * DataContext and writes numbered debug log lines as it goes. It returns early when there is no
 * DataContext, otherwise casts it to either the nitrate or the general BriteZa calibration view
 * model, and adds one more log line in Field mode. The handler changes nothing else on the
 * control.
 */
using log4net;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Suite.Module.Calibration.Views
{
    public partial class BriteZaNitrateCalibrationTemplate : UserControl
    {
        /// <summary>
        /// One logger per class, named after the declaring type; the numbered messages show how far
        /// OnLoad got.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public BriteZaNitrateCalibrationTemplate()
        {
            InitializeComponent();
        }

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            Log.Debug("NitrateSensor template onLoad 1");

            ViewModels.SensorBriteZaNitrateCalibrationViewModel vm;
            // Without a DataContext the handler stops here, before GetType below would need an
            // instance.
            if ((e.Source as BriteZaNitrateCalibrationTemplate).DataContext == null)
            {
                Log.Debug("NitrateSensor template onLoad 1.1");
                return;
            }

            Log.Debug("NitrateSensor template onLoad 2");
            // Only an exact SensorBriteZaNitrateCalibrationViewModel matches; a subclass falls
            // through to the cast below.
            if ((e.Source as BriteZaNitrateCalibrationTemplate).DataContext.GetType() == typeof(ViewModels.SensorBriteZaNitrateCalibrationViewModel))
            {
                vm = ((ViewModels.SensorBriteZaNitrateCalibrationViewModel)(e.Source as BriteZaNitrateCalibrationTemplate).DataContext);
            }
            else
            {
                Log.Debug("NitrateSensor template onLoad 3");
                // Any DataContext other than the exact nitrate type is cast to the general BriteZa
                // calibration view model.
                ViewModels.SensorBriteZaCalibrationViewModel vm2 = ((ViewModels.SensorBriteZaCalibrationViewModel)(e.Source as BriteZaNitrateCalibrationTemplate).DataContext);
            }

            // In Field mode this branch only adds a log line.
            if (ApplicationContext.Holder.Get().Mode == ApplicationContext.Mode.Field)
            {
                Log.Debug("NitrateSensor template onLoad 4");
            }

            Log.Debug("BriteZaSensor template onLoad 6");
        }
    }
}
