namespace Suite.Infrastructure.Helpers
{
    /// <summary>
    /// Plain mutable holder for one straight-line fit; values are stored as given, with no range
    /// checks on R2.
    /// </summary>
    public class CalibrationFit
    {
        /// <summary>
        /// Fit slope
        /// </summary>
        public double Slope { get; set; }

        /// <summary>
        /// Fit intercept
        /// </summary>
        public double Intercept { get; set; }

        /// <summary>
        /// R-squared correlation
        /// </summary>
        public double R2 { get; set; }
    }
}
