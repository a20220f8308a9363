using System.Linq;
using System.Threading;
using FirestingClientLib;
using Suite.Device;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Device.Firesting;
using Suite.Module.Calibration.Models;
using Suite.Module.Calibration.ViewModels;
using Xunit;

namespace Suite.Device.Serial.Tests
{
    /// <summary>
    /// The Opto-F1 of the Firesting client library's stand-in, whose optode reads the stand-in's
    /// simulated sample.
    /// </summary>
    [Collection("Serial")]
    public class TwoPointCalibrationTests : CalibrationDatabases
    {
        [Fact]
        public void HighThenLowCalibrateTheOptodeAndTheCalibrationIsKeptWithTheOptode()
        {
            var device = new FirestingDeviceV2Enumerator().FindDevices().Cast<FirestingDeviceV2>().Single(d => d.Name.StartsWith("Opto-F1"));
            var sensor = (SwFirestingSensorV2)device.GetSensor(1);
            AddDevice(device, sensor);
            var model = Model<SensorTwoCalibrationModel>(sensor);
            var facet = (ITwoPointCalibrationFacet)sensor.CreateCalibrationFacet();
            var manual = new OptodeTemperatureViewModel { Name = "Constant-user defined", CalibrationType = OptodeTemperatureViewModel.CalibrationTypes.Manual };
            device.ChangeSampling(0.2);
            device.StartIOBackground(true, true);
            try
            {
                // The temperature entered in the view goes to the facet.
                Simulation.Temperature = 21.6;
                facet.Temperature = 21.6;
                model.CalibrateFirestingHigh(100, manual, -1, 35);
                Simulation.AirSaturation = 0;
                model.CalibrateFirestingLow(manual, 35);

                Simulation.AirSaturation = 40;
                Thread.Sleep(700);
                sensor.Unit = SensorUnit.Airsaturation;
                Assert.Equal(40.0, sensor.GetLastCalibratedValue(), 0.006);
                // The optode's values are computed at the salinity (PSU) the calibration was made at.
                Assert.Equal(35, facet.Salinity);
            }
            finally
            {
                device.StopIOBackground();
                Simulation.AirSaturation = 100;
                Simulation.Temperature = 20;
            }

            var stored = (TwoPointCalibration)Reopened().GetSelectedCalibration(sensor);
            Assert.Equal(model.SelectedCalibration.Id, stored.Id);
            // Temperatures and salinity are kept in thousandths.
            Assert.Equal(new long[] { 21600, 21600, 100, 35000 }, new[] { stored.TemperatureHigh, stored.TemperatureLow, stored.Humidity, stored.Salinity });
            Assert.Equal(new[] { (int)facet.GetDphi0(), (int)facet.GetDphi100() }, new[] { stored.Dphi0, stored.Dphi100 });
            var last = App.CalibrationsHelper.GetLastFirestingCalibration(device.EepromSerialNumber, sensor);
            Assert.Equal(new long[] { stored.Dphi0, stored.Dphi100 }, new[] { last.DPHI0, last.DPHI100 });
        }
    }
}
