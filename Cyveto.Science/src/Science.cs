using System;
using System.Collections.Generic;

namespace Cyveto.Science
{
    public class Science
    {
        /// <summary>
        /// Entries are read from index 0 upward as the number of points grows; index 98 is the last
        /// entry, and Calculate95Confidence clamps to it.
        /// </summary>
        private static readonly double[] confidence = new double[]
        {
            4.3027, 3.1824, 2.7765, 2.5706, 2.4469, 2.3646, 2.306, 2.2622, 2.2281, 2.201,
            2.1788, 2.1604, 2.1448, 2.1315, 2.1199, 2.1098, 2.1009, 2.093, 2.086, 2.0796,
            2.0739, 2.0687, 2.0639, 2.0595, 2.0555, 2.0518, 2.0484, 2.0452, 2.0423, 2.0395,
            2.0369, 2.0345, 2.0322, 2.0301, 2.0281, 2.0262, 2.0244, 2.0227, 2.0211, 2.0195,
            2.0181, 2.0167, 2.0154, 2.0141, 2.0129, 2.0117, 2.0106, 2.0096, 2.0086, 2.0076,
            2.0066, 2.0057, 2.0049, 2.004, 2.0032, 2.0025, 2.0017, 2.001, 2.0003, 1.9996,
            1.999, 1.9983, 1.9977, 1.9971, 1.9966, 1.996, 1.9955, 1.9949, 1.9944, 1.9939,
            1.9935, 1.993, 1.9925, 1.9921, 1.9917, 1.9913, 1.9908, 1.9905, 1.9901, 1.9897,
            1.9893, 1.989, 1.9886, 1.9883, 1.9879, 1.9876, 1.9873, 1.987, 1.9867, 1.9864,
            1.9861, 1.9858, 1.9855, 1.9852, 1.985, 1.9847, 1.9845, 1.9842, 1.984
        };

        /// <summary>
        /// Fits the linear xval and yval points by linear robust(least squared method) to determin
        /// rsquared, yintercept and slope of the line. See section 15-2 from Numerical Recipes. inclusiveStart
        /// and exclusiveEnd works like indexes in and Array. the start and end are taken into account
        /// to determin out xmean and ymean differently to real mean. The upper and lower ends should be
        /// shaved as there is data variation that is different to the rest of the data.
        /// </summary>
        /// <param name="xVals">points are data at each time point.</param>
        /// <param name="yVals">points are data at each time point.</param>
        /// <param name="inclusiveStart">scope of fitting it start from the chosen level.</param>
        /// <param name="exclusiveEnd">the end point or the last data at the end point that is used for fitting.</param>
        /// <param name="rsquared">(calculated) from the yvals taken at inclusive start to exclusive end, and what they are should lie on the line (0 - 1).</param>
        /// <param name="yintercept">(calculated) intersection is on the y axis.</param>
        /// <param name="slope">(calculated) deviation of the line.</param>
        public static void LinearRegression(double[] xVals, double[] yVals, int inclusiveStart, int exclusiveEnd, out double rsquared, out double yintercept, out double slope)
        {
            //Normal Regression

            double sumX = 0;
            double sumY = 0;
            double sumXSq = 0;
            double sumYSq = 0;
            double ssX = 0;
            double sumCodeviates = 0;
            // Only points from inclusiveStart up to but not including exclusiveEnd are used. If
            // the two are equal, n is 0 and every result is NaN.
            double n = exclusiveEnd - inclusiveStart;
            for (int i = inclusiveStart; i < exclusiveEnd; i++)
            {
                double x = xVals[i];
                double y = yVals[i];

                sumCodeviates += (x * y);
                sumX += x;
                sumY += y;
                sumXSq += (x * x);
                sumYSq += (y * y);
            }

            // If all x in the range are equal, ssX is 0 and both slope and yintercept divide by
            // zero.
            ssX = sumXSq - (sumX * sumX) / n;

            double sumSquareX_Y = (n * sumCodeviates) - (sumX * sumY);
            double sqrt = (n * sumXSq - sumX * sumX) * (n * sumYSq - sumY * sumY);
            double meanCodeviates = sumCodeviates - (sumX * sumY) / n;
            double meanX = sumX / n;
            double meanY = sumY / n;
            // The correlation is squared next, so its sign is lost. A falling line gives the same
            // rsquared as a rising one.
            double Pearson = sumSquareX_Y / Math.Sqrt(sqrt);
            rsquared = Pearson * Pearson;
            // For points (0,1), (1,3), (2,5): meanCodeviates = 4 and ssX = 2, so slope = 2 and
            // yintercept = 3 - 2*1 = 1.
            yintercept = meanY - (meanCodeviates / ssX) * meanX;
            slope = meanCodeviates / ssX;

        }



        public static double CalculateSlopePoint(double x, double slope, double intercept)
        {
            return slope * x + intercept;
        }

        public static double Calculate95Confidence(double[] x, double[] y, double intercept, double slope)
        {
            double sumDelta = 0;
            double sumX = 0;
            double sumXSq = 0;
            //sums the squared residuals of y against the line
            for (int i = 0; i < x.Length; i++)
            {
                double delta = y[i] - intercept - slope * x[i];
                sumDelta += (delta * delta);
                sumX += x[i];
                sumXSq += x[i] * x[i];
            }

            // standard error of the slope: sqrt(sumDelta / (n - 2)) / sqrt(sum of squared x deviations)
            double conf = Math.Sqrt(1.0 / (sumXSq - sumX * sumX / x.Length));

            //calculates the deviation added if the datapoints are more than 2
            if (x.Length > 2)
                conf *= Math.Sqrt(sumDelta / (x.Length - 2));
            else
                //if there are 2 or fewer pairs for regression then confidence is 0
                conf = 0;

            // Four points read the first entry; fewer than four are clamped to the first entry
            // too.
            int index = x.Length - 4;
            //keep the index within the table
            if (index > 98)
                index = 98;
            if (index < 0)
                index = 0;


            // With two or fewer points conf is 0, so the margin is 0 whatever the table holds.
            return confidence[index] * conf;
        }

        /// <summary>
        /// Computes the mean and the sum of squared deviations in one pass, without keeping a
        /// running sum of squares.
        /// </summary>
        public static double StandardDeviation(List<double> valueList)
        {
            double M = 0.0;
            double S = 0.0;
            int k = 1;
            foreach (double value in valueList)
            {
                double tmpM = M;
                M += (value - tmpM) / k;
                // tmpM is the mean before this value and M the mean after it. Both are needed
                // here.
                S += (value - tmpM) * (value - M);
                k++;
            }
            // Divides by the count of values, not the count minus one. An empty list gives 0/0,
            // which is NaN. For 2 and 4: M = 3, S = 2, result 1.
            return Math.Sqrt(S / (k - 1));
        }

    }
}
