using System;

namespace SequenceTool
{
    /// <summary>
    /// Project or statement data that can't be read: a missing or malformed section, an invalid
    /// value, or a file that can't be written.
    /// </summary>
    public class DataException : Exception
    {
        public DataException(string message)
            : base(message)
        {
        }
    }
}
