namespace Suite.Device.BriteZa.DeviceManager
{
    /// <summary>
    /// What the port monitor saw happen to a serial port between two scans.
    /// </summary>
    public enum ComportStatusEvent
    {
        Insert,
        Eject
    }
}
