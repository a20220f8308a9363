/*
 * Holds one channel's samples and settings. AddToBuffer keeps samples whose ChannelNumber matches
 * and writes them into a fixed 50,000-entry ring buffer; GetValues reads a time window back and
 * GetLastValue averages the newest samples. These three share the Monitor lock, so readers see
 * BufferWritePos and BufferSize consistent with the stored samples. Setting Type to Light attaches
 * a LightSensorSpecific fed with each stored sample, and subclasses supply calibration facets
 * through DoCreateCalibrationFacet.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Foundation;
using Suite.Utilities.Helpers;

namespace Suite.Device.Sensors
{
    public class Sensor : ISensor
    {
        protected readonly object Monitor = new object();
        private const int MAX_BUFFER_LENGTH = 50000;
        /// <summary>
        /// Ring storage: BufferWritePos is the next slot to write and BufferSize counts valid
        /// slots, growing to 50,000 and then holding while the oldest samples are overwritten.
        /// </summary>
        protected readonly SensorData[] Buffer = new SensorData[MAX_BUFFER_LENGTH];
        private string _name;
        private SensorType _type;
        private SensorUnit _unit;
        protected int BufferSize;
        protected int BufferWritePos;
        private bool _isCalibrated;
        private CalibrationType _calibrationType;

        /// <summary>
        /// Samples per unit of averagePeriod in GetLastValue; 4000 by default.
        /// </summary>
        public int SampleFrequency { get; set; } = 4000;

        /// <summary>
        /// Defaults: ±5 V gain, millivolt raw unit, Linear calibration, which leaves IsCalibrated
        /// false.
        /// </summary>
        public Sensor(int channelNumber, double limit)
        {
            ChannelNumber = channelNumber;
            Gain = DeviceRange.Bipolar5Volt;
            Comment = string.Empty;
            Limit = limit;
            RawUnit = SensorUnit.MilliVolt;
            CalibrationType = CalibrationType.Linear;
        }

        public void AddToBuffer(IEnumerable<SensorData> sensorsData)
        {
            lock (Monitor)
            {
                // Null batches are ignored; samples for other channels are skipped.
                if (sensorsData != null)
                {
                    int prevPos = BufferWritePos;

                    foreach (var item in sensorsData)
                    {
                        if (item.ChannelNumber == ChannelNumber)
                        {
                            LastSignalTime = item.Time;
                            Buffer[BufferWritePos] = item;
                            BufferWritePos++;
                            BufferWritePos %= Buffer.Length;

                            BufferSize = BufferSize < Buffer.Length ? BufferSize + 1 : Buffer.Length;

                            // SensorSpecific is a LightSensorSpecific here because the Type setter
                            // installs one for Light.
                            if (Type == SensorType.Light && SensorSpecific != null)
                            {
                                ((LightSensorSpecific)SensorSpecific).UpdateValue(item);
                            }
                        }
                    }

                    // Raised only when the write position moved; nothing in this class clears it.
                    if (prevPos != BufferWritePos)
                    {
                        IsDataAvailable = true;
                    }
                }
            }
        }

        public List<SensorData> GetValues(DateTime fromTime, DateTime toTime)
        {
            lock (Monitor)
            {
                List<SensorData> data = new List<SensorData>();
                if (BufferSize > 0)
                {
                    // Starts at the newest sample; a write position of 0 means the buffer is full
                    // and wrapped, so the newest is at 49,999.
                    int readPos = BufferWritePos - 1;
                    if (readPos < 0)
                    {
                        readPos = BufferSize - 1;
                    }
                    for (int i = 0; i < BufferSize; i++)
                    {
                        // Wraps backward from slot 0 to the end of a full buffer.
                        if (readPos < 0)
                        {
                            readPos = BufferSize - 1;
                        }
                        if (Buffer[readPos].Time <= toTime && Buffer[readPos].Time >= fromTime)
                        {
                            data.Add(Buffer[readPos]);
                        }
                        // Stops at the first sample older than fromTime, which relies on samples
                        // having been added in time order.
                        if (Buffer[readPos].Time < fromTime)
                        {
                            break;
                        }
                        readPos--;
                    }
                    // Collected newest first, so reversing gives time order.
                    data.Reverse();
                }
                return data;
            }
        }

        public virtual double GetLastValue(double maxPeriod = 1, double averagePeriod = 1)
        {
            lock (Monitor)
            {
                if (averagePeriod > maxPeriod)
                {
                    averagePeriod = maxPeriod;
                }

                if (BufferSize > 0)
                {
                    // Sample count to average, e.g. 4000 × 0.25 = 1000, held to the samples stored
                    // and at least 1; maxPeriod only caps averagePeriod above.
                    int samples = (int)Math.Round(SampleFrequency * averagePeriod);
                    if (samples > BufferSize)
                    {
                        samples = BufferSize;
                    }
                    else if (samples == 0)
                    {
                        samples = 1;
                    }
                    // E.g. a full buffer with BufferWritePos 10 and 4000 samples starts at 46010,
                    // reads to 49,999, then wraps to 0 through 9.
                    int readPos = BufferWritePos - samples;

                    if (readPos < 0)
                    {
                        readPos += BufferSize;
                    }

                    double average = 0;

                    for (int i = 0; i < samples; i++)
                    {
                        average += Buffer[readPos].Value;
                        readPos++;
                        readPos %= BufferSize;
                    }

                    double result = average / (double)samples;

                    // Rounded to 4 decimals; an empty buffer returns 0.
                    result = Math.Round(result, 4);
                    return result;
                }
                return 0;
            }
        }

        public long DaqId { get; set; }

        public string Name
        {
            get
            {
                // Without a set name, e.g. Number 3 gives "Sensor 3 - " followed by the Type's
                // description.
                if (string.IsNullOrEmpty(_name))
                {
                    var description = EnumHelper<SensorType>.GetEnumDescription(Type.ToString());
                    return "Sensor " + Number + " - " + description;
                }
                return _name;
            }
            set { _name = value; }
        }

        public SensorType Type
        {
            get { return _type; }
            set
            {
                _type = value;

                // Each assignment of Light installs a new LightSensorSpecific, dropping any state
                // of the old one; any other type removes it.
                if (_type == SensorType.Light)
                {
                    LightSensorSpecific myLightSensor = new LightSensorSpecific();
                    SensorSpecific = myLightSensor;
                }
                else
                {
                    SensorSpecific = null;
                }
            }
        }

        public SensorType SubType { get; set; }

        public virtual DateTime LastSignalTime { get; set; }

        public bool IsCalibrated
        {
            get { return _isCalibrated; }
            set { _isCalibrated = value; }
        }

        public long Number { get; set; }
        public double Limit { get; set; }
        public long Id { get; set; }
        public SensorUnit RawUnit { get; set; }

        public SensorUnit Unit
        {
            get { return _unit; }
            set
            {
                _unit = value;
                // Raised on every set, even when the unit is unchanged.
                Reconfigured?.Invoke(this, new EventArgs());
            }
        }

        public DeviceRange Gain { get; set; }
        public decimal PreAmp { get; set; }
        public decimal Polarisation { get; set; }
        public float ANumber { get; set; }
        public float ANumberFactory { get; set; }
        public double BNumber { get; set; }
        public double BNumberFactory { get; set; }
        public double Salinity { get; set; }
        public double InterferenceK1 { get; set; }
        public double InterferenceC1 { get; set; }
        public double InterferenceK2 { get; set; }
        public double InterferenceC2 { get; set; }
        public double InterferenceCBG { get; set; }
        public int ChannelNumber { get; set; }
        public string Comment { get; set; }

        public ISensorSpecific SensorSpecific { get; set; }

        public CalibrationType CalibrationType
        {
            get { return _calibrationType; }
            set
            {
                _calibrationType = value;
                // Only FourPoint changes IsCalibrated, setting it true; switching to another type
                // never clears it.
                if (CalibrationType == CalibrationType.FourPoint)
                {
                    IsCalibrated = true;
                }
            }
        }

        public ICalibrationFacet CreateCalibrationFacet()
        {
            ICalibrationFacet facet = DoCreateCalibrationFacet();
            // For TwoPoint the facet must be an ITwoPointCalibrationFacet; the base
            // DoCreateCalibrationFacet returns null, which fails this assertion, so sensors used
            // with TwoPoint need an override.
            if (CalibrationType == CalibrationType.TwoPoint)
            {
                Trace.Assert(facet is ITwoPointCalibrationFacet);
            }
            return facet;
        }

        protected virtual ICalibrationFacet DoCreateCalibrationFacet()
        {
            return null;
        }

        public bool IsDataAvailable { get; set; }
        public event EventHandler Reconfigured;
        public string SerialNumber { get; set; }
    }

    /// <summary>
    /// One sample: the channel it came from, its timestamp and its value.
    /// </summary>
    public struct SensorData
    {
        public int ChannelNumber { get; set; }
        public DateTime Time { get; set; }
        public double Value { get; set; }
    }
}
