namespace Suite.Device.BriteZa.Multimeter
{
    using System;
    using System.IO.Ports;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Threading;
    using log4net;
    using Newtonsoft.Json;

    /// <summary>
    /// Sends text commands ending in 0x03 and reads replies ending in 0x03 followed by two check
    /// bytes. The two check bytes are kept in instance fields, so one instance should not serve two
    /// ports at once.
    /// </summary>
    public class DeviceUtils
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        //device spec 
        private char crc_ch1;           // crc for high
        private char crc_ch2;           // crc for low
        /// <summary>
        /// Every outgoing command gets this byte appended by MakeRequest.
        /// </summary>
        private readonly char TERM = (char)0x03;       // command termination
        /// <summary>
        /// A reply ends at this byte, and exactly two more bytes are then read as the check bytes.
        /// </summary>
        private readonly char RECVTERM = (char)0x03;
        private readonly char ABORT_CHAR = (char)0x5E;
        /// <summary>
        /// Single-byte buffer reused by each read, so reads on one instance must not overlap.
        /// </summary>
        private byte[] rxChBuf_ = new byte[1];

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceUtils"/> class.
        /// </summary>
        public DeviceUtils()
        {
        }

        /// <summary>
        /// Encapsulates the duty that was delegated to the caller from a task/thread.
        /// </summary>
        public interface ICancellationToken
        {
            /// <summary>
            /// Determines whether cancelled
            /// </summary>
            /// <returns>Whether cancelled</returns>
            bool IsCancelled();
        }
        
        /// <summary>
        /// Represents the method that will handle the progress operation event.
        /// Represents the method that will handle the progress operation event (file).
        /// </summary>
        /// <param name="bytesTransferred">how many bytes currently transferred</param>   
        public delegate void ProgressHandler(ulong bytesTransferred);

        /// <summary>
        /// Abort
        /// </summary>
        /// <param name="port">serial port</param>
        /// <returns>bool</returns>
        public bool Abort(SerialPort port)
        {
            // Always returns false, even though both buffers are cleared.
            bool ret = false;
            port.DiscardInBuffer();
            port.DiscardOutBuffer();
            return ret;
        }

        /// <summary>
        /// Executes connected device command
        /// executes command and returns response (or null on error or time-out)
        /// </summary>
        /// <param name="port">port</param>
        /// <param name="timeout">timeout</param>
        /// <param name="cancellationToken">cancellationToken</param>
        /// <param name="command">command</param>
        /// <param name="args">args</param>
        /// <returns>String - response</returns>
        public string ExecuteCommand(SerialPort port, int timeout, ICancellationToken cancellationToken, string command, params object[] args)
        {
            // Locking on the port keeps the write and the read of one exchange together when
            // several threads share that port.
            lock (port)
            {
                if (cancellationToken != null && cancellationToken.IsCancelled())
                {
                    return null;
                }

                // A failed write returns null at once, so no read waits on a reply that was never
                // requested.
                if (this.WriteCommand(port, command, args) == false)
                {
                    return null;
                }

                port.NewLine = "" + TERM;

                string response = null;
                // Lines are read until one ends with '}'. If the reading stops early, null is
                // returned and any lines read before it are dropped.
                while ((response = this.ReadLine(port, timeout, cancellationToken)) != null)
                {
                    // response seems more than one line
                    if (response.EndsWith("}"))
                    {
                        break;
                    }
                }
                
                return response;                          
            }
        }

