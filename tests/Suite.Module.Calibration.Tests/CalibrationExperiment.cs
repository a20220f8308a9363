using System;
using System.Collections.Generic;
using System.Linq;
using Suite.Device.Interfaces;
using Suite.Device.Sensors;
using Suite.Device.UL;
using Suite.Infrastructure;
using Suite.Infrastructure.Helpers;
using Suite.Infrastructure.Services;
using Suite.Infrastructure.Tests;
using Suite.Module.Calibration.Models;
using Suite.ServiceAgent;

namespace Suite.Module.Calibration.Tests
{
    /// <summary>
    /// A new experiment whose devices and sensors are stored as the instruments module stores them,
    /// and the calibration module's models built for them as the calibration view builds them.
    /// </summary>
    public abstract class CalibrationExperiment : ExperimentFile
    {
        protected CalibrationExperiment()
        {
            App.CalibrationsHelper = new CalibrationsHelper(App.ExperimentSettings, App, new InfrastructureService());
            App.DeviceManager.ExperimentDaqDevices = null;
        }

        /// <summary>
        /// Puts the device with its sensors into the experiment, stored with the ids the
        /// experiment gives them.
        /// </summary>
        protected void AddDevice(IDAQDevice device, params ISensor[] sensors)
        {
            using (var db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                var stored = db.Devices.FirstOrDefault(d => d.SerialNumber == device.SerialNumber)
                             ?? db.Devices.Add(new Suite.ServiceAgent.Device { Name = device.Name, Type = device.DeviceType.ToString(), SerialNumber = device.SerialNumber });
                db.SaveChanges();
                device.Id = stored.Id;
                foreach (var sensor in sensors)
                {
                    var storedSensor = db.Sensors.Add(new Suite.ServiceAgent.Sensor
                    {
                        DeviceId = stored.Id, ChannelNr = sensor.ChannelNumber, DaqId = sensor.DaqId, Name = sensor.Name,
                        Unit = sensor.Unit.ToString(), TypeId = SensorManager.Instance.FindTypeId(sensor.GetType())
                    });
                    db.SaveChanges();
                    sensor.Id = storedSensor.Id;
                }
            }
            var devices = App.DeviceManager.ExperimentDaqDevices?.ToList() ?? new List<AppDaqDevice>();
            devices.Add(new AppDaqDevice { Device = device, Sensors = sensors.ToList() });
            App.DeviceManager.ExperimentDaqDevices = devices;
        }

        /// <summary>
        /// The simulated board of the data acquisition driver, under a serial number of its own.
        /// </summary>
        protected static DummyULDevice Board()
        {
            return new DummyULDevice { SerialNumber = Guid.NewGuid().ToString("N") };
        }

        /// <summary>
        /// A reading of the sensor, as its driver hands it on.
        /// </summary>
        protected static void Signal(Suite.Device.Sensors.Sensor sensor, double value)
        {
            sensor.AddToBuffer(new[] { new Suite.Device.Sensors.SensorData { ChannelNumber = sensor.ChannelNumber, Time = DateTime.Now, Value = value } });
        }

        /// <summary>
        /// The calibration models of the experiment's sensors, as the calibration view model has
        /// them created.
        /// </summary>
        protected T Model<T>(ISensor sensor) where T : ASensorCalibrationModel
        {
            var model = ProgramAssemblies.Resolver.Get<ICalibrationsModel>();
            model.Create();
            return (T)model.SensorCalibrations.Single(c => c.Sensor == sensor);
        }

        /// <summary>
        /// The calibrations of the experiment read again, as when it is opened.
        /// </summary>
        protected CalibrationsHelper Reopened()
        {
            var helper = new CalibrationsHelper(App.ExperimentSettings, App, new InfrastructureService());
            helper.LoadCalibrations();
            return helper;
        }
    }
}
