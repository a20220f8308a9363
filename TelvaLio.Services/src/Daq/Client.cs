/*
 * Talks to a remote service through a base class that is given the name "daq" and a pair of
 * versions, and asks it about data acquisition instruments. GetDaqInfo runs the "list" operation
 * and turns the returned XML into a DaqInfo holding the stream port and one Daq per instrument,
 * each with its Channel entries. The calibration methods send an instrument locator and a channel
 * index as named parameters and do nothing with the result. Every request goes through the
 * inherited Execute with 1000 as its second argument.
 */
using System;
using System.Xml;
using System.Collections.Generic;

namespace TelvaLio.Services.Daq
{
    public class Client : AClient
    {
        public Client(IClientTransportFactory transportFactory)
            : base(transportFactory, "daq", new Version(1, 0, 0), new Version(2, 0, 0))
        {
        }


        /// <summary>
        /// Use this to get info about all the data acquistion instruments currently
        /// known to this service.
        /// </summary>
        public DaqInfo GetDaqInfo()
        {
            DaqInfo info = new DaqInfo();

            // The reply's Document is read with XPath below. A missing or malformed required piece
            // ends the call with an exception instead of returning a partial DaqInfo; only the
            // locator and the labels are optional.
            OperationResult result = Execute("list", 1000);

            //
            // Extract the stream port
            //
            var streamPortNode = result.Document.DocumentElement.SelectSingleNode("//streamPort");
            // The "//streamPort" query matches anywhere in the document and takes the first match.
            // Without one the call throws OperationLogicException, so a DaqInfo without a port is
            // never returned.
            if (streamPortNode != null)
            {
                // Convert.ToInt32 turns text such as "8080" into 8080 and throws FormatException
                // for non-numeric text.
                info.StreamPort = Convert.ToInt32(streamPortNode.InnerText);
            }
            else
            {
                throw new OperationLogicException(result.ServiceRecord, result.OperationName, null);
            }

            //
            // Extract the instrument info
            //
            var daqNodes = result.Document.DocumentElement.SelectNodes("//daq");
            if (daqNodes != null)
            {
                // Each daq element anywhere in the document becomes one Daq, added in document
                // order. A reply with no daq elements leaves info.List empty.
                foreach (XmlNode daqNode in daqNodes)
                {
                    Daq daqInfo = new Daq();
                    // The locator attribute is optional and stays null when absent. The id
                    // attribute and the channelCount and sampleFrequency elements are required: a
                    // missing one raises a NullReferenceException on .Value or .InnerText.
                    if (daqNode.Attributes["locator"] != null)
                    {
                        daqInfo.Locator = daqNode.Attributes["locator"].Value;
                    }
                    daqInfo.Id = Convert.ToInt32(daqNode.Attributes["id"].Value);
                    // ChannelCount is copied from the reply as stated and is never compared with
                    // the number of channel elements read below.
                    daqInfo.ChannelCount = Convert.ToInt32(daqNode["channelCount"].InnerText);
                    daqInfo.SampleFrequency = Convert.ToInt32(daqNode["sampleFrequency"].InnerText);

                    var daqLabelNode = daqNode.SelectSingleNode("label");
                    // A missing label becomes an empty string, so Label is not null after parsing;
                    // channel labels follow the same rule.
                    if (daqLabelNode != null)
                    {
                        daqInfo.Label = daqLabelNode.InnerText;
                    }
                    else
                    {
                        daqInfo.Label = string.Empty;
                    }

                    //
                    // Read channel input info
                    //
                    var channelNodes = daqNode.SelectNodes("channel");
                    // Only direct channel children of this daq are read. For example, <channel
                    // index="0"> gives Index 0, and channels are appended in document order.
                    foreach (XmlNode channelNode in channelNodes)
                    {
                        Channel channelInfo = new Channel();
                        channelInfo.Index = Convert.ToInt32(channelNode.Attributes["index"].Value);

                        var labelNode = channelNode.SelectSingleNode("label");
                        if (labelNode != null)
                        {
                            channelInfo.Label = labelNode.InnerText;
                        }
                        else
                        {
                            channelInfo.Label = string.Empty;
                        }
                        // sensorType, calibrationType and valueSpec, together with valueSpec's
                        // unit, prefix and precision children, must all be present; any absent one
                        // throws.
                        channelInfo.SensorType = channelNode["sensorType"].InnerText;
                        channelInfo.CalibrationType = channelNode["calibrationType"].InnerText;
                        var valueSpecNode = channelNode["valueSpec"];
                        channelInfo.Unit = valueSpecNode["unit"].InnerText;
                        channelInfo.Prefix = valueSpecNode["prefix"].InnerText;
                        channelInfo.Precision = Convert.ToInt32(valueSpecNode["precision"].InnerText);
                        daqInfo.Channels.Add(channelInfo);
                    }

                    info.List.Add(daqInfo);
                }
            }
            else
            {
                throw new OperationLogicException(result.ServiceRecord, result.OperationName, null);
            }

            return info;
        }

        /// <summary>
        /// Call this to calibrate the hi point for a given input channel on a DAQ.
        /// </summary>
        public void CalibrateHi(string locator, int channelIdx)
        {
            // The locator picks the instrument and channelIdx the input on it. The OperationResult
            // is discarded, so the caller gets no value back.
            Execute("calibrateHi", 1000,
                    new Parameter("locator", locator),
                    new Parameter("channelIdx", channelIdx));
        }

        public void CalibrateLo(string locator, int channelIdx)
        {
            // Same request shape as CalibrateHi, but it sends the calibrateLo operation.
            Execute("calibrateLo", 1000,
                    new Parameter("locator", locator),
                    new Parameter("channelIdx", channelIdx));
        }

        public void CalibrateHigh(string locator, int channelIdx)
        {
            
        }
        public void CalibrateLow(string locator, int channelIdx)
        {
           
        }

        /// <summary>
        /// Only the code 2 is accepted; every other value, including 0 and negatives, gives false.
        /// </summary>
        public bool IsValidSensorCode(int code)
        {
            if (code == 2)
            {
                return true;
            }
            return false;
        }
    }
}