        /// <summary>
        /// Read line connected device response
        /// </summary>
        /// <param name="port">port</param>
        /// <param name="timeout">timeout</param>
        /// <param name="cancellationToken">cancellationToken</param>
        /// <returns>String - response</returns>
        private string ReadLine(SerialPort port, int timeout, ICancellationToken cancellationToken)
        {
            string result = null;
            // This timeout applies to each single-byte read, not to the whole reply.
            port.ReadTimeout = timeout;

            StringBuilder sb = new StringBuilder();
            double timeoutSted = 0;

            while (true)
            {
                try
                {
                    int rxBytes = port.Read(this.rxChBuf_, 0, 1);
                    // Any byte that arrives resets the time already spent waiting, so a slow but
                    // steady stream never times out.
                    timeoutSted = 0;

                    if (cancellationToken != null && cancellationToken.IsCancelled())
                    {
                        break;
                    }

                    char rxChar = (char)this.rxChBuf_[0];
                    if (rxBytes == 1)
                    {
                        if (rxChar != this.RECVTERM)
                        {
                            sb.Append(rxChar);
                        }
                        else
                        {
                            // These two reads take the check bytes that follow the end marker. If
                            // they time out, the catch below handles it and the reply collected so
                            // far is not returned.
                            rxBytes = port.Read(this.rxChBuf_, 0, 1);
                            this.crc_ch1 = (char)this.rxChBuf_[0];

                            rxBytes = port.Read(this.rxChBuf_, 0, 1);
                            this.crc_ch2 = (char)this.rxChBuf_[0];

                            result = sb.ToString();
                            break;
                        }
                    }
                }
                catch (System.UnauthorizedAccessException)
                {
                    break;
                }
                catch (System.IO.IOException)
                {
                    break;
                }
                catch (System.TimeoutException t)
                {                    
                    Log.Error(t);
                    Log.Error(sb.ToString());
                    // Adds the read timeout in seconds for each timed-out read and stops once the
                    // total passes the given timeout. Because ReadTimeout equals timeout, for
                    // example 500 ms, the second timeout in a row makes 1.0 s > 0.5 s and ends the
                    // loop.
                    timeoutSted = timeoutSted + ((double)port.ReadTimeout / 1000);
                    if (timeoutSted > ((double)timeout / 1000))
                    {
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Writes a command
        /// </summary>
        /// <param name="port">port</param>
        /// <param name="cmd">command</param>
        private void WriteLine(SerialPort port, string cmd)
        {
            byte[] sendData = this.MakeRequest(cmd);
            port.Write(sendData, 0, sendData.Length);
        }

        /// <summary>
        /// Sends a reset command. 
        /// (used when handshake command fails to connect to a non-responsive device port and want to let it know that it should reinitialize itself)
        /// </summary>
        /// <param name="port">port</param>
        public void SendResetCommand(SerialPort port)
        {
            try
            {
                lock (port)
                {
                    // The reset bytes are sent twice, first with the port's current handshake and
                    // then with none, so they get through even if the RTS flow control is
                    // blocking.
                    byte[] resetCommand_ = { 0x5a, 0xa6 };
                    port.Write(resetCommand_, 0, resetCommand_.Length);

                    Thread.Sleep(10);

                    port.Handshake = Handshake.None;
                    port.Write(resetCommand_, 0, resetCommand_.Length);

                    Thread.Sleep(10);

                    // The handshake is always left as RequestToSend afterwards, whatever it was
                    // before the call.
                    port.Handshake = Handshake.RequestToSend;
                }
            }
            catch (Exception e)
            {
                // Errors are only logged, so the caller gets no sign that the reset failed.
                Log.Warn(string.Format("Failed to send reset command: Port:{0}", port.PortName), e);
            }
        }

        /// <summary>
        /// Writes command
        /// </summary>
        /// <param name="port">port</param>
        /// <param name="command">command</param>
        /// <param name="args">arg(s)</param>
        /// <returns>Boolean - whether success</returns>
        private bool WriteCommand(SerialPort port, string command, params object[] args)
        {
            bool success = false;

            StringBuilder cmd = new StringBuilder();
            cmd.Append(command);
            // Each argument is added after a single space, using its ToString; a null argument
            // throws here, outside the try.
            if (args.Length > 0)
            {
                foreach (var arg in args)
                {
                    cmd.Append(' ');
                    cmd.Append(arg.ToString());
                }
            }

            try
            {
                this.WriteLine(port, cmd.ToString());
                success = true;
            }
            catch (System.UnauthorizedAccessException)
            {
            }
            catch (System.IO.IOException)
            {
            }
            catch (System.InvalidOperationException)
            {
            }
            catch (System.Exception e)
            {
                Log.Warn("MDL WriteCommand general exception.", e);
            }

            return success;
        }

        /// <summary>
        /// Makes request
        /// </summary>
        /// <param name="cmd">command</param>
        /// <returns>command</returns>
        private byte[] MakeRequest(string cmd)
        {
            cmd = string.Format("{0}{1}", cmd, this.TERM);
            // Encoded as UTF-8, so characters outside ASCII take more than one byte on the wire.
            return Encoding.UTF8.GetBytes(cmd);
        }
    }
}
