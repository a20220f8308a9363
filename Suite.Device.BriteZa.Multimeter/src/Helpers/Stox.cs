/*
 * Holds one STOX schedule as a value type: on and off seconds plus an active flag.
 */
namespace Suite.Device.BriteZa.Multimeter.Helpers
{
    /// <summary>
    /// STOX helper types
    /// </summary>
    public static class Stox
    {
        public struct StoxSettings
        {
            public int OnTimeSeconds;
            public int OffTimeSeconds;
            public bool IsActive;
        }
    }
}
