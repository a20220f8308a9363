/*
 * Models a motor axis that an operator moves by hand, with no communicator behind it. Each move
 * method shows a Telerik alert with the instruction and then sets Position to the expected result.
 * Velocity and acceleration are plain stored values that the Get and Define methods read and
 * write. The constructor starts a DispatcherTimer that raises PositionChanged periodically until
 * Disconnect stops it. LED, echo, abort, free-move and identification calls have empty bodies.
 */
using Suite.Device.Enums;
using Suite.Device.Motor.Enums;
using Suite.Device.Motor.Events;
using Suite.Device.Motor.Interface;
using System;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using System.Windows.Media;
using Suite.Device.Interfaces;

namespace Suite.Device.MotorPI
{
    public class ManualMotorDevice : IMotorDevice
    {
        /// <summary>
        /// Created by StartPositionStream. StopPositionStream stops whichever timer this field
        /// holds at that moment.
        /// </summary>
        private DispatcherTimer _timer;
        /// <summary>
        /// Read only when a timer is created, so changing it later does not affect a running timer.
        /// </summary>
        private int _getPosFrequance = 500; // Milliseconds

        public ManualMotorDevice(MotorAxis axis)
        {
            // IsAlive has a private setter and nothing else assigns it, so it stays true after
            // Disconnect.
            IsAlive = true;

            DeviceDescription = "Manual Motor";
            ShortDescription = "Manual";
            Axis = axis;
            MotorMode = MotorMode.Manual;
            IsAxisConfigurable = false;

            // DispatcherTimer ticks on the dispatcher of the creating thread, so this must be
            // constructed on a thread that runs a dispatcher.
            StartPositionStream();

        }

        #region Implementation of ICOMDevice

        public SolidColorBrush MotorLed
        {
            // A new brush is built on every read, and the setter discards its value, so assigning
            // has no effect.
            get { return new SolidColorBrush(Color.FromRgb(1, 1, 1)); }
            set { }
        }

        public void SetLedColor(SolidColorBrush color)
        {
        }

        public string DeviceDescription { get; set; }

        public string ShortDescription { get; set; }


        public bool IsAlive { get; private set; }

        /// <summary>
        /// ConnectionPort and Name are never assigned in this class, so both read as null.
        /// </summary>
        public string ConnectionPort { get; private set; }

        public bool IsAxisConfigurable { get; set; }

        public long Id { get; set; }

        public string Name { get; private set; }

        #endregion

        #region Implementation of IMotorDevice

        public MotorAxis Axis { get; set; }

        public bool IsVirtual { get; set; }

        public long Velocity { get; set; }

        public long Acceleration { get; set; }

        public int Position { get; set; }

        public bool IsAbortMotionEnabled { get; set; }

        public MotorMode MotorMode { get; set; }

        public event EventHandler MotionStarted;
        public event EventHandler MotionStopped;
        public event EventHandler PositionChanged;
        public event EventHandler UpdateTargetPosition;
        public event EventHandler MotorChannelLedColorChanged;
        public event EventHandler EmergencyStop;


        public string VelocityTooltip
        {
            get
            {
                // string.Format("") returns an empty string, so there is no tooltip text.
                return string.Format("");
            }
        }
        public string AccelerationTooltip
        {
            get
            {
                return string.Format("");
            }
        }
        public string VelocityText
        {
            get
            {
                return string.Format("Velocity");
            }
        }
        public string AccelerationText
        {
            get
            {
                return string.Format("Acceleration");
            }
        }
        public int VelocityMinimum
        {
            get
            {
                // The minimum is 200, against a maximum of 100000 and a default of 1000.
                return 200;
            }
        }
        public int AccelerationMinimum
        {
            get
            {
                return 200;
            }
        }
        #endregion

        #region IMotorDevice Implementation

        public ICommunicator GetCommunicator()
        {
            // There is no communicator, so callers must handle a null result.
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

        public void DefineVelocity(long velocity)
        {
            // Stored as given, with no check against VelocityMinimum or VelocityMaximum.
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

        public void MoveRelative(int length, bool isAbortMotionEnabled)
        {
            // A negative length shows in the text as, for example, "by -50 µm". Position then
            // changes by the same signed amount, so 300 plus -50 gives 250.
            RadWindow.Alert(String.Format("Move motor {0} by {1} µm", Axis, length));
            // Position is only bookkeeping. Nothing checks that the operator actually moved the
            // stage.
            Position += length;
        }

        public void MoveAbsolute(int depth, bool isAbortMotionEnabled)
        {
            RadWindow.Alert(String.Format("Move motor {0} to {1} µm depth", Axis, depth));
            // The depth is stored as given, with no angle correction, unlike
            // MoveAbsoluteWithAngle.
            Position = depth;
        }

        public void MoveAbsoluteWithAngle(int depth, int sensorAngle, bool isAbortMotionEnabled)
        {
            // Depth is divided by the cosine of the angle in degrees and truncated. For example,
            // depth 1000 at 60° gives 2000. Near 90° the result grows without bound.
            int x = (int)(depth / Math.Cos(sensorAngle * Math.PI / 180));
            RadWindow.Alert(String.Format("Move motor {0} to {1} µm depth", Axis, x));
            // The stored value is the cosine-adjusted one shown in the alert, not the depth passed
            // in.
            Position = x;
        }

        public void DefineHome()
        {
            // Only the counter is reset, and no alert is shown.
            Position = 0;
        }

        public void GoHome()
        {
            // The alert shows the current Position as the distance to home.
            RadWindow.Alert(String.Format("Move motor {0} to home position by {1} µm", Axis, Position));
            Position = 0;
        }

        public bool SendInitCommand()
        {
            // There is nothing to initialize, so this always reports success.
            return true;
        }

        public bool Disconnect()
        {
            // Stopping the timer ends the periodic PositionChanged events, but IsAlive still
            // reports true.
            StopPositionStream();
            return true;
        }

        #region Position Methods

        /// <summary>
        /// Raises PositionChanged every 500 ms with an unchanged Position. This only prompts
        /// listeners to re-read it.
        /// </summary>
        public void StartPositionStream()
        {
            _timer = new DispatcherTimer();
            _timer.Interval = TimeSpan.FromMilliseconds(_getPosFrequance);
            _timer.Tick += GetPosition;
            // Ticks run on the dispatcher thread, so PositionChanged handlers also run there.
            _timer.Start();
        }

        public void AbortMotion()
        {
        }

        public void StartFreeMove(int speed)
        {
        }

        public int ConvertFromDistanceToTime(int distance)
        {
            // A constant 1 for every distance.
            return 1;
        }

        private void StopPositionStream()
        {
            // The constructor always creates a timer, so this check only matters if construction
            // failed before the stream started.
            if (_timer != null)
            {
                _timer.Stop();
            }
        }

        private void GetPosition(object sender, EventArgs e)
        {
            if (this.PositionChanged != null)
            {
                // The event args are passed as null, so handlers must not read them. With no
                // subscribers, nothing is raised.
                this.PositionChanged(this, null);
            }
        }

        #endregion
        /// <summary>
        /// These limits and defaults are fixed values. DefineVelocity and DefineAcceleration do not
        /// enforce them.
        /// </summary>
        public int AccelerationMaximum => 100000;

        public int AccelerationDefault => 1000;
        public int VelocityMaximum => 100000;

        public int VelocityDefault => 1000;
        #region Identification

        public bool HasIdentificationLED()
        {
            // Reporting no LED is consistent with StartIdentificationBlink doing nothing.
            return false;
        }

        public void StartIdentificationBlink()
        {
        }

        #endregion
        #endregion
    }
}
