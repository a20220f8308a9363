/*
 * Implements IMotorDevice for a motor that is moved by hand. Motion calls only show an alert with
 * the target and update Position in memory; nothing is sent to hardware. Construction starts a 500
 * ms DispatcherTimer whose ticks raise PositionChanged with null arguments, and Disconnect stops
 * that timer. Init registers a channel-settings plugin as the device editor when no registration
 * exists yet. Velocity and acceleration are plain stored values, and the limits and defaults are
 * constants.
 */
using System;
using System.IO.Ports;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Device.Motor.Interface;
using Suite.Device.Plugins;
using ActivationContext = Suite.Device.Plugins.ActivationContext;
using System.Linq;
using System.Media;
using System.Windows;
using Telerik.Windows.Controls;
using log4net;
using Suite.Device.Motor.Enums;
using System.Windows.Threading;
using System.Windows.Media;
using Suite.Device.QuavaRix.Driver;
using Suite.Device.QuavaRix.Plugins;


namespace Suite.Device.QuavaRix
{
    public class ManualMotorDevice : IMotorDevice
    {


        #region Private Fields
        private DispatcherTimer _timer;

        /// <summary>
        /// Poll interval in milliseconds; it is read only when StartPositionStream creates the
        /// timer.
        /// </summary>
        private int _getPosFrequance = 500;
        #endregion

        #region Constructor

        /// <summary>
        /// The timer starts before Init runs, on the dispatcher of the constructing thread. Init
        /// replaces the descriptions set here before the constructor returns.
        /// </summary>
        public ManualMotorDevice(MotorAxis axis)
        {
            IsAlive = true;
            DeviceDescription = "Manual Motor";
            ShortDescription = "Manual";
            Axis = axis;
            MotorMode = MotorMode.Manual;
            IsAxisConfigurable = false;
            
            StartPositionStream();
            Init();
        }
        /// <summary>
        /// Accepts a colour and ignores it; MotorLed likewise reports a fixed colour.
        /// </summary>
        public void SetLedColor(SolidColorBrush color)
        {
        }
        #endregion

        #region Methods
        private void Init()
        {
            int responseCode = 0;
            // Created on every construction, but passed to the manager only when the check below
            // finds no registration.
            Plugins.ChannelSetting.Plugin manualLabChannelSettingsPlugin = new Plugins.ChannelSetting.Plugin();

            ActivationContext ctx = new ActivationContext
            {
                MotorDevice = this,
                Type = PluginType.DeviceEditor
            };

            // Registers only when GetRegistrations returns no entries for this context; the call
            // fills responseCode, but the value is not examined.
            if (ManagerHolder.Instance.GetRegistrations(ctx).Count() == 0)
            {
                ManagerHolder.Instance.RegisterPlugin(ctx, manualLabChannelSettingsPlugin, out responseCode);
            }

            DeviceDescription = "Manual Lab Motor (UniMOTCON)";
            ShortDescription = "Manual Lab Motor (UniMOTCON)";
        }

        public string DeviceDescription { get; set; }

        public string ShortDescription { get; set; }

        public bool IsAlive { get; private set; }

        public string ConnectionPort { get; private set; }

        public bool IsAxisConfigurable { get; set; }

        public long Id { get; set; }

        public string Name { get; private set; }

        public MotorAxis Axis { get; set; }

        /// <summary>
        /// Every read returns a new black brush (RGB 0, 0, 0), and assigned values are discarded.
        /// </summary>
        public SolidColorBrush MotorLed
        {
            get { return new SolidColorBrush(Color.FromRgb(00, 00, 00)); }
            set {}
        }

        public bool IsVirtual { get; set; }

        public long Velocity { get; set; }

        public string VelocityTooltip => "";

        public string AccelerationTooltip => "";

        public long Acceleration { get; set; }

        public int Position { get; set; }

        public string VelocityText => "Velocity";

        public string AccelerationText => "Acceleration";

        public int VelocityMinimum => 200;

        public int AccelerationMinimum => 200;

        public bool IsAbortMotionEnabled { get; set; }

        public MotorMode MotorMode { get; set; }


        /// <summary>
        /// There is no communicator, so callers get null.
        /// </summary>
        public ICommunicator GetCommunicator()
        {
            return null;
        }

        public void EchoOn()
        {
        }

