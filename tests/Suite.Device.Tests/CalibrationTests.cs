/*
 * Checks that calibration values survive the two-byte floats and packed 32-bit words that
 * BriteZaCalibration and NitrateHelper build. It also checks that n-point, nitrate and BriteZa
 * calibrations convert into one another and keep their slope, intercept, background, type and
 * points. Every test builds its values in memory, with no device or file involved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Suite.Device;
using Suite.Device.Enums;
using Suite.Device.Helpers;
using Xunit;

namespace Suite.Device.Tests
{
    public class CalibrationTests
    {
        /// <summary>
        /// Encodes the value with ToInt and decodes only the first two bytes with toTwoByteFloat,
        /// so the result is whatever those two bytes can hold of the value.
        /// </summary>
        private static float Half(float value)
        {
            byte[] bits = BriteZaCalibration.ToInt(value);
            return BriteZaCalibration.toTwoByteFloat(bits[0], bits[1]);
        }

        /// <summary>
        /// Values the two bytes hold exactly come back unchanged. Others come back rounded to 10
        /// fraction bits. For example, 1.6666666 is 1 + 682.67/1024 and is kept as 1 + 683/1024 =
        /// 1.66699219, while 6e-5 becomes 1007 steps of 2^-24, which is 6.00218773e-5.
        /// </summary>
        [Theory]
        [InlineData(1.0f, 1.0f)]
        [InlineData(-1.0f, -1.0f)]
        [InlineData(1024f, 1024f)]
        [InlineData(0.25f, 0.25f)]
        [InlineData(1.6666666f, 1.66699219f)]
        [InlineData(6e-5f, 6.00218773e-5f)]
        public void EepromHalfFloatRoundTrip(float value, float decoded)
        {
            Assert.Equal(decoded, Half(value));
            // NitrateHelper's own encoder and decoder must agree with the first path to nine
            // decimals when compared as doubles.
            Assert.Equal((double)decoded, NitrateHelper.DecodeHalfFromBytes(NitrateHelper.EncodeHalfAndBytes(value, 0)), 9);
        }

        [Fact]
        public void NPointCalibrationThroughEepromWordsGivesTheSameConcentration()
        {
            // Points is left empty, because only slope, intercept, unit and sensor id are read
            // back.
            var npoint = new NPointCalibration { Slope = 2.5, Intercept = -1, Unit = SensorUnit.umolL, SensorId = 7, Points = new List<CalibrationPoint>() };
            var stored = new BriteZaCalibration(npoint);
            Assert.Equal(SensorUnit.umolL, stored.Unit);
            Assert.Equal(7, stored.SensorId);
            // Only the packed slope-intercept word is carried over, so the new calibration must
            // rebuild both slope and intercept from that word alone.
            var read = new BriteZaCalibration { Slope_Intercept_setup = stored.SlopeInterceptToEeprom() };

            double signal = 9;
            // With signal 9, slope 2.5 and intercept -1, the concentration is (9 + 1) / 2.5 = 4.
            // Exact equality holds because 2.5 and -1 fit the two-byte form exactly.
            Assert.Equal((signal - npoint.Intercept) / npoint.Slope, (signal - read.Intercept) / read.Slope);
            Assert.Equal(4.0, (signal - read.Intercept) / read.Slope);
        }

        [Fact]
        public void PreampWordDecodesPolarisationGainAndUnit()
        {
            // The word is laid out as two bytes of polarisation, then a gain byte, then a unit
            // byte. The value -650 fits the two-byte form exactly, so it reads back as a whole
            // -650.
            byte[] polarisation = BriteZaCalibration.ToInt(-650f);
            var cal = new BriteZaCalibration
            {
                preamp_setup = polarisation[0] | polarisation[1] << 8 | 2 << 16 | (int)SensorUnit.MilliVolt << 24
            };

            Assert.Equal(-650, cal.Polarisation);
            Assert.Equal(2, cal.Gain);
            Assert.Equal(SensorUnit.MilliVolt, cal.Unit);
        }

        [Fact]
        public void NitrateCalibrationToBriteZaAndBackKeepsSlopeInterceptBackgroundAndType()
        {
            // Wraps a one-point n-point calibration and adds a background value and the field
            // calibration type.
            var nitrate = new NitrateCalibration(new NPointCalibration
            {
                Slope = -52.1, Intercept = 301.5,
                Points = new List<CalibrationPoint> { new CalibrationPoint { Concentration = 1, Signal = 301 } }
            })
            { Cbg = 0.02, Calibration_type = (int)NitrateCalibrationType.FieldCalibration };

            BriteZaCalibration briteZa = nitrate.ToBriteZaCalibration();
            NitrateCalibration back = NitrateCalibration.AsNitrateCalibration(briteZa);

            // These values are compared exactly, and neither -52.1 nor 301.5 fits in two bytes, so
            // this conversion carries them at full precision.
            Assert.Equal(-52.1, briteZa.Slope);
            Assert.Equal(301.5, briteZa.Intercept);
            Assert.Equal(0.02, briteZa.Interference_Cbg);
            Assert.Equal(-52.1, back.S);
            Assert.Equal(301.5, back.E0);
            Assert.Equal(0.02, back.Cbg);
            Assert.Equal((int)NitrateCalibrationType.FieldCalibration, back.Calibration_type);
            Assert.Equal(NitrateCalibrationType.FieldCalibration, back.nitrateCalibrationType);
            // The single point must come back as a nitrate point, and the enum view must agree
            // with the int Calibration_type.
            Assert.Single(back.NitratePoints);
        }

        [Fact]
        public void ABriteZaCalibrationTakenAsNitrateKeepsEachOfItsPointsInBothLists()
        {
            // Mixes a plain CalibrationPoint with a NitrateCalibrationPoint, so both kinds must be
            // kept, in order, in NitratePoints and in Points.
            var briteZa = new BriteZaCalibration
            {
                Points = new List<CalibrationPoint>
                {
                    new CalibrationPoint { Concentration = 0.5, Signal = 320 },
                    new NitrateCalibrationPoint { Concentration = 2, Signal = 290 }
                }
            };

            NitrateCalibration nitrate = NitrateCalibration.AsNitrateCalibration(briteZa);

            Assert.Equal(new[] { 0.5, 2 }, nitrate.NitratePoints.Select(p => p.Concentration));
            Assert.Equal(new[] { 0.5, 2 }, nitrate.Points.Select(p => p.Concentration));
        }

        [Fact]
        public void InterferenceWordsPackAsTheSensorReadsThem()
        {
            var cal = new BriteZaCalibration
            {
                Interference_Cj = 0.5, Interference_Kij = 2, Interference_Cj2 = 0.25, Interference_Kij2 = 4,
                Interference_Cbg = 0.125, Calibration_type = (int)NitrateCalibrationType.FieldCalibrationWithInterferenceCompensation
            };

            // Packs the interference values into three words. The four bytes of each pair word
            // decode as two halves, concentration first and coefficient second.
            cal.SetInterference3();

            Assert.Equal(Tuple.Create(0.5, 2.0), NitrateHelper.DecodeFromHalfs(BitConverter.GetBytes(cal.Interference_k_c)));
            Assert.Equal(Tuple.Create(0.25, 4.0), NitrateHelper.DecodeFromHalfs(BitConverter.GetBytes(cal.Interference_k_c2)));
            byte[] cbg = BitConverter.GetBytes(cal.Interference_cbg);
            Assert.Equal(0.125, NitrateHelper.DecodeHalfFromBytes(cbg));
            // The background word keeps the 0.125 half in its low two bytes and carries a third
            // byte, which the test also fixes for this calibration.
            Assert.Equal(9, cbg[2]);
        }
    }
}
