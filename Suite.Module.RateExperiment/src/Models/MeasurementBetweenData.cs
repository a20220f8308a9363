/*
 * Computes the rate across the gap between two measurements of the same sensor and chamber. Update
 * takes the last points of the earlier measurement M1 and the first points of the later one M2 and
 * fits a line through them with its own Calculation. It copies the rate, slope, confidence and
 * fitted mid value into its properties. It then works out the ends of the drawn fit line and
 * appends M1's and M2's points for the chart. M1, M2 and Chamber must be set before Update, and
 * Update can run again when the window size changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Suite.Device.Interfaces;
using Suite.Module.ExperimentSettings.Models;
using ChartObject = Suite.Infrastructure.ChartObject;
using Cyveto.Science;

namespace Suite.Module.RateExperiment.Models
{
    public class MeasurementBetweenData : MeasurementDataBase
    {
        public string Label { get; set; }
        public ISensor Sensor { get; set; }
        public ChamberSettings Chamber { get; set; }
        public MeasurementData M1 { get; set; }
        public MeasurementData M2 { get; set; }
        public double Rate { get; set; }
        public double Slope { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public DateTime BetweenStart { get; set; }
        public DateTime BetweenEnd { get; set; }
        public double SlopeStart { get; set; }
        public double SlopeEnd { get; set; }
        public double Confidence { get; set; }
        public double MidtimeConc { get; set; }
        /// <summary>
        /// Reused by every Update; its Points is the same list object as this.Points.
        /// </summary>
        Calculation Calculation { get; set; }
        protected double TimeFactor { get; set; }

        public MeasurementBetweenData()
        {
            this.Points = new List<ChartObject>();
            this.Calculation = new Calculation();
        }

        public void Update(int beforeAfterPointsCount)
        {
            // Without both measurements Update leaves every property as it was.
            if ((this.M1 != null) && (this.M2 != null))
            {
                // Each update fits the points it takes now, not those of an earlier update.
                this.Points = new List<ChartObject>();
                this.Label = $"M{this.M1.MeasurementNumber}-M{this.M2.MeasurementNumber}";

                // The window is beforeAfterPointsCount capped by M1's point count; a negative
                // count makes GetRange throw.
                int potentialM1Samples = beforeAfterPointsCount;
                var pointsM1 = this.M1.Points;
                int m1PointsCount = pointsM1.Count;
                if (m1PointsCount < potentialM1Samples)
                {
                    potentialM1Samples = m1PointsCount;
                }
                // Takes the tail of M1: with a window of 3 and 10 points this is GetRange(7, 3),
                // indices 7 to 9.
                var pointsM1Median = pointsM1.GetRange(m1PointsCount - potentialM1Samples, potentialM1Samples);
                if (pointsM1Median.Count > 0)
                {
                    // BetweenStart is the time of M1's last taken point, whether or not that point
                    // has a ValueY2.
                    var startItem = pointsM1Median[pointsM1Median.Count - 1];
                    this.BetweenStart = startItem.Category;
                    foreach (var point in pointsM1Median)
                    {
                        if (point.ValueY2.HasValue)
                        {
                            // Copies only the time and ValueY2, so points without a value are
                            // dropped.
                            this.Points.Add(new ChartObject { Category = point.Category, ValueY2 = point.ValueY2.Value });
                        }
                    }
                }

                int potentialM2Samples = beforeAfterPointsCount;
                var pointsM2 = this.M2.Points;
                int m2PointsCount = pointsM2.Count;
                if (m2PointsCount < potentialM2Samples)
                {
                    potentialM2Samples = m2PointsCount;
                }
                // Takes the head of M2, from index 0.
                var pointsM2Median = pointsM2.GetRange(0, potentialM2Samples);
                if (pointsM2Median.Count > 0)
                {
                    // BetweenEnd is the time of M2's first taken point.
                    var endItem = pointsM2Median[0];
                    this.BetweenEnd = endItem.Category;
                    foreach (var point in pointsM2Median)
                    {
                        if (point.ValueY2.HasValue)
                        {
                            this.Points.Add(new ChartObject { Category = point.Category, ValueY2 = point.ValueY2.Value });
                        }
                    }
                }

                // Start and End span the kept points, from M1's tail to M2's head; with no kept
                // points they keep their earlier values.
                if (this.Points.Count > 0)
                {
                    var startItem = this.Points[0];
                    this.Start = startItem.Category;
                    var endItem = this.Points[this.Points.Count - 1];
                    this.End = endItem.Category;
                }

                // Shares the list with the Calculation; Chamber must be set, because its volume is
                // read for the rate.
                this.Calculation.Points = this.Points;
                this.Calculation.DoCalculations(this.Chamber.VolumeConverted);
                this.Rate = this.Calculation.Rate;
                this.Slope = this.Calculation.Slope;
                this.Confidence = this.Calculation.Confidence;
                // MidTime is the fitted value at the middle of the span, stored here as
                // MidtimeConc.
                this.MidtimeConc = this.Calculation.MidTime;
                // Reads Calculation.Points, so it must run before FixXaxis appends more points to
                // the shared list.
                this.CalculateSlopeLineStartEnd();
                FixXaxis();
            }
        }

        void CalculateSlopeLineStartEnd()
        {
            if (this.Calculation.Points.Count > 0)
            {
                System.DateTime startTime = this.Calculation.Points[0].Category;

                // The line starts at x = 0, the time of the first kept point.
                this.SlopeStart = Science.CalculateSlopePoint(0, this.Calculation.Slope, this.Calculation.Intercept);

                // The end x is the last kept point's offset in seconds from the first, on the same
                // axis as the fit.
                double timeInSecs = this.Calculation.Points[this.Calculation.Points.Count - 1].Category.Subtract(startTime).TotalMilliseconds / 1000;
                this.SlopeEnd = Science.CalculateSlopePoint(timeInSecs, this.Calculation.Slope, this.Calculation.Intercept);
            }
        }

        void FixXaxis()
        {
            // The window is the larger of the two point counts, and each side is then capped by
            // its own count, so both GetRange calls take the whole list.
            int bigestSampleSize = (this.M1.Points.Count > this.M2.Points.Count) ? this.M1.Points.Count : this.M2.Points.Count;
            this.Label = $"M{this.M1.MeasurementNumber}-M{this.M2.MeasurementNumber}";

            int potentialM1Samples = bigestSampleSize;
            var pointsM1 = this.M1.Points;
            int m1PointsCount = pointsM1.Count;
            if (m1PointsCount < potentialM1Samples)
            {
                potentialM1Samples = m1PointsCount;
            }
            var pointsM1Median = pointsM1.GetRange(m1PointsCount - potentialM1Samples, potentialM1Samples);
            if (pointsM1Median.Count > 0)
            {
                var startItem = pointsM1Median[pointsM1Median.Count - 1];
                this.BetweenStart = startItem.Category;
                foreach (var point in pointsM1Median)
                {
                    if (point.ValueY2.HasValue)
                    {
                        // These points are added after the fit and the line ends, so they do not
                        // change the Rate, Slope, Confidence or line ends set by this Update.
                        this.Points.Add(new ChartObject { Category = point.Category, ValueY2 = point.ValueY2.Value });
                    }
                }
            }

            int potentialM2Samples = bigestSampleSize;
            var pointsM2 = this.M2.Points;
            int m2PointsCount = pointsM2.Count;
            if (m2PointsCount < potentialM2Samples)
            {
                potentialM2Samples = m2PointsCount;
            }
            var pointsM2Median = pointsM2.GetRange(0, potentialM2Samples);
            if (pointsM2Median.Count > 0)
            {
                var endItem = pointsM2Median[0];
                this.BetweenEnd = endItem.Category;
                foreach (var point in pointsM2Median)
                {
                    if (point.ValueY2.HasValue)
                    {
                        this.Points.Add(new ChartObject { Category = point.Category, ValueY2 = point.ValueY2.Value });
                    }
                }
            }
        }
    }
}
