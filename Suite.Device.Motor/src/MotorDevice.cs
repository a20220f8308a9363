/*
 * Represents one axis of the controller on top of a communicator that several axes may share.
 * Moves and settings become commands prefixed with this axis's board selection and sent through
 * ExecuteCommand, mostly with short timeouts or none, so their return values are rarely used.
 * Positions and the moving state arrive instead through the communicator's polling.
 * StartPositionStream subscribes to its events, and the handlers keep only events for this axis,
 * storing the raw tick count and the moving flag. That moving flag, set by each guarded move and
 * cleared by a status poll, is what blocks a second move from being sent.
 */
namespace Suite.Device.Motor
{
    using System;
    using System.Windows.Media;
    using Suite.Device.Enums;

    public class MotorDevice : Interface.IMotorDevice, Interfaces.ICOMDevice
    {

        /// <summary>
        /// Ticks per distance unit: outgoing lengths are multiplied by 2 and the stored position
        /// divided by 2. For example, MoveRelative(150) sends "mr300", and a polled 301 reads back
        /// as 150.
        /// </summary>
        private const int TICK_COUNT_TO_MICRO_METER_FACTOR = 2;
        private const int DEFAULT_INIT_COMMAND_TIMOUT = 200;
        /// <summary>
        /// Passed as the timeout to send without waiting for a reply.
        /// </summary>
        private const int NO_TIMEOUT = -1;
        private const int DEFAULT_ACCELERATION = 1000;
        private const int DEFAULT_VELOCITY = 1000;
        private const int MINIMUM_ACCELERATION = 200;
        private const int MINIMUM_VELOCITY = 200;

        public long Id { get; set; }

        public bool IsAxisConfigurable { get; set; }
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private MotorAxis _axis;
        /// <summary>
        /// Cache of the last value sent; DefineVelocity and DefineAcceleration compare against it
        /// and skip resending an unchanged value.
        /// </summary>
        private long _velocity;
        private long _acceleration;
        /// <summary>
        /// Raw tick count from the last position poll, not yet divided.
        /// </summary>
        private int _position;
        private readonly Interface.IMotorCommunicator _communicator;
        /// <summary>
        /// Guards the move methods; set when a guarded move is sent and reset only by a status poll
        /// for this axis.
        /// </summary>
        private bool _isMoving;

        public string DeviceDescription { get; set; }
        public string ShortDescription { get; set; }
        public event EventHandler MotionStarted;
        public event EventHandler MotionStopped;
        public event EventHandler PositionChanged;
        public string Name { get { return "Motor " + Axis.ToString(); } }
        public event EventHandler MotorChannelLedColorChanged;
        public event EventHandler EmergencyStop;

        //LED
        public SolidColorBrush MotorLed
        {
            // Always a new black brush, and the setter ignores its value; SetLedColor is a no-op
            // as well.
            get
            {
                return new SolidColorBrush(Color.FromRgb(0, 0, 0));
            }
            set { }
        }
        public void SetLedColor(SolidColorBrush color)
        {

        }

        public bool SendInitCommand()
        {
            return true;
        }

        public MotorAxis Axis
        {
            get
            {
                return _axis;
            }
            set
            {
                _axis = value;
                Log.Info("(MC 232) Set Axis to: " + _axis.ToString());
            }
        }

        public long Velocity
        {
            get
            {
                return _velocity;
            }
            // DefineVelocity sends only when the value differs from the cache and updates the
            // cache itself, so the assignment after it repeats that.
            set
            {
                DefineVelocity(value);
                _velocity = value;
            }
        }

        public long Acceleration
        {
            get
            {
                return _acceleration;
            }
            // DefineAcceleration updates the cache only when a communicator exists, so this
            // assignment is what records the value without one.
            set
            {
                DefineAcceleration(value);
                _acceleration = value;
            }
        }

        public int Position
        {
            get
            {
                return _position/TICK_COUNT_TO_MICRO_METER_FACTOR;
            }
            // Takes a raw tick count, as stored by the position handler; the getter returns half
            // of it.
            set
            {
                _position = value;
            }
        }

        private string PortName { get; set; }

