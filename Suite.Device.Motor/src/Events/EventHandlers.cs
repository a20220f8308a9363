/*
 * Delegate types and an argument class for motor position and status notifications; each argument
 * carries the axis, the moving and emergency-stop flags, a position and a channel number.
 */
using Suite.Device.Enums;
namespace Suite.Device.Motor.Events
{
    public class EventHandlers
    {
        public delegate void PositionEventHandler(object sender, MotorEventArgs eventArgs);

        public delegate void StatusEventHandler(object sender, MotorEventArgs eventArgs);
    }

    public class MotorEventArgs
    {
        public MotorAxis Axis { get; set; }

        public bool IsMoving { get; set; }

        public int Position { get; set; }

        public bool EmergencyStop { get; set; }

        public int ChannelNumber { get; set; }
    }
}
