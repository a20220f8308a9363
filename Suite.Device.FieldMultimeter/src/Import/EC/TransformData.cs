using System.IO;

namespace Suite.Device.FieldMultimeter.Import.EC
{
    /// <summary>
    /// What a transformer needs to write one data file of an EC deployment: the stream, the
    /// deployment's clocks, the rows its sensors belong to and the import's reporting.
    /// </summary>
    internal class TransformData
    {
        public Stream InputStream { get; set; }

        public Definition Definition { get; set; }

        public string ExperimentPath { get; set; }

        public long ExperimentId { get; set; }

        public long DeviceId { get; set; }

        public long LoggerId { get; set; }

        public long CurrentDaqId { get; set; }

        public SensorIdGenerator SensorIdGenerator { get; set; }

        public TypeIdProvider TypeIdProvider { get; set; }

        public IProgressReporter ProgressReporter { get; set; }

        public ICancellationToken CancellationToken { get; set; }
    }
}
