namespace Suite.Device {
    /// <summary>
    /// Nitrat kalibreringstype
    /// </summary>
    public enum NitrateCalibrationType: int {

        /// <summary>
        /// Lab
        /// </summary>
        LabCalibration =7,

        /// <summary>
        /// Field
        /// </summary>
        FieldCalibration=8,

        /// <summary>
        /// Field with interference compensation (Stutm and organic matter)
        /// </summary>
        FieldCalibrationWithInterferenceCompensation =9
    }


}
