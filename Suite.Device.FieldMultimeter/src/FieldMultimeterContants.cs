namespace Suite.Device.FieldMultimeter
{
    public static class FieldMultimeterContants
    {
        /// <summary>
        /// A shared limit value for field multimeter readings.
        /// </summary>
        public const double FieldMultimeterLimit = -0.6;

        /// <summary>
        /// Ends the locator of every field optode DAQ, e.g. "p1_1@firestingII".
        /// </summary>
        public const string FieldOptodeLocatorSuffix = "@firestingII";
    }
}
