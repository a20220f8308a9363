/*
 * Reads and writes per-channel sensor codes and takes measurements through the "fom" service. A
 * channel is addressed by a locator plus a channel index. Reads take the first value element
 * anywhere in the reply and throw when it is missing. The sensor code calls allow 1000 ms and a
 * measurement allows 10000 ms.
 */
using System;
using System.Xml;

namespace TelvaLio.Services.FOM {
    public class Client : AClient {
        public Client(IClientTransportFactory transportFactory) :
            base(transportFactory, "fom", new System.Version(1, 0, 0), new System.Version(2, 0, 0)) {
        }

        public int GetSensorCode(string locator, int channelIdx) {
            int result;

            OperationResult response = Execute("getSensorCode", 1000, new Parameter("locator", locator), new Parameter("channelIdx", channelIdx));
            XmlNode node = response.Document.DocumentElement.SelectSingleNode("//value");
            if (node != null) {
                // Convert.ToInt32 parses with the current culture and throws FormatException or
                // OverflowException on text that is not an Int32.
                result = Convert.ToInt32(node.InnerText);
            }
            else {
                throw new OperationLogicException(response.ServiceRecord, response.OperationName);
            }

            return result;
        }

        public void SetSensorCode(string locator, int channelIdx, int value) {
            // Only the request outcome is checked. The stored code is not read back.
            Execute("setSensorCode", 1000, new Parameter("locator", locator), new Parameter("channelIdx", channelIdx), new Parameter("value", value));
        }

        public double Measure(string locator, int channelIdx) {
            double result;

            OperationResult response = Execute("measure", 10000, new Parameter("locator", locator), new Parameter("channelIdx", channelIdx));
            XmlNode node = response.Document.DocumentElement.SelectSingleNode("//value");
            if (node != null) {
                // The invariant culture means "12.5" always reads as twelve and a half, whatever
                // the local decimal separator is.
                result = Convert.ToDouble(node.InnerText, System.Globalization.CultureInfo.InvariantCulture);
            }
            else {
                throw new OperationLogicException(response.ServiceRecord, response.OperationName);
            }

            return result;
        }
    }
}
