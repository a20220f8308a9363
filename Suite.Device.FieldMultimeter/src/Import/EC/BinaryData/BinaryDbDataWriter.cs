namespace Suite.Device.FieldMultimeter.Import.EC.BinaryData
{
    /// <summary>
    /// The channel writer of the binary data, which also counts the not-a-number samples it writes.
    /// </summary>
    internal class BinaryDbDataWriter : VectorData.DbWriter
    {
        public BinaryDbDataWriter(System.IO.Stream stream)
            : base(stream)
        {
        }

        public long NanCount { get; private set; }

        public new void WriteFloat(float value)
        {
            if (float.IsNaN(value))
            {
                NanCount++;
            }
            base.WriteFloat(value);
        }
    }
}
