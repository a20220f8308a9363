/*
 * Talks to a motor controller over a serial port that the caller has already opened, and turns the
 * controller's replies into position and status events. CommandBuilder builds each request and
 * ExecuteCommand sends it, holding the DeviceUtils monitor so that each request finishes before
 * the next one starts. CommandReader then decodes the text reply into a package object. Position
 * streaming runs on a DispatcherTimer: StartStreaming flags an axis and creates the timer on first
 * use, each tick polls the flagged axes through GetPosition, and StopStreaming stops the timer
 * once no axis is flagged. DeviceInfo only holds firmware and hardware versions and a serial
 * number.
 */
using Newtonsoft.Json;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Device.Motor.Events;
using Suite.Device.Motor.Interface;
using Suite.Device.QuavaRix.Driver;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Threading;

namespace Suite.Device.QuavaRix
{
    public class Communicator : IMotorCommunicator
    {
        /// <summary>
        /// Owns the monitor object and the single-byte receive buffer that every command uses;
        /// ExecuteCommand locks this monitor for the whole write and read.
        /// </summary>
        private DeviceUtils deviceUtils;
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly System.Threading.AutoResetEvent AutoEvent = new System.Threading.AutoResetEvent(false);

        public int ID;
        public string _ID;
        public string StageAxisAssignment;

        private System.IO.Ports.SerialPort serialPort;

        private readonly string _portName;
        private bool _isConnected;

        private bool _streamPositionX;
        private bool _streamPositionY;
        private bool _streamPositionZ;

        private DispatcherTimer _positionTimer;
        private bool _streamingPosition;

        /// <summary>
        /// The port must be non-null, because its PortName is read here. The object counts as
        /// connected from construction without any traffic on the port, and the constructor does
        /// not open the port.
        /// </summary>
        public Communicator(System.IO.Ports.SerialPort port)
        {
            serialPort = port;
            _portName = serialPort.PortName;
            deviceUtils = new DeviceUtils();
            _isConnected = true;
        }

        public string DeviceIdentification { get; private set; }

        private string Response { get; set; }
        
        private string Result { get; set; }

        public bool IsPortOpen
        {
            get { return serialPort.IsOpen; }
        }

        public string PortName
        {
            get { return _portName; }
        }
        
        public bool IsConnected
        {
            get { return _isConnected; }
        }
            
        public bool IsBusy { get; set; }

        /// <summary>
        /// The position changed event.
        /// </summary>
        public event Suite.Device.Motor.Events.EventHandlers.PositionEventHandler PositionChanged;

        /// <summary>
        /// The status changed event.
        /// </summary>
        public event Suite.Device.Motor.Events.EventHandlers.StatusEventHandler StatusChanged;

        /// <summary>
        /// The timeout.
        /// </summary>
        private int timeout = 3000;

        /// <summary>
        /// Keyed by controller channel number, with the axis as the value, so a lookup by axis has
        /// to scan the values.
        /// </summary>
        public Dictionary<int, MotorAxis> ChannelAxisMapping = new Dictionary<int, MotorAxis>();

        /// <summary>
        /// Returns the flag set in the constructor and cleared by Disconnect; nothing is sent to
        /// the device.
        /// </summary>
        public bool Connect()
        {
            return _isConnected;
        }

        ///<Summary>
        /// Disconnect from the port.
        ///</Summary>
        public void Disconnect()
        {
            // The steps run in order: close, unsubscribe, dispose. If one throws, the remaining
            // steps are skipped, a warning is logged and IsConnected stays true.
            try
            {
                if (serialPort.IsOpen)
                {
                    serialPort.Close();
                }

                serialPort.ErrorReceived -= SerialPortErrorReceived;
                serialPort.Dispose();
                _isConnected = false;
                Response = string.Empty;
            }
            catch (Exception e)
            {
                Log.Warn(string.Format("Failed to disconnect port {0}", _portName), e);
            }
        }

