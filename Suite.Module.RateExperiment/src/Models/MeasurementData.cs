/*
 * Holds one measurement of a sensor in a chamber together with its computed figures.
 * DoCalculations hands the point list to its Calculation and copies back the rounded rate, slope,
 * confidence and average concentration. It then works out the two ends of the fitted line for
 * drawing. Chamber must be set first, because the chamber volume is read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Suite.Device.Interfaces;
using Suite.Module.ExperimentSettings.Models;
using Suite.ServiceAgent;
using Cyveto.Science;
using ChartObject = Suite.Infrastructure.ChartObject;
using Suite.Infrastructure.Interfaces;

namespace Suite.Module.RateExperiment.Models
{
    /// <summary>
    /// Holds the chart points shared by single measurements and by the pairs between measurements.
    /// </summary>
    public class MeasurementDataBase
    {
        public List<ChartObject> Points { get; set; }
    }

    public class MeasurementData : MeasurementDataBase
    {
        public ChamberSettings Chamber { get; set; }
        public decimal ChamberNumber
        {
            // Throws NullReferenceException if Chamber is not set.
            get { return this.Chamber.Number; }
        }

        public double Concentration { get; set; }
        public long MeasurementNumber { get; set; }
        public ISensor Sensor { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public double SlopeStart { get; set; }
        public double SlopeEnd { get; set; }
        public double Confidence { get; set; }
        public double RateWithin { get; set; }
        public double Slope { get; set; }
        public double AverageConc { get; set; }
        public long Id { get; set; }
        public Calculation Calculation { get; set; }

        public MeasurementData()
        {
            this.Points = new List<ChartObject>();
            this.Calculation = new Calculation();
        }

        public void DoCalculations()
        {
            // Shares the same list object, so points added to Points later are also seen by
            // Calculation.
            this.Calculation.Points = this.Points;
            this.Calculation.DoCalculations(this.Chamber.VolumeConverted);
            this.RateWithin = this.Calculation.Rate;
            this.Slope = this.Calculation.Slope;
            this.Confidence = this.Calculation.Confidence;
            this.AverageConc = this.Calculation.AverageConc;
            this.CalculateSlopeLineStartEnd();
        }

        void CalculateSlopeLineStartEnd()
        {
            if (this.Calculation.Points.Count > 0)
            {
                System.DateTime startTime = this.Calculation.Points[0].Category;

                this.SlopeStart = Science.CalculateSlopePoint(0, this.Calculation.Slope, this.Calculation.Intercept);

                // x is the last point's offset in seconds from the first, matching the
                // regression's time axis.
                double timeInSecs = this.Calculation.Points[this.Calculation.Points.Count - 1].Category.Subtract(startTime).TotalMilliseconds / 1000;
                this.SlopeEnd = Science.CalculateSlopePoint(timeInSecs, this.Calculation.Slope, this.Calculation.Intercept);
            }
        }
    }
}
