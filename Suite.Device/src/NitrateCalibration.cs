using System;
using System.Collections.Generic;
using System.Linq;

namespace Suite.Device
{
    /// <summary>
    /// Nitrate-specific calibration. E0 and S hold the intercept and slope of the nitrate line, and
    /// Cbg, Kij/Cx and Kij2/Cx2 hold the background and interference terms, which map onto the
    /// general BriteZaCalibration fields.
    /// </summary>
    public class NitrateCalibration : BriteZaCalibration
    {

        /// <summary>
        /// Kalibreringspunkter
        /// </summary>
        public List<NitrateCalibrationPoint> NitratePoints { get; set; }

        /// <summary>
        /// Nitrat kalibreringstype
        /// </summary>
        public NitrateCalibrationType nitrateCalibrationType { get; set; }

        /// <summary>
        /// Isolines indskæring i punkt (x=0, y=0)
        /// </summary>
        public Double E0 { get; set; }

        /// <summary>
        /// Isolines hældning
        /// </summary>
        public Double S { get; set; }

        /// <summary>
        /// Baggrundskoncentration, naturligt forekommende nitrat i prøven
        /// </summary>
        public Double Cbg { get; set; }

        /// <summary>
        /// Interferrence coefficient for compensating light absorption by organic matter.
        /// </summary>
        public Double Kij { get; set; }

        /// <summary>
        /// Interference reference point for organc matter. (-log10T at λ 254nm)
        /// </summary>
        public Double Cx { get; set; }


        public Double Kij2 { get; set; }

        public Double Cx2 { get; set; }

        public NitrateCalibration(long experimentId)
        {
            // Comment starts as an empty string, never null, for every constructor shown.
            Comment = "";
            this.ExperimentId = experimentId;
        }


        /// <summary>
        /// Constructor for deserialisation
        /// </summary>
        public NitrateCalibration()
        {
            // Comment gets the same empty-string default as the experiment constructor, so
            // deserialised objects start consistent.
            Comment = "";
        }


        /// <summary>
        /// Constructor for null-point calibration
        /// </summary>
        /// <param name="npoint_cal"></param>
        public NitrateCalibration(NPointCalibration npoint_cal)
        {
            this.Id = npoint_cal.Id;
            this.Slope = npoint_cal.Slope;
            this.Intercept = npoint_cal.Intercept;
            this.R2 = npoint_cal.R2;
            // A null Points list on the source makes Select throw. Each point is copied into a new
            // NitrateCalibrationPoint, not shared.
            this.NitratePoints = npoint_cal.Points.Select(p => { return new NitrateCalibrationPoint(p); }).ToList();
            this.TimeCreated = npoint_cal.TimeCreated;



            // The *Local copies mirror values assigned just above, so they must stay after those
            // assignments.
            IdLocal = this.Id = npoint_cal.Id;
            this.SlopeLocal = this.Slope;
            this.InterceptLocal = this.Intercept;
            this.R2Local = R2;
            TimeCreatedLocal = TimeCreated;
            this.S = this.Slope;
            this.E0 = this.Intercept;

            // Polarisation, Gain and ANumber are not taken from the source here, so these local
            // copies get this object's current values.
            PolarisationLocal = Polarisation;
            GainLocal = Gain;
            anumberLocal = ANumber;

        }

        /// <summary>
        /// Same mapping as the NPointCalibration constructor, taking its input as the general
        /// calibration type.
        /// </summary>
        public NitrateCalibration(BriteZaCalibration npoint_cal)
        {
            this.Id = npoint_cal.Id;
            this.Slope = npoint_cal.Slope;
            this.Intercept = npoint_cal.Intercept;
            this.R2 = npoint_cal.R2;
            this.NitratePoints = npoint_cal.Points.Select(p => { return new NitrateCalibrationPoint(p); }).ToList();
            this.Points = npoint_cal.Points;
            this.TimeCreated = npoint_cal.TimeCreated;



            // These must follow the assignments above, because the local copies read the freshly
            // set fields.
            IdLocal = this.Id = npoint_cal.Id;
            this.SlopeLocal = this.Slope;
            this.InterceptLocal = this.Intercept;
            this.R2Local = R2;
            TimeCreatedLocal = TimeCreated;
            this.S = this.Slope;
            this.E0 = this.Intercept;

            PolarisationLocal = Polarisation;
            GainLocal = Gain;
            anumberLocal = ANumber;

        }


