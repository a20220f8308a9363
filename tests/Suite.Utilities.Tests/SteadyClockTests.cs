using System;
using System.Threading;
using Suite.Utilities;
using Xunit;

namespace Suite.Utilities.Tests
{
    public class SteadyClockTests
    {
        [Fact]
        public void NowFollowsTheWallClockToTheMillisecondAfterSync()
        {
            // Synced late in a second, a clock that dropped the milliseconds would be at least half a second early.
            while (DateTime.Now.Millisecond < 500)
                Thread.Sleep(10);
            SteadyClock.Instance.Sync();

            Thread.Sleep(200);
            var difference = DateTime.Now - SteadyClock.Now;

            Assert.InRange(difference.TotalMilliseconds, -50, 50);
            Assert.Equal(DateTimeKind.Unspecified, SteadyClock.Now.Kind);
        }
    }
}
