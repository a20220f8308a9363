using System;
using System.Linq;
using Cyveto.Science;
using SciChart.Charting.Model.DataSeries;
using Suite.Module.DataLogger.Interfaces;

namespace Suite.Module.DataLogger.Models
{
    /// <summary>
    /// One STOX measurement found by StoxResultModel: the readings of its zero phase and of its
    /// measure phase, their means and standard deviations, and the difference measure minus zero
    /// (deviations in quadrature). The 3D values are the same rounded to three decimals, as shown
    /// and exported.
    /// </summary>
    public class Measurement : IMeasurement
    {
        public Measurement()
        {
            Zero = new XyDataSeries<DateTime, double>();
            Measure = new XyDataSeries<DateTime, double>();
        }

        public XyDataSeries<DateTime, double> Zero { get; set; }

        public XyDataSeries<DateTime, double> Measure { get; set; }

        public DateTime Start { get; set; }

        public DateTime Stop { get; set; }

        public double ZeroMean { get; private set; }

        public double ZeroStdDev { get; private set; }

        public double MeasurementMean { get; private set; }

        public double MeasurementStdDev { get; private set; }

        public double DeltaMean => MeasurementMean - ZeroMean;

        public double DeltaStdDev => Math.Sqrt(Math.Pow(ZeroStdDev, 2) + Math.Pow(MeasurementStdDev, 2));

        public double ZeroMean3D => Math.Round(ZeroMean, 3);

        public double ZeroStdDev3D => Math.Round(ZeroStdDev, 3);

        public double MeasurementMean3D => Math.Round(MeasurementMean, 3);

        public double MeasurementStdDev3D => Math.Round(MeasurementStdDev, 3);

        public double DeltaMean3D => Math.Round(DeltaMean, 3);

        public double DeltaStdDev3D => Math.Round(DeltaStdDev, 3);

        public void CalculateMean()
        {
            var zero = Zero.YValues.ToList();
            var measure = Measure.YValues.ToList();
            ZeroMean = zero.Average();
            ZeroStdDev = Science.StandardDeviation(zero);
            MeasurementMean = measure.Average();
            MeasurementStdDev = Science.StandardDeviation(measure);
        }
    }
}
