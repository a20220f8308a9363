/*
 * Holds a requested nitrate sensor calibration change, and its three constructors keep the
 * interference-compensation flag and the calibration type consistent.
 */
using Suite.Foundation;

namespace Suite.Infrastructure.Messages
{
    public class MsgChangeNitrateSensorCalibration
    {
        public bool UseInterferenceCompensation { get; set; }
        public CalibrationType _CalibrationType { get; set; }

        /// <summary>
        /// When the flag is false, the calibration type is never assigned and stays at the enum's
        /// zero default value.
        /// </summary>
        public MsgChangeNitrateSensorCalibration(bool useInterferenceCompensation)
        {
            UseInterferenceCompensation = useInterferenceCompensation;
            if (UseInterferenceCompensation)
            {
                _CalibrationType = CalibrationType.NitrateNewMultiPoint;
            }
        }

        /// <summary>
        /// Stores both values exactly as given, without checking them against each other.
        /// </summary>
        public MsgChangeNitrateSensorCalibration(bool useInterferenceCompensation, CalibrationType calibrationType)
        {
            UseInterferenceCompensation = useInterferenceCompensation;
            _CalibrationType = calibrationType;
        }

        /// <summary>
        /// Only NitrateNewMultiPoint turns the flag on; any other type leaves it false.
        /// </summary>
        public MsgChangeNitrateSensorCalibration(CalibrationType calibrationType)
        {
            _CalibrationType = calibrationType;
            if (calibrationType == CalibrationType.NitrateNewMultiPoint)
            {
                UseInterferenceCompensation = true;
            }
        }
    }
}
