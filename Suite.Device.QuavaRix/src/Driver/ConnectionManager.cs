/*
 * Declares a serial port field, a static MessageReceived handler, and a static Send entry point
 * taking text.
 */
using Suite.Device.QuavaRix.Driver;
using System;
using System.IO.Ports;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Messaging;

namespace Suite.Device.QuavaRix.Driver
{
    public class ConnectionManager
    {
        private SerialPort serialPort;
        public static EventHandler MessageReceived;
        public static void Send(string text)
        {
        }
    }
}