        public bool IsAbortMotionEnabled { get; set; }

        public Enums.MotorMode MotorMode { get; set; }

        /// <summary>
        /// With a null or empty port name no communicator is created, and the methods that check
        /// for null then do nothing. The empty handler keeps PositionChanged non-null for this
        /// constructor.
        /// </summary>
        public MotorDevice(string portName)
        {
            Init(portName);
            if (!String.IsNullOrEmpty(PortName))
            {
                _communicator = new Communicator(PortName);
            }


            PositionChanged += (v, command) => { };
        }

        private void Init(string portName)
        {
            MotorMode = Enums.MotorMode.Controller;
            PortName = portName;
            DeviceDescription = "Lab Motor(MC 232)";
            ShortDescription = "Lab (MC 232)";
        }

        /// <summary>
        /// The cast throws InvalidCastException if the communicator does not implement
        /// IMotorCommunicator. Init takes the port name from the communicator.
        /// </summary>
        public MotorDevice(Interfaces.ICommunicator communicator, MotorAxis axis)
        {
            _communicator = (Interface.IMotorCommunicator)communicator;
            Init(_communicator.PortName);
            Axis = axis;
        }

        /// <summary>
        /// Linear estimate 3.7820274 × distance + 984.30958904, rounded by Convert.ToInt32: a
        /// distance of 1000 gives 4766.34, returned as 4766.
        /// </summary>
        public int ConvertFromDistanceToTime(int distance)
        {
            return Convert.ToInt32(3.7820274 * distance + 984.30958904);
        }

        /// <summary>
        /// Does nothing unless the communicator is connected. Each call attaches both handlers
        /// again.
        /// </summary>
        public void StartPositionStream()
        {
            if (_communicator.IsConnected)
            {
                _communicator.StartStreaming(Axis);
                _communicator.PositionChanged += CommunicatorOnPositionChanged;
                _communicator.StatusChanged += CommunicatorOnStatusChanged;
            }
        }

        /// <summary>
        /// The communicator reports every polled axis, so only events for this axis are kept;
        /// PositionChanged is raised with null arguments.
        /// </summary>
        private void CommunicatorOnPositionChanged(object sender, Events.MotorEventArgs eventArgs)
        {
            if (eventArgs.Axis == Axis)
            {
                Position = eventArgs.Position;
                if (PositionChanged != null)
                {
                    PositionChanged(this, null);
                }
            }
        }

        /// <summary>
        /// Runs on every status poll, so MotionStarted or MotionStopped repeats each tick while the
        /// state holds, not only when it changes. A poll reporting not moving is what lets the next
        /// guarded move through.
        /// </summary>
        private void CommunicatorOnStatusChanged(object sender, Events.MotorEventArgs eventArgs)
        {
            if (eventArgs.Axis == Axis)
            {
                if (eventArgs.IsMoving)
                {
                    _isMoving = eventArgs.IsMoving;
                    if (MotionStarted != null)
                    {
                        MotionStarted(this, null);
                    }
                }
                else
                {
                    _isMoving = eventArgs.IsMoving;
                    if (MotionStopped != null)
                    {
                        MotionStopped(this, null);
                    }
                }
            }
        }

        /// <summary>
        /// Clears only this axis's poll flag; the timer keeps running while any other axis is still
        /// flagged.
        /// </summary>
        private void StopPositionStream()
        {
            _communicator.StopStreaming(Axis);
            _communicator.PositionChanged -= CommunicatorOnPositionChanged;
        }

        /// <summary>
        /// Asks the board for its address and parses the first reply character as a MotorAxis name
        /// or number, ignoring case. The result is Unknown if there is no reply or it does not
        /// parse.
        /// </summary>
        private MotorAxis GetAxis()
        {
            MotorAxis axis = MotorAxis.Unknown;
            if (_communicator != null)
            {
                var command = SelectBoardAddressCmd + " " + MotorCommand.TellBoardAddress();
                var response = _communicator.ExecuteCommand(command, DEFAULT_INIT_COMMAND_TIMOUT);
                if (!String.IsNullOrEmpty(response))
                {
                    Enum.TryParse(response[0].ToString(System.Globalization.CultureInfo.InvariantCulture), true, out axis);
                }
            }
            return axis;
        }

