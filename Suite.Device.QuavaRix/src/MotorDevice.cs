/*
 * Drives one motor channel through an IMotorCommunicator. Each operation builds a command string
 * with MotorCommand, sends it with ExecuteCommand, and for queries reads the reply text after '='.
 * Values are held in thousandths of what the controller takes: setters divide by 1000 before
 * sending, and readers multiply parsed replies by 1000. The cached _velocity, _acceleration,
 * _position and _isMoving are changed both by local calls and by the communicator's
 * PositionChanged and StatusChanged events, which StartPositionStream subscribes to and which are
 * filtered by Axis. CheckIfAxisExists is the discovery step: it reads the stage assignment reply
 * and, when the stored axis matches, sets starting speeds and reads back the limits.
 */
using System;
using System.Globalization;
using System.IO.Ports;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Media;
using log4net;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Device.Motor.Enums;
using Suite.Device.Motor.Events;
using static Suite.Device.Motor.Events.EventHandlers;
using Suite.Device.Motor.Interface;
using Suite.Device.QuavaRix.Driver;
using Suite.Device.QuavaRix.Plugins.ChannelSetting;
using Suite.Device.Plugins;
using ActivationContext = Suite.Device.Plugins.ActivationContext;
using Suite.Utilities;
using System.Linq;

namespace Suite.Device.QuavaRix
{
    public class MotorDevice : IMotorDevice, ICOMDevice
    {
        /// <summary>
        /// Static, so every constructor that takes a port overwrites it for all instances, and
        /// comm_port reports the port passed most recently; the dummy constructor leaves it
        /// untouched.
        /// </summary>
        private static SerialPort sharedSerialPort;
        /// <summary>
        /// Axis name as held in controller memory. It is taken from field 2 of the stage assignment
        /// reply and updated after SaveAxisToDeviceMemory sends it, then compared with
        /// Axis.ToString().
        /// </summary>
        private string MOTCON_axis { get; set; }

        public long Id { get; set; }

        public bool IsAxisConfigurable { get; set; }
        public string DeviceDescription { get; set; }
        public string ShortDescription { get; set; }
        /// <summary>
        /// Built from the Axis enum name, so it follows any change to Axis.
        /// </summary>
        public string Name
        {
            get { return "Motor " + this.Axis.ToString(); }
        }
        public string comm_port
        {
            get { return sharedSerialPort.PortName; }
        }

        /// <summary>
        /// Each colour component maps to on or off: only exactly 0xff sends 1. For example R=255,
        /// G=128, B=0 sends 1,0,0. The brush is stored in MotorLed even with no communicator, which
        /// raises MotorChannelLedColorChanged.
        /// </summary>
        public void SetLedColor(SolidColorBrush color)
        {
            if (_communicator != null)
            {

                string Command = MotorCommand.SetChannelLedColor(
                                        Channel,

                                        color.Color.R == 0xff ? 1 : 0,
                                        color.Color.G == 0xff ? 1 : 0,
                                        color.Color.B == 0xff ? 1 : 0);

                _communicator.ExecuteCommand(Command, DEFAULT_INIT_COMMAND_TIMOUT);
            }

            this.MotorLed = color;
            string description = this.DeviceDescription + " (" + this.PortName + ") " + "Define LED color (RGB): " + color.Color.R.ToString() + ", " + color.Color.G.ToString() + ", " + color.Color.B.ToString();
            Log.Info(description);

        }

        public SolidColorBrush GetLedColor()
        {
            // The grey brush is the result in every case; the channel colour query below is only
            // sent, and its reply does not feed the returned value.
            SolidColorBrush color = new SolidColorBrush(Color.FromRgb(0x7b, 0x7b, 0x7b));
            if (_communicator != null)
            {
                string ledColorcommand = MotorCommand.ChannelLedColor(Channel);
                _communicator.ExecuteCommand(ledColorcommand, 800);
            }


            return color;

        }

        public DeviceInfo deviceInfo { get; private set; }



        public bool SendInitCommand()
        {
            return true;

        }

        public MotorAxis Axis
        {
            get { return _axis; }
            set
            {

                // Only the local value changes here; the axis held in the controller is written by
                // SaveAxisToDeviceMemory.
                _axis = value;
                Log.Info(this.DeviceDescription + " (" + this.PortName + ") " + "Set Axis to: " + _axis.ToString());

                var thread = new Thread(() =>
                  {
                      // can't set axis definition, the command is used to define in it to internal memory
                  });
                thread.Start();
            }
        }

