/*
 * Read-only snapshot of an import's state, result, progress and remaining time. Every setter is
 * private, so the values are fixed by the constructor.
 */
namespace Suite.Device.Interfaces
{
    /// <summary>
    /// Frozen state of import process
    /// </summary>
    public struct ImportStateInfo
    {
        public ImportStateInfo(ImportState state, ImportResult result, int progress, int remainingTime)
            : this()
        {
            State = state;
            Progress = progress;
            Result = result;
            RemainingTime = remainingTime;
        }

        public ImportState State
        {
            get;
            private set;
        }

        public ImportResult Result
        {
            get;
            private set;
        }

        public int Progress
        {
            get;
            private set;
        }

        public int RemainingTime
        {
            get;
            private set;
        }
    }
}
