using System.Runtime.CompilerServices;

#pragma warning disable 1591

namespace MivetixNET
{
    /// <summary>This class provides access to externalized string IDs.</summary>
    public class StringIDs
    {
        /// <summary>
        /// Values are copied from Module1 when StringIDs is first initialized; later changes there
        /// do not reach these fields.
        /// </summary>
        public static int TIMING_INVALID_CALLDURATIOINDETERMINATE = Module1.aidw;
        public static int TIMING_INVALID_LOOPINCOMPLETE = Module1.aidu;
        public static int TIMING_INVALID_LOOPCONTROLSTATEMENTEXISTS = Module1.aidv;
        public static int TIMING_SEMIVALID_LOOPCONTROLSTATEMENTEXISTS = Module1.aidt;
    }
}

#pragma warning restore 1591
