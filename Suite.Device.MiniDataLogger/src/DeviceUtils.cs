/*
 * Runs a line-based command protocol with the logger over a serial port. A command goes out as
 * ASCII text, with the command and its arguments joined by spaces and ended by a line feed. The
 * reply is read byte by byte as lines until a line holding only '#'; a line holding only '!' ends
 * the reply as failed. ExecuteCommand gathers text lines, ExecuteCommandDumpResponse streams one
 * raw data line into a Stream, and Abort sends '^' and waits for it to come back. Every read sets
 * ReadTimeout to one second and measures silence by counting whole timeouts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Reflection;
using System.Text;
using log4net;
using Suite.Device.Enums;

namespace Suite.Device.MiniDataLogger
{
    internal static class DeviceUtils
    {
        /// <summary>
        /// Receives an estimated transferred count derived from the raw bytes received and capped
        /// at the caller's total; see ExecuteCommandDumpResponse.
        /// </summary>
        public delegate void ProgressHandler(ulong bytesTransferred);

        /// <summary>
        /// Silence allowed per reply line of a device command, in whole seconds as ReadLine counts
        /// them; discovery uses 1 and the deployment data chunks 5.
        /// </summary>
        public const int COMMAND_TIMEOUT = 2;

        // Commands are terminated with a line feed
        private static readonly char TERM = '\n';

        // '^' single character to abort any command
        private static readonly char ABORT_CHAR = '^';

        // Debug log
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // Re-used buffer for receiving a single character
        private static byte[] rxChBuf_ = new byte[1];

        /// <summary>
        /// The token is polled only after a byte arrives, so a cancel takes effect at the next
        /// received byte; during silence the read ends by its timeout instead.
        /// </summary>
        public interface ICancellationToken
        {
            bool IsCancelled();
        }

        /// <summary>
        /// Returns true only when the device echoes '^' back. Any other bytes that arrive first are
        /// skipped. One second of silence, a failing port or denied access gives false.
        /// </summary>
        public static bool Abort(SerialPort port)
        {
            bool ok = false;

            // Stale input is dropped first so that an old '^' left in the buffer can't be taken as
            // this abort's echo.
            port.DiscardInBuffer();
            port.DiscardOutBuffer();
            try
            {
                Log.Info("MDL: Writing to " + port.PortName);
                // These one-second limits replace whatever an earlier caller set; the read loop
                // below ends with a TimeoutException once the device stays silent that long.
                port.ReadTimeout = 1000;
                port.WriteTimeout = 1000;
                port.Write(ABORT_CHAR.ToString());

                // Wait for abort notification
                Log.Info("MDL: Reading from " + port.PortName);
                // SerialPort.Read blocks until at least one byte arrives or the timeout expires,
                // so in practice this loop exits only on the echoed '^' or on an exception.
                while (port.Read(rxChBuf_, 0, 1) == 1)
                {
                    if (rxChBuf_[0] == ABORT_CHAR)
                    {
                        ok = true;
                        break;
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (System.IO.IOException)
            {
            }
            catch (TimeoutException)
            {
            }

            Log.Info("MDL: Discovery on " + port.PortName + " finished.");
            return ok;
        }

        /// <summary>
        /// Sends the command and collects reply lines until a line of just '#'. Returns null when
        /// the token is already cancelled, when the write fails, or when the reply ends any other
        /// way: a '!' line, a read that gives up, or a cancel. Example: the reply "1.2\n#\n" gives
        /// ["1.2"], while a lone "#\n" gives an empty list, which the callers in Enumerator treat
        /// as a failure by checking Count.
        /// </summary>
        public static IList<string> ExecuteCommand(SerialPort port, int timeout, ICancellationToken cancellationToken, string command, params object[] args)
        {
            bool eofFound = false;
            string line = null;
            List<string> response = new List<string>();

            if (cancellationToken != null && cancellationToken.IsCancelled())
            {
                // Cancelled before command fired.
                return null;
            }

            if (!WriteCommand(port, command, args))
            {
                return null;
            }

            while ((line = ReadLine(port, timeout, cancellationToken)) != null)
            {
                bool isEOF = line == "#";

                // Check for abearance marker that indicates a serious response issue with a previous command which
                // was subsequently aborted. 
                bool isAbeared = line == "!";
                // A '!' line is never added; it breaks out with eofFound false, so the whole reply
                // is discarded.
                if (!isEOF && !isAbeared)
                {
                    response.Add(line);
                }
                else
                {
                    eofFound = isEOF;
                    break;
                }
            }

            if (!eofFound)
            {
                return null;
            }

            return response;
        }

        /// <summary>
        /// Sends the command and copies the reply's raw bytes into outStream up to the first line
        /// feed, then requires the next line to be exactly '#'. A missing '#', a cancel, a port
        /// error or a timeout returns false after calling Abort. Bytes already written to outStream
        /// stay there. A cancel before the write returns false without touching the port.
        /// </summary>
        public static bool ExecuteCommandDumpResponse(SerialPort port, System.IO.Stream outStream, ProgressHandler progressHandler, ulong totalSize, ICancellationToken cancellationToken, string command, params object[] args)
        {
            bool ok = false;

            if (cancellationToken != null && cancellationToken.IsCancelled())
            {
                // Cancelled before command fired.
                return false;
            }

            if (!WriteCommand(port, command, args))
            {
                return false;
            }

            // Unlike ReadLine, this wait has two limits: about four seconds for the first byte,
            // and after that a single one-second gap ends the transfer.
            port.ReadTimeout = 1000;

            bool sawData = false;        // Has data been received
            int startTimeout = 0;
            ulong readByteCount = 0;
            while (true)
            {
                try
                {
                    int n = port.Read(rxChBuf_, 0, 1);

                    // Read has returned, so data has started and the allowance for the start of
                    // the reply no longer applies.
                    sawData = true;
                    startTimeout = 0;

                    // The token is checked after every byte, so a long transfer stops within one
                    // byte of a cancel and then ends as a failure with Abort.
                    if (cancellationToken != null && cancellationToken.IsCancelled())
                    {
                        break;
                    }

                    char ch = (char)rxChBuf_[0];
                    if (n == 1)
                    {
                        if (ch == TERM)
                        {
                            // Finished receiving response. Now check if operation succeeded.
                            string lastByte = ReadLine(port, 1, cancellationToken);
                            // ReadLine with a timeout of 1 allows about two seconds of silence for
                            // the status line.
                            if (lastByte != null)
                            {
                                ok = lastByte == "#";
                            }
                            else
                            {
                                ok = false;
                            }

                            break;
                        }
                        else
                        {
                            // Receiving response data
                            outStream.WriteByte(rxChBuf_[0]);
                            readByteCount++;

                            // Invoke handler every 1024 bytes
                            if (progressHandler != null && readByteCount % 1024 == 0)
                            {
                                // Integer math, reported only at multiples of 1024: after 4096
                                // bytes the handler gets min(4096 * 6 / 8, totalSize), which is
                                // 3072 when totalSize is larger.
                                progressHandler(Math.Min(readByteCount * 6 / 8, totalSize));
                            }
                        }
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    break;
                }
                catch (System.IO.IOException)
                {
                    break;
                }
                catch (TimeoutException)
                {
                    if (!sawData)
                    {
                        // Each timeout adds 1 to the count. Counts 1, 2 and 3 keep waiting and the
                        // fourth ends the read, so a silent device fails after about four seconds.
                        startTimeout += port.ReadTimeout / 1000;
                        if (startTimeout <= 3)
                        {
                            continue;
                        }
                    }

                    // Once data has been seen, or the start allowance is spent, a timeout ends the
                    // read with ok still false.
                    break;
                }
            }

            if (!ok)
            {
                // Sends '^' to abort the command the device may still be answering before
                // returning false.
                Abort(port);
            }

            return ok;
        }

        /// <summary>
        /// Maps the device's exact uppercase words to SampleState. Matching is case-sensitive, and
        /// anything else, including null, gives NA and false.
        /// </summary>
        public static bool ParseSampleState(string aValue, out SampleStateInfo.SampleState state)
        {
            bool ok = true;
            if (aValue == "VERYHIGH")
            {
                state = SampleStateInfo.SampleState.VeryHigh;
            }
            else if (aValue == "HIGH")
            {
                state = SampleStateInfo.SampleState.High;
            }
            else if (aValue == "MIDDEL")
            {
                state = SampleStateInfo.SampleState.Middel;
            }
            else if (aValue == "LOW")
            {
                state = SampleStateInfo.SampleState.Low;
            }
            else if (aValue == "VERYLOW")
            {
                state = SampleStateInfo.SampleState.VeryLow;
            }
            else
            {
                state = SampleStateInfo.SampleState.NA;
                ok = false;
            }
            return ok;
        }

        /// <summary>
        /// Unknown text returns false but still sets the state to Idle, so callers must check the
        /// return value before trusting the state.
        /// </summary>
        public static bool ParseState(string aValue, out DeviceStateInfo.State state)
        {
            bool ok = true;
            if (aValue == "IDLE")
            {
                state = DeviceStateInfo.State.Idle;
            }
            else if (aValue == "STARTED")
            {
                state = DeviceStateInfo.State.Started;
            }
            else if (aValue == "NOTREADY")
            {
                state = DeviceStateInfo.State.NotReady;
            }
            else
            {
                state = DeviceStateInfo.State.Idle;
                ok = false;
            }
            return ok;
        }

        /// <summary>
        /// OXYGEN maps to O2 and STOX_REF to StoxRef. Unknown text yields None with false, the same
        /// value a real NONE reply gives, so only the return value tells them apart.
        /// </summary>
        public static bool ParseSensorType(string aValue, out SensorType value)
        {
            bool ok = true;
            if (aValue == "NONE")
            {
                value = SensorType.None;
            }
            else if (aValue == "INVALID")
            {
                value = SensorType.Invalid;
            }
            else if (aValue == "DERIVED")
            {
                value = SensorType.Derived;
            }
            else if (aValue == "OXYGEN")
            {
                value = SensorType.O2;
            }
            else if (aValue == "FIELD")
            {
                value = SensorType.Field;
            }
            else if (aValue == "H2S")
            {
                value = SensorType.H2S;
            }
            else if (aValue == "STOX_REF")
            {
                value = SensorType.StoxRef;
            }
            else if (aValue == "TEMP")
            {
                value = SensorType.Temperature;
            }
            else
            {
                value = SensorType.None;
                ok = false;
            }
            return ok;
        }


        /// <summary>
        /// Reads bytes until a line feed and returns the text before it without the terminator;
        /// each byte becomes one char. The timeout counts one-second read timeouts and resets on
        /// every byte, and reading stops once the count exceeds it. With a timeout of 1, the first
        /// timeout makes the count 1 and keeps waiting, and the second makes it 2 and gives up, so
        /// about two seconds of silence. That case, a port error or a cancel returns null and
        /// discards any partial line.
        /// </summary>
        private static string ReadLine(SerialPort port, int timeout, ICancellationToken cancellationToken)
        {
            string line = null;
            // Forcing one second makes each TimeoutException count as exactly 1 in startTimeout.
            port.ReadTimeout = 1000;
            StringBuilder builder = new StringBuilder();
            int startTimeout = 0;
            while (true)
            {
                try
                {
                    int n = port.Read(rxChBuf_, 0, 1);

                    startTimeout = 0;

                    if (cancellationToken != null && cancellationToken.IsCancelled())
                    {
                        break;
                    }

                    char ch = (char)rxChBuf_[0];
                    if (n == 1)
                    {
                        if (ch == TERM)
                        {
                            // Stop at line terminator
                            line = builder.ToString();
                            break;
                        }
                        else
                        {
                            builder.Append(ch);
                        }
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    break;
                }
                catch (System.IO.IOException)
                {
                    break;
                }
                catch (TimeoutException)
                {
                    startTimeout += port.ReadTimeout / 1000;
                    if (startTimeout > timeout)
                    {
                        break;
                    }
                }
            }

            return line;
        }

        private static void WriteLine(SerialPort port, string cmd)
        {
            byte[] request = MakeRequest(cmd);
            port.Write(request, 0, request.Length);
        }

        /// <summary>
        /// Builds the text by appending a space and each argument's ToString, so ("GETSENSORTYPE",
        /// 0, 3) becomes "GETSENSORTYPE 0 3", and then sends it. A failed write returns false
        /// instead of throwing; only exceptions outside the three listed types are logged.
        /// </summary>
        private static bool WriteCommand(SerialPort port, string command, params object[] args)
        {
            bool sent = false;

            // Encode query command and arguments into an aggregate string
            StringBuilder builder = new StringBuilder();
            builder.Append(command);
            if (args.Length != 0)
            {
                foreach (object arg in args)
                {
                    builder.Append(' ');
                    builder.Append(arg.ToString());
                }
            }

            try
            {
                WriteLine(port, builder.ToString());
                sent = true;
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (System.IO.IOException)
            {
            }
            catch (InvalidOperationException)
            {
            }
            catch(Exception x)
            {
                Log.Warn("MDL WriteCommand general exception.", x);
            }

            return sent;
        }
        /// <summary>
        /// Appends the line feed and encodes the text as ASCII, where any non-ASCII character
        /// becomes '?'.
        /// </summary>
        private static byte[] MakeRequest(string cmd)
        {
            cmd = string.Format("{0}{1}", cmd, TERM);
            return Encoding.ASCII.GetBytes(cmd);
        }
    }
}
