/*
 * Polls the scannable serial port names once a second on a dedicated thread and reports each
 * change since the previous scan to a caller-supplied callback, as Insert for new names and Eject
 * for vanished ones. The constructor starts polling at once, and Stop aborts the thread. The only
 * state kept between passes is the previous scan's list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using log4net;
using log4net.Config;
using Suite.Device.BriteZa.Multimeter;
using System.Reflection;

namespace Suite.Device.BriteZa.DeviceManager
{
    public class ComportMonitor
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public delegate void ComportStatusChangeEventHandler(string portName, ComportStatusEvent comportEvent);

        private ComportStatusChangeEventHandler comportChangeDelegate;

        /// <summary>
        /// Starts empty, so the first scan reports every port present at startup as inserted.
        /// </summary>
        private List<string> oldPorts = new List<string>();

        public ComportMonitor(ComportStatusChangeEventHandler _comportChangedDelegate)
        {
            comportChangeDelegate = _comportChangedDelegate;
            Log.Debug("Monitoring comports.");
            // The callback runs on this background thread, not on the caller's thread, and the
            // loop has no exit of its own.
            thread = new Thread(bgw_checkSerialPorts_DoWork);
            thread.Start();
        }

        public void Stop()
        {
            if (thread != null)
            {
                thread.Abort();
                thread = null;
            }
        }

        private Thread thread;

        private void bgw_checkSerialPorts_DoWork()
        {
            while (true)
            {
                string[] ports = SerialPorts.GetScannablePortNames().ToArray();
                //look for added items
                IEnumerable<string> portsRemoved = ports.Except(oldPorts.ToArray());
                //look for removed items
                IEnumerable<string> portsAdded = oldPorts.Except(ports.ToArray());

                // portsRemoved holds names present now but absent last time, so it feeds
                // addedPorts, while portsAdded feeds removedPorts. For example, old {COM1, COM3}
                // and now {COM1, COM4} give added {COM4} and removed {COM3}. Except yields
                // distinct names, so a duplicated name raises one event.
                string[] addedPorts = portsRemoved.Cast<string>().ToArray();
                string[] removedPorts = portsAdded.Cast<string>().ToArray();

                //If more that 0 items were added then send update
                if (addedPorts.Count() > 0)
                {
                    for (int i = 0; i < addedPorts.Count(); i++)
                    {
                        if (!oldPorts.Contains(addedPorts.ElementAt(i)))
                        {
                            //Port not in list
                            var portName = addedPorts.ElementAt(i).ToString() + " was inserted.";
                            Log.Debug(portName);
                            // The ?. skips the call when the monitor was built with a null
                            // callback.
                            comportChangeDelegate?.Invoke(addedPorts.ElementAt(i), ComportStatusEvent.Insert);
                        }
                    }
                }

                //If more that 0 items were removed then send update
                if (removedPorts.Count() > 0)
                {
                    for (int i = 0; i < removedPorts.Count(); i++)
                    {
                        if (oldPorts.Contains(removedPorts.ElementAt(i)))
                        {
                            //Port was in list
                            var portName = removedPorts.ElementAt(i).ToString() + " was removed";
                            Log.Debug(portName);
                            // Ejects are raised after all inserts of the same pass.
                            comportChangeDelegate?.Invoke(removedPorts.ElementAt(i), ComportStatusEvent.Eject);
                        }
                    }
                }
                //reset old serial port scan
                oldPorts = ports.ToList();
                //sleep for 1 second
                Thread.Sleep(1000);
            }
        }
    }
}
