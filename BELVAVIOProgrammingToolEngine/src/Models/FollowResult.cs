namespace SequenceTool.Models
{
    /// <summary>
    /// How an attempt to follow the target's run ended (MainModel.FollowTarget).
    /// </summary>
    public enum FollowResult
    {
        OK,
        UnknownError,
        ConcurrencyError,
        LocalProjectHasErrors,
        RemoteProjectMissing,
        RemoteProjectInvalid,
        RemoteProjectUnsupportedVersion,
        RemoteSequenceDeleted
    }
}
