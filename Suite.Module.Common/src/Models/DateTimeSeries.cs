using System;
using System.Collections.Generic;

namespace Suite.Module.Common.Models
{
    /// <summary>
    /// Container for DateTimeAxis series - X, Y, Y2 values and sensorId
    /// </summary>
    public class DateTimeSeries
    {
        /// <summary>
        /// The X, Y and Y2 lists are parallel, so the same index is one point.
        /// </summary>
        public long SensorId { get; set; }
        public IList<DateTime> X { get; set; }
        public IList<double> Y { get; set; }
        public IList<double> Y2 { get; set; }

        /// <summary>
        /// Lists start empty, never null, so points can be added at once.
        /// </summary>
        public DateTimeSeries()
        {
            X = new List<DateTime>();
            Y = new List<double>();
            Y2 = new List<double>();
        }
    }
}
