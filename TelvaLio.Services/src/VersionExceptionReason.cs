namespace TelvaLio.Services
{
    /// <summary>
    /// Reason a remote service version fails to match the range this client supports.
    /// </summary>
    public enum VersionExceptionReason
    {
        // Remote is lagging behind the local 
        RemoteUnsupported,

        // Remote is lagging behind the local but might work anyway
        RemoteAncient,

        // Remote is ahead of local
        RemoteFuturistic
    }
}