        /// <summary>
        /// Konverter denne kalibrering til en BriteZaCalibration
        /// </summary>
        /// <returns></returns>
        public BriteZaCalibration ToBriteZaCalibration()
        {
            // Slope and Intercept are taken from S and E0, not from the inherited Slope and
            // Intercept, so S and E0 must be set before converting.
            var unical = new BriteZaCalibration()
            {
                Id = this.Id,
                ExperimentId = this.ExperimentId,
                Comment = this.Comment,
                Slope = this.S,
                Intercept = this.E0,
                R2 = this.R2,
                TimeCreated = this.TimeCreated,
                SensorId = this.SensorId,
                Unit = this.Unit,
                Channel = this.Channel,
                Polarisation = this.Polarisation, Gain = this.Gain,
                ANumber = this.ANumber,
                SerialNumber = this.SerialNumber,
                Calibration_type = this.Calibration_type,
                Salinity = this.Salinity,
                calibration_Temp = calibration_Temp,
                calibration_pressure = calibration_pressure,
                calibration_relative_humidity = calibration_relative_humidity,
                CalibrationTimestamp = this.CalibrationTimestamp,
                CalibrationUnixTimestamp = this.CalibrationUnixTimestamp,
                TimeCreatedUnixTimestamp = this.TimeCreatedUnixTimestamp,
                temp_comp_as = temp_comp_as,
                temp_comp_bs = temp_comp_bs,
                eeprom_minimum_temp = eeprom_minimum_temp,
                eeprom_maximum_temp = eeprom_maximum_temp,
                Interference_Kij = this.Kij,
                Interference_Cj = this.Cx,
                Interference_Kij2 = this.Kij2,
                Interference_Cj2 = this.Cx2,
                Interference_Cbg = this.Cbg,
                IdLocal = this.Id
            };

            // These are set after the initializer because they copy values from unical itself.
            unical.SlopeLocal = unical.Slope;
            unical.InterceptLocal = unical.Intercept;
            unical.R2Local = R2;
            unical.TimeCreatedLocal = TimeCreated;
            unical.PolarisationLocal = Polarisation;
            unical.GainLocal = Gain;
            unical.anumberLocal = ANumber;

            // NitratePoints takes precedence over Points. Either way a new list is built, and both
            // being null gives an empty list rather than null.
            unical.Points = NitratePoints != null ? new List<CalibrationPoint>(this.NitratePoints) : new List<CalibrationPoint>(this.Points ?? new List<CalibrationPoint>());

            return unical;
        }


        /// <summary>
        /// Konverter BriteZaCalibration til NitrateCalibration eller returner hvis den allerede er det.
        /// </summary>
        /// <param name="cal"></param>
        /// <returns></returns>
        public static NitrateCalibration AsNitrateCalibration(BriteZaCalibration cal)
        {
            if (cal == null) throw new ArgumentNullException(nameof(cal));
            // An instance that is already a NitrateCalibration comes back as the same object, not
            // as a copy.
            if (cal is NitrateCalibration ncal) return ncal;

            var n = new NitrateCalibration();

            // Fælles felter
            n.Id = cal.Id;
            n.ExperimentId = cal.ExperimentId;
            n.Comment = cal.Comment;
            n.Slope = cal.Slope;               // samme som S
            n.Intercept = cal.Intercept;            // samme som E0
            n.R2 = cal.R2;
            n.TimeCreated = cal.TimeCreated;

            // Captures-rlaterede
            n.Polarisation = cal.Polarisation;
            n.Gain = cal.Gain;
            n.ANumber = cal.ANumber;


            // Nitrat-specifikke felter
            n.nitrateCalibrationType = (NitrateCalibrationType)cal.Calibration_type;
            n.Calibration_type = cal.Calibration_type;
            // E0 and S get the same values as Intercept and Slope, which keeps ToBriteZaCalibration
            // round-trips consistent.
            n.E0 = cal.Intercept;
            n.S = cal.Slope;
            n.Kij = cal.Interference_Kij;
            n.Kij2 = cal.Interference_Kij2;
            n.Cx = cal.Interference_Cj;
            n.Cx2 = cal.Interference_Cj2;
            n.Cbg = cal.Interference_Cbg;

            // Punkter: konverter til NitrateCalibrationPoint
            var src = (cal as NPointCalibration)?.Points ?? new List<CalibrationPoint>();

            n.NitratePoints = new List<NitrateCalibrationPoint>(src.Count);
            n.Points = new List<CalibrationPoint>(src.Count);

            for (int i = 0; i < src.Count; i++)
            {
                var p = src[i];
                n.Points.Add(p);

                // Hvis p allerede er nitrat-point, brug den; ellers lav pænt under 
                if (p is NitrateCalibrationPoint np)
                {
                    n.NitratePoints.Add(np);
                    continue;
                }
                else
                {
                    n.NitratePoints.Add(new NitrateCalibrationPoint(p));
                }

            }


            return n;
        }
    }
}
