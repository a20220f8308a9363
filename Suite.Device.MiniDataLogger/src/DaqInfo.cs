/*
 * Holds a set of per-index settings: channel sensor types, sensor enable flags, PolVoltage entries
 * with an enable flag and a float voltage, and Stox entries with an enable flag and on and off
 * times. Each entry type carries an Idx that is fixed at construction. The container only stores
 * the lists and does not check index ranges or duplicates.
 */
using System.Collections.Generic;
using Suite.Device;
using Suite.Device.Enums;

#pragma warning disable CS1591
namespace Suite.Device.MiniDataLogger
{
    internal class DaqInfo
    {
        public DaqInfo(IEnumerable<ChannelInfo> channels, IEnumerable<SensorEnable> enable, IEnumerable<PolVoltageInfo> polvolt, IEnumerable<StoxInfo> stox)
        {
            // The inputs are copied into new lists, so later changes to the caller's collections
            // do not show here. A null argument makes the List constructor throw
            // ArgumentNullException.
            Channels = new List<ChannelInfo>(channels);
            Enable = new List<SensorEnable>(enable);
            PolVoltage = new List<PolVoltageInfo>(polvolt);
            Stox = new List<StoxInfo>(stox);
        }

        public IEnumerable<ChannelInfo> Channels { get; private set; }
        public IEnumerable<SensorEnable> Enable { get; private set; }
        public IEnumerable<PolVoltageInfo> PolVoltage { get; private set; }
        public IEnumerable<StoxInfo> Stox { get; private set; }
    }

    internal class ChannelInfo
    {
        public ChannelInfo(int idx, SensorType type)
        {
            Idx = idx;
            SensorType = type;
        }

        public int Idx { get; private set; }
        public SensorType SensorType { get; private set; }
    }

    internal class SensorEnable
    {
        public SensorEnable(int idx, bool enable)
        {
            Idx = idx;
            Enable = enable;
        }

        public int Idx { get; private set; }
        public bool Enable { get; private set; }
    }

    internal class PolVoltageInfo
    {
        public PolVoltageInfo(int idx, bool enable, float voltage)
        {
            Idx = idx;
            Enable = enable;
            Voltage = voltage;
        }

        public int Idx { get; private set; }
        /// <summary>
        /// Unlike Idx, Enable and Voltage can be changed after construction.
        /// </summary>
        public bool Enable { get; set; }
        public float Voltage { get; set; }
    }

    internal class StoxInfo
    {
        public StoxInfo(int idx, bool enable, int ontime, int offtime)
        {
            Idx = idx;
            Enable = enable;
            Ontime = ontime;
            Offtime = offtime;
        }

        public int Idx { get; private set; }
        public bool Enable { get; set; }
        public int Ontime { get; set; }
        public int Offtime { get; set; }
    }
}
#pragma warning restore CS1591
