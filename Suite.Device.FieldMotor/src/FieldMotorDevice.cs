using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using log4net;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Device.Motor;
using Suite.Device.Motor.Enums;
using Suite.Device.Motor.Interface;
using TelvaLio.Services.Motor;
using Telerik.Windows.Controls;

namespace Suite.Device.FieldMotor
{
    /// <summary>
    /// Representation of a field motor device.
    /// </summary>
    public class FieldMotorDevice : IMotorDevice, ICOMDevice
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly IMotorRecord _fieldMotor;
        private readonly PollClient _pollClient;
        private readonly System.Windows.Threading.Dispatcher _mainDispatcher;
        private readonly Client _client;
        private bool _hasFieldMotorBeenStopped;

        /// <summary>
        /// Every move uses this fixed speed. Velocity, DefineVelocity and the velocity limits do
        /// not change it.
        /// </summary>
        private readonly int _speed = 1000;

        /// <summary>
        /// Initializes a new instance of the <see cref="FieldMotorDevice"/> class.
        /// </summary>
        /// <param name="mainDispatcher"></param>
        /// <param name="ipAddress"></param>
        /// <param name="fieldMotor"></param>
        /// <param name="client"></param>
        /// <param name="serialNumber"></param>
        public FieldMotorDevice(System.Windows.Threading.Dispatcher mainDispatcher, string ipAddress, IMotorRecord fieldMotor, Client client, string serialNumber)
        {
            // Any exception is logged and swallowed, so the caller always gets an instance. It may
            // lack _pollClient or the descriptions if the failure came before they were set.
            try
            {
                // This changes the culture of the calling thread, not just this object. When built
                // inside FindDevices, that is a parallel worker thread.
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;

                MotorMode = MotorMode.FieldMultimeterMotor;
                _mainDispatcher = mainDispatcher;
                _client = client;
                IpAddress = ipAddress;

                // With a null record or client, _pollClient stays null and Position stays 0.
                // StartPositionStream tests the same condition and Disconnect tests _pollClient,
                // so neither touches a null poll client.
                if (fieldMotor != null && client != null)
                {
                    _fieldMotor = fieldMotor;
                    ConnectionPort = _fieldMotor.Label;
                    _pollClient = new PollClient(fieldMotor, client);

                    // The position is read once so Position holds a value before polling starts. A
                    // service error here shows the dialog during construction.
                    Position = GetCurrentPosition();

                    if (PositionChanged != null)
                    {
                        PositionChanged(this, null);
                    }
                }

                DeviceDescription = "Field Motor " + serialNumber;
                ShortDescription = "Field";
            }
            catch (Exception e)
            {
                Log.Warn("Failed to initialize Field Motor", e);
            }
        }

        /// <summary>
        /// A motor stored with an experiment: connects to the motor service of the host that
        /// ipAddress names and drives the first motor it lists. An empty or unreachable host gives
        /// a device without a motor.
        /// </summary>
        /// <param name="mainDispatcher"></param>
        /// <param name="ipAddress"></param>
        public FieldMotorDevice(System.Windows.Threading.Dispatcher mainDispatcher, string ipAddress)
            : this(mainDispatcher, ipAddress, ConnectFirstMotor(ipAddress, out var client, out var serialNumber), client, serialNumber)
        {
        }

        private static IMotorRecord ConnectFirstMotor(string ipAddress, out Client client, out string serialNumber)
        {
            client = null;
            serialNumber = string.Empty;
            if (string.IsNullOrEmpty(ipAddress))
            {
                return null;
            }

            try
            {
                var transport = TelvaLio.Services.TransportFactories.CreateForHttp(ipAddress);
                var motorService = new Client(transport);
                motorService.Connect();
                var productInfoService = new TelvaLio.Services.ProductInfo.Client(transport);
                productInfoService.Connect();
                serialNumber = productInfoService.GetHWInfo().Serial;
                var motor = motorService.List().FirstOrDefault();
                client = motorService;
                return motor;
            }
            catch (TelvaLio.Services.ServiceException serviceException)
            {
                Log.Warn("Failed to connect to the Field Motor at " + ipAddress, serviceException);
                return null;
            }
        }

        /// <summary>
        /// Set color on the motor's LED.
        /// </summary>
        /// <param name="color"></param>
        public void SetLedColor(SolidColorBrush color)
        {
        }

