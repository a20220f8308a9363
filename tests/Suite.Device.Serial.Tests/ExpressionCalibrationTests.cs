/*
 * Checks an expression calibration on one conductivity sensor. A valid expression is applied,
 * stored with its unit and read back through Reopened(). An invalid expression is refused without
 * adding a second calibration or changing the one in use.
 */
using System.Linq;
using Suite.Device;
using Suite.Device.Enums;
using Suite.Device.Sensors;
using Suite.Foundation;
using Suite.Module.Calibration.Models;
using Xunit;

namespace Suite.Device.Serial.Tests
{
    [Collection("Serial")]
    public class ExpressionCalibrationTests : CalibrationDatabases
    {
        [Fact]
        public void AValidExpressionCalibratesTheSensorAndIsKeptAnInvalidOneIsRefused()
        {
            var device = Board();
            var sensor = new Sensor(1, 5) { Name = "Conductivity", CalibrationType = CalibrationType.Expression, Unit = SensorUnit.Siemens };
            AddDevice(device, sensor);
            var model = Model<SensorExpressionCalibrationModel>(sensor);

            model.UseExpression(model.CalculateLatestExpression("2 * x + Math.pow(x, 2)"));

            // With x = 3 the expression gives 2 * 3 + 3 squared = 6 + 9 = 15.
            Assert.Equal(15, App.CalibrationsHelper.GetCalibratedValue(sensor, 3));
            var stored = (ExpressionCalibrationS)Reopened().GetSelectedCalibration(sensor);
            Assert.Equal("2 * x + Math.pow(x, 2)", stored.Expression);
            Assert.Equal(SensorUnit.Siemens, stored.Unit);
            Assert.Equal(15, Reopened().GetCalibratedValue(sensor, 3));

            // The unfinished expression yields null and is never passed to UseExpression, so the
            // stored calibrations stay at one and the value stays 15.
            Assert.Null(model.CalculateLatestExpression("2 * x +"));
            Assert.Single(Reopened().GetCalibrations(sensor));
            Assert.Equal(15, App.CalibrationsHelper.GetCalibratedValue(sensor, 3));
        }
    }
}
