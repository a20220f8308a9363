/*
 * Read-only description of one motor, with flags saying which position and movement requests it
 * supports.
 */
namespace TelvaLio.Services.Motor
{
    public interface IMotorRecord
    {
        string Locator { get; }
        string Label { get; }
        double StepSize { get; }
        bool CanGetPosition { get; }
        bool CanMoveTo { get; }
        bool CanMoveBy { get; }
        bool IsCalibrated { get; }
    }
}