        /// <summary>
        /// Convert distance to move the motor to to a certain time for the motor to reach its destination.
        /// </summary>
        /// <param name="distance"></param>
        /// <returns></returns>
        public int ConvertFromDistanceToTime(int distance)
        {
            return 1;
        }

        /// <summary>
        /// Initialize the motor.
        /// </summary>
        /// <returns></returns>
        public bool SendInitCommand()
        {
            return true;
        }

        public bool Disconnect()
        {
            if (_pollClient != null)
            {
                // Stop joins the poll thread, so no status callback runs after this returns. A
                // call from inside a StatusChanged handler is refused by Stop and only logged.
                _pollClient.StatusChanged -= PollClientStatusChanged;
                _pollClient.Stop();
            }

            return true;
        }

        /// <summary>
        /// Get the motor communicator.
        /// </summary>
        /// <returns></returns>
        public ICommunicator GetCommunicator()
        {
            return new Communicator(string.Empty);
        }

        /// <summary>
        /// Turns device echo on.
        /// </summary>
        public void EchoOn()
        {
        }

        /// <summary>
        /// Turns device echo off.
        /// </summary>
        public void EchoOff()
        {
        }

        /// <summary>
        /// Gets the velocity of the motor.
        /// </summary>
        /// <returns></returns>
        public long GetVelocity()
        {
            return 0;
        }

        /// <summary>
        /// Set velocity to the motor.
        /// </summary>
        /// <param name="velocity"></param>
        public void DefineVelocity(long velocity)
        {
        }

        /// <summary>
        /// Gets the acceleration of the motor.
        /// </summary>
        /// <returns></returns>
        public long GetAcceleration()
        {
            return 0;
        }

        /// <summary>
        /// Set acceleration to the motor.
        /// </summary>
        /// <param name="acceleration"></param>
        public void DefineAcceleration(long acceleration)
        {
        }

        /// <summary>
        /// Move the motor to a certain distance relative its home position.
        /// </summary>
        /// <param name="length"></param>
        /// <param name="isAbortMotionEnabled"></param>
        public void MoveRelative(int length, bool isAbortMotionEnabled)
        {
            try
            {
                IsAbortMotionEnabled = isAbortMotionEnabled;
                // length is in thousandths of the client's position unit, so 2500 becomes 2.5.
                // MotionStarted and the flag reset follow only a successful MoveBy; a
                // ServiceException skips both.
                var position = length / 1000.0;
                lock (_pollClient)
                {
                    _client.MoveBy(_fieldMotor, _speed, position);
                    _hasFieldMotorBeenStopped = false;
                }

                if (MotionStarted != null)
                {
                    MotionStarted(this, null);
                }
            }
            catch (TelvaLio.Services.ServiceException serviceException)
            {
                Log.Error("A motor communication error has occured", serviceException);
                ShowError();
            }
        }

        /// <summary>
        /// Move the motor to a certain position from home.
        /// </summary>
        /// <param name="depth"></param>
        /// <param name="isAbortMotionEnabled"></param>
        public void MoveAbsolute(int depth, bool isAbortMotionEnabled)
        {
            try
            {
                IsAbortMotionEnabled = isAbortMotionEnabled;
                var position = depth / 1000.0;
                lock (_pollClient)
                {
                    _client.MoveTo(_fieldMotor, _speed, position);
                    _hasFieldMotorBeenStopped = false;
                }

                if (MotionStarted != null)
                {
                    MotionStarted(this, null);
                }
            }
            catch (TelvaLio.Services.ServiceException serviceException)
            {
                Log.Error("A motor communication error has occured", serviceException);
                ShowError();
            }
        }

        /// <summary>
        /// Move the motor to a certain position with a certain angle.
        /// </summary>
        /// <param name="depth"></param>
        /// <param name="sensorAngle"></param>
        /// <param name="isAbortMotionEnabled"></param>
        public void MoveAbsoluteWithAngle(int depth, int sensorAngle, bool isAbortMotionEnabled)
        {
            try
            {
                IsAbortMotionEnabled = isAbortMotionEnabled;
                var position = depth / 1000.0;
                // The constant is pi/180, so sensorAngle is in degrees. Dividing by the cosine
                // gives a target whose projection at that angle equals depth. Example: depth 5000
                // at 60 degrees gives 5.0 / 0.5 = 10.0. At 0 degrees this matches MoveAbsolute.
                // Near 90 degrees the cosine approaches zero and the target grows without bound.
                lock (_pollClient)
                {
                    _client.MoveTo(_fieldMotor, _speed, position / Math.Cos((sensorAngle * 0.017453292519943295)));
                    _hasFieldMotorBeenStopped = false;
                }

                if (MotionStarted != null)
                {
                    MotionStarted(this, null);
                }
            }
            catch (TelvaLio.Services.ServiceException serviceException)
            {
                Log.Error("A motor communication error has occured", serviceException);
                ShowError();
            }
        }

