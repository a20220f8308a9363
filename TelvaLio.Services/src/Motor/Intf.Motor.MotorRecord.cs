/*
 * An immutable description of one motor, as reported by the motor service's list operation. It
 * holds the locator used to address the motor in every later call, a label, a step size and
 * capability flags. All values are set once in the constructor from the parsed reply and exposed
 * read-only through IMotorRecord.
 */
namespace TelvaLio.Services.Motor {
    /// <summary>
    /// A record of an motor on the system.
    /// </summary>
    class MotorRecord : IMotorRecord {
        /// <summary>
        /// Create an instance with the specified service type parameters.
        /// </summary>
        /// <param name="locator">the motor locator</param>
        /// <param name="label">the motor label</param>
        /// <param name="stepSize">the stepSize</param>
        /// <param name="canGetPosition">the canGetPosition</param>
        /// <param name="canMoveTo">the canMoveTo</param>
        /// <param name="canMoveBy">the canMoveBy</param>
        /// <param name="isCalibrated">the isCalibrated</param>
        public MotorRecord(string locator, string label, double stepSize, bool canGetPosition, bool canMoveTo, bool canMoveBy, bool isCalibrated) {
            // The locator is the only field Client sends back to the service, as the "locator"
            // parameter.
            Locator = locator;
            Label = label;
            // The step size is stored exactly as parsed from the stepSize element, with no unit
            // conversion.
            StepSize = stepSize;
            // The capability flags are stored as reported. Client methods send move and position
            // requests without reading them.
            CanGetPosition = canGetPosition;
            CanMoveTo = canMoveTo;
            CanMoveBy = canMoveBy;
            IsCalibrated = isCalibrated;
        }
        
        /// <summary>
        /// Get the locator for this motor.
        /// </summary>
        public string Locator { get; private set; }
        /// <summary>
        /// Get the label for this motor.
        /// </summary>
        public string Label { get; private set; }
        /// <summary>
        /// Get the stepSize for this motor.
        /// </summary>
        public double StepSize { get; private set; }
        /// <summary>
        /// Get the canGetPosition for this motor.
        /// </summary>
        public bool CanGetPosition { get; private set; }
        /// <summary>
        /// Get the canMoveTo for this motor.
        /// </summary>
        public bool CanMoveTo { get; private set; }
        /// <summary>
        /// Get the canMoveBy for this motor.
        /// </summary>
        public bool CanMoveBy { get; private set; }
        /// <summary>
        /// Get the isCalibrated for this motor.
        /// </summary>
        public bool IsCalibrated { get; private set; }
    }

}
