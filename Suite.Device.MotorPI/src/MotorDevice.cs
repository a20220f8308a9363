/*
 * Drives one motor axis of a MOTCON controller through a serial communicator that several axis
 * objects can share. Each operation asks MotorCommand for a command string and sends it with
 * ExecuteCommand and a timeout in milliseconds. Values in the public API are divided by 1000
 * before sending, and numbers read back after '=' in replies are multiplied by 1000.
 * CheckIfAxisExists has to run first: it reads the stage assignment, records the controller ID,
 * the controller's axis name and the serial number, then sets defaults and modes and reads the
 * maxima. Position and moving state come from communicator events once StartPositionStream has
 * subscribed, and a new move is refused while a move is in progress.
 */
using log4net;
using Suite.Device.Enums;
using Suite.Device.Motor.Enums;
using static Suite.Device.Motor.Events.EventHandlers;
using Suite.Device.Motor.Interface;
using Suite.Utilities;
using System;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Windows.Media;
using Suite.Device.Interfaces;
using Suite.Device.Motor.Events;

namespace Suite.Device.MotorPI
{
    public class MotorDevice : IMotorDevice
    {
        #region Properties - DEVICE FIELDS

        /// <summary>
        /// Null when the first constructor gets a null or empty port name; most command methods
        /// check for null and then do nothing.
        /// </summary>
        private readonly IMotorCommunicator _communicator;
        private string device_string;
        private int accelerationMaximum;
        /// <summary>
        /// Backing field for VelocityMaximum, filled by GetMaximumVelocity from the controller's
        /// reply.
        /// </summary>
        public int velocityMaximum;
        /// <summary>
        /// Set inside the blink thread and cleared in its finally block; StartIdentificationBlink
        /// checks it so that a call made while a blink is running starts nothing.
        /// </summary>
        private bool identificationInProgress;
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #region Properties - IMOTORDEVICE INTERFACE

        // Defined in Hardware Manager
        private MotorAxis _axis;
        public MotorAxis Axis
        {
            get { return _axis; }
            // Every set, including the one in the second constructor, starts a save. At
            // construction SerialNumber is still null, so SaveAxisToDeviceMemory returns false at
            // its serial-number check.
            set
            {
                _axis = value;
                Log.Info(DeviceDescription + " (" + PortName + ") Set Axis to: " + _axis.ToString());

                // The save runs on its own thread, so the setter returns without waiting for the
                // write, the reboot and the re-read. Exceptions are only logged and never reach
                // the caller.
                var SaveAxisThread = new Thread(() =>
                {
                    try
                    {
                        SaveAxisToDeviceMemory();
                    }
                    catch (Exception e)
                    {
                        Log.Error(e.ToString());
                    }
                });
                SaveAxisThread.Start();
            }
        }

        private long _velocity;
        public long Velocity
        {
            get { return _velocity; }
            // DefineVelocity sends a command only when the value differs from the cached
            // _velocity, and it updates the cache itself; this assignment repeats that update.
            set
            {
                DefineVelocity(value);
                _velocity = value;
            }
        }

        private long _acceleration;
        public long Acceleration
        {
            get { return _acceleration; }
            // DefineAcceleration reaches ForceAcceleration only when a communicator exists, and
            // ForceAcceleration sends only when the value differs from the cached _acceleration.
            set
            {
                DefineAcceleration(value);
                _acceleration = value;
            }
        }

        /// <summary>
        /// Updated from streamed position events for this axis. MoveAbsolute, MoveAbsoluteWithAngle
        /// and GoHome calculate their relative moves from this value.
        /// </summary>
        private int _position;
        public int Position
        {
            get { return _position; }
            set { _position = value; }
        }

        public bool IsAbortMotionEnabled { get; set; }

        public MotorMode MotorMode { get; set; }
        public string SerialNumber { get; set; }

        public event EventHandler MotionStarted;

        public event EventHandler MotionStopped;

        public event EventHandler PositionChanged;

