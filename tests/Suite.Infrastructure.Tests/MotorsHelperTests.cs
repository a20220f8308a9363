/*
 * Checks that a manual motor added to a new experiment's device manager is found on its own axis
 * only, that its velocity and acceleration reach the experiment database when saved, and that
 * removing it empties the helper. A handler on MotorDevicesChanged records each device list
 * published along the way.
 */
using System.Collections.Generic;
using System.Linq;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Infrastructure.Events;
using Suite.ServiceAgent;
using Xunit;

namespace Suite.Infrastructure.Tests
{
    public class MotorsHelperTests : ExperimentFile
    {
        [Fact]
        public void ManualMotorIsStoredInTheExperimentAndGoneWhenRemoved()
        {
            var deviceManager = App.DeviceManager;
            var published = new List<IEnumerable<ICOMDevice>>();
            // Each notice adds its device list, so the count and order of notices can be checked
            // afterwards.
            InfrastructureEvents.DevicesChangedEventHandler handler = (sender, e) => published.Add(e.Devices);
            deviceManager.MotorDevicesChanged += handler;
            try
            {
                deviceManager.AddManualMotor(MotorAxis.Z);
                Assert.True(deviceManager.MotorsHelper.HasMotors(MotorAxis.Z));
                Assert.False(deviceManager.MotorsHelper.HasMotors(MotorAxis.X));
                var motor = deviceManager.MotorsHelper.GetMotor(MotorAxis.Z);
                motor.Velocity = 300;
                motor.Acceleration = 400;

                deviceManager.MotorsHelper.SaveMotors();

                using (var db = new ExperimentDB(SuiteConnection.ConnectionString))
                {
                    var stored = db.Motors.Single(m => m.Id == motor.Id);
                    // The literals are long because a boxed int never equals a boxed long under
                    // object equality.
                    Assert.Equal(new object[] { "Z", 300L, 400L, "Manual" }, new object[] { stored.Axis, stored.Velocity, stored.Acceleration, stored.Mode });
                }

                deviceManager.RemoveManualMotor(MotorAxis.Z);
                Assert.False(deviceManager.MotorsHelper.IsMotorAdded(MotorAxis.Z));
                Assert.Empty(deviceManager.MotorsHelper.Motors);
                // Two notices: adding publishes the motor, removing publishes an empty list, and
                // saving publishes nothing.
                Assert.Equal(2, published.Count);
                Assert.Same(motor, published[0].Single());
                Assert.Empty(published[1]);
            }
            finally
            {
                // Detached in finally so a failed assertion does not leave the handler on the
                // device manager.
                deviceManager.MotorDevicesChanged -= handler;
            }
        }
    }
}
