using System;
using System.Globalization;

namespace SequenceTool.Utils
{
    /// <summary>
    /// Text forms of values shown to the user or copied to the clipboard.
    /// </summary>
    public static class Conversion
    {
        /// <summary>
        /// A timestamp in the current culture's short date and long time, e.g. 24.12.2024 18:05:33.
        /// </summary>
        public static string ToString(DateTime dateTime)
        {
            return dateTime.ToString("G", CultureInfo.CurrentCulture);
        }
    }
}
