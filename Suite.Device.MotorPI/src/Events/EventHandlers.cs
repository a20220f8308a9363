/*
 * Defines the delegate types for motor position and status notifications and the one argument type
 * that both of them carry.
 */
using Suite.Device.Enums;
using Suite.Device.MotorPI.Enums;

namespace Suite.Device.MotorPI.Events
{
    public class EventHandlers
    {
      
        public delegate void PositionEventHandler(object sender, MotorEventArgs eventArgs);
        public delegate void StatusEventHandler(object sender, MotorEventArgs eventArgs);
    }

    /// <summary>
    /// Both delegates share this payload, so either handler gets the axis, the moving flag and the
    /// position.
    /// </summary>
    public class MotorEventArgs
    {
        public MotorAxis Axis { get; set; }
        public bool IsMoving { get; set; }
        public int Position { get; set; }
    }
}
