/*
 * Stands in for a motor axis. MoveAbsolute raises MotionStarted and marks the axis moving. About
 * 50 ms later, on a thread-pool continuation, it sets Position to the target, clears the mark, and
 * raises PositionChanged then MotionStopped. A move asked for while the mark is set is ignored;
 * relative, angled and home moves all go through MoveAbsolute, so the same applies to them. Limits
 * and defaults are fixed constants, and the communication members do nothing.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Media;
using Suite.Device.Enums;
using Suite.Device.Motor.Enums;
using Suite.Device.Motor.Interface;

namespace Suite.Module.Analysis.Tests
{
    /// <summary>
    /// A motor controller axis (stand-in device): as the MC 232 driver, a move marks the axis
    /// moving and a move while it is moving is refused; the next status poll, 50 ms on, finds the
    /// axis at its target and clears that, with the start and stop notices a controller gives;
    /// moving takes 100 ms per µm by its reckoning.
    /// </summary>
    public class MotorStandIn : IMotorDevice
    {
        public long Id { get; set; }
        public string Name => "Stand-in " + Axis;
        public int AccelerationMaximum => 100;
        public int AccelerationMinimum => 1;
        public int AccelerationDefault => 10;
        public string AccelerationText => "";
        public int VelocityMaximum => 100;
        public int VelocityMinimum => 1;
        public int VelocityDefault => 10;
        public string VelocityText => "";
        public SolidColorBrush MotorLed { get; set; }
        public MotorAxis Axis { get; set; }
        public long Velocity { get; set; }
        public long Acceleration { get; set; }
        public int Position { get; set; }
        /// <summary>
        /// Starts in controller mode unless a test sets another.
        /// </summary>
        public MotorMode MotorMode { get; set; } = MotorMode.Controller;
        public bool IsAbortMotionEnabled { get; set; }
        public string DeviceDescription { get; set; }
        public string ShortDescription { get; set; }
        public bool IsAlive => true;
        public string ConnectionPort => "stand-in";

        public event EventHandler MotionStarted;
        public event EventHandler EmergencyStop;
        public event EventHandler MotionStopped;
        public event EventHandler PositionChanged;
        public event EventHandler MotorChannelLedColorChanged;

        /// <summary>
        /// Volatile because the calling thread reads it and the continuation's pool thread clears
        /// it.
        /// </summary>
        private volatile bool _moving;

        public void MoveAbsolute(int length, bool isAbortMotionEnabled)
        {
            if (_moving)
                return;
            _moving = true;
            MotionStarted?.Invoke(this, EventArgs.Empty);
            // The continuation runs on a pool thread, so the three events below are raised there
            // and not on the caller's thread.
            Task.Delay(50).ContinueWith(poll =>
            {
                Position = length;
                _moving = false;
                PositionChanged?.Invoke(this, EventArgs.Empty);
                MotionStopped?.Invoke(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// Moves along the slant: depth 100 at 45° gives 100 / 0.7071…, which is 141.42…, truncated
        /// to 141.
        /// </summary>
        public void MoveAbsoluteWithAngle(int depth, int sensorAngle, bool isAbortMotionEnabled) => MoveAbsolute((int)(depth / Math.Cos(sensorAngle * Math.PI / 180)), isAbortMotionEnabled);
        /// <summary>
        /// Adds to the Position held at call time; the old value still stands until a pending move
        /// completes.
        /// </summary>
        public void MoveRelative(int length, bool isAbortMotionEnabled) => MoveAbsolute(Position + length, isAbortMotionEnabled);
        /// <summary>
        /// Counts 100 per unit of distance either way: 5 and -5 both give 500.
        /// </summary>
        public int ConvertFromDistanceToTime(int distance) => Math.Abs(distance) * 100;
        /// <summary>
        /// Resets Position without raising PositionChanged.
        /// </summary>
        public void DefineHome() => Position = 0;
        public void GoHome() => MoveAbsolute(0, false);
        public void SetLedColor(SolidColorBrush color) => MotorLed = color;
        public Suite.Device.Interfaces.ICommunicator GetCommunicator() => null;
        public void EchoOn() { }
        public void EchoOff() { }
        public long GetVelocity() => Velocity;
        public void DefineVelocity(long velocity) => Velocity = velocity;
        public long GetAcceleration() => Acceleration;
        public void DefineAcceleration(long acceleration) => Acceleration = acceleration;
        public void StartPositionStream() { }
        /// <summary>
        /// Raises MotionStopped only. It leaves the moving mark and the pending continuation alone,
        /// so that continuation still reaches the target and raises its own events.
        /// </summary>
        public void AbortMotion() => MotionStopped?.Invoke(this, EventArgs.Empty);
        public void StartFreeMove(int speed) { }
        public void StartIdentificationBlink() { }
        public bool HasIdentificationLED() => false;
        public bool SendInitCommand() => true;
        public bool Disconnect() => true;
    }
}
