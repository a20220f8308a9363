/*
 * Mirrors a Motors row written by CreateMotor; the int velocity and acceleration it takes fit
 * these longs.
 */
namespace Suite.ServiceAgent
{
    public class Motor
    {
        public long Id { get; set; }
        public string Axis { get; set; }
        public long Velocity { get; set; }
        public long Acceleration { get; set; }
        public string Mode { get; set; }
    }
}