        public event EventHandler MotorChannelLedColorChanged;

        public event EventHandler EmergencyStop;

        #endregion

        #region Properties - IDEVICE INTERFACE

        private string PortName { get; set; }

        /// <summary>
        /// Stays -1 until CheckIfAxisExists parses the controller ID from the stage-assignment
        /// reply.
        /// </summary>
        private int ID_Motor = -1;
        /// <summary>
        /// The axis name last read from or written to the controller. SaveAxisToDeviceMemory and
        /// CheckIfAxisExists compare it with Axis.ToString().
        /// </summary>
        private string MOTCON_axis { get; set; }

        public long Id { get; set; }

        public string DeviceDescription { get; set; }

        public string ShortDescription { get; set; }
        public string Name
        {
            get { return "Motor " + Axis; }
        }

        public SolidColorBrush MotorLed
        {
            // Returns a new brush of RGB(1,1,1) on each get and ignores sets.
            get { return new SolidColorBrush((Color.FromRgb(1, 1, 1))); }
            set { }
        }

        public void SetLedColor(SolidColorBrush color)
        {
        }

        public bool SendInitCommand()
        {
            return true;
        }

        public bool IsAxisConfigurable { get; set; }
        #endregion

        /// <summary>
        /// Set by the move methods before their command is sent. Only a status event for this axis
        /// that reports no motion clears it, so without StartPositionStream every move after the
        /// first is refused.
        /// </summary>
        private bool _isMoving;
        #region Construction and Destruction

        public MotorDevice(string portName)
        {
            // Only sets mode, port name and descriptions. With a null or empty port name no
            // communicator is created, and the null-checked commands then do nothing.
            Init(portName);
            if (!string.IsNullOrEmpty(PortName))
            {
                _communicator = new Communicator(PortName);
            }
            // PositionChanged always has at least this no-op subscriber.
            PositionChanged += (e, l) => { };
        }

        private void Init(string portName)
        {
            MotorMode = MotorMode.Controller;
            PortName = portName;

            DeviceDescription = "Lab Motor (MOTCON)";
            ShortDescription = "Lab Motor (MOTCON)";
        }

        public MotorDevice(ICommunicator communicator, MotorAxis axis)
        {
            // The communicator must implement IMotorCommunicator, otherwise this cast throws
            // InvalidCastException. Setting Axis below starts the background save described on the
            // Axis setter.
            _communicator = (IMotorCommunicator)communicator;
            Init(_communicator.PortName);
            Axis = axis;
        }

        ~MotorDevice()
        {
        }

        /// <summary>
        /// Returns false for the early skips: a bad serial number, an unchanged axis, or VZ or
        /// None, and after an exception. The steps run in this order: write the
        /// axis, reboot, re-read the configuration, then reset acceleration and velocity to 1000.
        /// </summary>
        public bool SaveAxisToDeviceMemory()
        {
            try
            {
                if (SerialNumber == null || SerialNumber == "" || SerialNumber.Length != 6)
                {
                    Log.Error(String.Format("{0}: Could not save axis due to invalid Serial number: {1}", DeviceDescription, SerialNumber));
                    return false;
                }

                // Example: when Axis is X and the controller last reported "X", nothing is written
                // and the method returns false.
                string s = this.Axis.ToString().Trim();
                if (s == MOTCON_axis)
                {
                    return false;  // Redundant command
                }

                if (this.Axis == MotorAxis.Disabled || this.Axis == MotorAxis.Unknown)
                {
                    return false;   // not supported by MOTCON
                }

                string cmd = MotorCommand.DefineMotorAxisInMemory(ID_Motor, this.Axis,SerialNumber);
                Log.Info(string.Format("Changing ({2}) axis configuration from {0} to {1}", MOTCON_axis, this.Axis.ToString(), DeviceDescription));
                
                // MOTCON_axis is updated right after the write, so a second set to the same axis
                // is skipped at the check above.
                _communicator.ExecuteCommand(cmd, 400);
                MOTCON_axis = this.Axis.ToString();

                Log.Info(string.Format("Rebooting ({0})", DeviceDescription));
                cmd = MotorCommand.RebootCommand();
                _communicator.ExecuteCommand(cmd, 1000);

                Log.Info(string.Format("Re-init'ing ({0})", DeviceDescription));
                // Because MOTCON_axis now equals Axis, the re-read passes its axis check and runs
                // the full default, mode and maximum setup again.
                CheckIfAxisExists(this.ID_Motor);

                int acc = 1000;
                Log.Info(string.Format("Re-setting ({3}) acc:{0} / dec:{1} / vel:{2}", acc, acc, acc, DeviceDescription));
                // ForceAcceleration sends only when 1000 differs from the cached acceleration,
                // while ForceVelocity always sends. Both update the caches, so the property sets
                // that follow compare 1000 with 1000 and send nothing more.
                ForceAcceleration(acc);
                ForceVelocity(acc);
                Velocity = acc;
                Acceleration = acc;
            }
            catch(Exception e)
            {
                Log.Error(e);
                return false;
            }
            return true;
        }