        /// <summary>
        /// The getter probes the board with a status query. A missing or mismatched reply
        /// disconnects the device, so reading this property can close the port.
        /// </summary>
        public bool IsAlive
        {
            get
            {
                bool res = false;
                if (_communicator.IsPortOpen)
                {
                    var command = SelectBoardAddressCmd + " " + MotorCommand.MoveStatus();
                    var response = _communicator.ExecuteCommand(command, DEFAULT_INIT_COMMAND_TIMOUT);
                    if (!String.IsNullOrEmpty(response) && MotorCommand.IsMoveStatusResponse(response, Axis))
                    {
                        res = true;
                    }
                    else
                    {
                        Disconnect();
                    }
                }
                return res;
            }
        }

        /// <summary>
        /// Stops this axis's polling before closing the port; always returns true.
        /// </summary>
        public bool Disconnect()
        {
            if (_communicator != null)
            {
                StopPositionStream();
                _communicator.Disconnect();
            }
            return true;
        }

        public string ConnectionPort { get { return PortName; } }

        public Interfaces.ICommunicator GetCommunicator()
        {
            return _communicator;
        }

        public void EchoOn()
        {
            if (_communicator != null)
            {
                var command = SelectBoardAddressCmd + " " + MotorCommand.EchoOn();
                _communicator.ExecuteCommand(command, NO_TIMEOUT);
            }
        }

        public void EchoOff()
        {
            if (_communicator != null)
            {
                var command = SelectBoardAddressCmd + " " + MotorCommand.EchoOff();
                _communicator.ExecuteCommand(command, NO_TIMEOUT);
            }
        }

        /// <summary>
        /// Waits up to 300 ms and reads the ten characters after the first '+', which must come
        /// after index 0; an empty reply gives 0. Fewer than ten characters after the sign makes
        /// Substring throw, and a ten-digit value above the int range makes int.Parse throw; both
        /// reach the caller.
        /// </summary>
        public long GetVelocity()
        {
            int velocity = 0;
            if (_communicator != null)
            {
                var command = SelectBoardAddressCmd + " " + MotorCommand.GetVelocity();
                var response = _communicator.ExecuteCommand(command, 300);
                var start = response.IndexOf('+');
                if (start > 0)
                {
                    velocity = int.Parse(response.Substring(start + 1, 10));
                }
            }
            return velocity;
        }

        /// <summary>
        /// Sent without waiting. The cache is updated even when there is no communicator.
        /// </summary>
        public void DefineVelocity(long velocity)
        {
            if (velocity != _velocity)
            {
                if (_communicator != null)
                {
                    var command = SelectBoardAddressCmd + " " + MotorCommand.DefineVelocity(velocity);
                    _communicator.ExecuteCommand(command, NO_TIMEOUT);
                }
                _velocity = velocity;
            }
        }

        /// <summary>
        /// Recomputed on each use, so a change of Axis applies to the next command.
        /// </summary>
        private string SelectBoardAddressCmd
        {
            get
            {
                return MotorCommand.SelectBoardAddress((int)Axis);
            }
        }

        private string SelectAllBoardsAddressCmd
        {
            get
            {
                return MotorCommand.SelectAllBoards();
            }
        }

        /// <summary>
        /// Same parsing as GetVelocity, done after trimming whitespace and with a 200 ms wait.
        /// </summary>
        public long GetAcceleration()
        {
            int acceleration = 0;
            if (_communicator != null)
            {
                var command = SelectBoardAddressCmd + " " + MotorCommand.GetAcceleration();
                var response = _communicator.ExecuteCommand(command, DEFAULT_INIT_COMMAND_TIMOUT);
                response = response.Trim();
                var start = response.IndexOf('+');
                if (start > 0)
                {
                    acceleration = int.Parse(response.Substring(start + 1, 10));
                }
            }
            return acceleration;
        }

