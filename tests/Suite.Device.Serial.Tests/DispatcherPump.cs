using System;
using System.Windows.Threading;

namespace Suite.Device.Serial.Tests
{
    /// <summary>Runs the test thread's dispatcher, as a program's UI thread does, so that the drivers' polling timers tick.</summary>
    public static class DispatcherPump
    {
        /// <summary>Pumps until the condition holds or the time is up; returns the condition.</summary>
        public static bool Until(Func<bool> condition, int timeoutMilliseconds)
        {
            var frame = new DispatcherFrame();
            var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMilliseconds);
            var check = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(50) };
            check.Tick += (sender, e) => frame.Continue = !condition() && DateTime.UtcNow < deadline;
            check.Start();
            Dispatcher.PushFrame(frame);
            check.Stop();
            return condition();
        }
    }
}
