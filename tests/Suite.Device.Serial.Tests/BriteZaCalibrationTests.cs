using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Suite.Device.BriteZa.BriteZaDevice;
using Suite.Device.BriteZa.Multimeter;
using Suite.Module.Calibration.Models;
using Xunit;

namespace Suite.Device.Serial.Tests
{
    /// <summary>
    /// An electrochemical channel of the UniAmp stand-in, reached through the BriteZa service
    /// in-process as the BriteZa service tests reach it.
    /// </summary>
    [Collection("Serial")]
    public class BriteZaCalibrationTests : CalibrationDatabases, IClassFixture<BriteZaServiceFixture>
    {
        private readonly BriteZaServiceFixture fixture;

        public BriteZaCalibrationTests(BriteZaServiceFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void ACalibrationOfTheChannelsReadingsIsKeptWithItsSettingsAndPushedGoesToTheSensorsEeprom()
        {
            BriteZaAmplifierTests.WaitFor(() => fixture.Channel(2).SensorSerial == "1202" && fixture.Channel(2).GetLastValue(1, 1) != 0);
            var device = fixture.Device();
            var sensor = fixture.Channel(2);
            sensor.SampleFrequency = 1;
            AddDevice(device, sensor);
            var model = Model<SensorBriteZaCalibrationModel>(sensor);

            model.AddPoint(0);
            Thread.Sleep(3000);
            model.AddPoint(100);
            model.AddCalibration(model.SaveNewCalibration());

            var calibration = model.SelectedBriteZaCalibration;
            var stored = (BriteZaCalibration)Reopened().GetSelectedCalibration(sensor);
            Assert.Equal(new[] { calibration.Slope, calibration.Intercept }, new[] { stored.Slope, stored.Intercept });
            // The channel's settings it was made with: polarisation 80 mV, pre-amplifier 1.
            Assert.Equal(new[] { 80, 1 }, new[] { stored.Polarisation, stored.Gain });
            Assert.Equal("1202", stored.SerialNumber);

            // As the view model pushes the selected calibration to the device.
            calibration.calibration_relative_humidity = 100;
            calibration.Channel = sensor.ChannelNumber;
            fixture.UseSendingClient();
            // After a field calibration the client is closed, which takes Mono's NetTcp a minute.
            Task.Run(() => device.UpdateChannelSettings(calibration));
            BriteZaAmplifierTests.WaitFor(() => fixture.Eeprom(2)[(int)SensorElectroChemicalEeprom.eeprom_crc_field_settings] == 1);
            Assert.Equal(calibration.SlopeInterceptToEeprom(), fixture.Eeprom(2)[(int)SensorElectroChemicalEeprom.eeprom_field_calibration_Slope_Intercept]);

            // The device list that follows gives the sensor's new field calibration.
            BriteZaAmplifierTests.WaitFor(() => ((BriteZaCalibration)fixture.Channel(2).FieldCalibration).Slope_Intercept_setup == calibration.SlopeInterceptToEeprom());
            var field = (BriteZaCalibration)fixture.Channel(2).FieldCalibration;
            Assert.Equal(new[] { 80, 1 }, new[] { field.Polarisation, field.Gain });
        }
    }
}