        public void DefineAcceleration(long acceleration)
        {
            if (_communicator != null && acceleration != _acceleration)
            {
                var command = SelectBoardAddressCmd + " " + MotorCommand.DefineAcceleration(acceleration);
                _communicator.ExecuteCommand(command, NO_TIMEOUT);
                _acceleration = acceleration;

            }
        }

        /// <summary>
        /// Logs and refuses while a move is believed to be in progress. Otherwise it marks the axis
        /// as moving and raises MotionStarted before the command is sent, so listeners see the
        /// start even if the send fails. The 200 ms wait only collects a reply; it does not wait
        /// for the motion to end.
        /// </summary>
        public void MoveRelative(int length, bool isAbortMotionEnabled)
        {
            IsAbortMotionEnabled = isAbortMotionEnabled;

            if (_isMoving)
            {
                Log.Error(String.Format("Attempted move axis: {0} while already in motion", Axis));
                Log.Error(String.Format("MoveRelative: length: {0}", length));
                return;
            }
            else
            {
                if (_communicator != null)
                {
                    _isMoving = true;
                    if (MotionStarted != null)
                    {
                        MotionStarted(this, null);
                    }
                    var command = SelectBoardAddressCmd + " " + MotorCommand.MoveRelative(TICK_COUNT_TO_MICRO_METER_FACTOR * length);
                    Log.Debug("Cmd: " + command);
                    _communicator.ExecuteCommand(command, DEFAULT_INIT_COMMAND_TIMOUT);
                }
            }

        }

        /// <summary>
        /// Same flow as MoveRelative, with an absolute target in ticks.
        /// </summary>
        public void MoveAbsolute(int length, bool isAbortMotionEnabled)
        {
            IsAbortMotionEnabled = isAbortMotionEnabled;

            if (_isMoving)
            {
                Log.Error(String.Format("Attempted move axis: {0} while already in motion", Axis));
                Log.Error(String.Format("MoveAbsolute: length: {0}", length));
                return;
            }
            else
            {
                if (_communicator != null)
                {
                    _isMoving = true;
                    if (MotionStarted != null)
                    {
                        MotionStarted(this, null);
                    }
                    var command = SelectBoardAddressCmd + " " + MotorCommand.MoveAbsolute(TICK_COUNT_TO_MICRO_METER_FACTOR * length);
                    Log.Debug("Cmd: " + command);
                    _communicator.ExecuteCommand(command, DEFAULT_INIT_COMMAND_TIMOUT);
                }
            }

        }

        public void MoveAbsoluteWithAngle(int length, int sensorAngle, bool isAbortMotionEnabled)
        {
            IsAbortMotionEnabled = isAbortMotionEnabled;

            if (_isMoving)
            {
                Log.Error(String.Format("Attempted move axis: {0} while already in motion", Axis));
                Log.Error(String.Format("MoveAbsoluteWithAngle: length: {0}, angle: {1}", length, sensorAngle));
                return;
            }
            else
            {
                if (_communicator != null)
                {
                    _isMoving = true;
                    if (MotionStarted != null)
                    {
                        MotionStarted(this, null);
                    }
                    // The length is scaled to ticks before the sensor-angle correction, and the
                    // corrected value is sent without further scaling.
                    var newLength = Utilities.MotorCalculator.CalculateDistanceUsingSensorAngle(TICK_COUNT_TO_MICRO_METER_FACTOR * length, sensorAngle);
                    var command = SelectBoardAddressCmd + " " + MotorCommand.MoveAbsolute(newLength);
                    Log.Debug("Cmd: " + command);
                    _communicator.ExecuteCommand(command, DEFAULT_INIT_COMMAND_TIMOUT);
                }
            }

        }
        
        public void DefineHome()
        {
            if (_communicator != null)
            {
                var command = SelectBoardAddressCmd + " " + MotorCommand.DefineHome();
                Log.Debug("Cmd: " + command);
                _communicator.ExecuteCommand(command, DEFAULT_INIT_COMMAND_TIMOUT);
            }
        }

        /// <summary>
        /// Unlike the guarded moves, it neither checks nor sets the moving flag.
        /// </summary>
        public void GoHome()
        {
            if(_communicator != null)
            {
                IsAbortMotionEnabled = true;
                var command = SelectBoardAddressCmd + " " + MotorCommand.GoHome();
                Log.Debug("Cmd: " + command);
                _communicator.ExecuteCommand(command, DEFAULT_INIT_COMMAND_TIMOUT);
            }
        }

