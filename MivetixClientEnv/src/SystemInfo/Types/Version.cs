namespace MivetixClientEnv.SystemInfo.Types
{

    /// <summary>
    /// The version as it is sent over the wire. It is converted to MivetixClientEnv.Version after
    /// it is received.
    /// </summary>
    public class Version
    {
        public int major { get; set; }
        public int minor { get; set; }
        public int release { get; set; }
    }
}
