using System;
using System.IO.Ports;
using System.Reflection;
using System.Threading;
using HarmonyLib;

namespace Suite.Device.Serial.Tests
{
    /// <summary>
    /// Stands in for the event thread of the .NET SerialPort, which Mono lacks (Mono never raises DataReceived): under
    /// Mono, each port that the test host opens gets a thread that raises DataReceived when new bytes have arrived.
    /// </summary>
    public static class MonoSerialEvents
    {
        private static bool installed;

        public static void Install()
        {
            lock (typeof(MonoSerialEvents))
            {
                if (installed || Type.GetType("Mono.Runtime") == null)
                    return;
                new Harmony(typeof(MonoSerialEvents).FullName).Patch(typeof(SerialPort).GetMethod("Open"),
                    postfix: new HarmonyMethod(typeof(MonoSerialEvents), nameof(Opened)));
                installed = true;
            }
        }

        private static void Opened(SerialPort __instance)
        {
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
