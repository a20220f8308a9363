/*
 * Plain data holders for the instrument listing. DaqInfo owns a list of Daq entries and each Daq
 * owns a list of Channel entries; the constructors create both lists empty, so callers can append
 * to them without null checks.
 */
using System;
using System.Collections.Generic;

namespace TelvaLio.Services.Daq
{
    public class DaqInfo
    {
        public DaqInfo()
        {
            List = new List<Daq>();
        }
        public List<Daq> List { get; set; }
        public Version Version { get; set; }
        public int StreamPort { get; set; }
    }

    public class Daq
    {
        public Daq()
        {
            Channels = new List<Channel>();
        }

        public string Locator { get; set; }
        public int Id { get; set; }
        /// <summary>
        /// GetDaqInfo never fills SerialNumber, and it never fills DaqInfo.Version, so after
        /// parsing the first stays 0 and the second stays null.
        /// </summary>
        public int SerialNumber { get; set; }
        public string Label { get; set; }
        public int ChannelCount { get; set; }
        public int SampleFrequency { get; set; }
        public List<Channel> Channels { get; set; }
    }
    public class Channel
    {
        public int Index { get; set; }
        public string Label { get; set; }
        public string SensorType { get; set; }
        public string CalibrationType { get; set; }
        public string Unit { get; set; }
        public string Prefix { get; set; }
        public int Precision { get; set; }

    }
}
