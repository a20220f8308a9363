using System;
using Suite.Device.Enums;
using Suite.Foundation;
using log4net;

namespace Suite.Device
{
    /// <summary>
    /// Two-point optode calibration, also holding fouling, phase and measurement settings as
    /// integer fields.
    /// </summary>
    public class TwoPointCalibration : ICalibration
    {
        /// <summary>
        /// Foulding detector coefficient f.
        /// </summary>
        public long Factor_f { get; set; }

        /// <summary>
        /// Foulding detector coefficient m.
        /// </summary>
        public long Factor_m { get; set; }

        /// <summary>
        /// Foulding temperature compensation coefficient m.
        /// </summary>
        public long comp_m_T { get; set; }

        /// <summary>
        /// Foulding temperature compensation coefficient tau0 [us].
        /// </summary>
        public long comp_tau0_T { get; set; }

        /// <summary>
        /// Foulding temperature compensation coefficient KSV [C^-1].
        /// </summary>
        public long comp_KSV_T { get; set; }

        public string FiberType { get; set; }

        /// <summary>
        /// SensorSpots phase difference 0% O2.
        /// </summary>
        public int Dphi0 { get; set; }

        /// <summary>
        /// SensorSpots phase difference 100% O2.
        /// </summary>
        public int Dphi100 { get; set; }

        public long Id { get; set; }

        public long SensorId { get; set; }

        public DateTime TimeCreated { get; set; }

        /// <summary>
        /// TemperatureHigh and TemperatureLow are stored as long, so fractional degrees cannot be
        /// kept.
        /// </summary>
        public long TemperatureHigh { get; set; }

        public long TemperatureLow { get; set; }

        public string Comment { get; set; }

        public long ExperimentId { get; set; }

        public long Pressure { get; set; }

        public long Humidity { get; set; }

        public long Salinity { get; set; }

        public long Period { get; set; }

        public long LedIntensity { get; set; }

        public long PDAampLevel { get; set; }

        public long TempPeriod { get; set; }

        public long BkgComp { get; set; }

        public long RefDuration { get; set; }

        public long CommentId { get; set; }

        public SensorUnit Unit { get; set; }
    }
}
