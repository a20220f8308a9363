/*
 * Link entity in ExperimentDB joining an ExperimentId to a MotorId.
 */
using Suite.Foundation.Classes;

namespace Suite.ServiceAgent
{
    public class ExperimentMotor
    {
        public long Id { get; set; }
        public long ExperimentId { get; set; }
        public long MotorId { get; set; }
    }
}
