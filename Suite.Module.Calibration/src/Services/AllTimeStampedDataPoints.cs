/*
 * Groups four series of timestamped points: logger, profiling, rate and photo.
 */
using System.Collections.Generic;

namespace Suite.Module.Calibration.Services
{
    public struct AllTimeStampedDataPoints
    {
        public List<TimeStampedDataPoints> logger;
        public List<TimeStampedDataPoints> profiling;
        public List<TimeStampedDataPoints> rate;
        public List<TimeStampedDataPoints> photo;

        /// <summary>
        /// Builds a new outer list on each read, in that fixed order, holding the same inner list
        /// objects, so changes made through it show in the fields. Unset fields appear as null
        /// entries.
        /// </summary>
        public List<List<TimeStampedDataPoints>> allSeries => new List<List<TimeStampedDataPoints>>()
        {
            this.logger,
            this.profiling,
            this.rate,
            photo,
        };
    }
}
