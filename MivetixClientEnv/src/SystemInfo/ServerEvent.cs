namespace MivetixClientEnv.SystemInfo
{
    /// <summary>The system information service sends no events; any event ordinal is an error.</summary>
    public enum ServerEvent
    {
        ServerEvent_Error
    }
}
