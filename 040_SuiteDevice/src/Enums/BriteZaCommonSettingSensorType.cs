namespace Suite.Device.Enums
{
    /// <summary>
    /// The default value is not_present (0).
    /// </summary>
    public enum BriteZaCommonSettingSensorType
    {
        not_present = 0,
        electrochemical = 1,
        optode = 2,
        temperature = 3,
        pressure = 4,
        analogin = 5,
        digitalin = 6
    }
}
