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
        BriteZaMultimeter
    }

    #endregion Calibration
}