        public int ConvertFromDistanceToTime(int distance)
        {
            // A linear mapping. Example: distance 1000 gives 3.7820274 × 1000 + 984.30958904 =
            // 4766.337, which Convert.ToInt32 rounds to 4766.
            const double rate = 3.7820274;
            const double b = 984.30958904;

            return Convert.ToInt32((rate * distance) + b);
        }

        #endregion

        #region IMotorDevice Implementation

        #region Position Methods

        const int TICK_COUNT_TO_MICRO_METER_FACTOR = 2;

        public void StartPositionStream()
        {
            // Nothing happens unless the communicator reports a connection. Both handlers ignore
            // events for other axes, because one communicator can serve several MotorDevice
            // objects on the same port.
            if (_communicator.IsConnected)
            {
                _communicator.StartStreaming(Axis);
                _communicator.PositionChanged += CommunicatorOnPositionChanged;
                _communicator.StatusChanged += CommunicatorOnStatusChanged;
            }
        }

        private void CommunicatorOnPositionChanged(object sender, Suite.Device.Motor.Events.MotorEventArgs eventArgs)
        {
            if (eventArgs.Axis == Axis)
            {
                Position = eventArgs.Position;
                PositionChanged?.Invoke(this, null);
            }
        }

        private void CommunicatorOnStatusChanged(object sender, Suite.Device.Motor.Events.MotorEventArgs eventArgs)
        {
            if (eventArgs.Axis == Axis)
            {
                // MotionStarted or MotionStopped is raised on each status event for this axis, not
                // only when the moving state changes.
                if (eventArgs.IsMoving)
                {
                    _isMoving = eventArgs.IsMoving;
                    MotionStarted?.Invoke(this, null);
                }
                else
                {
                    _isMoving = eventArgs.IsMoving;
                    MotionStopped?.Invoke(this, null);
                }
            }
        }

        private void StopPositionStream()
        {
            // Stops streaming for this axis and removes the position handler.
            _communicator.StopStreaming(Axis);
            _communicator.PositionChanged -= CommunicatorOnPositionChanged;
        }

        private MotorAxis GetAxis()
        {
            MotorAxis motorAxis = MotorAxis.Unknown;
            if (_communicator != null)
            {
                // Prefixes the query with this axis's board address. The first character of the
                // reply is parsed as a MotorAxis name, ignoring case.
                string getBoardAddress = SelectBoardAddressCmd + " " + MotorCommand.TellBoardAddress();
                string result = _communicator.ExecuteCommand(getBoardAddress, DEFAULT_INIT_COMMAND_TIMOUT);

                if (!string.IsNullOrEmpty(result))
                {
                    Enum.TryParse(result[0].ToString(CultureInfo.InvariantCulture),
                        true, out motorAxis);
                }
            }

            return motorAxis;
        }


