using System;
using System.Linq;
using Suite.Device;
using Suite.Device.Enums;
using Suite.Device.Sensors;
using Suite.Module.Calibration.Models;
using Xunit;

namespace Suite.Device.Serial.Tests
{
    [Collection("Serial")]
    public class NPointCalibrationTests : CalibrationDatabases
    {
        [Fact]
        public void PointsGiveTheLineThatCalibratesTheSensorAndBothDatabasesKeepIt()
        {
            var device = Board();
            var sensor = new Sensor(1, 5) { Name = "Sensor 1", Unit = SensorUnit.umolL, SampleFrequency = 1 };
            AddDevice(device, sensor);
            var model = Model<SensorNCalibrationModel>(sensor);

            foreach (var point in new[] { (0.0, 0.5), (100.0, 2.5), (200.0, 4.5) })
            {
                Signal(sensor, point.Item2);
                model.AddPoint(point.Item1);
            }
            // As the view model applies a new calibration.
            model.AddCalibration(model.SaveNewCalibration());

            Assert.Equal(150, App.CalibrationsHelper.GetCalibratedValue(sensor, 3.5), 6);
            // What the view models read through the base model.
            Assert.Same(model.SelectedCalibration, ((ASensorCalibrationModel)model).SelectedCalibration);
            var stored = (NPointCalibration)Reopened().GetSelectedCalibration(sensor);
            Assert.Equal(model.SelectedCalibration.Id, stored.Id);
            Assert.Equal(new[] { 0.0, 100, 200 }, stored.Points.Select(p => p.Concentration));
            Assert.Equal(new[] { 0.5, 2.5, 4.5 }, stored.Points.Select(p => p.Signal));
            Assert.Equal(150, (3.5 - stored.Intercept) / stored.Slope, 6);
            Assert.Equal(SensorUnit.umolL, stored.Unit);
            // The machine's common database has it as the sensor's last calibration.
            var last = App.CalibrationsHelper.GetLastCalibration(device.SerialNumber, sensor);
            Assert.Equal(new[] { 0.02, 0.5 }, new[] { Math.Round(last.Slope, 6), Math.Round(last.Intercept, 6) });
            Assert.Equal(3, last.Points.Count);
        }
    }
}
