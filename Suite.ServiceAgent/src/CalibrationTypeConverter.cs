/*
 * Translates calibration types between the integer codes they are stored under, their enum names
 * and the CalibrationType enum. A single static two-way map, built once in the static constructor,
 * serves both the int-to-type and type-to-int directions. The string overload does not use the map
 * and parses the enum name directly. Codes missing from the map read back as None.
 */
using System;
using Suite.Foundation;
using Suite.Foundation.Classes;

namespace Suite.ServiceAgent
{
    public static class CalibrationTypeConverter
    {
        private static Bictionary<int, CalibrationType> MAPPING;

        static CalibrationTypeConverter()
        {
             // The codes are not contiguous: 20 is absent, so Convert(20) returns None. A code
             // reused for two types, or a type under two codes, would make the reverse lookup in
             // Convert(CalibrationType) ambiguous, so a new type needs an unused code.
             MAPPING = new Bictionary<int, CalibrationType>()
            {
                {0, CalibrationType.None},
                {1, CalibrationType.Linear},
                {2, CalibrationType.Piecewise},
                {3, CalibrationType.FirestingOxygen},
                {4, CalibrationType.Polynomial},
                {5, CalibrationType.Exponential},
                {6, CalibrationType.Robust},
                {7, CalibrationType.Internal},
                {8, CalibrationType.Standard},
                {9, CalibrationType.Manual},
                {10, CalibrationType.TwoPoint},
                {11, CalibrationType.Expression},
                {12, CalibrationType.BriteZaMultimeter},
                {13, CalibrationType.Gain},
                {14, CalibrationType.Uinterference},
                {15, CalibrationType.MultiPoint},
                {16, CalibrationType.NitrateNewMultiPoint},
                {17, CalibrationType.SinglePoint},
                {18, CalibrationType.TriPoint},
                {19, CalibrationType.FourPoint},
                {21, CalibrationType.N_BriteZa},
                {22, CalibrationType.Two_BriteZa},
                {23, CalibrationType.Temperature},
                {24, CalibrationType.Dissolution0},
                {25, CalibrationType.Optode},
                {26, CalibrationType.Raw},
                {27, CalibrationType.Current},
                {28, CalibrationType.Voltage}
            };
        }

        /// <summary>
        /// Unmapped codes fall back to None instead of failing.
        /// </summary>
        public static CalibrationType Convert(int value)
        {
            return MAPPING.GetRightOrDefault(value, CalibrationType.None);
        }

        /// <summary>
        /// Reads a calibration type stored by its name; an unknown name gives None.
        /// </summary>
        public static CalibrationType Convert(string value)
        {
            // Enum.TryParse is case-sensitive here, so "linear" gives None. It also accepts digit
            // strings: "3" yields (CalibrationType)3, the enum's own numeric value, and not the
            // type the map holds under code 3. A null string fails to parse and gives None.
            return Enum.TryParse(value, out CalibrationType type) ? type : CalibrationType.None;
        }

        public static int Convert(CalibrationType value)
        {
            return MAPPING.GetLeft(value);
        }
    }
}