        /// <summary>
        /// Uses a 5000 ms limit rather than the 3000 ms field default. A null or empty reply, as
        /// returned after a read timeout, is dropped here without further logging.
        /// </summary>
        public void CompleteConnectionProces()
        {
            StringBuilder devInfo = new StringBuilder(256);

            DevicePackage pck = null;

            CommandBuilder builder = new CommandBuilder();
            string command = builder.GetDeviceDetailsCommand();

            string result = ExecuteCommand(command, 5000);

            if (result != null && result.Length > 0)
            {
                CommandReader reader = new CommandReader();
                // A reply that fails to decode is logged and nothing else is read from it.
                pck = (DevicePackage)reader.Reader(typeof(DevicePackage), result);
                if (pck == null)
                {
                    Log.Error("There was a communication error. Failed to read/decode device data package.");
                    return;
                }

                string str = "(UniMOTCON-1) DeviceIdentification : " + pck.getdevicename;
                Log.Info(str);

                // Only index 1 of getaxis is logged, and only when the package holds at least two
                // axis entries.
                if (pck.getaxis != null && pck.getaxis.Count() > 1)
                {
                    string str1 = "(UniMOTCON-1) List Of Current Axis Identifiers : " + pck.getaxis[1];
                    Log.Info(str1);
                }
            }
        }

        private void ParseStageAxisAssignment()
        {
        }

        ~Communicator()
        {
        }

        public void CloseConnection()
        {
        }

        /// <summary>
        /// Acts only when no port was supplied; it then creates and opens a fixed port at 9600
        /// baud.
        /// </summary>
        private void EnsureSerialPortInitialized()
        {
            if (serialPort == null)
            {
                serialPort = new System.IO.Ports.SerialPort("COM1", 9600);
                serialPort.Open();
            }
        }

        private string GetResponse()
        {
            return Result;
        }

        #region EventHandler

        /// <summary>
        /// Clears the stored reply text and logs the port error; it does not retry.
        /// </summary>
        void SerialPortErrorReceived(object sender, System.IO.Ports.SerialErrorReceivedEventArgs e)
        {
            Response = string.Empty;
            Log.Warn(string.Format("Serial port received an error. Event Type: {0}, Port:{1}", e.EventType, serialPort.PortName));
        }

        #endregion

        /// <summary>
        /// The axis flag is set before the timer check, so a second axis joins the running timer on
        /// its next tick instead of creating another one.
        /// </summary>
        public void StartStreaming(MotorAxis axis)
        {
            switch (axis)
            {
                case MotorAxis.X:
                    _streamPositionX = true;
                    break;
                case MotorAxis.Y:
                    _streamPositionY = true;
                    break;
                case MotorAxis.Z:
                    _streamPositionZ = true;
                    break;
            }

            if (!_streamingPosition)
            {
                StreamPositions();
                _streamingPosition = true;
            }

        }

        /// <summary>
        /// Axes other than X, Y and Z change no flag. The timer stops only once all three flags are
        /// clear.
        /// </summary>
        public void StopStreaming(MotorAxis axis)
        {
            switch (axis)
            {
                case MotorAxis.X:
                    _streamPositionX = false;
                    break;
                case MotorAxis.Y:
                    _streamPositionY = false;
                    break;
                case MotorAxis.Z:
                    _streamPositionZ = false;
                    break;
            }

            if (!_streamPositionX && !_streamPositionY && !_streamPositionZ)
            {
                StopStreamings();
            }
        }

        /// <summary>
        /// _streamingPosition is reset only when a timer exists, and a later StartStreaming then
        /// creates a fresh timer.
        /// </summary>
        private void StopStreamings()
        {
            if (_positionTimer != null)
            {
                _positionTimer.Stop();
                _streamingPosition = false;
            }
        }

        /// <summary>
        /// A DispatcherTimer raises Tick on the dispatcher of the thread that created it, so each
        /// poll, including its blocking serial read, runs on that thread.
        /// </summary>
        private void StreamPositions()
        {
            _positionTimer = new DispatcherTimer();
            _positionTimer.Interval = TimeSpan.FromMilliseconds(700);

            _positionTimer.Tick += (e, x) =>
            {
                GetPositions();
            };
            _positionTimer.Start();
        }

        /// <summary>
        /// Axes are polled in the order Z, X, Y. An exception from one axis is logged once and
        /// skips the axes after it for that tick.
        /// </summary>
        private void GetPositions()
        {
            try
            {
                if (_streamPositionZ)
                {
                    // FirstOrDefault returns a default pair when no entry maps to the axis, so
                    // channel 0 is queried in that case.
                    int channel = ChannelAxisMapping.FirstOrDefault(x => x.Value == MotorAxis.Z).Key;
                    GetPosition(MotorAxis.Z, channel);
                }

                if (_streamPositionX)
                {
                    int channel = ChannelAxisMapping.FirstOrDefault(x => x.Value == MotorAxis.X).Key;
                    GetPosition(MotorAxis.X, channel);
                }

                if (_streamPositionY)
                {
                    int channel = ChannelAxisMapping.FirstOrDefault(x => x.Value == MotorAxis.Y).Key;
                    GetPosition(MotorAxis.Y, channel);
                }
            }
            catch (Exception e)
            {
                Log.Warn(string.Format("Failed to get position of motor: {0}", e));
            }
        }

