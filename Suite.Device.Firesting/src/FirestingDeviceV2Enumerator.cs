/*
 * Finds attached optode devices, wraps each in a FirestingDeviceV2, and prepares them for display
 * and for sharing pressure data. After the wrapper list is built, WmiEnumerator.GetWmi fills a
 * static table, and the per-port channel lookup then reads that table to give each device its
 * channel number. The list is then sorted by channel number and grouped by serial number. Ports
 * that share a serial are named as a multi-channel device: channel 1 becomes the master and the
 * later channels take its pressure provider. A lone port is named as a single-channel device and
 * made its own master.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Suite.Device.FirestingV2.Wrapper;
using Suite.Device.Interfaces;
using Log4NetEx=log4net;

namespace Suite.Device.Firesting
{
    public class FirestingDeviceV2Enumerator : IDeviceEnumerator
    {
        private static readonly Log4NetEx.ILog Log = Log4NetEx.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public FirestingDeviceV2Enumerator()
        {
            this.Exceptions = new List<string>();

        }
        public IEnumerable<ICOMDevice> FindDevices()
        {
            DeviceEnumerator enumerator = new DeviceEnumerator();
            enumerator.Enumerate(false);

            // Starts empty, so a failure while building the wrappers still yields an empty result
            // rather than null.
            IEnumerable<ICOMDevice> deviceListOfPorts = new List<ICOMDevice>();
            try
            {
                deviceListOfPorts = enumerator
                                    .Devices
                                    .Select(s => new FirestingDeviceV2(s)).ToList();
                // Must run before the channel lookups below, because IdentifyDeviceChannelNumber
                // searches the list GetWmi fills; without WMI that list stays empty and the
                // channel numbers come from the port names.
                WmiEnumerator.GetWmi();
            }
            catch (Exception ex)
            {
                // Logged at Info and not rethrown; processing goes on with the list as it stands.
                FirestingDeviceV2Enumerator.Log.Info("FirestingDevice enumeration ex: " + ex.ToString());
            }

            foreach (ICOMDevice device in deviceListOfPorts)
            {
                try
                {
                    WmiEnumerator.IdentifyDeviceChannelNumber((device as FirestingDeviceV2).ConnectionPort);
                    (device as FirestingDeviceV2).DeviceChannelNumber = WmiEnumerator.IdentifyDeviceChannelNumber((device as FirestingDeviceV2).ConnectionPort);
                }
                catch (FormatException fex)
                {
                    // A description or port name that does not parse leaves the device's channel
                    // number unchanged, and the device is still returned.
                    FirestingDeviceV2Enumerator.Log.Warn("Error while identifying device channel number!", fex);
                    // If now WmiEnumerator is available do not report a not recoverable error.
                }
            }



            // Sorting ascending puts the lowest channel of each serial first, which the master
            // lookup below relies on: for ports on channels 2, 1 and 3 with one serial, element 0
            // becomes channel 1.
            deviceListOfPorts = deviceListOfPorts.OrderBy(n => (n as FirestingDeviceV2).DeviceChannelNumber).ToList();


            // This is a deferred query, re-run on each Count and ElementAt, so the loop sees the
            // serials of the sorted list.
            var distinct = deviceListOfPorts.Select(o => ((FirestingDeviceV2)o).SerialNumber).Distinct();
            for (int i = 0; i < distinct.Count(); i++)
            {
                // Also deferred and keeps the sorted order; count below decides between multi-port
                // and single-port naming.
                var inputList = deviceListOfPorts.Where(x => (((FirestingDeviceV2)x).SerialNumber) == distinct.ElementAt(i));
                int count = deviceListOfPorts.Where(x => (((FirestingDeviceV2)x).SerialNumber) == distinct.ElementAt(i)).Count();
                if (count > 1)
                {
                    for (int m = 0; m < inputList.Count(); m++)
                    {
                        
                        // The format uses only argument {1}, so the name shows the serial
                        // left-padded with zeros to six characters, e.g. 1234 becomes 001234; the
                        // channel number is shown separately.
                        string serialNo = (((FirestingDeviceV2)inputList.ElementAt(m)).SerialNumber);

                        (((FirestingDeviceV2)inputList.ElementAt(m))).DisplayName = string.Format("Opto-F4 BriteZa ({1})", serialNo, serialNo.PadLeft(6, '0'));
                        (((FirestingDeviceV2)inputList.ElementAt(m))).DisplayChannelNumber = (((FirestingDeviceV2)inputList.ElementAt(m))).DeviceChannelNumber.ToString();
                        // Channel 1 becomes master; because of the sort it is element 0 and is
                        // handled first, before the other channels check it.
                        if ((((FirestingDeviceV2)inputList.ElementAt(m))).DeviceChannelNumber == 1)
                        {
                            (((FirestingDeviceV2)inputList.ElementAt(m))).SetMasterChannel();                                
                        }
                        else
                        {
                            // Other channels get the provider only when element 0 reports
                            // IsMasterChannel, which the branch above sets for channel 1.
                            if ((((FirestingDeviceV2)inputList.ElementAt(0))).IsMasterChannel)
                            {
                                Firesting.Pressure.PressureDataProvider provider = (((FirestingDeviceV2)inputList.ElementAt(0))).PressureProvider;

                                (((FirestingDeviceV2)inputList.ElementAt(m))).SetProviderChannel(provider);
                            }
                        }
                        
                    }
                }
                else if (count == 1)
                {
                    // A serial seen on one port only is named as a single-channel device with no
                    // channel label and is always made master.
                    string serialNo = (((FirestingDeviceV2)inputList.ElementAt(0)).SerialNumber);
                    (((FirestingDeviceV2)inputList.ElementAt(0))).DisplayName = string.Format("Opto-F1 BriteZa ({0})", serialNo.PadLeft(6, '0'));
                    (((FirestingDeviceV2)inputList.ElementAt(0))).DisplayChannelNumber = "";
                    (((FirestingDeviceV2)inputList.ElementAt(0))).SetMasterChannel();
                }
            }

            return deviceListOfPorts;
        }

        public List<string> Exceptions { get; set; }
    }
}