        public bool IsAlive
        {
            get
            {
                bool isAlive = false;

                // Returns false without sending anything when the port is not open. When it is
                // open, a missing reply or a reply that MotorCommand does not accept as a
                // move-status reply for this axis disconnects the device.
                if (_communicator.IsPortOpen)
                {
                    string cmd = String.Format("{0} {1}", SelectBoardAddressCmd,
                        MotorCommand.MoveStatus());

                    string response = _communicator.ExecuteCommand(cmd,DEFAULT_INIT_COMMAND_TIMOUT);

                    if (!string.IsNullOrEmpty(response) && MotorCommand.IsMoveStatusResponse(response, Axis))   // Cmd: 0 MS    Response: 0 MS =0
                    {
                        isAlive = true;
                    }
                    else
                    {
                        Disconnect();
                    }
                }

                return isAlive;
            }

        }

        public bool Disconnect()
        {
            if (_communicator != null)
            {
                // The communicator can be shared with other axes found on the same port by the
                // enumerator, so disconnecting it also ends their connection. The method returns
                // true in every case.
                StopPositionStream();
                _communicator.Disconnect();
            }
            return true;
        }
        public string ConnectionPort { get { return PortName; } }

        public ICommunicator GetCommunicator()
        {
            return _communicator;
        }

        #endregion

        #region Motor Commands
        public void EchoOn()
        {
            if (_communicator != null)
            {
                string responseTru = SelectBoardAddressCmd + " " + MotorCommand.EchoOn();
                _communicator.ExecuteCommand(responseTru, -1); //infinity timeout

            }
        }

        public void EchoOff()
        {
            if (_communicator != null)
            {
                string response = SelectBoardAddressCmd + " " + MotorCommand.EchoOff();
                _communicator.ExecuteCommand(response, -1); //infinity timeout
            }
        }

        public long GetVelocity()
        {
            int velocityFromDevice = 0;
            if (this._communicator != null)
            {
                string response = MotorCommand.GetVelocity();
                string result  = _communicator.ExecuteCommand(response, 800);
                // Parses exactly the six characters after '=' as an invariant-culture number and
                // multiplies by 1000. Example: text after '=' starting "0.5000" gives 500. Returns
                // 0 when there is no '=' past the first character or no communicator.
                var equallyIndex = result.IndexOf('=');
                if (equallyIndex > 0)
                {
                    velocityFromDevice =(int)( double.Parse(result.Substring(equallyIndex+1, 6), CultureInfo.InvariantCulture) * 1000);
                }
            }
            return velocityFromDevice;
        }

        public void DefineVelocity(long velocity)
        {
            // Example: calling with 1000 twice sends one command, because the first call updates
            // _velocity in ForceVelocity.
            if (velocity != _velocity)
            {
                ForceVelocity(velocity);
            }
        }

        private void ForceVelocity(long velocity)
        {
            if (_communicator != null)
            {
                // Example: 1500 becomes 1.5 in the command.
                double vel_mm = Convert.ToDouble(velocity) / 1000;
                String response = MotorCommand.DefineVelocity(vel_mm);
                string result1 = _communicator.ExecuteCommand(response, DEFAULT_INIT_COMMAND_TIMOUT);

            }
            // The cache is updated even when there is no communicator, so a later call with the
            // same value sends nothing.
            _velocity = velocity;
            string description = DeviceDescription + " (" + PortName + ") Define velocity: " + Velocity.ToString(); Log.Info(description);
        }

