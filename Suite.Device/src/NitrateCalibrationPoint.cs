using System;

namespace Suite.Device
{
    /// <summary>
    /// Kalibreringspunkt for nitrat instrument
    /// </summary>
    public class NitrateCalibrationPoint : CalibrationPoint
    {

        /// <summary>
        /// Log 10 transformeret koncentration
        /// </summary>
        /// <returns></returns>
        public Double LogC { get { return Concentration; } }


        /// <summary>
        /// Konstruktur for deserialization
        /// </summary>
        public NitrateCalibrationPoint() : base()
        {
        }


        /// <summary>
        /// Konstructor der konvertere standard kalibrerings punkt til nitrat instrument kalibrerings punkt
        /// </summary>
        /// <param name="p"></param>
        public NitrateCalibrationPoint(CalibrationPoint p)
        {
            // A null point throws. Only Concentration and Signal are copied. LogC returns
            // Concentration unchanged, so the value is kept as is.
            if (p is null) throw new ArgumentNullException(nameof(p));
            this.Concentration = p.Concentration;
            this.Signal = p.Signal;
        }
    }
}