        public long Velocity
        {

            get { return _velocity; }

            set
            {
                // DefineVelocity compares against the old _velocity, so it must run before the
                // assignment; assigning first would make the values equal and no command would be
                // sent.
                this.DefineVelocity(value);
                this._velocity = value;

            }

        }

        public long Acceleration
        {
            get { return _acceleration; }
            set
            {
                // DefineAcceleration leads to ForceAcceleration, which also compares against the
                // old _acceleration, so the order matters here too. Without a communicator nothing
                // is sent, but the value is still stored on the next line.
                this.DefineAcceleration(value);
                this._acceleration = value;

            }


        }

        /// <summary>
        /// Fed by the position stream in CommunicatorOnPositionChanged; setting it sends nothing.
        /// GoHome and MoveAbsoluteWithAngle compute their relative moves from it.
        /// </summary>
        public int Position
        {
            get { return _position; }
            set
            {
                _position = value;
            }
        }

        public int Channels { get; private set; }

        /// <summary>
        /// Set from field 0 of the stage assignment reply in CheckIfAxisExists.
        /// </summary>
        private int ID_Motor = -1;


        /// <summary>
        /// Stays -1 until a constructor assigns Channel; commands built with it target that
        /// channel.
        /// </summary>
        private int channel = -1;



        public MotorDevice(SerialPort port, DeviceInfo info, int channels, int channelNumber, MotorAxis axis, int[] led_RGB, Communicator communicator)
        {

            // Overwrites the static port that all instances share.
            sharedSerialPort = port;
            // Assigned to the field, so the logging in the Axis setter is skipped.
            this._axis = axis;
            Channels = channels;
            Channel = channelNumber;
            LedRGB = led_RGB;
            // Runs before _communicator is assigned. This works because Init only sets the mode,
            // the port name and the descriptions and registers plugins, so it needs no
            // communicator.
            Init(port.PortName);


            this._communicator = communicator;
            this.deviceInfo = info;
            this.SerialNumber = info.SerialNo;


            // These defaults feed the tooltips and maxima until CheckIfAxisExists reads the
            // controller's real limits.
            const int MAX_ACCELERATION_DEFAULT = 20000;
            const int MAX_VELOCITY_DEFAULT = 10000;

            this.AccelerationMaximum = MAX_ACCELERATION_DEFAULT;
            this.DecelerationMaximum = MAX_ACCELERATION_DEFAULT;
            this.VelocityMaximum = MAX_VELOCITY_DEFAULT;
            // An empty handler keeps PositionChanged non-null for code that raises it without a
            // check.
            this.PositionChanged += delegate { };

        }

        private void Init(string portName)
        {

            MotorMode = MotorMode.Controller;

            this.PortName = portName;

            //Register channel setting plugins with the manager
            int uniqueId = 0;
            // A plugin object is created on every call, but it is handed to the manager only in
            // the branch below.
            var settingsPlugin = new Suite.Device.QuavaRix.Plugins.ChannelSetting.Plugin();
            var activationCtx = new ActivationContext()
            {
                MotorDevice = this,
                Type = PluginType.ChannelEditor
            };

            // The settings plugin is registered only when the manager has no registrations for
            // this context, which holds this device, so each device registers it once.
            if (ManagerHolder.Instance.GetRegistrations(activationCtx).Count() == 0)
            {
                ManagerHolder.Instance.RegisterPlugin(activationCtx, settingsPlugin, out uniqueId);
            }

            this.DeviceDescription = "Lab Motor (UniMOTCON)";
            this.ShortDescription = "Lab Motor (UniMOTCON)";
        }


        /// <summary>
        /// Simulation constructor. The cast throws InvalidCastException if the communicator is not
        /// an IMotorCommunicator. Axis goes through its setter, so the change is logged, with
        /// PortName still null. No port, channel or maxima are set.
        /// </summary>
        public MotorDevice(ICommunicator communicator, MotorAxis axis, bool dummy)
        {
            this._communicator = (IMotorCommunicator)communicator;
            this.Axis = axis;

            // Creating a device for simulation
            this.DeviceDescription = "Dummy Lab Motor (MOTCON)";
            this.ShortDescription = "Dummy Lab Motor (MOTCON)";

        }

        ~MotorDevice()
        {


        }



