using System.Collections.Generic;
using System.Linq;
using Suite.Device.Enums;
using Suite.Device.Motor;
using Suite.Device.Motor.Interface;
using Suite.Infrastructure.Services;

namespace Suite.Infrastructure.Helpers
{
    /// <summary>
    /// The motors of the session: those a scan found and the manual ones the user added. SaveMotors
    /// stores them in the experiment through the service and gives each its database id.
    /// </summary>
    public class MotorsHelper
    {
        private readonly IInfrastructureService _service;

        public MotorsHelper(IInfrastructureService service)
        {
            _service = service;
            Motors = new List<IMotorDevice>();
        }

        public IEnumerable<IMotorDevice> Motors { get; set; }

        public void AddMotor(MotorAxis axis)
        {
            Motors = Motors.Concat(new[] { new ManualMotorDevice(axis) }).ToList();
        }

        public void RemoveMotor(IMotorDevice motor)
        {
            Motors = Motors.Where(m => m != motor).ToList();
        }

        public bool HasMotors(MotorAxis axis)
        {
            return Motors.Any(m => m.Axis == axis);
        }

        public bool IsMotorAdded(MotorAxis axis)
        {
            return HasMotors(axis);
        }

        public IMotorDevice GetMotor(MotorAxis axis)
        {
            return Motors.FirstOrDefault(m => m.Axis == axis);
        }

        public void SaveMotors()
        {
            foreach (var motor in Motors)
            {
                motor.Id = _service.AddMotor(motor.Axis.ToString(), motor.Acceleration, motor.Velocity, motor.MotorMode.ToString());
            }
        }
    }
}
