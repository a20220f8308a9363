using System.Collections.Generic;

namespace Suite.Device.FieldMultimeter.Import.EC
{
    /// <summary>
    /// The time base of a deployment's samples, in seconds since 1970.
    /// </summary>
    internal class TimeLine
    {
        public int Id { get; set; }
        public long TimeBase { get; set; }
    }

    /// <summary>
    /// An oscillator; Rate is in samples per second.
    /// </summary>
    internal class Osc
    {
        public int Id { get; set; }
        public int Rate { get; set; }
    }

    /// <summary>
    /// A sample clock: its oscillator's rate divided by Divider, on a time line.
    /// </summary>
    internal class Clock
    {
        public int Id { get; set; }
        public int TimeLineId { get; set; }
        public int OscId { get; set; }
        public int Divider { get; set; }
    }

    /// <summary>
    /// The clocks of an EC deployment (its ec_def.xml), and the one the vector data is sampled by.
    /// </summary>
    internal class Definition
    {
        public IList<TimeLine> TimeLines { get; set; }
        public IList<Osc> Oscs { get; set; }
        public IList<Clock> Clocks { get; set; }
        public int VectorClockId { get; set; }
    }
}
