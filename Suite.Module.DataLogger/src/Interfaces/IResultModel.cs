/*
 * Holds analysis results, meaning the zero, measurement and delta statistics, the raw and
 * calculated chart points, and a list of Measurement objects. Callers hand in six timestamps to
 * locate measurements, ask for the means, and clear the state.
 */
namespace Suite.Module.DataLogger.Interfaces
{
    using System;
    using System.Collections.Generic;
    using SciChart.Charting.Model.DataSeries;
    using SciChart.Charting.Visuals.RenderableSeries;
    using Suite.Infrastructure;
    using Suite.Module.Common.Services;
    using Suite.Module.DataLogger.Models;

    public interface IResultModel
    {
        /// <summary>
        /// ZeroMean is the only statistic that callers may also set.
        /// </summary>
        double ZeroMean { get; set; }

        double ZeroStdDev { get; }

        double MeasurementMean { get; }

	    double MeasurementStdDev { get; }

        double DeltaMean { get; }

	    double DeltaStdDev { get; }

        List<ChartObject> RawData { get; set; }

        List<ChartObject> CalculatedData { get; set; }

        List<Measurement> Measurements { get; set; }

        DateTime Start { get; }

	    /// <summary>
	    /// The timestamps come in order: overall start, zero window start and end, measurement
	    /// window start and end, then overall end.
	    /// </summary>
	    void FindMeasurements(DateTime Start, DateTime ZeroStart, DateTime ZeroEnd, DateTime MeasureStart, DateTime MeasureEnd, DateTime End);

        void CalculateMean();

        void Clear();
    }
}
