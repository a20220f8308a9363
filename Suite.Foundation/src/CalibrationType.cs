/*
 * Lists the calibration methods that a sensor or channel can use.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;

namespace Suite.Foundation
{
    #region Calibration

    public enum CalibrationType
    {
        None,
        Internal,
        Manual,
        TwoPoint,
        Expression,
        BriteZaMultimeter,
        Gain,
        /// <summary>
        /// The explicit values pin Uinterference, MultiPoint and NitrateNewMultiPoint to 7, 8 and
        /// 9. The members after them count on from there, so Linear is 10 and Voltage is 27, and a
        /// member inserted among them shifts every later value.
        /// </summary>
        Uinterference = 7,
        MultiPoint = 8,
        NitrateNewMultiPoint = 9,
        Linear,
        Piecewise,
        FirestingOxygen,
        Polynomial,
        Exponential,
        Robust,
        Standard,
        SinglePoint,
        TriPoint,
        FourPoint,
        N_BriteZa,
        Two_BriteZa,
        Temperature,
        Dissolution0,
        Optode,
        Raw,
        Current,
        Voltage
    }

    #endregion Calibration
}