        /// <summary>
        /// Set current position of the motor to its relative home position.
        /// </summary>
        public void DefineHome()
        {
            try
            {
                // The device's current position is set to zero and then read back, so Position
                // shows what the device reports.
                _client.SetPosition(_fieldMotor, 0);
                Position = GetCurrentPosition();

                if (PositionChanged != null)
                {
                    PositionChanged(this, null);
                }
            }
            catch (TelvaLio.Services.ServiceException serviceException)
            {
                Log.Error("A motor communication error has occured", serviceException);
                ShowError();
            }
        }

        /// <summary>
        /// Move the motor to its home position.
        /// </summary>
        public void GoHome()
        {
            // This counts as a move with abort enabled. It raises MotionStarted and re-arms the
            // idle notification.
            MoveAbsolute(0, true);
        }

        /// <summary>
        /// Start the field motor's position stream.
        /// </summary>
        public void StartPositionStream()
        {
            if (_fieldMotor != null && _client != null)
            {
                // Each call adds another subscription, but Start only creates the thread once.
                // Calling this twice without Disconnect runs the handler twice per poll.
                _pollClient.StatusChanged += PollClientStatusChanged;
                _pollClient.Start();
            }
        }

        /// <summary>
        /// Stop the motor.
        /// </summary>
        public void AbortMotion()
        {
            try
            {
                // MotionStopped is raised here directly, on the calling thread.
                _client.Stop(_fieldMotor);
                if (MotionStopped != null)
                {
                    MotionStopped(this, null);
                }
            }
            catch (TelvaLio.Services.ServiceException serviceException)
            {
                Log.Error("A motor communication error has occured", serviceException);
                ShowError();
            }
        }

        /// <summary>
        /// Start to move the motor with a certain speed in one direction.
        /// </summary>
        /// <param name="speed"></param>
        public void StartFreeMove(int speed)
        {
            // This uses the given speed rather than _speed. It raises no MotionStarted, leaves the
            // idle flag unchanged, and lets a ServiceException reach the caller.
            _client.Start(_fieldMotor, speed);
        }

        /// <summary>
        /// Stop the motor - called when the field motor reports to be stopped.
        /// </summary>
        public void DoAbortMotion()
        {
            // Off the dispatcher thread, BeginInvoke queues this same method on the dispatcher,
            // where CheckAccess is true, so the event is raised once there. The poll thread does
            // not wait for it.
            if (_mainDispatcher.CheckAccess())
            {
                // We're on the main thread already, no need to do dispatch
                if (MotionStopped != null)
                {
                    MotionStopped(this, null);
                }
            }
            else
            {
                // We're not on the main thread, we need to dispatch
                _mainDispatcher.BeginInvoke(new Action(DoAbortMotion));
            }
        }

        /// <summary>
        /// Gets the velocity tooltip of the motor.
        /// </summary>
        public string VelocityTooltip { get { return ""; } }

        /// <summary>
        /// Gets the acceleration tooltip of the motor.
        /// </summary>
        public string AccelerationTooltip { get { return ""; } }

        /// <summary>
        /// Gets the velocity text of the motor.
        /// </summary>
        public string VelocityText { get { return "Velocity"; } }

        /// <summary>
        /// Gets the acceleration text of the motor.
        /// </summary>
        public string AccelerationText { get { return "Acceleration"; } }

        /// <summary>
        /// <para>True if the motor has an identification LED.</para>
        /// False if the motor doesn't have an identification LED.
        /// </summary>
        /// <returns></returns>
        public bool HasIdentificationLED()
        {
            return false;
        }

        /// <summary>
        /// Start an identification blink of the motor.
        /// </summary>
        public void StartIdentificationBlink()
        {
            // This has been intentionally left empty.
        }

