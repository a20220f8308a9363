/*
 * Calibration defined by an expression string instead of regression coefficients. It carries the
 * same id, timing, comment, experiment, sensor and unit fields as the other calibrations, all as
 * plain auto-properties.
 */
using System;
using Suite.Device.Enums;

namespace Suite.Device
{
    public class ExpressionCalibrationS : ICalibration
    {
        #region Implementation of IBaseCalibration

        public long Id
        {
            get;
            set;
        }

        /// <summary>
        /// Kept exactly as assigned; this class neither parses nor evaluates it.
        /// </summary>
        public string Expression
        {
            get;
            set;
        }

        public DateTime TimeCreated
        {
            get;
            set;
        }

        public string Comment
        {
            get;
            set;
        }

        public long ExperimentId
        {
            get;
            set;
        }

        #endregion

        #region Implementation of ICalibration

        public long CommentId
        {
            get;
            set;
        }

        public long SensorId
        {
            get;
            set;
        }

        public SensorUnit Unit
        {
            get;
            set;
        }
        #endregion
    }
}
