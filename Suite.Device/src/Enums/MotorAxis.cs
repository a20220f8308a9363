/*
 * Motor axis codes; Unknown is -1, and Disabled 3 sits before R 4.
 */
namespace Suite.Device.Enums
{
    public enum MotorAxis
    {
        Unknown = -1,
        Z = 0,
        X = 1,
        Y = 2,
        Disabled = 3,
        R = 4
    }
}
