/*
 * Declares the EEPROM format and optode sensor type enums and a static WMI lookup that maps COM
 * ports to USB device details. GetWmi queries every plug-and-play entity and keeps those whose
 * DeviceID contains one of two fixed vendor and product id pairs and whose Name contains "opto-f"
 * in any letter case. It replaces the static list with their parsed USBDeviceInfo records. The
 * port lookups read that list, so GetWmi must run before them. USBDeviceInfo splits the DeviceID
 * into vendor, product, group and number parts and takes the COM port from the parentheses in
 * Name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;


namespace Suite.Device.Firesting
{
    public enum EepromFormats
    {
        Sulfilogger,
        Optode
    };

    public enum OptoSensorTypes
    {
        OPTO_MR,
        OPTO_50,
        OPTO_430,
        OPTO_3000,
        FOM_int,
        OPTO_MRFAST,
        OPTO_430FAST,
        OPTO_SPOT
    }
    //Used to enumerate usb device which are connected to computer
    //Get port,groupUid and channelNumber from devicetype
    public static class WmiEnumerator
    {
        /// <summary>
        /// Null until the first GetWmi call; each call builds a new list.
        /// </summary>
        private static List<USBDeviceInfo> _deviceinfo;
        public static void GetWmi()
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * From Win32_PnPEntity");
            _deviceinfo = new List<USBDeviceInfo>();
            foreach (ManagementObject wmiDevice in searcher.Get())
            {
                string deviceID = wmiDevice["DeviceID"].ToString();
                if(deviceID.Contains("VID_10C4&PID_8BFC") || deviceID.Contains("VID_10C4&PID_8C1B"))
                {
                    string name =wmiDevice["Name"].ToString();
                    if (name.ToLower().Contains("opto-f"))
                    {
                        _deviceinfo.Add(new USBDeviceInfo(deviceID,wmiDevice["PNPDeviceID"].ToString(),wmiDevice["Description"].ToString(),name));
                    }
                }
            }
        }

       

        /// <summary>
        /// Returns the GroupUid of the first record on that port, or an empty string when none
        /// matches.
        /// </summary>
        public static string IdentifyDeviceGroupID(string port)
        {
            List<string> res = new List<string>(from USBDeviceInfo s in _deviceinfo where s.Port == port select s.GroupUid);
            if (res.Count > 0)
            {
                return res[0];
            }
            return "";

        }
        private static bool isNumber(string numberString)
        {
            int n;
            return int.TryParse(numberString, out n);
        }
        /// <summary>
        /// Returns -1 when nothing can be parsed from the port name.
        /// </summary>
        public static int IdentifyDeviceChannelNumber(string port)
        {
            
            int devicenumber =-1;
            // With a WMI record on the port, the number is the last space-separated word of its
            // description, e.g. a description ending in " 2" gives 2. A non-numeric last word
            // throws FormatException to the caller.
            List<string> res = new List<string>(from USBDeviceInfo s in _deviceinfo where s.Port == port select s.Description);
            if (res.Count() == 0)
            {
                try
                {
                    string port_number_str = "";

                    // Without a record, the text after the last underscore of the port name is
                    // parsed; with no underscore the whole name is parsed, so COM5 fails and -1 is
                    // kept.
                    int length = port.LastIndexOf("_")+1;
                    port_number_str = port.Substring(length, port.Length - length);
                    devicenumber = Int32.Parse(port_number_str);
                }
                catch (Exception e)
                {
                }
            }
            else
            {
                string description = res.Any() ? res.First() : "";
                int length = description.LastIndexOf(" ")+1;
                // Despite its name, start holds the length of the last word, which is the count
                // Substring takes.
                int start = description.Length - length;
                devicenumber = Int32.Parse(description.Substring(length, start));
                

            }
            return devicenumber;
        }
       
    }
    public class USBDeviceInfo
    {
        public USBDeviceInfo(string deviceID, string pnpDeviceID, string description, string name)
        {
            this.DeviceID = deviceID;
            this.PnpDeviceID = pnpDeviceID;
            this.Description = description;
            // DeviceID must split on backslash and ampersand into at least eight parts, since
            // parts 1, 2, 5 and 7 are read.
            string[] ids = deviceID.Split('\\','&');
            Vendor = ids[1];
            Product =  ids[2];
			GroupUid = ids[5];
            Number = ids[7];
            Parent = false;
            Name = name;
            SetPort();
        }
        /// <summary>
        /// Takes the text inside the parentheses that start with "(COM": a Name ending in (COM7)
        /// gives COM7. Without that marker, Port stays null and no port lookup matches this record.
        /// </summary>
        private void SetPort()
        {
            string deviceName = this.Name;
            int startComIndex = deviceName.IndexOf("(COM");
            if (startComIndex == -1)
            {
                return;
            }
            int endCOmIndex = deviceName.IndexOf(")", startComIndex);
            string port = deviceName.Substring(startComIndex + 1, endCOmIndex - startComIndex - 1);
            Port = port;
        }
    
        public string Port { get; private set; }
        //Complete Deviceid --> USB\\VID_####&PID_####&REV_####&MI__0X\\7&39ae90fb&0&0X0001
        public string DeviceID { get; private set; }
        public string PnpDeviceID{ get; private set; }
        public string Description { get; private set; }
        public string Uid { get; private set; }
        public string Vendor { get; private set; }
        public string Product { get; private set; }
        public string Manufacturer { get; private set; }
        public string GroupUid { get; private set; }
        public string Number { get; private set; }
        public string Name { get; private set; }
        public bool Parent { get; private set; }
    }
}
