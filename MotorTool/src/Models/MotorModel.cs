/*
 * Implements the motor contract by sending commands to the currently selected device, while a
 * helper holds the list of scanned devices. FindDevices fills that list. StartStream then starts
 * position streaming on each listed motor and relays its motion and position events. StopStreaming
 * unsubscribes, disconnects and clears the list, so the next scan starts fresh. Each move method
 * first raises UpdateTargetPosition with the expected end position, then commands the device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Suite.Device.Motor.Enums;
using Suite.Device.Motor.Events;
using Suite.Device.Motor.Interface;
using Suite.Infrastructure;
using Suite.Infrastructure.Helpers;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.Services;

namespace MotorTool.Models
{
    public class MotorModel : IMotorModel
    {
        private const string SCAN_ERROR_DESCRIPTION = "One or more issues occurred during the device scanning:\n\n";

        #region Fields

        private readonly MotorsHelper _motorsHelper = new MotorsHelper(InfrastructureService);
        private readonly IDevicesEnumerator _devicesEnumerator = new DevicesEnumerator(InfrastructureService);

        #region Service References

        /// <summary>
        /// Being static, this is initialized before the instance field initializers above that pass
        /// it in, even though it is declared after them.
        /// </summary>
        private static readonly InfrastructureService InfrastructureService = new InfrastructureService();

        #endregion

        #endregion

        #region Motor Device Events

        /// <summary>
        /// This relay keeps the device as sender, while the other two substitute this model; the
        /// event args are passed as null.
        /// </summary>
        private void MotorDeviceOnMotionStarted(object sender, EventArgs args)
        {
            MotionStarted?.Invoke(sender, null);
        }

        private void MotorDeviceOnMotionStopped(object sender, EventArgs args)
        {
            MotionStopped?.Invoke(this, null);
        }

        private void MotorDevicePositionChanged(object sender, EventArgs eventArgs)
        {
            OnPositionChanged?.Invoke(this, new EventArgs());
        }

        #endregion

        /// <summary>
        /// With no device selected, the getter reports 1000 and the setter drops the value.
        /// </summary>
        public long Velocity
        {
            get => MotorDevice?.Velocity ?? 1000;
            set
            {
                if (MotorDevice != null)
                    MotorDevice.Velocity = value;
            }
        }

        /// <summary>
        /// Same as Velocity: it reports 1000 and ignores writes when no device is selected.
        /// </summary>
        public long Acceleration
        {
            get => MotorDevice?.Acceleration ?? 1000;
            set
            {
                if (MotorDevice != null)
                    MotorDevice.Acceleration = value;
            }
        }

        public int? AccelerationMaximum => MotorDevice?.AccelerationMaximum;

        public int? AccelerationMinimum => MotorDevice?.AccelerationMinimum;

        public int? AccelerationDefault => MotorDevice?.AccelerationDefault;

        public int? VelocityMaximum => MotorDevice?.VelocityMaximum;

        public int? VelocityMinimum => MotorDevice?.VelocityMinimum;

        public int? VelocityDefault => MotorDevice?.VelocityDefault;

        public string AccelerationText => MotorDevice?.AccelerationText;

        public string VelocityText => MotorDevice?.VelocityText;

        public void DefineHome()
        {
            MotorDevice.DefineHome();
        }

        /// <summary>
        /// The target of 0 is passed as the event sender, with null args, before the home command
        /// goes to the device.
        /// </summary>
        public void GoHome()
        {
            UpdateTargetPosition?.Invoke(0, null);
            MotorDevice.GoHome();
        }

        public void Abort()
        {
            MotorDevice.AbortMotion();
        }

        /// <summary>
        /// Must be set before DefineHome, GoHome, Abort or any move, because those methods
        /// dereference it without a null check.
        /// </summary>
        public IMotorDevice MotorDevice { get; set; }

        public IEnumerable<IMotorDevice> ConnectedMotorDevices { get; set; }

        /// <summary>
        /// Resets the enumerator's error text to the fixed heading. It then scans with argument
        /// 200, up to 10 times, until the helper holds at least one motor; if motors are already
        /// present, no scan runs. The result, which may still be null or empty after ten tries, is
        /// also stored in ConnectedMotorDevices.
        /// </summary>
        public IEnumerable<IMotorDevice> FindDevices()
        {
            _devicesEnumerator.Exceptions = SCAN_ERROR_DESCRIPTION;
            if (_motorsHelper == null)
                return null;

            for (var i = 0; (_motorsHelper.Motors == null || !_motorsHelper.Motors.Any()) && i < 10; i++)
                _motorsHelper.Motors = _devicesEnumerator.ScanMotorDevices(200);
            return ConnectedMotorDevices = _motorsHelper.Motors;
        }

        public void StopStreaming()
        {
            if (_motorsHelper?.Motors != null && _motorsHelper.Motors.Any())
            {
                foreach (var motor in _motorsHelper.Motors)
                {
                    motor.MotionStarted -= MotorDeviceOnMotionStarted;
                    motor.MotionStopped -= MotorDeviceOnMotionStopped;
                    motor.PositionChanged -= MotorDevicePositionChanged;
                    (motor).Disconnect();
                }
                // Clearing the list makes the next FindDevices scan again instead of returning the
                // disconnected motors.
                _motorsHelper.Motors = null;
            }
        }

        /// <summary>
        /// Acts on every motor from the last scan, not only MotorDevice, so events from any of them
        /// reach this model's subscribers.
        /// </summary>
        public void StartStream()
        {
            if (_motorsHelper?.Motors != null)
            {
                foreach (var motor in _motorsHelper?.Motors)
                {
                    motor.StartPositionStream();
                    // Detached first, so that a second start does not raise every event twice.
                    motor.MotionStarted -= MotorDeviceOnMotionStarted;
                    motor.MotionStopped -= MotorDeviceOnMotionStopped;
                    motor.PositionChanged -= MotorDevicePositionChanged;
                    motor.MotionStarted += MotorDeviceOnMotionStarted;
                    motor.MotionStopped += MotorDeviceOnMotionStopped;
                    motor.PositionChanged += MotorDevicePositionChanged;
                }
            }
        }

        public event EventHandler<MotorEventArgs> MotionStarted;
        public event EventHandler<MotorEventArgs> MotionStopped;

        public event EventHandler<EventArgs> OnPositionChanged;
        public event EventHandler<EventArgs> UpdateTargetPosition;

        /// <summary>
        /// The target depth is passed as the event sender before the absolute move is commanded.
        /// </summary>
        public void GoToDepth(int newDepth, bool isAbortMotionEnabled)
        {
            var newDepth1 = Convert.ToInt32(newDepth);
            UpdateTargetPosition?.Invoke(newDepth1, null);
            MotorDevice.MoveAbsolute(newDepth, isAbortMotionEnabled);
        }

        public void MoveUp(int length, bool isAbortMotionEnabled)
        {
            // Example: at position 500, MoveUp(100) reports target 400 and then moves by -100.
            var newDepth = Convert.ToInt32(MotorDevice.Position - (length));
            UpdateTargetPosition?.Invoke(newDepth, null);
            MotorDevice.MoveRelative(-length, isAbortMotionEnabled);
        }

        public void MoveDown(int length, bool isAbortMotionEnabled)
        {
            // Example: at position 500, MoveDown(100) reports target 600 and then moves by +100.
            var newDepth = Convert.ToInt32(MotorDevice.Position + length);
            UpdateTargetPosition?.Invoke(newDepth, null);
            MotorDevice.MoveRelative(length, isAbortMotionEnabled);
        }

        /// <summary>
        /// In Controller mode only the sign of length matters: a positive value becomes 10,000,000,
        /// a negative one -10,000,000, and 0 passes unchanged. Other modes pass length as given.
        /// </summary>
        public void FreeMoveStart(int length)
        {
            if (MotorDevice.MotorMode == MotorMode.Controller)
            {
                if (length > 0)
                    length = 10000000;
                if (length < 0)
                    length = -10000000;
            }

            MotorDevice.StartFreeMove(length);
        }

        /// <summary>
        /// Nothing in this class writes it; target changes are announced through
        /// UpdateTargetPosition instead.
        /// </summary>
        public int TargetPosition { get; set; }

    }
}
