/*
 * Wraps a serial port with the given line settings, by default 19200 baud, 8 data bits, no parity
 * and one stop bit. Incoming text is collected into Response until a line ending arrives, and then
 * AutoEvent is signalled. The error handler empties Response and logs a warning.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using log4net;

namespace Suite.Device
{
    public class SerialPorts
    {
        private readonly SerialPort _serialPort;

        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Static, so a completed line on any instance wakes one waiter, whichever instance that
        /// waiter is using.
        /// </summary>
        private static readonly AutoResetEvent AutoEvent = new AutoResetEvent(false);

        public SerialPorts(int baudRate = 19200, Parity parity = Parity.None, int dataBits = 8,
            StopBits stopBits = StopBits.One)
        {
            _serialPort = new SerialPort
            {
                BaudRate = baudRate,
                Parity = parity,
                DataBits = dataBits,
                StopBits = stopBits
            };

            _serialPort.DataReceived += SerialPortDataReceived;
            _serialPort.ErrorReceived += SerialPortErrorReceived;
        }

        private string Response { get; set; }

        /// <summary>
        /// Return names of all existing Serial ports.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> GetPortNames()
        {
            return SerialPort.GetPortNames();
        }

        /// <summary>
        /// Names of the serial ports a device scan goes through.
        /// </summary>
        public static IEnumerable<string> GetScannablePortNames()
        {
            return SerialPort.GetPortNames();
        }

        private void SerialPortDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // Runs on the port's event thread and appends each chunk. Example: "OK" followed by CR
            // LF gives text that is trimmed to "OK" before the signal. Response is reset only by
            // the error handler.
            Response += _serialPort.ReadExisting();
            if (Response.Contains("\r") || (Response.Contains("\r") || Response.Contains("\n")))
            {
                Response = Response.Trim();
                AutoEvent.Set();
            }
        }

        private void SerialPortErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            Response = string.Empty;
            Log.Warn(string.Format("Serial port received an error. Event Type: {0}, Port:{1}", e.EventType,
                _serialPort.PortName));
        }
    }
}
