/*
 * Reads and writes the device clock through the "clock" service. Both directions use the same
 * fixed text pattern: day, month, year, underscore, then hours, minutes and seconds. Both sides
 * format with the invariant culture, so the result never depends on the local machine's settings.
 * GetCurrentTime runs the "get" operation and parses the first value element found anywhere in the
 * reply. SetCurrentTime formats the given time and sends it as the "value" parameter of "set".
 * Both calls go through the base class Execute.
 */
using System;
using System.Globalization;
using System.Xml;


namespace TelvaLio.Services.Clock {
    /// <summary>
    /// A client interface for accessing the Clock service on an embedded host.
    /// </summary>
    public class Client : AClient {
        /// <summary>
        /// Create an instance using the specified transport factory.
        /// </summary>
        /// <param name="transportFactory">a IClientTransportFactory instance</param>
        public Client(IClientTransportFactory transportFactory) :
            base(transportFactory, "clock", new System.Version(1, 0, 0), new System.Version(2, 0, 0)) {
        }

        // Static members ////////////////////////////////////////////////////////

        private static readonly string DATETIME_FORMAT = "ddMMyyyy_HHmmss";

        // Client methods ////////////////////////////////////////////////////////

        /// <summary>
        /// Get the current time.
        /// </summary>
        /// <returns>
        /// The current time
        /// </returns>
        public System.DateTime GetCurrentTime() {
            OperationResult response = Execute("get");
            XmlNode node = response.Document.DocumentElement.SelectSingleNode("//value");
            if (node != null) {
                DateTime result;
                // The text must match the pattern exactly. For example, "05032021_143000" parses
                // to 5 March 2021 14:30:00. With DateTimeStyles.None the result has an unspecified
                // Kind, so no time zone is applied.
                if(!DateTime.TryParseExact(node.InnerText,
                                                        DATETIME_FORMAT,
                                                        CultureInfo.InvariantCulture,
                                                        DateTimeStyles.None,
                                                        out result))
                {
                    // A value element that is present but does not match the pattern is reported
                    // with the whole response.
                    throw new OperationLogicException(response, "Invalid date/time received");
                }
                return result;
            }
            else {
                // A reply with no value element at all is reported with only the service record
                // and operation name. This keeps it apart from the malformed-value case above.
                throw new OperationLogicException(response.ServiceRecord, response.OperationName);
            }
        }
        
        /// <summary>
        /// Set the current time.
        /// </summary>
        /// <param name="dateTime">a timestamp</param>
        public void SetCurrentTime(DateTime dateTime) {
            // The string carries no offset or Kind. A UTC time and a local time with the same
            // clock reading produce the same text, so the caller must pick the time base the
            // device expects.
            string dateTimeString = dateTime.ToString(DATETIME_FORMAT, CultureInfo.InvariantCulture);
            Execute("set", new Parameter("value", dateTimeString));
        }
    }
}
