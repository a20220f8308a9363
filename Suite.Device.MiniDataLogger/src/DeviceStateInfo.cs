/*
 * A snapshot of a logger's run state together with its power supply and storage details; the
 * enumerator reads only the state and fills supply and storage with NA and zero placeholders.
 */
namespace Suite.Device.MiniDataLogger
{
    public class DeviceStateInfo
    {
        public enum State
        {
            Idle,
            Started,
            NotReady
        }

        public DeviceStateInfo(State state, SupplyInfo supplyInfo, StorageInfo storageInfo)
        {
            CurrenState = state;
            SupplyInfo = supplyInfo;
            StorageInfo = storageInfo;
        }

        public State CurrenState { get; private set; }

        public SupplyInfo SupplyInfo { get; private set; }

        public StorageInfo StorageInfo { get; private set; }
    }
}
