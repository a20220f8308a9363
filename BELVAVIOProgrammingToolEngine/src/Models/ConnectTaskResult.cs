namespace SequenceTool.Models
{
    /// <summary>
    /// What ConnectTask opens: the LPI connection and the target's basic system information.
    /// </summary>
    public class ConnectTaskResult
    {
        public MivetixClientEnv.LPI.IConnection lpiConnection;

        public MivetixClientEnv.SystemInfo.IBasicSystemInfo basicSystemInfo;
    }
}
