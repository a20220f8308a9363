/*
 * Exposes the context Setter stores; Get returns null until Set succeeds.
 */
namespace Suite.ApplicationContext
{
    public class Holder
    {
        internal static IApplicationContext value_;

        public static IApplicationContext Get()
        {
            return value_;
        }
    }
}