        public void EchoOff()
        {
        }

        public long GetVelocity()
        {
            return Velocity;
        }

        /// <summary>
        /// Stores the value without checking it against VelocityMinimum or VelocityMaximum;
        /// DefineAcceleration stores its value the same way.
        /// </summary>
        public void DefineVelocity(long velocity)
        {
            Velocity = velocity;
        }

        public long GetAcceleration()
        {
            return Acceleration;
        }

        public void DefineAcceleration(long acceleration)
        {
            Acceleration = acceleration;
        }

        /// <summary>
        /// Position changes by length after the alert; for example, Position 500 with length -200
        /// gives 300. The abort flag is ignored.
        /// </summary>
        public void MoveRelative(int length, bool isAbortMotionEnabled)
        {
            RadWindow.Alert(string.Format("Move motor {0} by {1} µm", Axis, length));
            Position += length;
        }

        public void MoveAbsolute(int depth, bool isAbortMotionEnabled)
        {
            RadWindow.Alert(string.Format("Move motor {0} to {1} µm depth", Axis, depth));
            Position = depth;
        }

        public void MoveAbsoluteWithAngle(int depth, int sensorAngle, bool isAbortMotionEnabled)
        {
            // Math.Cos works in radians, so sensorAngle is converted from degrees here. For example,
            // depth 1000 at angle 0 gives 1000. The cast truncates the result toward zero.
            int target = (int)(depth / Math.Cos(sensorAngle * Math.PI / 180.0));
            RadWindow.Alert(string.Format("Move motor {0} to {1} µm depth", Axis, target));
            Position = target;
        }

        /// <summary>
        /// Only resets the stored position to 0, and unlike GoHome it shows no alert.
        /// </summary>
        public void DefineHome()
        {
            Position = 0;
        }

        public void GoHome()
        {
            // The alert shows the stored Position as the distance to travel, and only then is
            // Position reset to 0.
            RadWindow.Alert(string.Format("Move motor {0} to home position by {1} µm", Axis, Position));
            Position = 0;
        }

        /// <summary>
        /// Throws NotSupportedException on every call.
        /// </summary>
        public bool SendInitCommand()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reports success in every case; the timer stops and Position keeps its value.
        /// </summary>
        public bool Disconnect()
        {
            StopPositionStream();
            return true;
        }

        public event EventHandler MotionStarted;
        public event EventHandler MotionStopped;
        public event EventHandler PositionChanged;
        public event EventHandler UpdateTargetPosition;
        public event EventHandler MotorChannelLedColorChanged;
        public event EventHandler EmergencyStop;

        /// <summary>
        /// Each call creates a new timer and stores it in _timer, and StopPositionStream stops only
        /// the timer stored there.
        /// </summary>
        public void StartPositionStream()
        {
            _timer = new DispatcherTimer();
            _timer.Interval = TimeSpan.FromMilliseconds(_getPosFrequance);
            _timer.Tick += GetPosition;
            _timer.Start();
        }

        public void AbortMotion()
        {
        }

        public void StartFreeMove(int speed)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns 1 for any distance.
        /// </summary>
        public int ConvertFromDistanceToTime(int distance)
        {
            return 1;
        }

        /// <summary>
        /// Does nothing when no timer has been created.
        /// </summary>
        private void StopPositionStream()
        {
            if (_timer != null)
            {
                _timer.Stop();
            }
        }

        /// <summary>
        /// Tick handler that passes null as the event arguments, so subscribers must not
        /// dereference them.
        /// </summary>
        private void GetPosition(object sender, EventArgs e)
        {
            if (PositionChanged != null)
                PositionChanged(this, null);
        }


        /// <summary>
        /// Fixed limits and defaults that do not depend on the stored Velocity and Acceleration.
        /// </summary>
        public int AccelerationMaximum
        {
            get { return 100000; }
        }

        public int AccelerationDefault
        {
            get { return 1000; }
        }

        public int VelocityMaximum
        {
            get { return 100000; }
        }

        public int VelocityDefault
        {
            get { return 1000; }
        }

        /// <summary>
        /// Reports that there is no identification LED, and StartIdentificationBlink does nothing.
        /// </summary>
        public bool HasIdentificationLED()
        {
            return false;
        }

        public void StartIdentificationBlink()
        {
            
        }
        #endregion
    }
}
