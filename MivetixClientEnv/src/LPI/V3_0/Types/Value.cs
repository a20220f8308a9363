namespace MivetixClientEnv.LPI.V3_0.Types
{
    /// <summary>
    /// Class used to send V3 values.
    /// </summary>
    public class Value
    {
        public MivetixClientEnv.LPI.V3_0.Types.ValueType type { get; set; }
        /// <summary>
        /// Text form of the value; Connection parses it according to type.
        /// </summary>
        public string value { get; set; }
    }
}
