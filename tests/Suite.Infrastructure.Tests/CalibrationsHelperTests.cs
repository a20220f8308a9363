using System.Collections.Generic;
using System.Linq;
using Suite.Device;
using Suite.Device.Interfaces;
using Suite.Device.Sensors;
using Suite.Device.UL;
using Suite.Infrastructure.Helpers;
using Suite.Infrastructure.Services;
using Suite.ServiceAgent;
using Xunit;

namespace Suite.Infrastructure.Tests
{
    public class CalibrationsHelperTests : ExperimentFile
    {
        [Fact]
        public void SelectedCalibrationGivesTheLineValueAndIsReadAgainFromTheExperiment()
        {
            var sensor = new Suite.Device.Sensors.Sensor(0, 5) { Name = "Sensor 1" };
            long calibrationId;
            using (var db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                // The sensor and its calibration as the instruments and calibration modules store them.
                var device = db.Devices.Add(new Suite.ServiceAgent.Device { Name = "Board", Type = "Dummy", SerialNumber = "0" });
                db.SaveChanges();
                var stored = db.Sensors.Add(new Suite.ServiceAgent.Sensor { DeviceId = device.Id, Name = sensor.Name, Unit = "umolL", TypeId = "Other" });
                db.SaveChanges();
                sensor.Id = stored.Id;
                var calibration = db.Calibrations.Add(new Calibration { ExperimentId = App.ExperimentSettings.ExperimentId, SensorId = sensor.Id, Slope = 2.5, Intercept = -1, r2 = 1, Unit = "umolL" });
                db.SaveChanges();
                calibrationId = calibration.Id;
            }
            App.DeviceManager.ExperimentDaqDevices = new List<AppDaqDevice> { new AppDaqDevice { Device = new DummyULDevice(), Sensors = new List<ISensor> { sensor } } };
            App.CalibrationsHelper = new CalibrationsHelper(App.ExperimentSettings, App, new InfrastructureService());

            App.CalibrationsHelper.AddCalibration(sensor, new NPointCalibration(App.ExperimentSettings.ExperimentId) { Id = calibrationId, Slope = 2.5, Intercept = -1 }, true);

            Assert.True(App.CalibrationsHelper.IsCalibrated(sensor));
            Assert.Equal(4.0, App.CalibrationsHelper.GetCalibratedValue(sensor, 9));

            var opened = new CalibrationsHelper(App.ExperimentSettings, App, new InfrastructureService());
            opened.LoadCalibrations();
            Assert.Equal(calibrationId, opened.GetSelectedCalibration(sensor).Id);
            Assert.Equal(calibrationId, opened.GetCalibrations(sensor).Single().Id);
            Assert.Equal(4.0, opened.GetCalibratedValue(sensor, 9));
        }
    }
}
