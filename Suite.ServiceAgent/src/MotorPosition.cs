/*
 * Holds a motor's position, which may be null, with the motor id and a LinkId.
 */
using System;

namespace Suite.ServiceAgent
{
    public class MotorPosition
    {
        public long Id { get; set; }
        public long MotorId { get; set; }
        public Nullable<long> Position { get; set; }
        public long LinkId { get; set; }
    }
}
