/*
 * Queries the "productInfo" service for application and hardware details, passing 5.0.0 as both
 * version bounds to the base class. GetAppInfo reads the id and derives a device description from
 * the id's prefix. It also parses the version and throws if the id or version is missing.
 * GetHWInfo reads only the serial number.
 */
using System;
using System.Xml;
using System.Diagnostics;

namespace TelvaLio.Services.ProductInfo {
    public class Client : AClient {
        public Client(IClientTransportFactory transportFactory) :
            base(transportFactory, "productInfo", new System.Version(5, 0, 0), new System.Version(5, 0, 0)) {
        }

        public AppInfo GetAppInfo() {
            AppInfo info = new AppInfo();

            // The app query allows 1000 ms. The hardware query below passes no timeout of its own.
            OperationResult response = Execute("app", 1000);
            XmlNode node = response.Document.DocumentElement.SelectSingleNode("//id");
            if (node != null) {
                info.Id = node.InnerText;
            }
            else {
                throw new Services.OperationLogicException(response.ServiceRecord, response.OperationName);
            }

            string description;
            string appIdSegment = info.Id;
            // Only the part before the first underscore picks the description. For example,
            // "mp8_0042" gives "mp8" and so "MiniProfiler". An id without an underscore is used
            // whole.
            int index = appIdSegment.IndexOf('_');
            if (index != -1 ) {
                appIdSegment = appIdSegment.Substring(0,  index);
            }
            // Matching is case-sensitive. Any unlisted prefix gives "Unknown device" rather than
            // an error.
            switch (appIdSegment) {

             case "fmm":
                description = "Field MultiMeter";
                break;

            case "ec":
                description = "Eddy Correlation System";
                break;

            case "mp4":
            case "mp8":
                description = "MiniProfiler";
                break;

            case "chamber":
                description = "Chamber Lander";
                break;

            default:
                description = "Unknown device";
                break;
            }

            
            // Every branch, including the default, assigns a description, so this assertion always
            // holds.
            Trace.Assert(description != null);
            info.DeviceDescription = description;

            node = response.Document.DocumentElement.SelectSingleNode("//version");
            if (node != null) {
                info.Version = Util.ParseVersionString(node.InnerText);
            }
            // This covers both a missing version element and text that ParseVersionString cannot
            // turn into a Version.
            if (info.Version == null) {
                throw new Services.OperationLogicException(response.ServiceRecord, response.OperationName);
            }
            

            return info;
        }

        public HWInfo GetHWInfo() {
            HWInfo info = new HWInfo();

            OperationResult response = Execute("hw");
            XmlNode node = response.Document.DocumentElement.SelectSingleNode("//serial");
            if (node != null) {
                info.Serial = node.InnerText;
            }
            else {
                throw new Services.OperationLogicException(response.ServiceRecord, response.OperationName);
            }

            return info;
        }
    }


    public class AppInfo {
        
        public string Id {
            get;
            set;
        }

        public string DeviceDescription {
            get;
            set;
        }

        public Version Version {
            get;
            set;
        }
    }

    public class HWInfo
    {
        public string Serial
        {
            get;
            set;
        }
    }
}
