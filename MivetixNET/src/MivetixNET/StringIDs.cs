using System.Runtime.CompilerServices;

#pragma warning disable 1591

namespace MivetixNET
{
    /// <summary>This class provides access to externalized string IDs.</summary>
    public class StringIDs
    {
        /// <summary>
        /// Reasons a timing node gives for its validity (INode.ReasonId).
        /// </summary>
        public static int TIMING_INVALID_CALLDURATIOINDETERMINATE = 1;
        public static int TIMING_INVALID_LOOPINCOMPLETE = 2;
        public static int TIMING_INVALID_LOOPCONTROLSTATEMENTEXISTS = 3;
        public static int TIMING_SEMIVALID_LOOPCONTROLSTATEMENTEXISTS = 4;
    }
}

#pragma warning restore 1591
