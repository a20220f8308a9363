/*
 * Signature for turning a raw reading and a temperature into a calibrated value.
 */
namespace Suite.Module.Calibration.Models
{
	internal delegate double CalibrateFunc(double rawValue, double temperature);
}
