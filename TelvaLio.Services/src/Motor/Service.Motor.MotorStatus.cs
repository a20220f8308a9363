/*
 * A snapshot of one motor's state built by Client.GetMotorStatus: the status type, the raw arg
 * value and the position, all fixed at construction.
 */
namespace TelvaLio.Services.Motor {

    public class MotorStatus {
        /// <summary>
        /// Create an instance with the specified type, critical properties.
        /// </summary>
        public MotorStatus(MotorStatusType type, double argument, double position) {
            Type = type;
            Argument = argument;
            Position = position;
        }
        
        public MotorStatusType Type { get; private set; }
        public double Argument { get; private set; }
        public double Position { get; private set; }
    }
    
}
