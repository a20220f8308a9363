namespace Suite.Device.FieldMultimeter
{
    public static class FieldMultimeterContants
    {
        /// <summary>
        /// A shared limit value for field multimeter readings.
        /// </summary>
        public const double FieldMultimeterLimit = -0.6;
    }
}
