/*
 * Checks that calibrations saved in one experiment file can be imported into a second experiment
 * file for a sensor on the same device and channel. The first experiment records a two-point
 * calibration from signals set on the board. A new database and experiment are then created, and
 * the device list and calibration helper are reset. The importer reads the first file, and
 * CalibrationsHelper applies the imported calibration.
 */
using System.IO;
using System.Linq;
using Suite.Device;
using Suite.Device.Enums;
using Suite.Device.Sensors;
using Suite.Infrastructure;
using Suite.Infrastructure.Helpers;
using Suite.Infrastructure.Services;
using Suite.Module.Calibration.Helpers;
using Suite.Module.Calibration.Models;
using Xunit;

namespace Suite.Device.Serial.Tests
{
    [Collection("Serial")]
    public class CalibrationImportTests : CalibrationDatabases
    {
        [Fact]
        public void TheCalibrationsOfTheSameSensorComeFromAnotherExperimentFile()
        {
            var device = Board();
            var sensor = new Sensor(2, 5) { Name = "Sensor 2", Unit = SensorUnit.umolL, SampleFrequency = 1 };
            AddDevice(device, sensor);
            var model = Model<SensorNCalibrationModel>(sensor);
            Signal(sensor, 1);
            model.AddPoint(10);
            Signal(sensor, 3);
            model.AddPoint(30);
            model.AddCalibration(model.SaveNewCalibration());
            // Kept before the second database is created, since CurrentDbPath then names the new
            // file, and the importer reads from this path.
            var file = SuiteConnection.CurrentDbPath;

            // A new experiment in another file, on the same device and channel.
            App.CreateExperimentDatabase(Path.Combine(Path.GetDirectoryName(file), "second.s3db"));
            new InfrastructureService().CreateExperiment(App.ExperimentSettings);
            App.DeviceManager.ExperimentDaqDevices = null;
            App.CalibrationsHelper = new CalibrationsHelper(App.ExperimentSettings, App, new InfrastructureService());
            var sameSensor = new Sensor(2, 5) { Name = "Sensor 2", Unit = SensorUnit.umolL };
            AddDevice(device, sameSensor, new Sensor(3, 5));

            Assert.False(CalibrationImporter.UpgradeIsRequired(file));
            Assert.Equal("14", CalibrationImporter.GetImportFileDbVersion(file));
            Assert.Equal(1, CalibrationImporter.ImportFromFile(file));
            App.CalibrationsHelper.Update();

            var imported = (NPointCalibration)App.CalibrationsHelper.GetCalibrations(sameSensor).Single();
            Assert.Equal(new[] { 10.0, 30 }, imported.Points.Select(p => p.Concentration));
            App.CalibrationsHelper.SetSelectedCalibration(sameSensor, imported);
            // The points (1, 10) and (3, 30) put raw 2 halfway between them, so the imported
            // calibration gives 20, checked to six decimals.
            Assert.Equal(20, App.CalibrationsHelper.GetCalibratedValue(sameSensor, 2), 6);
        }
    }
}
