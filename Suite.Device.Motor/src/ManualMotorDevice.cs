/*
 * Models a motor axis that the user moves by hand. Each move or homing call pops up a RadWindow
 * alert telling the user what to do, then updates Position by bookkeeping alone. A DispatcherTimer
 * started in the constructor raises PositionChanged every 500 ms so listeners re-read Position,
 * and Disconnect stops that timer. Velocity and acceleration are only stored; the LED, echo and
 * abort calls do nothing; initialization and free moves throw NotSupportedException.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Suite.Device.Enums;
using Suite.Device.Motor.Enums;
using Suite.Device.Motor.Interface;
using Suite.Device.Interfaces;
using Telerik.Windows.Controls;

namespace Suite.Device.Motor
{
    public class ManualMotorDevice : IMotorDevice
    {
        /// <summary>
        /// Created by StartPositionStream on the calling thread's dispatcher, so ticks arrive only
        /// while that dispatcher pumps messages.
        /// </summary>
        private DispatcherTimer _timer;
        /// <summary>
        /// Milliseconds between PositionChanged raises.
        /// </summary>
        private int _getPosFrequance = 500;

        public ManualMotorDevice(MotorAxis axis)
        {
            IsAlive = true;
            DeviceDescription = "Manual Motor";
            ShortDescription = "Manual";
            Axis = axis;
            MotorMode = MotorMode.Manual;
            IsAxisConfigurable = false;

            // Because the stream starts here, the device must be constructed on a thread with a
            // running dispatcher for position notifications to flow.
            StartPositionStream();
        }

        public void SetLedColor(SolidColorBrush color)
        {
        }

        public string DeviceDescription { get; set; }
        public string ShortDescription { get; set; }
        public bool IsAlive { get; private set; }
        public string ConnectionPort { get; private set; }
        public bool IsAxisConfigurable { get; set; }
        public long Id { get; set; }
        public string Name { get; private set; }

        public MotorAxis Axis { get; set; }
        public bool IsVirtual { get; set; }

        public long Velocity { get; set; }
        public long Acceleration { get; set; }
        public int Position { get; set; }
        public bool IsAbortMotionEnabled { get; set; }


        public string VelocityTooltip
        {
            get { return ""; }
        }

        public string AccelerationTooltip
        {
            get { return ""; }
        }

        /// <summary>
        /// Together with AccelerationMaximum and AccelerationDefault this gives a range of 200 to
        /// 100000 with 1000 as the default; velocity uses the same three numbers.
        /// </summary>
        public int AccelerationMinimum
        {
            get { return 200; }
        }

        public int VelocityMinimum
        {
            get { return 200; }
        }

        public event EventHandler MotionStarted;
        public event EventHandler MotionStopped;
        public event EventHandler PositionChanged;
        public event EventHandler UpdateTargetPosition;
        public event EventHandler MotorChannelLedColorChanged;
        public event EventHandler EmergencyStop;
        public SolidColorBrush MotorLed
        {
            // Returns a new black brush on each read and discards any assigned value, so two reads
            // never give the same instance.
            get { return new SolidColorBrush(Color.FromRgb(0, 0, 0)); }
            set { }
        }

        public string VelocityText { get { return "Velocity"; } }
        public string AccelerationText { get { return "Acceleration"; } }
        public MotorMode MotorMode { get; set; }

        /// <summary>
        /// A manual motor has no serial link, so callers of GetCommunicator get null.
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


        public void MoveRelative(int length, bool isAbortMotionEnabled)
        {
            // The alert shows only the requested amount, and isAbortMotionEnabled is ignored.
            // Example: Position 100 and length -30 leave Position at 70.
            RadWindow.Alert(string.Format("Move motor {0} by {1} µm", Axis, length));
            Position = Position + length;
        }

        public void MoveAbsolute(int depth, bool isAbortMotionEnabled)
        {
            RadWindow.Alert(string.Format("Move motor {0} to {1} µm depth", Axis, depth));
            Position = depth;
        }

        public void MoveAbsoluteWithAngle(int depth, int sensorAngle, bool isAbortMotionEnabled)
        {
            // Converts vertical depth to travel along an axis tilted by sensorAngle degrees: depth
            // 1000 at 60° gives 1000 / 0.5 = 2000. The cast truncates any fraction toward zero.
            int newTargetRaw = (int)(depth / Math.Cos(sensorAngle * Math.PI / 180.0));
            RadWindow.Alert(string.Format("Move motor {0} to {1} µm depth", Axis, newTargetRaw));
            Position = newTargetRaw;
        }

        public void DefineHome()
        {
            // Declares the current hand-set spot as zero, without any alert.
            Position = 0;
        }

        public void GoHome()
        {
            // The alert reports the current Position as the distance back to home, before Position
            // is reset.
            RadWindow.Alert(string.Format("Move motor {0} to home position by {1} µm", Axis, Position));
            Position = 0;
        }

        public bool SendInitCommand()
        {
            // A manual motor has no controller to initialize.
            throw new System.NotSupportedException();
        }

        public bool Disconnect()
        {
            // Always reports success; stopping the position timer is all it does.
            StopPositionStream();
            return true;
        }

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
            throw new System.NotSupportedException();
        }

        public int ConvertFromDistanceToTime(int distance)
        {
           // Fixed value of 1 regardless of distance.
           return 1;
        }

        private void StopPositionStream()
        {
            if (_timer != null)
            {
                _timer.Stop();
            }
        }

        private void GetPosition(object sender, EventArgs e)
        {
            // Raises the event with null EventArgs, so handlers must read the new Position from
            // the sender and not from the arguments.
            if (PositionChanged != null)
            {
                PositionChanged(this, null);
            }
        }

        public int AccelerationMaximum
        {
            get
            {
                return 100000;
            }
        }

        public int AccelerationDefault
        {
            get
            {
                return 1000;
            }
        }

        public int VelocityMaximum
        {
            get
            {
                return 100000;
            }
        }

        public int VelocityDefault
        {
            get
            {
                return 1000;
            }
        }

        public bool HasIdentificationLED()
        {
            return false;
        }

        public void StartIdentificationBlink()
        {
            // Do nothing because there is no LED for this motor
        }
    }
}