        /// <summary>
        /// when we switch from mode USB to external GPIB and vice versa in the serial communicator, we cannot set axis, the command changes inner memory, we would have to reset controller. 
        /// why this is, can't examine. Even when resetting we cannot set axis.
        /// We need to do this to enable multiple stages as a 2nd stage would otherwise always get same axis as first stage. 
        /// </summary>
        /// <returns></returns>
        public bool SaveAxisToDeviceMemory()
        {

            try
            {

                // An empty serial number means CheckIfAxisExists has not filled it from a valid
                // reply, so nothing is written.
                if (this.SerialNumber == null || this.SerialNumber == "")
                {
                    Log.Error(string.Format("{0}: Could not save axis due to invalid Serial knumber: {1}", this.DeviceDescription, this.SerialNumber));
                    return false;
                }
                // False here also covers the case where the stored axis already matches, so no
                // command goes out.
                if (this.Axis.ToString().Trim() == this.MOTCON_axis) return false;
                if (this.Axis == MotorAxis.Disabled || (int)this.Axis == -1) return false;

                string Command = MotorCommand.DefineMotorAxisInMemory(this.Axis, Channel);
                Log.Info(string.Format("Changing ({2}) axis configuration from {0} to {1}", this.MOTCON_axis, this.Axis.ToString(), this.DeviceDescription));
                _communicator.ExecuteCommand(Command, DEFAULT_INIT_COMMAND_TIMOUT);
                // Updated only after ExecuteCommand returns without throwing; a failure leaves the
                // old value, so a later call tries again.
                this.MOTCON_axis = Axis.ToString();

            }
            catch (Exception ex)
            {

                Log.Error(ex);
                return false;
            }

            return true;

        }


        /// <summary>
        /// Linear mapping with fixed coefficients. For example, distance 1000 gives 3782.0274 +
        /// 984.30958904 = 4766.337, which Convert.ToInt32 rounds to 4766; distance 0 gives 984.
        /// </summary>
        public int ConvertFromDistanceToTime(int distance)
        {
            return (Convert.ToInt32(3.7820274 * distance + 984.30958904));
        }



        public void StartPositionStream()
        {
            // Streaming starts only on a connected communicator. Each call adds both handlers
            // again, so repeated calls make every event run once per call.
            if (this._communicator.IsConnected)
            {
                this._communicator.StartStreaming(this.Axis);
                this._communicator.PositionChanged += CommunicatorOnPositionChanged;
                this._communicator.StatusChanged += CommunicatorOnStatusChanged;


            }


        }

        private void CommunicatorOnPositionChanged(object sender, MotorEventArgs eventArgs)
        {
            // The communicator serves several axes, so events for other axes are ignored.
            if (eventArgs.Axis == this.Axis)
            {
                this.Position = eventArgs.Position;
                var handler = this.PositionChanged;
                if (handler != null) handler(this, null);

            }

        }

        private void CommunicatorOnStatusChanged(object sender, MotorEventArgs eventArgs)
        {
            if (eventArgs.Axis == this.Axis)
            {
                // The emergency stop event is raised before the motion event. Every status event
                // also raises either MotionStarted or MotionStopped, so listeners can see the same
                // state repeatedly.
                if (eventArgs.EmergencyStop)
                {
                    var eStop = this.EmergencyStop;
                    if (eStop != null) eStop(this, null);
                }
                if (eventArgs.IsMoving)
                {
                    // _isMoving set here is what lets the Move methods run again once a not-moving
                    // status arrives.
                    _isMoving = eventArgs.IsMoving;
                    EventHandler started = this.MotionStarted;
                    if (started != null) started(this, null);
                }
                else
                {
                    _isMoving = eventArgs.IsMoving;
                    EventHandler stopped = this.MotionStopped;
                    if (stopped != null) stopped(this, null);
                }

            }


        }

        private void StopPositionStream()
        {
            // Only the position handler is detached here; the status handler subscribed in
            // StartPositionStream remains.
            this._communicator.StopStreaming(this.Axis);
            this._communicator.PositionChanged -= CommunicatorOnPositionChanged;
        }


        MotorAxis GetAxis()
        {
            // Defaults to -1. If the first reply character does not parse, Enum.TryParse sets id
            // to the enum's zero value, so -1 comes back only when there is no communicator or the
            // reply is empty.
            var id = (MotorAxis)(-1);

            if (_communicator != null)
            {
                // The board address query is sent with a leading space.
                var ComSep = " " + MotorCommand.TellBoardAddress();
                var response = this._communicator.ExecuteCommand(ComSep, DEFAULT_INIT_COMMAND_TIMOUT);

                if (!string.IsNullOrEmpty(response))
                {
                    // Only the first character is used; a digit parses as the numeric enum value,
                    // and a letter parses as a case-insensitive member name.
                    Enum.TryParse(response[0].ToString(CultureInfo.InvariantCulture), true, out id);
                }
            }

            return id;
        }



