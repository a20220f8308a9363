/*
 * States of a calibration: none, partly done, or complete.
 */
namespace Suite.Module.Calibration.Models
{
	public enum FirestingCalibrationStatus
	{
		Uncalibrated,
		HalfCalibrated,
		Calibrated,
	}
}
