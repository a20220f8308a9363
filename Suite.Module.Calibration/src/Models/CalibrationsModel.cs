/*
 * Builds the list of per-sensor calibration models for the current experiment. Create loads all
 * calibrations into the shared helper, then walks each sensor of each experiment DAQ device and
 * constructs the model subclass that matches the sensor's calibration type. Each model's
 * constructor reads its calibrations from that helper, so the load must come first. Once the list
 * is complete, subscribers to SensorCalibrationsCreated are notified. Any exception inside Create
 * is logged as a warning and swallowed.
 */
using log4net;
using Ninject;
using System;
using System.Collections.Generic;
using Suite.Device.Enums.SensorProperties;
using Suite.Device;
using Suite.Device.BriteZa.BriteZaDevice;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Foundation;
using Suite.Infrastructure;
using Suite.Infrastructure.Interfaces;
using Suite.Module.Calibration.Services;

namespace Suite.Module.Calibration.Models
{
    public class CalibrationsModel : ICalibrationsModel
    {
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private readonly ICalibrationService _service;
        private readonly IAppInfrastructure _appInfrastructure;

        /// <summary>
        /// Null until Create finds devices. Each such Create replaces it with a fresh list, while a
        /// Create that finds no devices keeps the previous one.
        /// </summary>
        public IList<ASensorCalibrationModel> SensorCalibrations { get; set; }
        public event EventHandler SensorCalibrationsCreated;

        [Inject]
        public CalibrationsModel(ICalibrationService service, IAppInfrastructure appInfrastructure)
        {
            Log.Info("Calibrations Module initializing");
            _service = service;
            _appInfrastructure = appInfrastructure;
        }

        public void Create()
        {

            try
            {
                Log.Info("Create sensor calibrations");
                if (_appInfrastructure.DeviceManager.ExperimentDaqDevices != null)
                {

                    // Must run before the models are built, since their constructors select
                    // calibrations from what the helper has loaded.
                    _appInfrastructure.CalibrationsHelper.LoadCalibrations();
                    SensorCalibrations = new List<ASensorCalibrationModel>();

                    foreach (AppDaqDevice daqDevice in _appInfrastructure.DeviceManager.ExperimentDaqDevices)
                    {
                        if (daqDevice.Device.Sensors != null)
                        {
                            foreach (ISensor sensor in daqDevice.Sensors)
                            {
                                Log.Info("Create sensor calibration: sensorId:" + sensor.Id +
                                    ", deviceId:" + daqDevice.Device.Id +
                                    ", channelNumber:" + sensor.ChannelNumber);

                                // For example, a TriPoint sensor and a sensor of an unlisted type
                                // both get SensorNCalibrationModel. A MultiPoint sensor gets the
                                // nitrate model only if it is a SwBriteZaMmmSensor whose common
                                // type is NO3.
                                switch (sensor.CalibrationType)
                                {

                                    case CalibrationType.Expression:
                                        SensorCalibrations.Add(new SensorExpressionCalibrationModel(_service, _appInfrastructure, sensor, daqDevice.Device, sensor.ChannelNumber));
                                        break;
                                    case CalibrationType.TwoPoint:
                                        SensorCalibrations.Add(new SensorTwoCalibrationModel(_service, _appInfrastructure, sensor, daqDevice.Device, sensor.ChannelNumber));
                                        break;
                                    case CalibrationType.SinglePoint:
                                    case CalibrationType.TriPoint:
                                    case CalibrationType.FourPoint:
                                    // Every other type (Linear, the default of a sensor, Manual,
                                    // None, ...) is calibrated with a line too, as CreateView
                                    // gives it the N-point view model.
                                    default:
                                        SensorCalibrations.Add(new SensorNCalibrationModel(_service, _appInfrastructure, sensor, daqDevice.Device, sensor.ChannelNumber));
                                        break;
                                    case CalibrationType.BriteZaMultimeter:
                                    // A nitrate sensor's type is that of its nitrate calibration
                                    // once one is applied.
                                    case CalibrationType.Uinterference:
                                    case CalibrationType.MultiPoint:
                                    case CalibrationType.NitrateNewMultiPoint:
                                        // When the sensor is not a SwBriteZaMmmSensor, the as-cast
                                        // gives null, the null-conditional access gives null, the
                                        // comparison is false, and the generic BriteZa model is
                                        // used.
                                        if ((sensor as SwBriteZaMmmSensor)?.BriteZaCommonSensorType == BriteZaCommonSettingSensorType.NO3)
                                            SensorCalibrations.Add(new SensorBriteZaNitrateCalibrationModel(_service, _appInfrastructure, sensor, daqDevice.Device, sensor.ChannelNumber));
                                        else
                                            SensorCalibrations.Add(new SensorBriteZaCalibrationModel(_service, _appInfrastructure, sensor, daqDevice.Device, sensor.ChannelNumber));
                                        break;

                                }
                            }
                        }
                    }
                    Log.Info("Found " + SensorCalibrations.Count + " sensors to calibrate");
                    // Raised even when the list is empty, with null event args; the null check
                    // skips raising it when nobody has subscribed.
                    if (this.SensorCalibrationsCreated != null)
                        this.SensorCalibrationsCreated(this, null);
                }
                else
                {
                    Log.Warn("Failed to create calibrations, devices are null");
                }
                Log.Info("Finished creating calibrations");
            }
            catch (Exception ex)
            {
                // Because of this catch, a failing sensor stops the loop: models already added
                // stay in SensorCalibrations and the event is not raised.
                Log.Warn("Failed to create calibrations", ex);
            }
        }
    }
}
