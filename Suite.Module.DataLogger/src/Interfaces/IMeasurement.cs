/*
 * Exposes the statistics of a zero window and a measurement window, along with their time-stamped
 * series and time span. Each mean and standard deviation comes as a plain value and a 3D value,
 * for the zero window, the measurement window and the delta between them.
 */
namespace Suite.Module.DataLogger.Interfaces
{
    using System;

    using Suite.Module.DataLogger.Models;

    public interface IMeasurement
    {
        double ZeroMean { get; }

        double ZeroMean3D { get; }

        double ZeroStdDev { get; }

        double ZeroStdDev3D { get; }

        double MeasurementMean { get; }

        double MeasurementMean3D { get; }

        double MeasurementStdDev { get; }

        double MeasurementStdDev3D { get; }

        double DeltaMean { get; }

        double DeltaMean3D { get; }

        double DeltaStdDev { get; }

        double DeltaStdDev3D { get; }

        /// <summary>
        /// Series keyed by timestamp, one for the zero window and one for the measurement window.
        /// </summary>
        SciChart.Charting.Model.DataSeries.XyDataSeries<DateTime, double> Zero { get; }

        SciChart.Charting.Model.DataSeries.XyDataSeries<DateTime, double> Measure { get; }

        DateTime Start { get; }

        DateTime Stop { get; }

        /// <summary>
        /// The statistic properties have no setters here, so this call is the only way the
        /// interface offers to work on them.
        /// </summary>
        void CalculateMean();
    }
}