        /// <summary>
        /// Sends a position request for the channel, decodes the reply into a GetPositionPackage
        /// and raises events from it. Nothing is raised when the reply is empty or fails to decode,
        /// and the axis argument only labels the events.
        /// </summary>
        public void GetPosition(MotorAxis axis, int channel)
        {
            bool motorIsMoving = false;
            GetPositionPackage pck = null;
            CommandBuilder builder = new CommandBuilder();
            string command = builder.GetPositionCommand(channel);

            string result = ExecuteCommand(command, timeout);

            if (result != null && result.Length > 0)
            {
                CommandReader reader = new CommandReader();
                pck = (GetPositionPackage)reader.Reader(typeof(GetPositionPackage), result);
                int tellStatus = 0;
                int position;

                if (pck != null)
                {
                    // Element 6 of tell_status is treated as an error code; a nonzero value is
                    // logged, but the position is still reported.
                    tellStatus = pck.tell_status[6];
                }
                else
                {
                    Log.Error("There was a communication error. Failed to read/decode position data package.");
                    return;
                }

                if (tellStatus != 0)
                {
                    Log.Error("UniMOTCON-1 reported error code: " + tellStatus);
                }

                // The reported value in mm is scaled by 1000 to µm and rounded to the nearest µm.
                // For example, 1.2344 gives 1234.4, which rounds to 1234.
                position = (int)Math.Round(pck.get_position[1] * 1000, 0); // Neue Position dem Delegaten übergeben
                // Bit 0 of move_status[1] marks motion: for example, 3 & 1 = 1 gives IsMoving
                // true, while 2 & 1 = 0 gives false.
                int moveStatus = pck.move_status[1];
                int mot_status = pck.tell_status[2];

                if ((moveStatus & 0x1) == 1)
                {
                    motorIsMoving = true;
                }

                // Shifting right by 6 gives 1 only for values 64 through 127; for example, 64 >> 6
                // = 1 and 32 >> 6 = 0. A match raises StatusChanged with EmergencyStop set before
                // the regular events.
                if ((mot_status >> 6) == 1) // test for emergency stop
                {
                    Log.Error("UniMOTCON-1 reported EMERGENCY STOP: Channel: " + ID);

                    if (StatusChanged != null)
                    {
                        StatusChanged(this, new MotorEventArgs { Axis = axis, Position = position, IsMoving = motorIsMoving, EmergencyStop = true });
                    }
                }

                if (PositionChanged != null)
                {
                    PositionChanged(this, new MotorEventArgs { Axis = axis, Position = position, IsMoving = motorIsMoving });
                }

                // Raised for every decoded reply. During an emergency stop, subscribers therefore
                // get StatusChanged twice, and the second time carries no position or emergency
                // flag.
                StatusChanged?.Invoke(this, new MotorEventArgs { Axis = axis, IsMoving = motorIsMoving });
            }
        }

        /// <summary>
        /// DeviceUtils.ExecuteCommand locks the same monitor again; C# locks are re-entrant on one
        /// thread, so the nested lock does not block. The result is the reply text, or null on
        /// cancellation, write failure or read timeout.
        /// </summary>
        public string ExecuteCommand(string command, int timeout)
        {
            lock (deviceUtils._monitor)
            {
                return deviceUtils.ExecuteCommand(serialPort, timeout, null, command);
            }
        }
    }
    /// <summary>
    /// The three values are set once by the constructor and cannot be changed from outside, because
    /// the setters are private.
    /// </summary>
    public class DeviceInfo
    {

        public DeviceInfo(Version fwVersion, Version hwVersion, string serialNo)
        {
            FwVersion = fwVersion;
            HwVersion = hwVersion;
            SerialNo = serialNo;
        }

        public Version FwVersion { get; private set; }

        public Version HwVersion { get; private set; }

        public string SerialNo { get; private set; }
    }
}
