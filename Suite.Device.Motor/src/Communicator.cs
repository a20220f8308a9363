/*
 * Drives a motor controller over one serial port by sending a command and waiting for its reply,
 * and polls axis states on a timer. ExecuteCommand takes a lock, resets the shared signal, writes
 * the command ended by a carriage return and waits; meanwhile SerialPortDataReceived appends
 * incoming text to Response until a framed reply is complete, moves it to Result and sets the
 * signal. Connect must succeed before any command goes out, because the receive and error handlers
 * are attached only there. StartStreaming and StopStreaming keep per-axis flags that a
 * DispatcherTimer reads on each tick, sending a status query and a position query per flagged axis
 * and raising StatusChanged and PositionChanged with the parsed values.
 */
namespace Suite.Device.Motor
{
    using System;
    using System.IO.Ports;
    using System.Linq;
    using Events;

    public class Communicator : Interface.IMotorCommunicator, Interfaces.ICommunicator
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Created in the constructor; it stays null if that construction throws, because the catch
        /// only logs.
        /// </summary>
        private readonly SerialPort _serialPort;
        private readonly string _portName;
        private bool _isConnected;
        /// <summary>
        /// Per-axis polling flags, set by StartStreaming and cleared by StopStreaming.
        /// StopStreamings stops the timer but leaves them set, so a restarted timer polls the same
        /// axes again.
        /// </summary>
        private bool _streamPositionX;
        private bool _streamPositionY;
        private bool _streamPositionZ;
        private System.Windows.Threading.DispatcherTimer _positionTimer;
        /// <summary>
        /// True from the moment a timer is started until it is stopped; it keeps StartStreaming
        /// from creating a second timer.
        /// </summary>
        private bool _streamingPosition;
        /// <summary>
        /// One signal per instance. The receive handler sets it when a framed reply completes, and
        /// ExecuteCommand waits on it.
        /// </summary>
        private readonly System.Threading.AutoResetEvent AutoEvent = new System.Threading.AutoResetEvent(false);
        /// <summary>
        /// Partial reply text gathered across DataReceived events; emptied when a framed reply
        /// completes, on a port error and on Disconnect.
        /// </summary>
        private string Response { get; set;  }
        /// <summary>
        /// Last complete reply with its terminator removed, read by GetResponse.
        /// </summary>
        private string Result { get; set; }

