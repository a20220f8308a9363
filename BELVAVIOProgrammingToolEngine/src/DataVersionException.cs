namespace SequenceTool
{
    /// <summary>
    /// Project data written by an application version this one doesn't read (see
    /// MainModel.IsSupportedAppVersion).
    /// </summary>
    public class DataVersionException : DataException
    {
        public DataVersionException(string message)
            : base(message)
        {
        }
    }
}
