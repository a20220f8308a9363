using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Threading;
using HarmonyLib;

namespace Suite.Device.Serial.Tests
{
    /// <summary>
    /// Stands in for the event thread of the .NET SerialPort, which Mono lacks (Mono never raises DataReceived): under
    /// Mono, each port that the test host opens gets a thread that raises DataReceived when new bytes have arrived.
    /// As on Windows, a port that the test host holds open can't be opened again (Mono opens a pty twice).
    /// </summary>
    public static class MonoSerialEvents
    {
        private static bool installed;
        private static readonly List<SerialPort> OpenPorts = new List<SerialPort>();

        public static void Install()
        {
            lock (typeof(MonoSerialEvents))
            {
                if (installed || Type.GetType("Mono.Runtime") == null)
                    return;
                new Harmony(typeof(MonoSerialEvents).FullName).Patch(typeof(SerialPort).GetMethod("Open"),
                    new HarmonyMethod(typeof(MonoSerialEvents), nameof(Opening)), new HarmonyMethod(typeof(MonoSerialEvents), nameof(Opened)));
                installed = true;
            }
        }

        private static void Opening(SerialPort __instance)
        {
            lock (OpenPorts)
            {
                OpenPorts.RemoveAll(port => !port.IsOpen);
                if (OpenPorts.Any(port => port != __instance && port.PortName == __instance.PortName))
                    throw new UnauthorizedAccessException($"Access to the port '{__instance.PortName}' is denied.");
            }
        }

        private static void Opened(SerialPort __instance)
        {
            lock (OpenPorts)
                OpenPorts.Add(__instance);
            new Thread(() => RaiseDataReceived(__instance)) { IsBackground = true }.Start();
        }

        private static void RaiseDataReceived(SerialPort port)
        {
            var raise = typeof(SerialPort).GetMethod("OnDataReceived", BindingFlags.Instance | BindingFlags.NonPublic,
                null, new[] { typeof(SerialDataReceivedEventArgs) }, null);
            var args = Activator.CreateInstance(typeof(SerialDataReceivedEventArgs),
                BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { SerialData.Chars }, null);
            var unread = 0;
            try
            {
                while (port.IsOpen)
                {
                    var count = port.BytesToRead;
                    if (count > 0 && count != unread)
                    {
                        raise.Invoke(port, new[] { args });
                        unread = port.BytesToRead;
                    }
                    else
                    {
                        unread = count;
                        Thread.Sleep(5);
                    }
                }
            }
            catch (Exception)
            {
                // the port was closed while the thread looked at it
            }
        }
    }
}
