/*
 * Immutable three-part version whose ToString joins the parts with dots, so new Version(3, 0, 12)
 * prints "3.0.12".
 */
using System;

namespace MivetixClientEnv
{
    public class Version
    {
        public Version(int major, int minor, int release)
        {
            Major = major;
            Minor = minor;
            Release = release;
        }

        public int Major { get; private set; }
        public int Minor { get; private set; }
        public int Release { get; private set; }

        public override string ToString()
        {
            return string.Format("{0}.{1}.{2}", Major, Minor, Release);
        }
    }
}
