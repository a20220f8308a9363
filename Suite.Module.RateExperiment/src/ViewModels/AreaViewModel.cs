/*
 * Plain data record for one rate interval: its start and end times, the rate over it, the slope
 * line's values at each end, and two measurement records.
 */
using System;
using Suite.Module.RateExperiment.Models;

namespace Suite.Module.RateExperiment.ViewModels
{
    /// <summary>
    /// ViewModel class for the Rates within view
    /// </summary>
    public class AreaViewModel
    {
        public DateTime Start { get; set; }

        public DateTime End { get; set; }

        public double Rate { get; set; }

        public double SlopeStart { get; set; }

        public double SlopeEnd { get; set; }

        public MeasurementData M1 { get; set; }

        public MeasurementData M2 { get; set; }
    }
}
