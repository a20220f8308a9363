/*
 * Wraps one IMotorDevice for the motor UI: most properties read and write straight through to the
 * device, while TargetPosition and IsAxisConfigurable are held here. The constructor subscribes to
 * the device's motion, position, LED and emergency-stop events and re-raises them as this class's
 * own events. Each move method first raises UpdateTargetPosition with the expected end position
 * boxed as the sender and null arguments, then sends the move command, so listeners see the new
 * target before the move is requested.
 */
using System;
using System.Windows.Media;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Device.Motor;
using Suite.Device.Motor.Enums;
using Suite.Device.Motor.Events;
using static Suite.Device.Motor.Events.EventHandlers;
using Suite.Device.Motor.Interface;

namespace Suite.Module.Motors.Models
{
    public class MotorModel
    {
        public event EventHandler OnPositionChanged;
        public event PositionEventHandler MotionStarted;
        public event PositionEventHandler MotionStopped;
        public event StatusEventHandler EmergencyStop;
        public event EventHandler UpdateTargetPosition;
        public event EventHandler UpdateLedColor;

        /// <summary>
        /// Set once in the constructor; every forwarding property and command goes to this device.
        /// </summary>
        public readonly IMotorDevice MotorDevice;

        public long Id
        {
            get { return MotorDevice.Id; }
        }
        public string Name
        {
            // Built from the axis, so for axis Z the name is "Z Motor".
            get { return Axis + " Motor"; }
        }

        /// <summary>
        /// Kept only in this model; the device is not told about it. Listeners of
        /// UpdateTargetPosition, such as the motor view model, write it.
        /// </summary>
        public int TargetPosition { get; set; }

        public SolidColorBrush MotorLED
        {
            get { return MotorDevice.MotorLed; }
            set { MotorDevice.MotorLed = value; }
        }

        public MotorAxis Axis
        {
            get { return MotorDevice.Axis; }
            set { MotorDevice.Axis = value; }

        }

        public bool IsAxisConfigurable { get; set; }

        public long Velocity
        {
            get { return MotorDevice.Velocity; }
            set { MotorDevice.Velocity = value; }
        }

        public long Acceleration
        {
            get { return MotorDevice.Acceleration; }
            set { MotorDevice.Acceleration = value; }
        }

        public int Position
        {
            get { return MotorDevice.Position; }
        }

        public string Port
        {
            // Requires the device to also implement ICOMDevice; otherwise the cast throws
            // InvalidCastException.
            get { return ((ICOMDevice)MotorDevice).ConnectionPort; }
        }

        public MotorMode MotorMode
        {
            get { return MotorDevice.MotorMode; }
            set { MotorDevice.MotorMode = value; }
        }

        public MotorModel(IMotorDevice motorDevice)
        {
            MotorDevice = motorDevice;
            // These subscriptions are made once here and never removed in this class.
            MotorDevice.MotionStarted += MotorDeviceOnMotionStarted;
            MotorDevice.MotionStopped += MotorDeviceOnMotionStopped;
            MotorDevice.PositionChanged += MotorDevicePositionChanged;
            MotorDevice.MotorChannelLedColorChanged += MotorChannelLedColorChanged;
            MotorDevice.EmergencyStop += MotorDevice_EmergencyStop;
        }

        private void MotorDevice_EmergencyStop(object sender, EventArgs e)
        {
            // Re-raised with this model as sender and a fresh MotorEventArgs, so the device's own
            // arguments are dropped.
            if (EmergencyStop != null)
                EmergencyStop(this, new MotorEventArgs());
        }

        public void GoToDepth(int newDepth, bool isAbortMotionEnabled)
        {
            // Publishes the requested depth unchanged as the target: for newDepth 1200, listeners
            // receive 1200 before MoveAbsolute is sent.
            var targetPosition = Convert.ToInt32(newDepth);
            if (UpdateTargetPosition != null)
                UpdateTargetPosition(targetPosition, null);
            MotorDevice.MoveAbsolute(newDepth, isAbortMotionEnabled);

        }

        /// <summary>
        /// Moves the motor to new depth position taking into account the sensor angle
        /// </summary>
        public void GoToDepthWithAngle(int newDepth, int sensorAngle, bool isAbortMotionEnabled)
        {
            // The published target is the distance MotorCalculator computes from depth and angle,
            // while the device is given the raw depth and angle.
            if (UpdateTargetPosition != null)
                UpdateTargetPosition(Utilities.MotorCalculator.CalculateDistanceUsingSensorAngle(newDepth, sensorAngle), null);
            MotorDevice.MoveAbsoluteWithAngle(newDepth, sensorAngle, isAbortMotionEnabled);

        }

        public int ConvertFromDistanceToTime(int distance)
        {
           return MotorDevice.ConvertFromDistanceToTime(distance);
        }

        public void MoveUp(int length, bool isAbortMotionEnabled)
        {
            // Up is the negative direction: at position 500 with length 100, the published target
            // is 400 and the device moves by -100.
            var targetPosition = Convert.ToInt32(MotorDevice.Position - length);
            if (UpdateTargetPosition != null)
                UpdateTargetPosition(targetPosition, null);
            MotorDevice.MoveRelative(-length, isAbortMotionEnabled);
        }

        public void MoveDown(int length, bool isAbortMotionEnabled)
        {
            // Down is the positive direction: at position 500 with length 100, the published
            // target is 600 and the device moves by +100.
            var targetPosition = Convert.ToInt32(MotorDevice.Position + length);
            if (UpdateTargetPosition != null)
                UpdateTargetPosition(targetPosition, null);
            MotorDevice.MoveRelative(length, isAbortMotionEnabled);
        }

        public void DefineHome()
        {
            MotorDevice.DefineHome();
        }

        public void GoHome()
        {
            MotorDevice.GoHome();
        }

        public void StartPositionStreaming()
        {
            MotorDevice.StartPositionStream();
        }

        public void Abort()
        {
            MotorDevice.AbortMotion();
        }

        void MotorDeviceOnMotionStarted(object sender, EventArgs args)
        {
            // Forwards the device's own sender rather than this model. The motor view model relies
            // on this to read IsAbortMotionEnabled.
            if (MotionStarted != null)
                MotionStarted(sender, null);
        }

        void MotorDeviceOnMotionStopped(object sender, EventArgs args)
        {
            // Unlike MotionStarted, this passes the model as sender.
            if (MotionStopped != null)
                MotionStopped(this, null);
        }

        private void MotorDevicePositionChanged(object sender, EventArgs eventArgs)
        {
            if (OnPositionChanged != null)
                OnPositionChanged(this, new EventArgs());
        }

        void MotorChannelLedColorChanged(object sender, EventArgs args)
        {
            // Carries no color; handlers read MotorLED from the sender.
            if (UpdateLedColor != null)
                UpdateLedColor(this, null);
        }
    }
}
