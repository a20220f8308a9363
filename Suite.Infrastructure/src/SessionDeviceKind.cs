/*
 * Enumerates six session device kinds, each given an explicit integer value from zero through
 * five.
 */
#region SessionDeviceKinds


#endregion

namespace Suite.Infrastructure
{
    // Hvilke device-kategorier en Session understøtter.
    public enum SessionDeviceKind
    {
        Multimeter = 0,    // default
        OptoF4 = 1,
        BriteZa = 2,
        MicroOptode = 3,
        MiniDataLogger = 4,
        FieldMultimeter = 5,
    }
}
