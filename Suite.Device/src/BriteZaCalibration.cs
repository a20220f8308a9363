/*
 * Holds a sensor calibration and converts it to and from the packed integer words a device stores.
 * Setting temp_comp_aNumber1, preamp_setup or Slope_Intercept_setup decodes the word at once into
 * ANumber, into Polarisation, Gain and Unit, or into Intercept and Slope. ANumberToDB, SlopeToDB,
 * InterceptToDB and SlopeInterceptToEeprom encode the values back. The static toTwoByteFloat and
 * ToInt convert between IEEE half and single precision and form the two halves of every
 * slope/intercept round trip. The interference words change only when SetInterference3 is called.
 */
using System;
using System.Linq;
using System.Text;
using Suite.Device.Enums;
using Suite.Device.Helpers;

namespace Suite.Device
{
    public class BriteZaCalibration : NPointCalibration
    {
        public int Channel;
        /// <summary>
        /// The copying constructor takes these values from the properties at that moment, so
        /// changing Slope, Intercept and the rest later doesn't update these fields.
        /// </summary>
        public long IdLocal;
        public double SlopeLocal;
        public double InterceptLocal;
        public double R2Local;
        public DateTime TimeCreatedLocal;
        public int PolarisationLocal;
        public int GainLocal;
        public float anumberLocal;
        public double calibration_TempLocal;
        public double calibration_pressureLocal;
        public int calibrationUnitLocal;

        /// <summary>
        /// Copies the regression result, unit, sensor, comment and experiment from an existing
        /// n-point calibration. The Points list is shared with the source, not copied.
        /// </summary>
        public BriteZaCalibration(NPointCalibration npoint_cal)
        {
            // Copy from the n-point cal.
            this.Id = npoint_cal.Id;
            this.Slope = npoint_cal.Slope;
            this.Intercept = npoint_cal.Intercept;
            this.R2 = npoint_cal.R2;
            this.Points = npoint_cal.Points;
            this.TimeCreated = npoint_cal.TimeCreated;
            this.Unit = npoint_cal.Unit;
            this.SensorId = npoint_cal.SensorId;
            this.Comment = npoint_cal.Comment;
            this.ExperimentId = npoint_cal.ExperimentId;
            this.CommentId = npoint_cal.CommentId;
            // Copy to the local
            IdLocal = Id = npoint_cal.Id;
            SlopeLocal = this.Slope;
            InterceptLocal =this.Intercept;
            R2Local = this.R2;
            TimeCreatedLocal = this.TimeCreated;
            // Polarisation and Gain are still 0 and ANumber is still 1 here, because
            // NPointCalibration has none of them to copy, so these fields take those defaults.
            PolarisationLocal = this.Polarisation;
            GainLocal = this.Gain;
            anumberLocal = this.ANumber;
            }

        private void SetANUmber(int val)
        {
            // Convert to from int to float.
            float anum = BitConverter.ToSingle(BitConverter.GetBytes((uint)val), 0);
            this.ANumber = anum;
        }
        
        private int _temp_comp_aNumber1;
        public float ANumber
        {
            get { return aNumber; }
            // Zero is stored as 1, and the field also starts at 1, so ANumber never reads 0.
            set   {if(value == 0)
                    aNumber = 1;
                else
                    aNumber = value;}
        }

        private float aNumber = 1f;
        private DateTime calibrationTimestamp;

        // Calibration Timestamp
        public DateTime CalibrationTimestamp
        {
            get { return calibrationTimestamp; }
            set { calibrationTimestamp = value; }
        }

        public int CalibrationUnixTimestamp { get; set; }

        public int TimeCreatedUnixTimestamp { get; set; }

        public int temp_comp_aNumber1
        {
            get { return _temp_comp_aNumber1; }
            set
            {
                // Decodes before storing the raw word, so ANumberToDB returns the same bits,
                // except that a raw 0 comes back as the bits of 1.0f.
                SetANUmber(value);
                _temp_comp_aNumber1 = value;
            }
        }
        public int temp_comp_as { get; set; }

        public int temp_comp_bs { get; set; }

        public double calibration_Temp { get; set; }

        public int calibration_pressure { get; set; }

        public int calibration_relative_humidity { get; set; }

        public string SerialNumber { get; set; }
           

        public int Salinity { get; set; }

        public int Polarisation { get; set; }

        public int Gain { get; set; }

        private int preamp;
        public int preamp_setup {
            get { return preamp;}
            set {
                preamp = value;
                setPreAmpParameters(preamp);
            }
        }

