/*
 * Installs the application context into Holder's shared static field, accepting one non-null
 * value.
 */
using System;

namespace Suite.ApplicationContext.Detail
{
    public class Setter
    {
        public static void Set(IApplicationContext value)
        {
            if (value == null)
            {
                throw new ArgumentException("value may not be null");
            }

            // A second call throws, even when it passes the same instance.
            if (Holder.value_ != null)
            {
                throw new InvalidOperationException("May only be set once");
            }

            Holder.value_ = value;
        }
    }
}
