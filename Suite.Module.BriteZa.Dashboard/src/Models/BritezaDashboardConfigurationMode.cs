namespace Suite.Module.BriteZa.Dashboard.Models
{
    /// <summary>
    /// Where the dashboard shows the amplifiers' channels: in the suite's calibration view, for
    /// the selected sensor, or standing alone with every channel the BriteZa service reports.
    /// </summary>
    public enum BritezaDashboardConfigurationMode
    {
        Suite,
        StandAlone
    }
}