        public bool IsAlive
        {
            get
            {
                var alive = false;
                if (this._communicator.IsPortOpen)
                {

                    // MoveStatus returns the byte 5, so the command text sent is "5".
                    var Command = string.Format("{0}", MotorCommand.MoveStatus());
                    var response = this._communicator.ExecuteCommand(Command, DEFAULT_INIT_COMMAND_TIMOUT);
                    // The reply must pass IsMoveStatusResponse: exactly 7 characters, ':' at index
                    // 1, 'M' at index 2 and this axis digit first, such as "1:MS=00". Any other
                    // reply disconnects the device as a side effect, while a closed port just
                    // gives false.
                    if (!string.IsNullOrEmpty(response) && MotorCommand.IsMoveStatusResponse(response, Axis))
                    {
                        alive = true;
                    }
                    else
                    {
                        this.Disconnect();
                    }
                }
                return alive;
            }
        }

        /// <summary>
        /// This will disconnect from the device.
        /// </summary>
        /// <returns>True is success.</returns>
        public bool Disconnect()
        {
            if (_communicator != null)
            {
                // The position stream is stopped before the communicator itself is disconnected.
                StopPositionStream();
                this._communicator.Disconnect();

            }

            return true; // always return true
        }

        public string ConnectionPort
        {
            get { return this.PortName; }
        }

        public ICommunicator GetCommunicator()
        {
            return _communicator;
        }

        public void EchoOn()
        {
            if (_communicator != null)
            {
                var Command = MotorCommand.EchoOn();
                if (!string.IsNullOrEmpty(Command))
                {

                    // Sent with -1, the same value as NO_TIMEOUT.
                    _communicator.ExecuteCommand(Command, -1);


                }
            }
        }

        public void EchoOff()
        {
            if (_communicator != null)
            {
                string Command = MotorCommand.EchoOff();
                if (!string.IsNullOrEmpty(Command))
                {
                    _communicator.ExecuteCommand(Command, -1);
                }
            }
        }

        public long GetVelocity()
        {
            int value = 0;
            if (_communicator != null)
            {
                string cmd = MotorCommand.GetVelocity();
                string response = _communicator.ExecuteCommand(cmd, 800);
                // If '=' is missing or first (index 0 or less), the result stays 0.
                int equalsIndex = response.IndexOf('=');
                if (equalsIndex > 0)
                {
                    // Exactly six characters after '=' are parsed and then scaled. For example, a
                    // reply ending "=2.500000" reads "2.5000", giving 2500; the int cast
                    // truncates. Fewer than six characters after '=' makes Substring throw.
                    value = (int)(double.Parse(response.Substring(equalsIndex + 1, 6), CultureInfo.InvariantCulture) * 1000);
                }
            }
            return value;
        }

        public void DefineVelocity(long velocity)
        {
            // Only a value that differs from the cache is sent; ForceVelocity itself sends without
            // comparing.
            if (velocity != _velocity)
            {

                this.ForceVelocity(velocity);


            }
        }


        private void ForceVelocity(long velocity)
        {
            if (_communicator != null)
            {
                // Sent in controller units rounded to two decimals. For example, 1234 becomes
                // 1.234 and is sent as 1.23, while _velocity keeps 1234.
                var cmd = MotorCommand.DefineVelocity(Math.Round(Convert.ToDouble(velocity) / 1000, 2), Channel);
                _communicator.ExecuteCommand(cmd, DEFAULT_INIT_COMMAND_TIMOUT);
            }
            // The cache is updated even when no communicator exists, so a later DefineVelocity
            // with the same value sends nothing.
            this._velocity = velocity;
            string description = this.DeviceDescription + " (" + this.PortName + ") " + "Define velocity: " + this.Velocity.ToString();
            Log.Info(description);
        }

        /// <summary>
        /// Only the caches change and no command is sent, so a following Define call with the same
        /// value is skipped as unchanged.
        /// </summary>
        public void SetSpeeds(long speed, long acceleration)
        {
            this._velocity = speed;
            this._acceleration = acceleration;
        }

