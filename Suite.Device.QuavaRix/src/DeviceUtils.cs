/*
 * Carries out one request-and-reply exchange on a serial port. The command text gets a terminator
 * character appended and is sent as UTF-8 bytes, and the reply is then read one byte at a time
 * until the receive terminator arrives. ExecuteCommand calls WriteCommand, which goes through
 * WriteLine and MakeRequest, and then ReadLine, all under the public _monitor lock. ReadLine
 * counts consecutive read timeouts against the caller's timeout and returns null when it gives up.
 * Abort and SendResetCommand act on the port directly, outside that lock.
 */
using System.Text;
using System.Threading;
using System.IO.Ports;
using System.IO;
using System;

namespace Suite.Device.QuavaRix
{
    using System.Collections.Generic;
    using System.Reflection;
    using log4net;

    public class DeviceUtils
    {
        public delegate void ProgressHandler(ulong bytesTransferred);

        #region Constants

        /// <summary>
        /// ExecuteCommand checks this before writing and ReadLine checks it after each byte read; a
        /// null token turns both checks off.
        /// </summary>
        public interface ICancellationToken
        {
            bool IsCancelled();
        }

        #endregion

        #region Constructors
        private static readonly ILog Log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Appended to every outgoing command and also set as the port's NewLine; RECVTERM is the
        /// character that ends an incoming reply.
        /// </summary>
        private readonly char TERM = Convert.ToChar(0x3);
        private readonly char RECVTERM = Convert.ToChar(0x3);
        private readonly char ABORT_CHAR = '^';
        /// <summary>
        /// Single-byte buffer shared by all reads on this instance; it is only used inside the
        /// _monitor lock.
        /// </summary>
        private byte[] rxChBuf_ = new byte[1];
        /// <summary>
        /// Public so that a caller can hold the same lock around a call. The lock is re-entrant, so
        /// the nested locks in ExecuteCommand and ReadLine do not block the thread that already
        /// holds it.
        /// </summary>
        public readonly object _monitor = new object();

        public DeviceUtils()
        {
        }

        #endregion


        #region Helpers
        /// <summary>
        /// Drops whatever is queued in both port buffers and returns false in every case.
        /// </summary>
        public bool Abort(SerialPort port)
        {
            bool retVal = false;

            port.DiscardInBuffer();
            port.DiscardOutBuffer();

            return retVal;
        }

        /// <summary>
        /// Returns null without touching the port when the token is already cancelled, and null
        /// when the write fails; otherwise it returns whatever ReadLine yields.
        /// </summary>
        public string ExecuteCommand(SerialPort port, int timeout, ICancellationToken cancellationToken, string command)
        {
            string response_ = null;

            lock (_monitor)
            {
                if (cancellationToken != null && cancellationToken.IsCancelled())
                {
                    return null;
                }

                port.NewLine = Convert.ToString(TERM);

                if (!WriteCommand(port, command))
                {
                    return null;
                }

                response_ = ReadLine(port, timeout, cancellationToken);
            }
            return response_;
        }

