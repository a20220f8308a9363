namespace Suite.Device.BriteZa.BriteZaServiceClient
{
    /// <summary>
    /// Serialized as a known type over the duplex contracts, so the member names are part of the
    /// wire format; renaming or removing one breaks clients, and new members should be appended.
    /// </summary>
    public enum DeviceEvent
    {
        Unknown,
        DeviceSettingsChanged,   // This is a Device Setting Update.
        NewMeasurement,          // This is a New Measurement.

        DeviceConnected,
        DeviceDisconnected,
        StartExperiment,
        StopExperiment,

        ChangeSamplingFrequency,

        // Detecting new device.
        DeviceAdded,

        eepromRead,
    }
}
