/*
 * Contract for a model that creates per-sensor calibration models and has an event for when they
 * are created.
 */
using System;
using System.Collections.Generic;

namespace Suite.Module.Calibration.Models
{
	public interface ICalibrationsModel
	{
		void Create();

		IList<ASensorCalibrationModel> SensorCalibrations { get; set; }

		event EventHandler SensorCalibrationsCreated;

	}
}