        public void AbortMotion()
        {
            if (_communicator != null)
            {
                // Uses the concrete Communicator, whose AbortMotion pauses polling around the
                // abort and resumes it for this axis.
                var comm = (_communicator as Communicator);
                comm.AbortMotion(Axis);
            }
        }

        /// <summary>
        /// A relative move with abort disabled that skips the moving check and does not set the
        /// flag, so it can be sent while another move is running.
        /// </summary>
        public void StartFreeMove(int length)
        {
            if (_communicator != null)
            {
                IsAbortMotionEnabled = false;

                var command = SelectBoardAddressCmd + " " + MotorCommand.MoveRelative(TICK_COUNT_TO_MICRO_METER_FACTOR * length);
                Log.Debug("Cmd: " + command);
                _communicator.ExecuteCommand(command, DEFAULT_INIT_COMMAND_TIMOUT);
            }
        }

        /// <summary>
        /// Probes with a status query and, on a valid reply, sets up the board: echo off, default
        /// velocity and acceleration, then reads both back into the caches. On the first call the
        /// caches are still 0, so "dv1000" and "da1000" are actually sent.
        /// </summary>
        public bool CheckIfAxisExists()
        {
            var res = false;
            var command = MotorCommand.SelectBoardAddress((int)_axis) + " " + MotorCommand.MoveStatus();
            var response = _communicator.ExecuteCommand(command, DEFAULT_INIT_COMMAND_TIMOUT);
            if (!String.IsNullOrEmpty(response) && MotorCommand.IsMoveStatusResponse(response, _axis))
            {
                res = true;
                EchoOff();
                DefineVelocity(DEFAULT_VELOCITY);
                DefineAcceleration(DEFAULT_ACCELERATION);
                _velocity = GetVelocity();
                _acceleration = GetAcceleration();
            }
            return res;
        }

        /// <summary>
        /// Returns the reply as received, which is empty on timeout; only a non-empty reply is
        /// logged.
        /// </summary>
        public string CheckFirmwareVersion()
        {
            var command = MotorCommand.SelectBoardAddress((int)_axis) + " " + MotorCommand.DisplayVersionNumber();
            var response = _communicator.ExecuteCommand(command, DEFAULT_INIT_COMMAND_TIMOUT);
            if (!String.IsNullOrEmpty(response))
            {
                Log.Info(String.Format("{0} : {1} : {2}", PortName, Name, response));
            }
            return response;
        }

        /// <summary>
        /// Both minimums are 200, as for the manual motor; for example, AccelerationTooltip reads
        /// "Range 200 - 100000 Default 1000".
        /// </summary>
        public int AccelerationMinimum { get { return MINIMUM_ACCELERATION; } }
        public int VelocityMinimum { get { return MINIMUM_VELOCITY; } }

        public string VelocityText { get { return "Velocity"; } }
        public string AccelerationText { get { return "Acceleration"; } }

        public string AccelerationTooltip
        {
            get { return String.Format("Range {0} - {1}  Default {2}", AccelerationMinimum, AccelerationMaximum, AccelerationDefault); }
        }

        public string VelocityTooltip
        {
            get { return String.Format("Range {0} - {1}  Default {2}", VelocityMinimum, VelocityMaximum, VelocityDefault); }
        }

        /// <summary>
        /// Neither the Define methods nor the property setters clamp values to these bounds; here
        /// they feed only the tooltips.
        /// </summary>
        public int AccelerationMaximum { get { return 100000; } }
        public int AccelerationDefault { get { return DEFAULT_ACCELERATION; } }
        public int VelocityMaximum { get { return 100000; } }
        public int VelocityDefault { get { return DEFAULT_VELOCITY; } }

        /// <summary>
        /// No identification LED is reported, and StartIdentificationBlink does nothing.
        /// </summary>
        public bool HasIdentificationLED()
        {
            return false;
        }
        public void StartIdentificationBlink()
        {
        }
    }
}