        public void GetMaximumVelocity()
        {
            if (_communicator != null)
            {
                string response = MotorCommand.GetMaximumVelocity();
                string result = _communicator.ExecuteCommand(response, 1000);

                // Takes everything after the first '='. Without an '=', IndexOf returns -1, so the
                // start is 0 and the length is the whole reply, and the whole text is parsed.
                // Example: "2.5" gives VelocityMaximum 2500, which VelocityTooltip shows.
                int iposEquals = result.IndexOf("=") + 1;
                int distanceFromEqunals = result.Length - result.IndexOf("=") - 1;

                string valRxString = result.Substring(iposEquals, distanceFromEqunals);
                VelocityMaximum = (int)((Convert.ToDouble(valRxString, CultureInfo.InvariantCulture) * 1000));
                string description = DeviceDescription + " (" + PortName + ") Max.velocity: " + VelocityMaximum.ToString(); Log.Info(description);

            }
        }

        public void GetMaximumAcceleration()
        {
            if (_communicator != null)
            {
                string response = MotorCommand.GetMaximumAcceleration();
                string result = _communicator.ExecuteCommand(response, 1000);

                int iposEquals = result.IndexOf("=") + 1;
                int distanceFromEqunals = result.Length - result.IndexOf("=") - 1;

                string valRxString = result.Substring(iposEquals, distanceFromEqunals);
                // Parsed the same way as the maximum velocity. The value is shown as the upper
                // bound in AccelerationTooltip.
                AccelerationMaximum = (int)(Convert.ToDouble(valRxString, CultureInfo.InvariantCulture) * 1000);
                string description = DeviceDescription + " (" + PortName + ") Max.acceleration: " + AccelerationMaximum.ToString(); Log.Info(description);

            }
        }

        public void GetMaximumDeceleration()
        {
            if (_communicator != null)
            {
                string response = MotorCommand.GetMaximumDeceleration();
                string result = _communicator.ExecuteCommand(response, 2000);

                var iposEquals = result.IndexOf("=") + 1;
                var distanceFromEqunals = result.Length - result.IndexOf("=") - 1;

                var valRxString = result.Substring(iposEquals, distanceFromEqunals);
                // Same parse as the other maxima but with a 2000 ms timeout. The result goes to
                // the private DecelerationMaximum.
                DecelerationMaximum = (int)(Convert.ToDouble(valRxString, CultureInfo.InvariantCulture)*1000);
            }
        }

        private string SelectBoardAddressCmd
        {
            // Uses the integer value of the Axis enum as the board address. Only GetAxis, IsAlive,
            // EchoOn and EchoOff prefix their commands with it; the other commands are sent
            // without a board address.
            get { return MotorCommand.SelectBoardAddress((int)Axis); }
        }

        private string SelectAllBoardsAddressCmd
        {
            get { return MotorCommand.SelectAllBoards(); }
        }

        public long SetServoMode(bool on)
        {
            if (_communicator != null)
            {
                string response = MotorCommand.SetServoMode(on);
                _communicator.ExecuteCommand(response, 2000);
            }
            // Always returns 0, whether or not a command was sent.
            return 0;
        }

        /// <summary>
        /// Sets the closed-loop control mode to prime mode.
        /// </summary>
        /// <returns></returns>
        public long SetLoopControlMode()
        {
            if (_communicator != null)
            {
                string response = MotorCommand.SetClosedLoopControlMode();
                _communicator.ExecuteCommand(response, 1000);
            }
            return 0;
        }

        public long SetReferenceMode()
        {
            if (_communicator != null)
            {
                string response = MotorCommand.SetReferenceMode();
                _communicator.ExecuteCommand(response, 1000);
            }
            return 0;
        }

        public long GetAcceleration()
        {
            int acceleratoinFromDevice = 0;
            if (_communicator != null)
            {
                string response = MotorCommand.GetAcceleration();
                string result = _communicator.ExecuteCommand(response, 800);            
                var equallyIndex = result.IndexOf('=');
                result = result.Trim();
                if (equallyIndex > 0)
                {
                    // Same six-character parse after '=' as GetVelocity, with the result
                    // multiplied by 1000.
                    acceleratoinFromDevice = (int)(double.Parse(result.Substring(equallyIndex + 1, 6), CultureInfo.InvariantCulture) * 1000);
                }
            }
            return acceleratoinFromDevice;
        }