        /// <summary>
        /// Set PreAmp/Gain & Polarisation/Unit.
        /// </summary>
        /// <param name="_preAmp"></param>
        private void setPreAmpParameters(int _preAmp)
        {
            // Bits 0-15 are read as a half with the normal-number formula: sign in bit 15, a 5-bit
            // exponent biased by 15 and a 10-bit mantissa. Bits 16-23 give the gain and bits 24-31
            // the unit. Example: 0x02053C00 decodes to 1.0, so Polarisation is 1, Gain is 5 and
            // Unit is 2.
            int exp_val = (_preAmp & 0xffff);
            bool sign = (exp_val>>15) ==1;
            int exp_exp = ((exp_val >> 10) & 0x1f) - 15;
            double exp_mant = exp_val & 0x3ff;
            double exp2d = (sign ? -1 : +1) * Math.Pow(2, exp_exp) * (1 + exp_mant / 1024);
            int exp_gain = (_preAmp >> 16) & 0xff;
            // The cast truncates toward zero, so 1.5 becomes 1 and -0.75 becomes 0.
            Polarisation = (int)exp2d;
            Gain = exp_gain;
            Unit = (SensorUnit)(_preAmp >> 24);
        }

        private int slope_intercept;
        public int Slope_Intercept_setup
        {
            get { return slope_intercept; }
            set
            {
                slope_intercept = value;
                setSlope_interceptParameters(slope_intercept);
            }
        }
        
        /// <summary>
        /// The high 16 bits hold the intercept and the low 16 bits the slope, each decoded as a
        /// half. Only the two low bytes of each shifted value are read, so sign extension from
        /// &gt;&gt; has no effect. Example: 0x3C004000 gives Intercept 1.0 and Slope 2.0.
        /// </summary>
        private void setSlope_interceptParameters(int _slope_intercept)
        {
            byte[] conversion = BitConverter.GetBytes((Int32)(_slope_intercept >> 16));
            float HO = (toTwoByteFloat(conversion[0], conversion[1]));
            Intercept = HO;
            conversion = BitConverter.GetBytes((Int32)(_slope_intercept & 0xFFFF));
            float LO = (toTwoByteFloat(conversion[0], conversion[1]));
            Slope = LO;
        }

        public int ANumberToDB()
        {
            return (int)BitConverter.ToUInt32(BitConverter.GetBytes(ANumber), 0);
        }

        public int SlopeToDB()
        {
            // Rounds Slope to half precision and zero-extends it, so the result always lies
            // between 0 and 65535.
            Byte[] bytes = ToInt((float) Slope);
            return (int)BitConverter.ToUInt32(new byte[] { bytes[0], bytes[1], 0, 0 }, 0);
        }

        public int InterceptToDB()
        {
            Byte[] bytes = ToInt((float) Intercept);
            return (int) BitConverter.ToUInt32(new byte[] { bytes[0], bytes[1], 0, 0 }, 0);
        }

        public int SlopeInterceptToEeprom()
        {
            int sl = SlopeToDB();
            int intc = InterceptToDB();
            // Shift binds tighter than XOR, and the low 16 bits of intc << 16 are zero, so this
            // acts as an OR. It yields the layout Slope_Intercept_setup reads, e.g. intercept 1.0
            // and slope 2.0 give 0x3C004000.
            return (int) (intc << 16 ^ sl);
        }

        public int eeprom_minimum_temp { get; set; }

        public int eeprom_maximum_temp { get; set; }

        /// <summary>
        /// Nitrate calibration type (NitrateCalibrationType: 7 lab, 8 field, 9 field with
        /// interference compensation).
        /// </summary>
        public int Calibration_type { get; set; }

        public double Interference_Kij { get; set; }

        public double Interference_Cj { get; set; }

        public double Interference_Kij2 { get; set; }

        public double Interference_Cj2 { get; set; }

        public double Interference_Cbg { get; set; }

        /// <summary>
        /// EEPROM words 28, 29 and 30 as SetInterference3 packs them.
        /// </summary>
        public int Interference_k_c { get; set; }

        public int Interference_k_c2 { get; set; }

        public int Interference_cbg { get; set; }

        public int Interference_K1_C1 { get; set; }

        public int Interference_K1_C1_2 { get; set; }

        /// <summary>
        /// Packs the interference values as the sensor reads them back: Cj and Kij as two halves,
        /// Cj2 and Kij2 as two halves, and Cbg as a half with the calibration type in byte 2.
        /// </summary>
        public void SetInterference3()
        {
            // The packed words come from the current property values, so set the four
            // coefficients, Cbg and Calibration_type first, and call this again after any of them
            // changes.
            Interference_k_c = BitConverter.ToInt32(NitrateHelper.EncodeAsHalfs(Interference_Cj, Interference_Kij), 0);
            Interference_k_c2 = BitConverter.ToInt32(NitrateHelper.EncodeAsHalfs(Interference_Cj2, Interference_Kij2), 0);
            Interference_cbg = BitConverter.ToInt32(NitrateHelper.EncodeHalfAndBytes(Interference_Cbg, (byte)Calibration_type), 0);
        }

