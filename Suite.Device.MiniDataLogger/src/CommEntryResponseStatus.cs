namespace Suite.Device.MiniDataLogger
{
    /// <summary>
    /// This enum lists all the response status constants used by messages in the 'Comm.Entry' category.
    /// </summary>
    internal enum CommEntryResponseStatus
    {
        /// <summary>
        /// Numeric values are fixed protocol constants and must not be renumbered.
        /// </summary>
        OK = 0,
        Timeout = 1,
        RequestAccepted = 2,
        ResponseAccepted = 3,
    }
}