        public void GetMaximumVelocity()
        {

            if (_communicator != null)
            {
                string Command = MotorCommand.GetMaximumVelocity();

                string response = _communicator.ExecuteCommand(Command, DEFAULT_INIT_COMMAND_TIMOUT);

                // Everything after the first '=' up to the end is parsed. With no '=', IndexOf
                // gives -1, so startIndex is 0 and the whole reply is parsed. For example,
                // "...=2.5" gives 2500.
                var startIndex = response.IndexOf("=") + 1;

                var valueLength = response.Length - response.IndexOf("=") - 1;
                var velString = response.Substring(startIndex, valueLength);

                VelocityMaximum = (int)(Convert.ToDouble(velString, CultureInfo.InvariantCulture) * 1000);

                string devDescription = this.DeviceDescription + " (" + this.PortName + ") " + "Max.velocity: " + VelocityMaximum.ToString();
                Log.Info(devDescription);

            }
        }

        public void GetMaximumAcceleration()
        {

            if (_communicator != null)
            {
                string Command = MotorCommand.GetMaximumAcceleration();

                string response = _communicator.ExecuteCommand(Command, DEFAULT_INIT_COMMAND_TIMOUT);


                var startIndex = response.IndexOf("=") + 1;

                var valueLength = response.Length - response.IndexOf("=") - 1;
                var velString = response.Substring(startIndex, valueLength);

                this.AccelerationMaximum = (int)(Convert.ToDouble(velString, CultureInfo.InvariantCulture) * 1000);

                string devDescription = this.DeviceDescription + " (" + this.PortName + ") " + "Max.acceleration: " + AccelerationMaximum.ToString();
                Log.Info(devDescription);

            }
        }

        public void GetMaximumDeceleration()
        {

            if (_communicator != null)
            {
                string Command = MotorCommand.GetMaximumDeceleration();

                // Uses a 2000 ms timeout rather than the default, and the result is not logged.
                string response = _communicator.ExecuteCommand(Command, 2000);

                var startIndex = response.IndexOf("=") + 1;

                var valueLength = response.Length - response.IndexOf("=") - 1;
                var velString = response.Substring(startIndex, valueLength);

                DecelerationMaximum = (int)(Convert.ToDouble(velString, CultureInfo.InvariantCulture) * 1000);


            }
        }

        public long GetAcceleration()
        {
            int value = 0;
            if (_communicator != null)
            {
                string cmd = MotorCommand.GetAcceleration();
                string response = _communicator.ExecuteCommand(cmd, 800);
                int equalsIndex = response.IndexOf('=');
                response = response.Trim();
                if (equalsIndex > 0)
                {
                    // Same six-character read and ×1000 scaling as GetVelocity; equalsIndex is
                    // taken before the Trim above.
                    value = (int)(double.Parse(response.Substring(equalsIndex + 1, 6), CultureInfo.InvariantCulture) * 1000);
                }
            }
            return value;
        }

        public void DefineAcceleration(long acceleration)
        {
            if (this._communicator != null)
            {
                // Nothing happens without a communicator, unlike ForceVelocity, which still
                // updates the cache.
                ForceAcceleration(acceleration);
            }
        }


        private void ForceAcceleration(long acceleration)
        {
            // The comparison with the cache lives here rather than in DefineAcceleration. The log
            // line below is written even when the value is unchanged and no command is sent.
            if (acceleration != _acceleration)
            {
                var cmd = MotorCommand.DefineAcceleration(Math.Round(Convert.ToDouble(acceleration) / 1000, 2), Channel);
                this._communicator.ExecuteCommand(cmd, DEFAULT_INIT_COMMAND_TIMOUT);
                this._acceleration = acceleration;
            }
            string description = "(MOTCON) Define acceleration/deceleration: " + this.Acceleration.ToString();
            Log.Info(description);
        }



        #region Motor move methods

        public void MoveRelative(int length, bool isAbortMotionEnabled)
        {
            // Stored even when the move is then rejected.
            IsAbortMotionEnabled = isAbortMotionEnabled;
            // _isMoving is cleared only by a status event reporting no motion, so the stream must
            // be running for a second move to be accepted.
            if (_isMoving)
            {
                Log.Error(String.Format("Attempted move axis: {0} while already in motion", Axis));
                Log.Error(String.Format("MoveRelative: length: {0}", length));
                return;
            }

            if (_communicator != null)
            {

                // The flag is set and MotionStarted raised before the command is sent, so a move
                // is reported as started even if the send later fails.
                _isMoving = true;
                var handlerStarted = MotionStarted;
                if (handlerStarted != null)
                    handlerStarted(this, null);
                // For example, length 2500 is sent as 2.5.
                var cmd = MotorCommand.MoveRelative(Convert.ToDouble(length) / 1000, Channel);
                var resultCommand = _communicator.ExecuteCommand(cmd, DEFAULT_INIT_COMMAND_TIMOUT);
            }
        }

