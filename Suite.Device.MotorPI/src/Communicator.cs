/*
 * Drives a motion controller over a serial line at 115200 baud, with 8 data bits, no parity and
 * one stop bit. Connect opens the port and hooks the receive handler. It then queries the device
 * identification, axis identifiers and stage assignment, and stores each reply. ExecuteCommand
 * writes a command and blocks on a per-instance event. The receive handler stores the last
 * newline-terminated line in Result and signals that event. Position streaming sets per-axis flags
 * and runs a 700 ms DispatcherTimer whose ticks hand polling to the thread pool, which queries
 * move status and position for each enabled axis and raises StatusChanged and PositionChanged.
 */
using System;
using System.Globalization;
using System.IO.Ports;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using log4net;
using Suite.Device.Interfaces;
using Suite.Device.Motor.Events;
using static Suite.Device.Motor.Events.EventHandlers;
using Suite.Device.Motor.Interface;

namespace Suite.Device.MotorPI
{
    public class Communicator : IMotorCommunicator, ICommunicator
    {
        #region Fields

        # region Q: Logging

        // ---------- Error logging ----------
        private static readonly ILog Log = LogManager.GetLogger
            (MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        # region Q: ID
        public int ID;
        /// <summary>
        /// Holds the raw reply to the axis identifier query made while connecting, or an empty
        /// string if that query got no reply within 2000 ms.
        /// </summary>
        public string _ID;

        #endregion

        #region Q: ID F
        /// <summary>
        /// Raw reply to the stage assignment query made while connecting; empty if no reply came
        /// within 2000 ms.
        /// </summary>
        public string StageAxisAssignment;

        #endregion

        #region Q: Public F

        /// <summary>
        /// Per instance, so a reply on one port only releases a wait on that same port.
        /// </summary>
        private readonly AutoResetEvent AutoEvent = new AutoResetEvent(false);
        private readonly SerialPort _serialPort;
        private readonly string _portName;
        private bool _isConnected;
        /// <summary>
        /// Per-axis polling flags, set by StartStreaming and StopStreaming on the caller's thread
        /// and read by GetPositions on a pool thread.
        /// </summary>
        private bool _streamPositionX;
        private bool _streamPositionY;
        private bool _streamPositionZ;
        #endregion

        #endregion
        #region Events

        /// <summary>
        /// Raised on a thread pool thread, not on the thread that started streaming. Position is
        /// the parsed reply value times 1000, truncated toward zero.
        /// </summary>
        public event PositionEventHandler PositionChanged;

        /// <summary>
        /// Raised on a pool thread each time a move status reply parses as an integer; IsMoving is
        /// bit 0 of that integer.
        /// </summary>
        public event StatusEventHandler StatusChanged;

        #endregion

        #region M: Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="portName">Port name for the device.</param>
        public Communicator(string portName)
        {
            _portName = portName;
            try
            {
                // Only configures the port; nothing is opened until Connect is called.
                _serialPort = new SerialPort
                {
                    PortName = portName,
                    BaudRate = 115200,
                    Parity = Parity.None,
                    DataBits = 8,
                    StopBits = StopBits.One
                };
            }
            catch (Exception e)
            {
                Log.Warn($"Failed to initialize Command executor of motor. Port:{_portName}", e);
            }
        }
        #endregion

        #region M: Connection handling

        /// <summary>
        /// Connect to the device.
        /// </summary>
        /// <returns></returns>
        public bool Connect()
        {
            try
            {
                // An already open port skips everything, so a second Connect returns the current
                // _isConnected without querying the device again.
                if (!_serialPort.IsOpen)
                {
                    _serialPort.Open();
                    if (_serialPort.IsOpen)
                    {
                        // Handlers are attached only after Open succeeds, so a failed open leaves
                        // none registered.
                        _serialPort.DataReceived += SerialPortDataReceived;
                        _serialPort.ErrorReceived += SerialPortErrorReceived;
                        _isConnected = true;
                        // Must come after _isConnected is set, because ExecuteCommand returns an
                        // empty string without sending while IsConnected is false. Its three
                        // queries can block Connect for up to about 6 seconds.
                        CompleteConnectionProces();
                        
                    }
                }
            }
            catch (UnauthorizedAccessException e)
            {
                Log.Warn($"Failed to open port {_portName}, Message: {e.Message}", e);
            }
            catch (Exception e)
            {
                Log.Warn($"Failed to open port {_portName}, Message: {e.Message}", e);
            }
            // False when opening threw; the exception is logged here and not rethrown to the
            // caller.
            return _isConnected;
        }

        /// <summary>
        /// Disconnect connection to the device.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                if (_serialPort.IsOpen)
                {
                    _serialPort.Close();
                }
                // Runs even if the port was already closed, so the handlers added by Connect are
                // removed on every successful Disconnect.
                _serialPort.DataReceived -= SerialPortDataReceived;
                _serialPort.ErrorReceived -= SerialPortErrorReceived;
                _serialPort.Dispose();
                _isConnected = false;
                Response = string.Empty;
            }
            catch (Exception e)
            {
                Log.Warn($"Failed to disconnect port {_portName}", e);
            }
        }
        # region M: Additional

