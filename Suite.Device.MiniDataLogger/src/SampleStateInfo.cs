/*
 * Wraps the logger's reported sample state; NA is both the default and the value used for an
 * unreadable reply.
 */
namespace Suite.Device.MiniDataLogger
{
    public struct SampleStateInfo
    {
        public SampleStateInfo(SampleState sampleState)
        {
            State = sampleState;
        }
        public SampleState State { get; set; }
        public enum SampleState
        {
            NA,
            VeryHigh,
            High,
            Middel,
            Low,
            VeryLow
        }
    }
}