        /// <summary>
        /// Event delegate for status change of the motor.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void PollClientStatusChanged(object sender, StatusChangedEventArgs eventArgs)
        {
            // This runs on the poll thread, so Position is set and PositionChanged is raised
            // there. Only MotionStopped is moved to the dispatcher thread, through DoAbortMotion.
            Position = eventArgs.CurrentPosition;

            // MotionStopped is raised once per move. The flag is cleared after each successful
            // move command and set on the first idle status after it. Since it starts false, the
            // first idle poll after the stream starts also raises MotionStopped. AbortMotion
            // leaves the flag as it is, so a later idle poll can raise MotionStopped again.
            if (eventArgs.CurrentStatus.Type == MotorStatusType.Stopped && _hasFieldMotorBeenStopped == false)
            {
                _hasFieldMotorBeenStopped = true;
                DoAbortMotion();
            }

            PositionChanged?.Invoke(this, null);
        }

        /// <summary>
        /// Get current position of the motor.
        /// </summary>
        /// <returns></returns>
        private int GetCurrentPosition()
        {
            var pos = 0;
            try
            {
                // The device position is scaled by 1000 and truncated toward zero. Polled
                // positions are rounded instead, so the two paths can differ by one: 1.2346 gives
                // 1234 here but 1235 from a poll. On a service error the dialog is shown and 0 is
                // returned, the same value as a real zero position.
                pos = (int)(_client.GetMotorStatus(_fieldMotor).Position * 1000);
            }
            catch (TelvaLio.Services.ServiceException serviceException)
            {
                Log.Error("A motor communication error has occured", serviceException);
                ShowError();
            }
            return pos;
        }

        private void ShowError()
        {
            var dispatcher = Application.Current.Dispatcher;
            if (!dispatcher.CheckAccess())
            {
                dispatcher.BeginInvoke(new Action(ShowError));
                return;
            }

            var parameters = new DialogParameters
            {
                Content = "A communication error has occured",
                Header = "Communication error",
                Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive)
            };

            RadWindow.Alert(parameters);
        }

        /// <summary>
        /// Gets minimum value of the motor's acceleration.
        /// </summary>
        public int AccelerationMinimum
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Gets minimum value of the motor's velocity.
        /// </summary>
        public int VelocityMinimum
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Gets maximum value of the motor's acceleration.
        /// </summary>
        public int AccelerationMaximum
        {
            get
            {
                return 100000;
            }
        }

        /// <summary>
        /// Gets default acceleration of the motor.
        /// </summary>
        public int AccelerationDefault
        {
            get { return 1000; }
        }

        /// <summary>
        /// Gets maximum value of the motor's velocity.
        /// </summary>
        public int VelocityMaximum
        {
            get
            {
                return 100000;
            }
        }

        /// <summary>
        /// Gets default velocity of the motor.
        /// </summary>
        public int VelocityDefault
        {
            get { return 1000; }
        }

        /// <summary>
        /// Get/Set color of the LED on the motor.
        /// </summary>
        public SolidColorBrush MotorLed
        {
            get
            {
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 0, 0));
            }

            set
            {
                // This has been intentionally left empty.
            }
        }

        /// <summary>
        /// Event handler for start motion of the motor.
        /// </summary>
        public event EventHandler MotionStarted;

        /// <summary>
        /// Event handler for stop motion of the motor.
        /// </summary>
        public event EventHandler MotionStopped;

        /// <summary>
        /// Event handler for changed position of the motor.
        /// </summary>
        public event EventHandler PositionChanged;

        /// <summary>
        /// Event handler for changed color of the motor's channel LED.
        /// </summary>
        public event EventHandler MotorChannelLedColorChanged;

        /// <summary>
        /// Event handler for emergency stop of the motor.
        /// </summary>
        public event EventHandler EmergencyStop;

        /// <summary>
        /// Gets or sets id of the motor.
        /// </summary>
        public long Id
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets abort motion boolean of the motor.
        /// </summary>
        public bool IsAbortMotionEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the name of the motor.
        /// </summary>
        public string Name { get { return "Motor " + Axis; } }

        /// <summary>
        /// Gets or sets the motor axis.
        /// </summary>
        public MotorAxis Axis
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets device description of the motor.
        /// </summary>
        public string DeviceDescription
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets short description of the motor.
        /// </summary>
        public string ShortDescription
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the velocity of the motor.
        /// </summary>
        public long Velocity
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the acceleration of the motor.
        /// </summary>
        public long Acceleration
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the position of the motor.
        /// </summary>
        public int Position
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the motor mode of the motor.
        /// </summary>
        public MotorMode MotorMode
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets whether or not the motor is alive.
        /// </summary>
        public bool IsAlive
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the connection port of the motor.
        /// </summary>
        public string ConnectionPort { get; private set; }

        public string IpAddress { get; set; }
    }
}