        public void DefineAcceleration(long acceleration)
        {
            if (_communicator != null)
            {
                // Unlike DefineVelocity, the same-value check is inside ForceAcceleration.
                ForceAcceleration(acceleration);
            }
        }

        private void ForceAcceleration(long acceleration)
        {
            // Acceleration and deceleration are both set to the same value. Example: 2000 sends
            // 2.0 for both and caches 2000; a repeat call with 2000 sends nothing.
            if (acceleration != _acceleration)
            {
                double dAcceleration = Convert.ToDouble(acceleration) / 1000;

                String response = MotorCommand.DefineAcceleration(dAcceleration);
                string result = _communicator.ExecuteCommand(response, 300);
                _acceleration = acceleration;

                response = MotorCommand.DefineDeceleration(dAcceleration);
                result = _communicator.ExecuteCommand(response, 300);
            }
            // The log line is written even when nothing was sent.
            string description = "(MOTCON) Define acceleration/deceleration: " + Acceleration.ToString() ; Log.Info(description);
        }

        public void MoveRelative(int length, bool isAbortMotionEnabled)
        {
            IsAbortMotionEnabled = isAbortMotionEnabled;

            // The refusal is only logged; the caller gets no return value or exception.
            if (_isMoving)
            {
                Log.Error(string.Format("Attempted move axis: {0} while already in motion", Axis));
                Log.Error(string.Format("MoveRelative: length: {0}", length));
                return;
            }

            if (_communicator != null)
            {
                // Set before sending so that a second move request is refused at once; a status
                // event for this axis that reports no motion clears it.
                _isMoving = true;
                MotionStarted?.Invoke(this, null);
                // Example: length 250 sends a relative move of 0.25.
                string response = MotorCommand.MoveRelative(Convert.ToDouble(length) / 1000);
                _communicator.ExecuteCommand(response, DEFAULT_INIT_COMMAND_TIMOUT);
            }
        }

        public void MoveAbsolute(int length, bool isAbortMotionEnabled)
        {
            IsAbortMotionEnabled = isAbortMotionEnabled;

            if (_isMoving)
            {
                Log.Error(string.Format("Attempted move axis: {0} while already in motion", Axis));
                Log.Error(string.Format("MoveAbsolute: length: {0}", length));
                return;
            }

            if (_communicator != null)
            {
                _isMoving = true;
                MotionStarted?.Invoke(this, null);

                int realLength = length;
                // The absolute target is turned into a relative move from the cached Position.
                // Example: Position 5000 and target 2000 give distance 3.0; the target is below
                // Position, so -3.0 is sent.
                double distance = Math.Abs((Position - realLength)) / 1000d;
                Direction direction;
                // A target equal to Position counts as Positive and sends a move of 0.
                if (realLength < Position)
                {
                    direction = Direction.Negative;
                }
                else
                {
                    direction = Direction.Positive;
                }
                if (direction == Direction.Negative)
                {
                    distance *= -1;
                }

                string response = MotorCommand.MoveRelative(distance);
                _communicator.ExecuteCommand(response, DEFAULT_INIT_COMMAND_TIMOUT);
            }
        }

        public void MoveAbsoluteWithAngle(int length, int sensorAngle, bool isAbortMotionEnabled)
        {
            IsAbortMotionEnabled = isAbortMotionEnabled;

            if (_isMoving)
            {
                Log.Error(string.Format("Attempted move axis: {0} while already in motion", Axis));
                Log.Error(string.Format("MoveAbsoluteWithAngle: length: {0}, angle: {1}", length, sensorAngle));
                return;
            }

            if (_communicator != null)
            {
                _isMoving = true;
                MotionStarted?.Invoke(this, null);

                // The target is first converted by MotorCalculator from length and sensorAngle.
                // The rest matches MoveAbsolute.
                int realLength = MotorCalculator.CalculateDistanceUsingSensorAngle(length, sensorAngle);
                double distance = Math.Abs((Position - realLength)) / 1000d;
                Direction direction;
                if (realLength < Position)
                {
                    direction = Direction.Negative;
                }
                else
                {
                    direction = Direction.Positive;
                }
                if (direction == Direction.Negative)
                {
                    distance *= -1;
                }

                string response = MotorCommand.MoveRelative(distance);
                _communicator.ExecuteCommand(response, DEFAULT_INIT_COMMAND_TIMOUT);
            }
        }