        private string ReadLine(SerialPort port, int timeout, ICancellationToken cancellationToken)
        {
            lock (_monitor)
            {
                string result = null;
                // Each blocking Read waits at most 2000 ms, whatever timeout the caller passed.
                // The caller's value only limits how many of these waits are tolerated in a row.
                port.ReadTimeout = 2000;

                StringBuilder str = new StringBuilder();

                double timeoutContext = 0;

                while (true)
                {
                    try
                    {
                        int countRD = port.Read(rxChBuf_, 0, 1);
                        // Any read that returns resets the count, so a reply whose bytes arrive
                        // less than 2000 ms apart is not cut off by the caller's timeout.
                        timeoutContext = 0;

                        if (cancellationToken != null && cancellationToken.IsCancelled())
                        {
                            break;
                        }

                        // Each byte becomes the char with the same code, so a multi-byte UTF-8
                        // sequence is not decoded as one character.
                        char currentByte = Convert.ToChar(rxChBuf_[0]);

                        if (countRD == 1)
                        {
                            if (currentByte != RECVTERM)
                            {
                                str.Append(currentByte);
                            }
                            else
                            {
                                // The two bytes after the terminator are read and discarded. If
                                // one of these reads times out, the catch runs instead of the
                                // break, and the loop keeps reading with the collected text still
                                // in the builder.
                                countRD = port.Read(rxChBuf_, 0, 1);
                                byte CR = rxChBuf_[0];

                                countRD = port.Read(rxChBuf_, 0, 1);
                                byte LF = rxChBuf_[0];

                                result = str.ToString();
                                break;
                            }
                        }
                    }
                    catch (UnauthorizedAccessException e)
                    {
                        // A port access or I/O failure ends the read at once, and the result is
                        // null.
                        Log.Error(e);
                        break;
                    }
                    catch (IOException e)
                    {
                        Log.Error(e);
                        break;
                    }
                    catch (TimeoutException e)
                    {
                        Log.Error(e);

                        Log.Error(str.ToString());
                        // With the 3000 ms default, the total grows to 2 and then 4 seconds, and 4
                        // > 3 ends the loop after two timeouts with result still null. A 5000 ms
                        // timeout gives up after three timeouts (6 > 5).
                        timeoutContext += (port.ReadTimeout / 1000.0);

                        if (timeoutContext > (timeout / (1000.0)))
                        {
                            break;
                        }
                    }
                }
                return result;
            }
        }

        private void WriteLine(SerialPort port, string cmd)
        {
            byte[] arr = MakeRequest(cmd);

            port.Write(arr, 0, arr.Length);
        }

        /// <summary>
        /// The loop body runs once: it writes the two-byte sequence, waits 10 ms, switches
        /// handshaking to None, writes it again and waits. The port is then left with RequestToSend
        /// handshaking, whatever it had before. A failure is logged as a warning and not rethrown.
        /// </summary>
        public void SendResetCommand(SerialPort port)
        {
            try
            {
                byte[] abortCommand = { (byte)'Z', (byte)166 };

                for (int i = 0; i < 1; i++)
                {
                    port.Write(abortCommand, 0, abortCommand.Length);
                    System.Threading.Thread.Sleep(10);

                    port.Handshake = Handshake.None;

                    port.Write(abortCommand, 0, abortCommand.Length);
                    System.Threading.Thread.Sleep(10);

                    port.Handshake = Handshake.RequestToSend;
                }
            }
            catch (Exception e)
            {
                Log.Warn(string.Format("Failed to send reset command: Port:{0}", port.PortName), e);
            }
        }

        /// <summary>
        /// Write the string command, any necessary checks before writing are performed in this method.
        /// </summary>
        /// <param name="port">The serial port to write to.</param>
        /// <param name="command">The command to write to the serial port.</param>
        /// <returns></returns>
        private bool WriteCommand(SerialPort port, string command)
        {
            // True only when the write raised no exception. Access, I/O and invalid-operation
            // errors, such as writing to a closed port, return false without logging; any other
            // exception is logged first.
            bool writeResult = false;
            List<string> blockCommands = new List<string>();
            StringBuilder sb = new StringBuilder();

            sb.Append(command);
            command = sb.ToString();

            try
            {
                // write the command
                WriteLine(port, command);

                writeResult = true;
            }
            catch (UnauthorizedAccessException e)
            {

            }
            catch (IOException e)
            {

            }
            catch (InvalidOperationException e)
            {

            }
            catch (Exception e)
            {
                Log.Warn("MDL WriteCommand general exception.", e);
            }

            return writeResult;
        }

        /// <summary>
        /// For example, "ABC" becomes four bytes: the three letters followed by the terminator.
        /// </summary>
        private byte[] MakeRequest(string cmd)
        {
            cmd = string.Format("{0}{1}", cmd, TERM);

            return Encoding.UTF8.GetBytes(cmd);
        }

        #endregion

    }
}
