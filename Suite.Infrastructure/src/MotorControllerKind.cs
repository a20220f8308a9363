/*
 * Enumerates four motor controller kinds, with implicit values zero through three.
 */
#region MotorControllerKind


#endregion

namespace Suite.Infrastructure
{
    public enum MotorControllerKind
    {
        QuavaRix,
        PI,
        MC232,
        FieldMotor,
    }
}
