namespace Suite.Device.FieldMultimeter
{
    /// <summary>
    /// The sensor types defined by the multimeters
    /// </summary>
    public enum FmmSensorType
    {
        /// <summary>
        /// The numeric values are not in declaration order, so always compare by value and never by
        /// position.
        /// </summary>
        None = 1,
        Invalid = 2,
        AUX = 3,
        Oxygen = 4,
        Temperature = 5,
        Sulfide = 6,
        Nitrate = 7,
        Potentiometric = 11,
        pH = 8,
        Redox = 9,
        Specialized = 10,
        Field = 12,
        Conductivity = 13,
        Speed = 14,
        Pressure = 15,
    }
}
