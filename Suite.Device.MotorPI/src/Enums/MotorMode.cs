namespace Suite.Device.MotorPI.Enums
{
    /// <summary>
    /// Enum for different motor operational modes
    /// </summary>
    public enum MotorMode
    {
        /// <summary>
        /// None
        /// </summary>
        None,
        /// <summary>
        /// Connected via FieldMultimeter
        /// </summary>
        Manual,
        /// <summary>
        /// Connected via direct Connection
        /// </summary>
        Controller,
        /// <summary>
        /// Connected via FieldMultimeterMotor
        /// </summary>
        FieldMultimeterMotor
    }
}