        public bool IsPortOpen
        {
            get { return _serialPort.IsOpen; }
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

        public event Events.EventHandlers.PositionEventHandler PositionChanged;

        public event Events.EventHandlers.StatusEventHandler StatusChanged;
        
        /// <summary>
        /// Only configures the port at 9600 baud, no parity, 8 data bits and one stop bit; nothing
        /// is opened until Connect.
        /// </summary>
        public Communicator(string portName)
        {
            _portName = portName;
            try
            {
                // Init command executor
                _serialPort = new SerialPort()
                {
                    PortName = portName,
                    BaudRate = 9600,
                    Parity = Parity.None,
                    DataBits = 8,
                    StopBits = StopBits.One,
                };
            }
            catch (Exception exp)
            {
                Log.Warn(String.Format("Failed to initialize Command executor of motor. Port:{0}", _portName), exp);
            }
        }

        /// <summary>
        /// Opens the port once and attaches the receive and error handlers only after the open
        /// succeeds. If the port is already open, nothing changes and the stored flag is returned.
        /// Open failures, including access denied when the port is held elsewhere, are logged and
        /// give false.
        /// </summary>
        public bool Connect()
        {
            try
            {
                if (!_serialPort.IsOpen)
                {
                    _serialPort.Open();
                    if (_serialPort.IsOpen)
                    {
                        _isConnected = true;
                        _serialPort.DataReceived += SerialPortDataReceived;
                        _serialPort.ErrorReceived += SerialPortErrorReceived;
                    }
                }
            }
            catch (UnauthorizedAccessException exp)
            {
                Log.Warn(String.Format("Failed to open port {0}, Message: {1}", _portName, exp.Message), exp);
            }
            catch (Exception exp)
            {
                Log.Warn(String.Format("Failed to open port {0}, Message: {1}", _portName, exp.Message), exp);
            }
            return _isConnected;
        }

        /// <summary>
        /// Closes and disposes the port, detaches the handlers and drops any partial reply.
        /// Exceptions are logged and not rethrown, and the steps after the failing one are skipped.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                if (_serialPort.IsOpen)
                {
                    _serialPort.Close();
                }
                _serialPort.DataReceived -= SerialPortDataReceived;
                _serialPort.ErrorReceived -= SerialPortErrorReceived;
                _serialPort.Dispose();
                _isConnected = false;
                Response = String.Empty;
            }
            catch (Exception exp)
            {
                Log.Warn(String.Format("Failed to disconnect port {0}", _portName), exp);
            }
        }

        /// <summary>
        /// The lock on the instance lets only one command wait for a reply at a time, so timer
        /// polls and caller commands do not interleave on the wire. Nothing is sent unless Connect
        /// succeeded and the port is still open, and in that case an empty string is returned.
        /// Exceptions are logged and also give an empty string.
        /// </summary>
        public string ExecuteCommand(string command, int timeout = 5000)
        {
            lock (this)
            {
                var result = String.Empty;
                if (IsConnected && _serialPort.IsOpen)
                {
                    try
                    {
                        // Reset first so that a Set left over from a late reply to an earlier,
                        // timed-out command cannot end this wait early.
                        AutoEvent.Reset();
                        SendCommand(command);
                        // A timeout of -1 sends the command without waiting. Result is never
                        // cleared here, so with -1 the returned string is the last reply that
                        // completed, which may belong to another command. Callers check the
                        // reply's shape and axis for this reason. A timeout returns an empty string.
                        if (timeout != -1 && !AutoEvent.WaitOne(timeout))
                        {
                            return result;
                        }
                        result = GetResponse();
                    }
                    catch (Exception exp)
                    {
                        Log.Warn(String.Format("Failed to execute motor command: {0}", command), exp);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Appends a carriage return (code 13) as the command terminator. The 500 ms write timeout
        /// bounds how long a stalled port can block the locked caller. A write error is only
        /// logged, so ExecuteCommand then waits for a reply that may never arrive.
        /// </summary>
        private void SendCommand(string cmd)
        {
            try
            {
                string endOfCmd = Char.ConvertFromUtf32(13);
                _serialPort.WriteTimeout = 500;
                _serialPort.ReadTimeout = 500;
                _serialPort.Write(cmd + endOfCmd);
            }
            catch (Exception exp)
            {
                Log.Warn(String.Format("Failed to send command: {0}, Port:{1}", cmd, _serialPort.PortName), exp);
            }
        }

        private string GetResponse()
        {
            return Result;
        }

        /// <summary>
        /// Runs on the secondary thread that SerialPort uses for its events, not on the caller's
        /// thread. ReadExisting can deliver a reply in pieces, so text is appended to Response and
        /// handed over only once it looks like a reply start and ends with carriage return, line
        /// feed and character 3. Replace removes every copy of that terminator before the signal
        /// wakes ExecuteCommand.
        /// </summary>
        private void SerialPortDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                var currResponse = _serialPort.ReadExisting();
                Response += currResponse;
                var endOfResponse = String.Empty;
                endOfResponse = new[] { 13, 10, 3 }.Aggregate(endOfResponse, (current, dec) => current + Char.ConvertFromUtf32(dec));
                if (CheckResponseStart())
                {
                    if (Response.EndsWith(endOfResponse))
                    {
                        var result = Response;
                        Response = String.Empty;
                        result = result.Replace(endOfResponse, String.Empty);
                        Result = result;
                        AutoEvent.Set();
                    }
                }
            }
            catch (Exception exp)
            {
                Log.Warn(exp.Message, exp);
            }
        }

        /// <summary>
        /// Treats the buffer as a reply once its last colon is at index 3 or later, or its last
        /// opening parenthesis is at index 2 or later. For example, a buffer whose only colon sits
        /// at index 2 fails both tests and keeps accumulating.
        /// </summary>
        private bool CheckResponseStart()
        {
            bool reponseStart = false;
            if (!String.IsNullOrEmpty(Response))
            {
                if (Response.LastIndexOf(":", StringComparison.Ordinal) >= 3)
                {
                    reponseStart = true;
                }
                else if (Response.LastIndexOf("(", StringComparison.Ordinal) >= 2)
                {
                    reponseStart = true;
                }
            }
            return reponseStart;
        }

        /// <summary>
        /// Drops any partial reply so the bytes received so far are not joined to the next reply;
        /// the waiting caller is not woken and runs into its timeout.
        /// </summary>
        private void SerialPortErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            Response = String.Empty;
            Log.Warn(String.Format("Serial port received an error. Event Type: {0}, Port:{1}", e.EventType, _serialPort.PortName));
        }

        public void StartStreaming(Suite.Device.Enums.MotorAxis axis)
        {
            switch (axis)
            {
                case Suite.Device.Enums.MotorAxis.X: _streamPositionX = true; break;
                case Suite.Device.Enums.MotorAxis.Y: _streamPositionY = true; break;
                case Suite.Device.Enums.MotorAxis.Z: _streamPositionZ = true; break;
            }
            // All axes share one timer: the first call starts it, and later calls only add their
            // axis flag.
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
                case Suite.Device.Enums.MotorAxis.X: _streamPositionX = false; break;
                case Suite.Device.Enums.MotorAxis.Y: _streamPositionY = false; break;
                case Suite.Device.Enums.MotorAxis.Z: _streamPositionZ = false; break;
            }
            // The timer stops only once no axis flag is left set.
            if (!_streamPositionX && !_streamPositionY && !_streamPositionZ)
            {
                StopStreamings();
            }
        }

        /// <summary>
        /// Stops the timer for all axes without clearing the flags; the next StartStreaming creates
        /// a fresh timer.
        /// </summary>
        public void StopStreamings()
        {
            if (_positionTimer != null)
            {
                _positionTimer.Stop();
                _streamingPosition = false;
            }
        }

        /// <summary>
        /// DispatcherTimer raises Tick on the dispatcher of the thread that creates it, so every
        /// poll runs on that thread. Each axis adds two waits of up to 200 ms, so with three axes
        /// the waits alone can reach 1.2 s, longer than the 700 ms interval.
        /// </summary>
        private void StreamPositions()
        {
            _positionTimer = new System.Windows.Threading.DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(700)
            };
            _positionTimer.Tick += (e, v) => GetPositions();
            _positionTimer.Start();
        }

        /// <summary>
        /// While true, ticks skip all polling, but the timer keeps running.
        /// </summary>
        public bool IsAborting { get; set; }

        /// <summary>
        /// Axes are polled in the order Z, X, then Y. An exception skips the remaining axes for
        /// this tick only.
        /// </summary>
        private void GetPositions()
        {
            try
            {
                if (IsAborting)
                {
                    return;
                }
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
            catch (Exception exp)
            {
                Log.Warn("Failed to get position of motror.", exp);
            }
        }

        /// <summary>
        /// Sends a status query and then a position query to the selected board, each waiting at
        /// most 200 ms. The moving state from the first query is carried into the PositionChanged
        /// event; if that reply was missing or malformed, it stays false.
        /// </summary>
        public void GetPosition(Suite.Device.Enums.MotorAxis axis)
        {
            string selectBoardAddressCmd = MotorCommand.SelectBoardAddress((int)axis);

            //ms
            int position = 0;
            bool isMoving = false;
            // For axis value 1 this sends Ctrl + "1 ms", and SendCommand adds the carriage return.
            string command = String.Format("{0} {1}", selectBoardAddressCmd, MotorCommand.MoveStatus());
            Log.Debug("Cmd: " + command);
            string response = ExecuteCommand(command, 200);
            if (!string.IsNullOrEmpty(response) && MotorCommand.IsMoveStatusResponse(response, axis))
            {
                var colon = response.IndexOf(":", StringComparison.InvariantCultureIgnoreCase);
                try
                {
                    Log.Debug(String.Format(String.Format("ms response {0}", response)));
                    // The two hex digits after the colon are the status byte. A validated reply
                    // has length 6 with the colon at index 3, so they are indexes 4 and 5.
                    if (response.Length >= colon + 1 + 2)
                    {
                        var status = Convert.ToInt32(response.Substring(colon + 1, 2), 16);
                        // Bit 0x04 set means not moving: "04" gives status 4 and IsMoving false,
                        // while "00" gives status 0 and IsMoving true.
                        isMoving = !(Convert.ToBoolean((status & 0x04)));
                        Log.Debug(String.Format("ms response, axis {2}, IsMoving {0}, status {1}", isMoving, status, axis));

                        // Event call
                        if (StatusChanged != null)
                        {
                            // Raised on every successful poll, not only when the state changes.
                            StatusChanged(this, new MotorEventArgs
                            {
                                Axis = axis,
                                IsMoving = isMoving,
                            });
                        }
                    }
                }
                catch (InvalidCastException exp) { Log.Warn("Failed to convert ms status", exp); }
                catch (Exception exp)
                {
                    Log.Error("Error from parsing ms response", exp);
                }

            }


            //tp
            command = String.Format("{0} {1}", selectBoardAddressCmd, MotorCommand.TellPosition());
            Log.Debug("Cmd: " + command);
            response = ExecuteCommand(command, 200);
            Log.Debug(String.Format("Response: {0}", response));
            if (!String.IsNullOrEmpty(response) && MotorCommand.IsPositionResponse(response, axis))
            {
                try
                {
                    // The sign marks where the number starts; '+' is searched first, then '-'. A
                    // sign at index 0 is ignored, and position stays 0.
                    var start = response.IndexOf('+');
                    if (start == -1) start = response.IndexOf('-');
                    if (start != -1)
                    {
                        try
                        {
                            if (start > 0)
                            {
                                // Reads the sign and ten digits. In a validated 15-character reply
                                // with the sign at index 4, these 11 characters run exactly to the
                                // end.
                                position = int.Parse(response.Substring(start, 11));
                            }
                        }
                        catch (Exception)
                        {
                            // Fallback for when the 11-character read throws: it starts after the
                            // sign and leaves out the final character. For a 15-character reply
                            // with the sign at index 6, len is 15 - 6 - 2 = 7, which reads indexes
                            // 7 to 13.
                            var len = response.Length - start - 2;
                            if (start > 0)
                            {
                                position = Int32.Parse(response.Substring(start + 1, len));
                            }
                        }
                    }
                    else
                    {
                        Log.Warn(String.Format("Failed to get motor position. Response:{0}, Didn't find the start.", response));
                    }
                }
                catch (Exception exp)
                {
                    Log.Warn(String.Format("Failed to get motor position. Response:{0}", response), exp);
                }
                // Raised whenever the reply passed the shape check, even when parsing failed and
                // position is still 0.
                if (PositionChanged != null)
                {
                    PositionChanged(this, new MotorEventArgs
                    {
                        Axis = axis,
                        Position = position,
                        IsMoving = isMoving,
                    });
                }
            }
        }

        public void AbortMotion(Suite.Device.Enums.MotorAxis axis)
        {
            // Polling is paused so no tick queues a query around the abort, which gets 200 ms for
            // its reply. Streaming then restarts with this axis flagged, together with any other
            // axis whose flag was still set.
            StopStreamings();
            string selectBoardAddressCmd = MotorCommand.SelectBoardAddress((int)axis);
            string command = String.Format("{0} {1}", selectBoardAddressCmd, MotorCommand.AbortMotion());
            ExecuteCommand(command, 200);
            StartStreaming(axis);
        }
    }
}