        public void DefineHome()
        {
            if (_communicator != null)
            {
                string response = MotorCommand.DefineHome();
                _communicator.ExecuteCommand(response, DEFAULT_INIT_COMMAND_TIMOUT);
            }
        }

        public void GoHome()
        {
            if (_communicator != null)
            {
                IsAbortMotionEnabled = true;
                // Moves back by the cached Position. Example: Position 1200 sends -1.2. This
                // method neither checks nor sets _isMoving.
                double distanceMili = Position / 1000d;
                string response = MotorCommand.MoveRelative(-1 * distanceMili);
                _communicator.ExecuteCommand(response, DEFAULT_INIT_COMMAND_TIMOUT);
            }
        }

        public void AbortMotion()
        {
            if (_communicator != null)
            {
                string response = MotorCommand.AbortMotion();
                _communicator.ExecuteCommand(response, DEFAULT_INIT_COMMAND_TIMOUT);
            }
        }

        public void StartFreeMove(int length)
        {
            if (_communicator != null)
            {
                IsAbortMotionEnabled = false;
                                    // max change per second is 0.1 mm this is 100  (ensures closed loop active)

                if (length < -100) length = -100;
                if (length > 100) length = 100;
                // Example: length 250 is clamped to 100 and sends 0.1; -250 sends -0.1. _isMoving
                // is neither checked nor set.
                string response = MotorCommand.MoveRelative(length / 1000d);
                _communicator.ExecuteCommand(response, DEFAULT_INIT_COMMAND_TIMOUT);
            }
        }

        private const int DEFAULT_INIT_COMMAND_TIMOUT = 200;
        private const int NO_TIMEOUT = -1;

        /// <summary>
        /// Used as the defaults written by CheckIfAxisExists and shown in the tooltips.
        /// </summary>
        private const int DEFAULT_ACCELERATION = 1000;
        private const int DEFAULT_VELOCITY = 1000;

        public bool CheckIfAxisExists(int _ID)
        {
            bool ret = false;

            try
            {

                #region Ask axis configuration from the controller
                string cmd = MotorCommand.GetStageAssignements();
                string axis_str = _communicator.ExecuteCommand(cmd, DEFAULT_INIT_COMMAND_TIMOUT);
                // Splits the reply on both '=' and '_'. Five parts are read as ID, status, axis
                // name, motor type and serial number. Two parts are accepted only when Axis is
                // Unknown. A null reply returns false.
                var parsed_str = axis_str?.Split('=', '_');
                if (parsed_str == null)
                {
                    return false;
                }

                if (parsed_str.Length == 5) ret = true;

                
                if (ret)  // Err handling: If something wrong with serial number: stage will not be added
                {
                    string ID = parsed_str[0];
                    string ID_status = parsed_str[1];
                    MOTCON_axis = parsed_str[2];
                    string motor_type = parsed_str[3];
                    SerialNumber = parsed_str[4];
                    
                    ID_Motor = Int32.Parse(ID);
                    // A controller axis name that differs from this Axis returns false. The
                    // enumerator tries each candidate axis, so only the instance with the matching
                    // axis passes here.
                    if (MOTCON_axis != Axis.ToString())
                    {
                        ret = false;
                    }
                    else // Only if axis is ok
                    {
                        // First define the motor default acceration and velocity than ask form hardware
                        this.DefineVelocity(DEFAULT_VELOCITY);
                        this.DefineAcceleration(DEFAULT_ACCELERATION);

                        // The caches are overwritten with the values read back from the device, so
                        // later property sets compare against what the device reports.
                        _velocity = GetVelocity();
                        _acceleration = GetAcceleration();

                        // Set servo mode
                        SetServoMode(false);
                        // The loop control mode is set while servo mode is off, and servo mode is
                        // switched on again afterwards.
                        SetLoopControlMode();
                        SetServoMode(true);                        
                        SetReferenceMode();

                        //Ask for maximum acceleration
                        GetMaximumAcceleration();
                        GetMaximumDeceleration();

                        //Ask for System Max. Velocity
                        GetMaximumVelocity();
                    }
                }

                // Support of VZ
                if (parsed_str.Length == 2 && Axis == MotorAxis.Unknown)
                {
                    // Records the controller ID and returns true without any default, mode or
                    // maximum setup.
                    string ID = parsed_str[0];
                    string ID_status = parsed_str[1];
                    ID_Motor = Int32.Parse(ID);
                    ret = true;
                }
                #endregion

            }
            catch (Exception e)
            {
                // ret keeps the value it had when the exception was thrown, so an exception during
                // setup after a five-part reply still returns true.
                Log.Error(e);
            }
            return ret;
        }

