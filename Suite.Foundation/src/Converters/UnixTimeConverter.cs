/*
 * Packs a time as whole seconds since 1970 shifted left by ten bits, with milliseconds in the low
 * ten bits, and converts that packed value to and from DateTime and fractional Unix seconds.
 */
using System;
using System.Diagnostics.Contracts;

namespace Suite.Foundation.Converters
{
    public static class UnixTimeConverter
    {
        #region ToUnixMilliseconds

        public static DateTime FromDBTime(long dbTime)
        {
            // Example: 92660 >> 10 gives 90 seconds and 92660 & 0x3ff gives 500 ms, so 1970-01-01
            // 00:01:30.500.
            var seconds = dbTime >> 10;
            var milliseconds = (dbTime & 0x3ff);
            var dateTime = Epoch;
            dateTime = dateTime.AddSeconds(seconds);
            var dtMilliseconds = dateTime.AddMilliseconds(milliseconds);
            return (dtMilliseconds);
        }

        public static double DBTimeToUnixTime(long dbTime)
        {
            var seconds = dbTime >> 10;
            var milliseconds = (dbTime & 0x3ff);
            return seconds + milliseconds / 1000.0;
        }

        public static long UnixTimeToDBTime(double unixTime)
        {
            var seconds = Math.Floor(unixTime);
            var milliseconds = unixTime - seconds;
            long utcSeconds = (long)seconds << 10;
            var utcMilliseconds = (long)(milliseconds * 1000.0);
            return (utcSeconds + utcMilliseconds);
        }

        public static long ToDBTime(DateTime dateTime)
        {
            var timeSpan = (dateTime - Epoch);
            long seconds = (long)timeSpan.TotalSeconds;
            long millesec = timeSpan.Milliseconds;
            long utcSeconds = seconds << 10;
            // OR here and addition in UnixTimeToDBTime give the same result because milliseconds
            // stay below 1024.
            var utcTime = utcSeconds | millesec;
            return (utcTime);
        }

        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Unspecified);
        #endregion
    }
}
