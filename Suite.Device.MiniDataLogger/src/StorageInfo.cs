/*
 * Free and total storage in megabytes; discovery sets both to zero.
 */
namespace Suite.Device.MiniDataLogger
{
    public struct StorageInfo
    {
        public StorageInfo(int freeMB, int totalMB)
        {
            FreeMB = freeMB;
            TotalMB = totalMB;
        }

        public int FreeMB { get; private set; }

        public int TotalMB { get; private set; }
    }
}