        private void ParseDeviceString(string device_string)
        {
            string[] splited_str = device_string.Split('_');
            string sAxis = splited_str[1];
            string sn = splited_str[3];
            Log.Info(String.Format("Parsed axis {0}, sn#: {1}", sAxis, sn));

        }

        #endregion

        #region IUIAttributes

        public string VelocityText
        {
            get { return "Velocity (µm/s)"; }
        }

        public string AccelerationText
        {
            get { return "Acceleration (µm/s²)"; }
        }

        public string AccelerationTooltip
        {
            // Example: with a maximum read as 2500 this gives "Range 0 - 2500.  Default 1000".
            // Before GetMaximumAcceleration runs, the maximum shows as 0.
            get { return string.Format("Range 0 - {0}.  Default {1}", AccelerationMaximum, AccelerationDefault); }
        }

        public string VelocityTooltip
        {
            get { return string.Format("Range 0 - {0}.  Default {1}", VelocityMaximum, VelocityDefault); }
        }

        public int AccelerationMaximum { get { return accelerationMaximum; } private set { accelerationMaximum = value; } }

        public int AccelerationDefault => DEFAULT_ACCELERATION;

        public int AccelerationMinimum => 0;

        public int VelocityMinimum => 0;

        public int VelocityMaximum { get { return velocityMaximum; } private set { velocityMaximum = value; } }

        public int VelocityDefault => DEFAULT_VELOCITY;
        #region Identification

        public bool HasIdentificationLED()
        {
            return true;
        }

        public void StartIdentificationBlink()
        {
            // Ten on/off cycles with a 100 ms sleep after each command, so a blink lasts at least
            // two seconds plus command time. Exceptions are logged, and the finally block clears
            // the flag.
            Thread blinkThread = new Thread(() =>
            {
                try
                {
                    int offDuration = 100;
                    identificationInProgress = true;
                    for (int i = 0; i < 10; i++)
                    {
                        String response = MotorCommand.Blink(true);
                        _communicator.ExecuteCommand(response, DEFAULT_INIT_COMMAND_TIMOUT);
                        System.Threading.Thread.Sleep(offDuration);
                        response = MotorCommand.Blink(false);
                        _communicator.ExecuteCommand(response, DEFAULT_INIT_COMMAND_TIMOUT);
                        System.Threading.Thread.Sleep(offDuration);
                    }
                }
                catch (Exception e)
                {
                    Log.Error(e.ToString());
                }
                finally
                {
                    identificationInProgress = false;
                }
            });

            if (!identificationInProgress)
            {
                blinkThread.Start();
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Filled by GetMaximumDeceleration; none of the shown members reads it.
        /// </summary>
        private int DecelerationMaximum { get; set; }
        #endregion
    }
}
