/*
 * Checks Science's least-squares fit and slope confidence interval on six fixed points lying near
 * y = 2x + 1.
 */
using Cyveto.Science;
using Xunit;

namespace Cyveto.Science.Tests
{
    public class ScienceTests
    {
        private static readonly double[] x = { 0, 1, 2, 3, 4, 5 };
        private static readonly double[] y = { 1.0, 3.2, 4.8, 7.1, 8.9, 11.2 };

        [Fact]
        public void LinearRegressionFitsSlopeInterceptAndRSquared()
        {
            double rsquared, intercept, slope;

            // About the means 2.5 and 36.2/6, Sxx = 17.5 and Sxy = 35.2, so slope = 35.2/17.5 =
            // 2.0114286 and intercept = 6.0333 − 2.5 × slope = 1.0047619.
            Science.LinearRegression(x, y, 0, x.Length, out rsquared, out intercept, out slope);

            Assert.Equal(2.011428571, slope, 8);
            Assert.Equal(1.004761905, intercept, 8);
            Assert.Equal(0.998152524, rsquared, 8);
        }

        [Fact]
        public void Calculate95ConfidenceIsTheSlopeIntervalFromTheResiduals()
        {
            // t(0.975, 4) * sqrt(SSE / (n - 2)) / sqrt(Sxx), SSE = 0.131047619, Sxx = 17.5
            Assert.Equal(0.120133250, Science.Calculate95Confidence(x, y, 1.004761905, 2.011428571), 6);
            // With two points n − 2 is zero, and the expected interval is 0.
            Assert.Equal(0.0, Science.Calculate95Confidence(new double[] { 0, 1 }, new double[] { 1, 3 }, 1, 2));
        }
    }
}