        public void MoveAbsolute(int length, bool isAbortMotionEnabled)
        {
            IsAbortMotionEnabled = isAbortMotionEnabled;
            if (_isMoving)
            {
                Log.Error(String.Format("Attempted move axis: {0} while already in motion", Axis));
                Log.Error(String.Format("MoveAbsolute: length: {0}", length));
                return;
            }

            if (_communicator != null)
            {

                _isMoving = true;
                var handlerStarted = MotionStarted;
                if (handlerStarted != null)
                    handlerStarted(this, null);
                string cmd = MotorCommand.MoveAbsolute(length / 1000.0, Channel);
                var resultCommand = _communicator.ExecuteCommand(cmd, DEFAULT_INIT_COMMAND_TIMOUT);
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

            if (_communicator != null)
            {

                _isMoving = true;
                var handlerStarted = MotionStarted;
                if (handlerStarted != null)
                    handlerStarted(this, null);
                // The target is returned in the same units as Position; the move is then made
                // relative to the current streamed Position.
                int relativeWorldDistance = MotorCalculator.CalculateDistanceUsingSensorAngle(length, sensorAngle);
                // For example, Position 5000 with target 2000 gives 3.0, negated below to -3.0; a
                // target of 8000 gives +3.0, and an equal target gives 0.
                double objectDistance = Math.Abs(this.Position - relativeWorldDistance) / 1000.0;
                int moveDirctn;
                if (relativeWorldDistance < this.Position)
                {
                    moveDirctn = (int)Direction.Negative;

                }
                else
                {
                    moveDirctn = (int)Direction.Positive;
                }

                if (moveDirctn == (int)Direction.Negative)
                    objectDistance = objectDistance * (-1);

                string cmd = MotorCommand.MoveRelative(objectDistance, Channel);
                var resultCommand = this._communicator.ExecuteCommand(cmd, DEFAULT_INIT_COMMAND_TIMOUT);
            }
        }

        
        public event EventHandler MotionStarted;

        public event EventHandler MotionStopped;

        public event EventHandler PositionChanged;

        public event EventHandler MotorChannelLedColorChanged;



        public event EventHandler EmergencyStop;
        /// <summary>
        /// Set only through Init, so it stays null for the dummy constructor.
        /// </summary>
        private string PortName { get; set; }
        private string device_string;
        private int accelerationMaximum;
        public int velocityMaximum;
        private int[] ledRGB;

        public void DefineHome()
        {
            if (_communicator != null)
            {
                string cmd = MotorCommand.DefineHome(Channel);
                _communicator.ExecuteCommand(cmd, DEFAULT_INIT_COMMAND_TIMOUT);
                //pretty sure these are not responded with any values.
            }
        }

        public void GoHome()
        {
            if (_communicator != null)
            {
                IsAbortMotionEnabled = true;
                // Moves by minus the current Position. For example, Position 12500 sends -12.5.
                // This relies on the streamed Position being current, and it neither checks nor
                // sets _isMoving.
                double x = (double)-Position / 1000;
                string cmd = MotorCommand.MoveRelative(x, Channel);
                _communicator.ExecuteCommand(cmd, DEFAULT_INIT_COMMAND_TIMOUT);

                // using absolute is hoping there is a zero point. use relative because of this unknown.
            }
        }

        public void AbortMotion()
        {
            if (_communicator != null)
            {
                CommandReader commandreader = new CommandReader();
                string cmd = MotorCommand.AbortMotion(Channel);
                string resultCommand = _communicator.ExecuteCommand(cmd, DEFAULT_INIT_COMMAND_TIMOUT);

                // The abort reply is parsed into an AbortPackage. The 200 ms sleep below blocks
                // the calling thread.
                AbortPackage package = (AbortPackage)commandreader.Reader(typeof(AbortPackage), resultCommand);
                Log.Info("UniMOTCON: AbortMotion!");
                Thread.Sleep(200); //wait for move to stop
            }
        }
        

        public void StartFreeMove(int length)
        {
            if (_communicator != null)
            {
                IsAbortMotionEnabled = false;
                // Length is clamped to [-100, 100], for example 250 becomes 100. Unlike the other
                // moves, the clamped value is sent without dividing by 1000, and _isMoving and
                // MotionStarted are left alone.
                if (length < -100)
                    length = -100;
                else if (length > 100)
                    length = 100;



                string cmd = MotorCommand.MoveRelative(length, Channel);
                var resultCommand = _communicator.ExecuteCommand(cmd, DEFAULT_INIT_COMMAND_TIMOUT);
            }
        }




        #endregion

        public MotorMode MotorMode { get; set; }

        public bool CheckIfAxisExists(int _ID)
        {
            bool Exists = false;
            var ReceivedData = new StringBuilder(400);
            try
            {
                var Command = MotorCommand.GetStageAssignements();
                // Splitting on both '=' and '_' turns a reply of the form a=b_c_d_e into five
                // fields: a is the motor id, c the stored axis and e the serial number.
                string[] Response = _communicator.ExecuteCommand(Command, DEFAULT_INIT_COMMAND_TIMOUT)?.Split(new char[] { '=', '_' });
                if (Response == null)

                {
                    return false;
                }

                // Any field count other than exactly five, such as an error reply, leaves Exists
                // false.
                if (Response.Length == 5)
                    Exists = true;

                if (Exists)

                {

                    string z = Response[0];

                    string sbits = Response[1];

                    // The axis and serial number are stored before the axis comparison, so they
                    // are kept even when the result turns out false.
                    this.MOTCON_axis = Response[2];
                    this.SerialNumber = Response[4];


                    ID_Motor = int.Parse(z);
                    if (MOTCON_axis != Axis.ToString())
                    {
                        Exists = false;
                    }
                    else
                    {
                        //in case someone has rated system with very high accelerations or velocities, then we cannot set our lower velocities or accelerations
                        //set these in the beginning.
                        DefineVelocity(1000);
                        // DefineVelocity sends only when the cache differs from 1000, while
                        // ForceAcceleration compares the same way for acceleration.
                        DefineAcceleration(1000);

                        // The caches are replaced by what the controller reports back, so they
                        // reflect any rounding it applied.
                        _velocity = this.GetVelocity();
                        _acceleration = this.GetAcceleration();
                        GetMaximumAcceleration();
                        GetMaximumDeceleration();
                        GetMaximumVelocity();

                       
                     
                        var infoMessage = string.Format("UniMOTCON discovered, fw {0}, hw {1}, serialnumber {2}, com port {3}", deviceInfo.FwVersion, deviceInfo.HwVersion, deviceInfo.SerialNo, sharedSerialPort.PortName);
                        Log.Info(infoMessage);

                    }

                }

            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }

            return Exists;
        }

        private string SerialNumber { get; set; }

        private void ParseDeviceString(string device_string)
        {
            // Fewer than four '_'-separated parts makes the indexing below throw.
            var idparams = device_string.Split(new Char[] { '_' }); // DeviceTypeId_Axis_Seriesid_SerialNumber
            var deviceAxis = idparams[1];

            var sn = idparams[3]; // 4 == serialnumber

            Log.Info(string.Format("Parsed axis {0}, sn#: {1}", deviceAxis, sn));
        }

        public string VelocityText { get { return "Velocity (µm/s)"; } }
        public string AccelerationText { get { return "Acceleration (µm/s²)"; } }


        /// <summary>
        /// Shows the current maxima, for example "Range 0 - 20000.  Default 1000" before
        /// CheckIfAxisExists reads the real limits.
        /// </summary>
        public string AccelerationTooltip { get { return $"Range 0 - {AccelerationMaximum}.  Default {this.AccelerationDefault}"; } }
        public string VelocityTooltip { get { return $"Range 0 - {VelocityMaximum}.  Default {this.VelocityDefault}"; } }

        public int AccelerationMaximum
        {
            get { return this.accelerationMaximum; }
            private set { this.accelerationMaximum = value; }
        }
        public int AccelerationDefault { get { return DEFAULT_ACCELERATION; } }
        public int AccelerationMinimum { get { return 0; } }

  
        public int VelocityMinimum { get { return 0; } }
        public int VelocityMaximum
        {
            get { return this.velocityMaximum; }
            private set { this.velocityMaximum = value; }
        }
        public int VelocityDefault { get { return DEFAULT_VELOCITY; } }
      
        /// <summary>
        /// If we begin identification, a global guardian is obtained in order not to get multi-reentrency
        /// </summary>
        private bool identificationInProgress = false;
        /// <summary>
        /// Filled by GetMaximumDeceleration; starts at 20000 from the constructor.
        /// </summary>
        private int DecelerationMaximum { get; set; }

        private const int TICK_COUNT_TO_MICRO_METER_FACTOR = 2;
        /// <summary>
        /// Timeout passed to ExecuteCommand for most commands in this class.
        /// </summary>
        private const int DEFAULT_INIT_COMMAND_TIMOUT = 5000;
        private const int NO_TIMEOUT = -1;
        private const int DEFAULT_ACCELERATION = 1000;
        private const int DEFAULT_VELOCITY = 1000;
        private MotorAxis _axis;
        private long _velocity;
        private long _acceleration;
        private int _position;
        private readonly IMotorCommunicator _communicator;
        private bool _isMoving;
        private static readonly object PortLock = new object();
        private SolidColorBrush motorLed;
        public int Channel { get { return channel; } set { channel = value; } }
        public int[] LedRGB { get { return ledRGB; } set { ledRGB = value; } }
        public SolidColorBrush MotorLed
        {

            get
            {
                SolidColorBrush colorBrush = null;
                if (this.motorLed != null)
                {
                    return this.motorLed;
                }



                // ledRGB is read as [channel, R, G, B] indexed by ColorScheme, and a component
                // lights only when it is exactly 1. Fewer than 4 entries gives black. A value
                // passed to the setter is returned in place of this.
                if (ledRGB != null && ledRGB.Length >= 4)
                {
                    colorBrush = new SolidColorBrush(Color.FromRgb(
                        (byte)((ledRGB[(int)ColorScheme.Red]) == 1 ? 0xff : 0),
                        (byte)((ledRGB[(int)ColorScheme.Green]) == 1 ? 0xff : 0),
                        (byte)((ledRGB[(int)ColorScheme.Blue]) == 1 ? 0xff : 0)));
                }
                else
                {
                    colorBrush = new SolidColorBrush(Color.FromRgb(0x00, 0x00, 0x00));
                }


                return colorBrush;
            }
            set
            {
                // The change event is raised on every set, even when the same brush is assigned
                // again.
                this.motorLed = value;
                var MotorChannelLedColorChanged = this.MotorChannelLedColorChanged;
                if (MotorChannelLedColorChanged != null) { MotorChannelLedColorChanged(this, null); }

            }

        }
        public bool IsAbortMotionEnabled { get; set; }

        public bool HasIdentificationLED()
        {
            return true;
        }

        public void StartIdentificationBlink()
        {
            // Each of the four loops shows white and then the original colour for 350 ms each, so
            // about 2.8 s of sleeping plus command time.
            var sleepMs = 350;

            var channel = Channel;
            CommandReader commandreader = new CommandReader();
            int[] channelBaseRGB = new int[4];
            var cmd = MotorCommand.ChannelLedColor(channel);
            // The current colour is read synchronously on the caller's thread before any blinking,
            // so it can be restored after each white step.
            var resultCommand = this._communicator.ExecuteCommand(cmd, DEFAULT_INIT_COMMAND_TIMOUT);
            ChannelLedColorPackage package = (ChannelLedColorPackage)commandreader.Reader(typeof(ChannelLedColorPackage), resultCommand);
            // Elements are read as [channel, R, G, B]. If the reply does not parse and package is
            // null, the array is null; the thread's first indexing then throws, the catch logs it,
            // and the flag is cleared.
            channelBaseRGB = package?.get_RGB;
            var thread = new Thread(() =>

            {
                try
                {
                    identificationInProgress = true;
                    for (int i = 0; i < 4; i++)
                    {
                         cmd = MotorCommand.SetChannelLedColor(channelBaseRGB[0], 1, 1, 1);
                        _communicator.ExecuteCommand(cmd, DEFAULT_INIT_COMMAND_TIMOUT);
                        Thread.Sleep(sleepMs);
                         cmd = MotorCommand.SetChannelLedColor(channelBaseRGB[0], channelBaseRGB[1], channelBaseRGB[2], channelBaseRGB[3]);
                        _communicator.ExecuteCommand(cmd, DEFAULT_INIT_COMMAND_TIMOUT);
                        Thread.Sleep(sleepMs);
                    }

                }
                catch (Exception ex)
                {
                    Log.Error(ex.ToString());
                    //Some kind of error with command transfer, power must be cycled to reset it!

                }
                finally
                {
                    identificationInProgress = false;
                }
            });
            // A call made while a blink is running still sends the colour query above, but it does
            // not start a second thread.
            if (!identificationInProgress)
            {

                thread.Start();
            }



            return;
        }


        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);



    }
}
