/*
 * Fits a straight line to a list of chart points and derives rate figures from it. Time is counted
 * in seconds from the first point's Category, and the concentration is the point's ValueY2. Points
 * without a ValueY2 are left out of the fit, the average and the spread. DoCalculations runs the
 * steps in a fixed order: the regression fills the slope and intercept, and the rate, the
 * confidence interval and the mid value all read them, so it runs first. Getters round to four
 * decimals, while the methods work on the unrounded fields.
 */
using System.Collections.Generic;
using System.Linq;
using Suite.Infrastructure.Helpers;
using Cyveto.Science;
using ChartObject = Suite.Infrastructure.ChartObject;

namespace Suite.Module.RateExperiment.Models
{
    public class Calculation
    {
        public List<ChartObject> Points { get; set; }
        /// <summary>
        /// Divisor for the standard deviation; the constructor sets it to 24 and nothing shown
        /// changes it.
        /// </summary>
        int _timeFactor;
        double _midTime;
        double _confidence;
        double _stDev;
        double _r2;
        double _slope;
        double _intercept;
        double _rate;
        double _averageConc;

        public double Slope
        {
            get { return System.Math.Round(this._slope, 4); }
            set { this._slope = value; }
        }

        /// <summary>
        /// Slope per hour: the fit's x axis is in seconds, so 0.0005 per second gives 0.0005 * 3600
        /// = 1.8.
        /// </summary>
        public double SlopeH
        {
            get
            {
                const int SecondsInAnHour = 3600;
                return System.Math.Round(this._slope * SecondsInAnHour, 4);
            }
        }

        public double Rate
        {
            get { return System.Math.Round(this._rate, 4); }
            set { this._rate = value; }
        }

        public double Intercept
        {
            get { return System.Math.Round(this._intercept, 4); }
            set { this._intercept = value; }
        }

        public double R2
        {
            get { return System.Math.Round(this._r2, 4); }
            set { this._r2 = value; }
        }

        public double StDev
        {
            get { return System.Math.Round(this._stDev, 4); }
            set { this._stDev = value; }
        }

        public double Confidence
        {
            get { return System.Math.Round(this._confidence, 4); }
            set { this._confidence = value; }
        }

        public double MidTime
        {
            get { return System.Math.Round(this._midTime, 4); }
            set { this._midTime = value; }
        }

        public double AverageConc
        {
            get { return System.Math.Round(this._averageConc, 4); }
            set { this._averageConc = value; }
        }

        public Calculation()
        {
            this.Points = new List<ChartObject>();
            this._timeFactor = 24;
        }

        public void DoCalculations(double chamberVolume)
        {
            CalculateLinearRegretion();
            // Scales the per-second slope by the chamber volume, by 1000 and by 3600 seconds per
            // hour; slope 0.002 and volume 0.5 give 0.002 * 0.5 * 1000 * 3600 = 3600.
            this._rate = this._slope * chamberVolume * 1000 * 3600;
            CalculateStDev();
            CalculateAvgConc();
            // Reads the fitted intercept and slope, so it has to follow the regression, and the
            // scaling below has to follow it.
            Calculate95Confidence(this._stDev);
            // The interval is given in the rate's unit (nmol/h), as the tables and exports say.
            this._confidence = this._confidence * chamberVolume * 1000 * 3600;
            CalculateMidTimeValue();
        }

        public void CalculateLinearRegretion()
        {
            List<double> timePoints = new List<double>();
            List<double> concPoints = new List<double>();

            if (this.Points != null && this.Points.Count > 0)
            {
                // The first point's time is the zero of the x axis even when that point has no
                // ValueY2, so every x is an offset in seconds from it.
                System.DateTime startTime = this.Points[0].Category;
                foreach (ChartObject point in this.Points)
                {
                    if (point.ValueY2.HasValue)
                    {
                        timePoints.Add(point.Category.Subtract(startTime).TotalMilliseconds / 1000);
                        concPoints.Add(point.ValueY2.Value);
                    }
                }

                // Passes start index 0 and the number of kept points; the fit writes R2, intercept
                // and slope straight into the fields.
                Science.LinearRegression(timePoints.ToArray(), concPoints.ToArray(), 0, timePoints.Count, out this._r2, out this._intercept, out this._slope);
            }
        }

        public void CalculateAvgConc()
        {
            if (this.Points != null && this.Points.Count > 0)
            {
                double sum = 0;
                int count = 0;
                foreach (ChartObject point in this.Points)
                {
                    if (point.ValueY2.HasValue)
                    {
                        sum += point.ValueY2.Value;
                        count++;
                    }
                }
                // If no point has a ValueY2, count stays 0 and the result is 0 / 0, which is NaN
                // for doubles.
                this._averageConc = sum / count;
            }
        }

        void CalculateStDev()
        {
            List<double> values = new List<double>();

            if (this.Points != null && this.Points.Count > 0)
            {
                values.AddRange(Points.Where(point => point.ValueY2.HasValue).Select(point => point.ValueY2.Value));
                    
                this._stDev = Science.StandardDeviation(values) / this._timeFactor;
            }
        }

        public void Calculate95Confidence(double stDev)
        {
            List<double> xValues = new List<double>();
            List<double> yValues = new List<double>();

            if (this.Points != null && this.Points.Count > 0)
            {
                // Uses the same time origin and the same point filter as the regression, so the x
                // and y values line up with the fitted line.
                System.DateTime startTime = this.Points[0].Category;
                xValues.AddRange(Points.Where(point => point.ValueY2.HasValue).Select(point => point.Category.Subtract(startTime).TotalMilliseconds / 1000));
                yValues.AddRange(Points.Where(point => point.ValueY2.HasValue).Select(point => point.ValueY2.Value));

                // Goes through the setter, which stores the unrounded value in _confidence.
                this.Confidence = Science.Calculate95Confidence(xValues.ToArray(), yValues.ToArray(), this._intercept, this._slope);
            }
        }

        void CalculateMidTimeValue()
        {
            double midTimeValue = 0;
            if (this.Points.Count > 0)
            {
                //  calculate the middle of the measurement in Time.
                System.DateTime firstTime = this.Points[0].Category;
                System.DateTime lastTime = this.Points[this.Points.Count - 1].Category;
                // Evaluates the fitted line halfway through the span from the first to the last
                // point, so the result is a concentration, not a time: intercept 10, slope 0.01
                // and a 600 s span give 10 + 0.01 * 300 = 13.
                midTimeValue = this._intercept + (this._slope * (lastTime.Subtract(firstTime).TotalMilliseconds / 1000) / 2);
            }
            // Stays 0 when there are no points.
            this.MidTime = midTimeValue;
        }
    }
}
