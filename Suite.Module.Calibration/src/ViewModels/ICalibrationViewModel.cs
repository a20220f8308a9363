namespace Suite.Module.Calibration.ViewModels
{
    /// <summary>
    /// A view model of the calibration screen: a sensor's calibration, or one of its temperature
    /// and pressure sources.
    /// </summary>
    public interface ICalibrationViewModel
    {
    }
}
