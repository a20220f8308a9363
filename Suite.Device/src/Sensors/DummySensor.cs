/*
 * Sensor that produces a synthetic waveform instead of measuring. Each assignment to LastSignal
 * ignores the assigned value and computes a reading from the time since construction and the
 * channel number, and GetLastValue returns that reading. Buffering and history do nothing. The
 * calibration facet is null unless a subclass overrides DoCreateCalibrationFacet.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Foundation;
using Suite.Utilities;

namespace Suite.Device.Sensors
{
    public class DummySensor : ISensor
    {
        public DummySensor(int channelNumber)
        {
            IsAlwaysCalibrated = false;
            RawUnit = SensorUnit.MilliVolt;
            CalibrationType = CalibrationType.Manual;
            Type = SensorType.Other;
            Unit = SensorUnit.AU;
            ChannelNumber = channelNumber;
            Gain = DeviceRange.Bipolar5Volt;
            Comment = string.Empty;
            _startTime = Stopwatch.GetTimestamp();
        }

        public event EventHandler Reconfigured;

        public double GetLastValue(double maxPeriod, double averagePeriod)
        {
            // Both periods are ignored. The result is whatever the last LastSignal assignment
            // computed, or 0 before the first one.
            return LastSignal;
        }

        public double LastSignal
        {
            private get
            {
                return _lastSignal;
            }
            set
            {
                // Seconds since construction, taken from Stopwatch ticks; at 0.05 Hz one cycle
                // lasts 20 s. Example: at 5 s the angle is pi/2, so channels 0, 1 and 2 give 2,
                // about 0 and 2. At 15 s they give -2, about 0 and -2.
                double currentTime = (double)(Stopwatch.GetTimestamp() - _startTime) / _ticksPerSecond;
                LastSignalTime = SteadyClock.Now;
                lock (_monitor)
                {
                    _angle = 2 * Math.PI * currentTime * _frequency;
                    // Channel 2 is a square wave of plus or minus 2, and 0 where the sine is
                    // exactly 0. Any other channel keeps its previous value.
                    switch (ChannelNumber)
                    {
                        case 0:
                            _lastSignal = _amplitude * Math.Sin(_angle);
                            break;
                        case 1:
                            _lastSignal = _amplitude * Math.Cos(_angle);
                            break;
                        case 2:
                            _lastSignal = _amplitude * Math.Sign(Math.Sin(_angle));
                            break;
                    }
                }

                // Set on every assignment, including on channels whose value doesn't change.
                IsDataAvailable = true;
            }
        }

        public long DaqId { get; set; }

        public string Name
        {
            get
            {
                // Unnamed sensors are numbered from 1, so channel 0 shows as "Sensor 1".
                return string.IsNullOrEmpty(_name) ? "Sensor " + (ChannelNumber + 1) : _name;
            }

            set
            {
                _name = value;
            }
        }

        #region Implementation of ISensor
        /// <summary>
        /// Always returns an empty list; AddToBuffer below discards its input, so nothing is
        /// stored.
        /// </summary>
        public List<SensorData> GetValues(DateTime fromTime, DateTime to)
        {
            return new List<SensorData>();
        }

        public void AddToBuffer(IEnumerable<SensorData> sensorData)
        {
        }

        public SensorType Type
        {
            get;
            set;
        }

        public SensorType SubType
        {
            get;
            set;
        }

        public string Comment
        {
            get;
            set;
        }

        public SensorUnit RawUnit
        {
            get;
            set;
        }

        public bool IsCalibrated
        {
            get;
            set;
        }
        public bool IsAlwaysCalibrated
        {
            get;
            set;
        }

        public double Limit
        {
            get;
            set;
        }

        public long Number
        {
            get;
            set;
        }

        public CalibrationType CalibrationType
        {
            get;
            set;
        }

        public ICalibrationFacet CreateCalibrationFacet()
        {
            ICalibrationFacet res = DoCreateCalibrationFacet();
            // A two-point sensor must return an ITwoPointCalibrationFacet, or Trace.Assert reports
            // a failure. The null from the base method doesn't pass that check.
            if (CalibrationType == CalibrationType.TwoPoint)
            {
                Trace.Assert(res is ITwoPointCalibrationFacet);
            }
            return res;
        }

        protected virtual ICalibrationFacet DoCreateCalibrationFacet()
        {
            return null;
        }

        public long Id { get; set; }

        public int ChannelNumber { get; set; }

        public SensorUnit Unit { get; set; }

        public DeviceRange Gain { get; set; }

        public decimal PreAmp { get; set; }

        public DateTime LastSignalTime { get; private set; }

        public bool IsDataAvailable { get; set; }

        public ISensorSpecific SensorSpecific { get; set; }
        public string SerialNumber { get; set; }

        #endregion

        private double _angle;
        private readonly long _startTime;
        /// <summary>
        /// Stopwatch ticks per second, used to turn timestamp differences into seconds.
        /// </summary>
        private readonly long _ticksPerSecond = Stopwatch.Frequency;
        /// <summary>
        /// Guards the angle and signal update in the LastSignal setter.
        /// </summary>
        private readonly object _monitor = new object();
        private double _frequency = 0.05;
        private readonly double _amplitude = 2.0;
        private string _name;
        private double _lastSignal;
    }
}
