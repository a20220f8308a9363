/*
 * Carries a newly added calibration point together with the calibration current at that moment.
 */
using System;
using Suite.Device;

namespace Suite.Module.Calibration.Events
{
	public class PointEventArgs : EventArgs
	{
		public CalibrationPoint Point { get; set; }
		public ICalibration Calibration { get; set; }
	}
}
