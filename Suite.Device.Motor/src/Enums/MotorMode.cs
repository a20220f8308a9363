/*
 * Kinds of motor device; ManualMotorDevice reports itself as Manual.
 */
namespace Suite.Device.Motor.Enums
{
    public enum MotorMode
    {
        None,
        Manual,
        Controller,
        FieldMultimeterMotor
    }
}
