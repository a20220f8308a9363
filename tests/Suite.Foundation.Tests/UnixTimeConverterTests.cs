using System;
using Suite.Foundation.Converters;
using Xunit;

namespace Suite.Foundation.Tests
{
    public class UnixTimeConverterTests
    {
        [Fact]
        public void DbTimeHoldsSecondsAboveTenBitsOfMilliseconds()
        {
            var time = new DateTime(2024, 3, 5, 14, 30, 15, 789);
            var seconds = (long)(time - new DateTime(1970, 1, 1)).TotalSeconds;

            var dbTime = UnixTimeConverter.ToDBTime(time);

            Assert.Equal((seconds << 10) | 789, dbTime);
            Assert.Equal(time, UnixTimeConverter.FromDBTime(dbTime));
            Assert.Equal(seconds + 0.789, UnixTimeConverter.DBTimeToUnixTime(dbTime), 6);
            Assert.Equal((1L << 10) | 500, UnixTimeConverter.UnixTimeToDBTime(1.5));
        }
    }
}