        public string DeviceIdentification
        {
            get;
            private set;
        }
        public void CompleteConnectionProces()
        {
            StringBuilder strBuilder = new StringBuilder(256);
            string command = MotorCommand.GetDeviceIdentification();

            // execute it
            string deviceID = ExecuteCommand(command, 2000);
            // >2sec doesnt work properly
            DeviceIdentification = deviceID;
            string Out = "(MOTCON) DeviceIdentification : " + DeviceIdentification;
            Log.Info(Out);

            command = MotorCommand.GetAxisIdentifiers();
            deviceID = ExecuteCommand(command, 2000);
            // >2sec doesnt work properly
            _ID  = deviceID;
            string Out2 = "(MOTCON) List Of Current Axis Identifiers : " + _ID;
            Log.Info(Out2);

            command = MotorCommand.GetStageAssignements();
            deviceID = ExecuteCommand(command, 2000);
            // >2sec doesnt work properly
            StageAxisAssignment = deviceID;
            ParseStageAxisAssignment();
            string Out3 = "(MOTCON) Stage Assignment : " + StageAxisAssignment;
            Log.Info(Out3);
        }
        private void ParseStageAxisAssignment()
        {
        }

        #endregion

        ~Communicator()
        {
            
        }
        public void CloseConnection()
        {
        }

        #endregion

        #region M: Commands

        /// <summary>
        /// Holds the instance lock for the whole send-and-wait, so a second caller on this instance
        /// blocks until the first command's reply or timeout. Returns an empty string when not
        /// connected, on timeout, or when an exception is caught.
        /// </summary>
        public string ExecuteCommand(string command, int timeout = 3000)
        {
            // Serializes callers on this instance only. The AutoEvent belongs to this instance
            // as well.
            lock (this)
            {
                var response = string.Empty;
                if (IsConnected && _serialPort.IsOpen)
                {
                    try
                    {
                        // Commands of length 0 or 1 are not written as text; SendCommand sends the
                        // single byte 5 instead. GetPosition passes an empty string to use this
                        // path.
                        var sendBytes = command.Length <= 1;
                        // Clears a signal left by an unrequested or late reply, so the wait below
                        // ends only on data received after this point.
                        AutoEvent.Reset();
                        SendCommand(command, sendBytes);
                        // With -1 there is no wait, and whatever Result holds from the last
                        // received line is returned at once.
                        if (timeout != -1)
                        {
                            // A timeout returns an empty string instead of an older reply.
                            if (!AutoEvent.WaitOne(timeout))
                            {
                                return response;
                            }
                        }
                        // After a successful wait, Result holds the last line read by the receive
                        // handler for the data that signalled it.
                        response = GetResponse();
                    }
                    catch (Exception e)
                    {
                        Log.Warn($"Failed to execute motor command: {command}", e);
                    }
                }
                return response;
            }
        }

        private void SendCommand(string cmd, bool sendBytes = false)
        {
            try
            {
                try
                {
                   byte[] bytemsg ={5};
                    // Both timeouts are set to 500 ms on every send; the 500 ms read timeout also
                    // bounds ReadTo in the receive handler.
                    _serialPort.WriteTimeout = 500;
                    _serialPort.ReadTimeout = 500;
                    lock (_serialPort)
                    {                        
                        // Byte mode ignores the contents of cmd, so a one-character command is
                        // replaced by the byte 5 rather than sent as that character.
                        if (sendBytes)
                        {
                            _serialPort.Write(bytemsg, 0, bytemsg.Length);
                        }
                        else
                        {
                            _serialPort.Write(cmd);
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Warn($"Failed to send command: {cmd}, Port:{_serialPort.PortName}", e);
                }
            }
            catch (Exception e) { Log.Warn($"Failed to send command: {cmd}, Port:{_serialPort.PortName}", e); }
        }

        private string Response { get; set; }

        private string Result { get; set; }

        private string GetResponse()
        {
            return Result;
        }

        #endregion
        #region M: SerialPort
        private void SerialPortDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                // Reads every buffered line up to "\n", which is not included, and keeps the last
                // one. A ReadTo timeout after 500 ms on the first line is only logged, and the
                // waiter is not woken.
                var s = _serialPort.ReadTo("\n");
                while (_serialPort.BytesToRead > 0)
                {
                    try
                    {
                        s = _serialPort.ReadTo("\n");
                    }
                    catch (TimeoutException)
                    {
                        break;
                    }
                }
                // Written before Set, so the waiter in ExecuteCommand that this call wakes reads
                // the new value.
                Result = s;
                AutoEvent.Set();
               
            }
            catch (Exception exception)
            {
                Log.Warn(exception.Message, exception);
            }
        }