        public BriteZaCalibration(long experimentId)
        {
            Comment = "";           // Initialise comments
            ExperimentId = experimentId;
        }

        public BriteZaCalibration()
        {
            Comment = "";
        }

        public static float toTwoByteFloat(byte HO, byte LO)
        {
            // The first argument becomes the low byte and the second the high byte of the half.
            // Sign, exponent and mantissa are then moved into their single-precision positions.
            var value = BitConverter.ToInt32(new byte[]{HO, LO, 0, 0}, 0);
            int mant = (int) Convert.ToUInt32(value & ((Convert.ToInt32(1) << 10) - 1));
            var exp = (int) Convert.ToUInt32(value & (((Convert.ToInt32(1) << 5) - 1) << 10));
            if (exp == ((Convert.ToInt32(1) << 5) - 1) << 10)
            {
                exp = ((Convert.ToInt32(1) << 8) - 1) << 10;
            }
            else if (exp != 0)
            {
                
                // Rebiases the exponent from 15 to 127 by adding 112, kept at bit 10 until the
                // final shift by 13. Example: 0x3C00 has exponent 15, which becomes 127 and
                // decodes to 1.0f.
                exp += (127 - (Convert.ToInt32(1) << (5 - 1)) + 1) << 10;
                // A normal value with a zero mantissa and an exponent above the minimum decodes to
                // an exact power of two.
                if (mant == 0 && exp > (127 - (Convert.ToInt32(1) << (5 - 1)) + 2) << 10)
                {
                    return BitConverter.ToSingle(
                            BitConverter.GetBytes(
                                    (value & 1 << 15) << 31 - 15
                                    | exp << (23 - 10)
                                    | mant),
                        0);
                }
            }
            else if ((mant) != 0)
            {
                // A subnormal half starts from exponent 113 and shifts its mantissa left until the
                // implicit bit 10 is set, lowering the exponent on each shift; that bit is then
                // dropped. Example: 0x0001 takes 10 shifts, giving exponent 103, which is 2^-24.
                exp = ((127 - (Convert.ToInt32(1) << (5 - 1)) + 2) << 10);
                do
                {
                    mant <<= 1;
                    exp -= 1 << 10;
                } while ((mant & (1 << 10)) == 0);
                mant = (mant & ((1 << 10) - 1));
            }

            return BitConverter.ToSingle(
                BitConverter.GetBytes((value & (1 << 15)) << (31 - 15) | (exp | mant) << (23 - 10)), 0);
        }

        static byte[] I2B(int input)
        {
            return new[] { BitConverter.GetBytes(input)[0], BitConverter.GetBytes(input)[1] };
        }
        
        public static byte[] ToInt(float twoByteFloat)
        {
            Int32 value = BitConverter.ToInt32(BitConverter.GetBytes(twoByteFloat), 0);
            Int32 sign = (value >> 16) & 0x8000;
            // Adding 0x1000, which is half of the 13 mantissa bits dropped later, rounds to
            // nearest with ties away from zero.
            Int32 rounded = (value & 0x7fffffff) + 0x1000;
            // 0x47800000 is 65536.0f. Inputs at or above it give infinity, and those whose rounded
            // bits reach 0x7f800000 also keep their top mantissa bits. Finite values that only
            // round up to 65536 clamp to 65504 (0x7bff).
            if (rounded >= 0x47800000)
            {
                if ((value & 0x7fffffff) >= 0x47800000)
                {
                    if (rounded < 0x7f800000)
                    {
                        return I2B(sign | 0x7c00);
                    }
                    return I2B(sign | 0x7c00 | (value & 0x7fffff) >> 13);
                }
                return I2B(sign | 0x7bff);
            }
            if (rounded >= 0x38800000)
            {
                // This is the normal half range from 2^-14 upward: subtracting 112 << 23 rebiases
                // the exponent and the shift drops 13 mantissa bits. Example: 1.0f gives 0x3C00.
                return I2B(sign | (rounded - 0x38000000) >> 13);
            }
            if (rounded < 0x33000000)
            {
                return I2B(sign);
            }
            // For a subnormal half, rounded now holds the single exponent. The implicit bit is
            // restored, a rounding bit is added just below the kept bits, and the mantissa is
            // shifted right by 126 minus the exponent. Example: 2^-24 gives 0x0001.
            rounded = (value & 0x7fffffff) >> 23;
            return I2B(sign | ((value & 0x7fffff | 0x800000) + (0x800000 >> (rounded - 102))) >> (126 - rounded));
        }
    }
}
