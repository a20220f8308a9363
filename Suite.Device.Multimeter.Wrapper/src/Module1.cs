using System.Runtime.InteropServices;
using MultimeterBoard;

namespace Suite.Device.Multimeter.Wrapper
{
    /// <summary>
    /// The wrapper's native state: the scan settings that every board it streams shares.
    /// </summary>
    internal unsafe struct MultimeterWrapperAttributes
    {
        public ScanSettings* _chanSettings;
    }

    /// <summary>
    /// Queue position of the first scanned channel and the scan rate (scans per second).
    /// </summary>
    internal struct ScanSettings
    {
        public int FirstChannel;
        public int Rate;
    }

    /// <summary>
    /// The wrapper's native helpers: memory for the gain and channel queues and the attributes,
    /// and the end of every board's scan.
    /// </summary>
    internal static unsafe class Module1
    {
        public static void* AllocateMemory(uint size)
        {
            return (void*)Marshal.AllocHGlobal((int)size);
        }

        public static void delete(void* memory)
        {
            Marshal.FreeHGlobal((System.IntPtr)memory);
        }

        public static void delete(void* memory, uint size)
        {
            delete(memory);
        }

        public static void DestroyAttributes(MultimeterWrapperAttributes* attributes)
        {
            *attributes = default(MultimeterWrapperAttributes);
        }

        public static void disconnectDevices()
        {
            for (int board = 0; board < BoardLibrary.GetBoardCount(); board++)
            {
                BoardLibrary.StopScan(board);
            }
        }
    }
}