        /// <summary>
        /// Check for trailing <CR><LF> when port dont use * as start.
        /// </summary>
        /// <returns></returns>
        private bool CheckResponseStart()
        {
            return true;
        }

        /// <summary>
        /// Raises an event when error solely occurred at serial port.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SerialPortErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            // Only clears Response and logs; a waiting ExecuteCommand is not signalled and runs
            // until its timeout.
            Response = string.Empty;
            Log.Warn($"Serial port received an error. Event Type: {e.EventType}, Port:{_serialPort.PortName}");
        }

        #endregion

        #region M: Data streaming

        public void StartStreaming(Suite.Device.Enums.MotorAxis axis)
        {

            switch (axis)
            {
                case Suite.Device.Enums.MotorAxis.X:
                    _streamPositionX = true;
                    break;
                case Suite.Device.Enums.MotorAxis.Y:
                    _streamPositionY = true;
                    break;
                case Suite.Device.Enums.MotorAxis.Z:
                    _streamPositionZ = true;
                    break;
            }
            // The timer is created once per streaming session. Later StartStreaming calls for
            // other axes only set their flag, and the running poll picks it up.
            if (!_streamingPosition)
            {
                StreamPositions();
                _streamingPosition = true;
            }

        }
        public void StopStreaming(Suite.Device.Enums.MotorAxis axis)
        {
            switch (axis)
            {
                case Suite.Device.Enums.MotorAxis.X:
                    _streamPositionX = false;
                    break;
                case Suite.Device.Enums.MotorAxis.Y:
                    _streamPositionY = false;
                    break;
                case Suite.Device.Enums.MotorAxis.Z:
                    _streamPositionZ = false;
                    break;

            }

            // Polling stops only when no axis flag is left set; an axis value other than X, Y or Z
            // changes nothing.
            if (!_streamPositionX && !_streamPositionY && !_streamPositionZ)
            {
                StopStreamings();
            }
        }
        private void StopStreamings()
        {
            // Stopping leaves the timer object in place, and a later StartStreaming builds a new
            // one. A poll already queued on the pool still finishes.
            if (_positionTimer != null)
            {
                _positionTimer.Stop();
                _streamingPosition = false;
            }
        }

        #region Q: Position

        private DispatcherTimer _positionTimer;

        private bool _streamingPosition;

        private int _pollingPositions;

        private void StreamPositions()
        {
            // A DispatcherTimer ticks on the dispatcher of the thread that creates it, so ticks
            // arrive only if StartStreaming runs on a thread with a running dispatcher loop.
            _positionTimer = new DispatcherTimer()
            {
                Interval = TimeSpan.FromMilliseconds(700)
            };
            // The polling runs on a pool thread, and a tick is skipped while the previous poll is
            // still running. Each enabled axis sends up to three commands with 1000 ms waits,
            // which is much longer than the 700 ms interval.
            _positionTimer.Tick += ((e, l) =>
            {
                // Gate value 0 means idle and 1 means a poll is queued or running; only the tick
                // that swaps 0 to 1 queues work.
                if (Interlocked.CompareExchange(ref _pollingPositions, 1, 0) != 0)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    try
                    {
                        GetPositions();
                    }
                    finally
                    {
                        // Runs in finally so that an exception escaping GetPositions does not
                        // leave the gate at 1 and block every later poll.
                        Interlocked.Exchange(ref _pollingPositions, 0);
                    }
                });
            });
            _positionTimer.Start();
        }
        private void GetPositions()
        {
            try
            {
                // Axes are polled in the order Z, X, Y, one after another on the same pool thread.
                if (_streamPositionZ)
                {
                    GetPosition(Suite.Device.Enums.MotorAxis.Z);
                }
                if (_streamPositionX)
                {
                    GetPosition(Suite.Device.Enums.MotorAxis.X);
                }
                if (_streamPositionY)
                {
                    GetPosition(Suite.Device.Enums.MotorAxis.Y);
                }

            }
            catch (Exception e)
            {
                Log.Warn($"Failed to get position of motor: {e}");
            }
        }
        public void GetPosition(Suite.Device.Enums.MotorAxis axis)
        {

            MotorCommand.SelectBoardAddress((int)axis);
            int posSteps = 0;
            bool movingStatus = false;
            string position;
            string pos;
            var moveStatus = MotorCommand.MoveStatus();
            // An empty command has length 0, so ExecuteCommand sends the single byte 5, and this
            // reply is taken as the move status.
            var response = ExecuteCommand("", 1000);
            string error = MotorCommand.GetError();
            string response2 = ExecuteCommand(error, 1000);
            //sends back a whole value of 128
            if (!string.IsNullOrEmpty(response))
            {
                try
                {
                    // Bit 0 of the integer reply marks motion: 129 & 1 is 1, so IsMoving is true,
                    // while 128 & 1 is 0. A non-numeric reply makes int.Parse throw, the general
                    // catch logs it, and no status event is raised.
                    if (((int.Parse(response)) & (1)) == 1)
                    {
                        movingStatus = true;
                    }

                    if (StatusChanged != null)
                    {
                        StatusChanged(this, new MotorEventArgs { Axis = axis, IsMoving = movingStatus });
                    }

                }

                catch (InvalidCastException e)
                {
                    Log.Warn($"Failed to convert ms status: {e}");
                }
                catch (Exception e)
                {
                    Log.Error($"Error from parsing ms response: {e}");
                }
            }

            position = MotorCommand.TellPosition();
            // An empty reply, including a timeout, raises no PositionChanged for this axis.
            pos = ExecuteCommand(position, 1000);
            if (!string.IsNullOrEmpty(pos))
            {
                try
                {
                    // The value is taken after the first '=', or after the first '-' when there is
                    // no '='.
                    int lengthStart = pos.IndexOf('=');
                    if (lengthStart == -1)
                    {
                        lengthStart = pos.IndexOf('-');
                    }
                  

                    if (lengthStart != -1)
                    {
                        try
                        {
                            // A separator at index 0, as in a reply starting with "-", skips
                            // parsing, so posSteps stays 0 and PositionChanged still reports 0.
                            if (lengthStart > 0)
                            {
                                // Takes everything after the separator. For "1=0.5", lengthStart
                                // is 1 and lengthToEnd is 5 - 2 = 3, so "0.5" parses to 0.5 and
                                // times 1000 gives 500.
                                int lengthToEnd = pos.Length - (lengthStart + 1);
                                var realPosSteps = double.Parse(pos.Substring(lengthStart + 1, lengthToEnd), CultureInfo.InvariantCulture) * 1000;

                                posSteps = (int)realPosSteps;
                                // The cast truncates toward zero, so "1=0.0015" gives about 1.5,
                                // stored as 1, and the difference is logged. Negative values also
                                // truncate toward zero but are not logged, since -1.5 is not
                                // greater than -1.
                                if (realPosSteps > posSteps)
                                {
                                    Log.Debug($"Issue due to position rounded up: Position rounded to {posSteps} - is actually {realPosSteps}");
                                }

                            }

                        }
                        catch (Exception e)
                        {

                            // Note that this is actually the old way
                            int lengthToEnd = pos.Length - lengthStart - 2;
                            // When the scaled parse throws, this retry drops the last character of
                            // the reply and parses without the ×1000 scaling. If the retry also
                            // throws, the outer catch logs it and posSteps is still 0.
                            if (lengthStart > 0)
                            {
                                posSteps = (int)double.Parse(pos.Substring(lengthStart + 1, lengthToEnd), CultureInfo.InvariantCulture);
                         
                            }
                        }

                       

                    }
                    else
                    {
                        // A reply with neither separator is only logged, and PositionChanged below
                        // still fires with posSteps 0.
                        if (pos.Equals("0"))
                        {
                            Log.Error($"Out of sync");
                        }
                        else
                        {
                            Log.Warn(
                                $"Failed to get motor position. Response:{posSteps}, Didn't find the start.");
                            Log.Warn($"Response {pos}");
                        }

                    }
                }
                catch (Exception e)
                {
                    Log.Warn($"Failed to get motor position. Response:{posSteps} |||||| {e} ");
                }
                // Fires for every non-empty reply, including ones that failed to parse, in which
                // case Position is 0.
                if (PositionChanged != null)
                {
                    PositionChanged(this,
                        new MotorEventArgs { Axis = axis, Position = posSteps, IsMoving = movingStatus });
                }
            }
        }

        #endregion
        #endregion

        #region Q: Poperties

        /// <summary>
        /// IsPortOpen reads the port itself, while IsConnected is the flag set by Connect and
        /// cleared by Disconnect, so the two can differ if the port closes another way.
        /// </summary>
        public bool IsPortOpen => _serialPort.IsOpen;
        public string PortName => _portName;
        public bool IsConnected => _isConnected;
        /// <summary>
        /// Not read or written anywhere in this class.
        /// </summary>
        public bool IsBusy { get; set; }

        #endregion
    }
}
