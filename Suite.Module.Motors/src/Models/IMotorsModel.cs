/*
 * Contract for the motor list: per-experiment loading and saving, device scanning, adding or
 * removing manual motors by axis, and an update event.
 */
using System;
using System.Collections.Generic;
using Suite.Device.Enums;

namespace Suite.Module.Motors.Models
{
	public interface IMotorsModel
	{
		IEnumerable<MotorModel> Motors { get; }
		event EventHandler MotorsUpdated;
		void ScanMotors();
		Boolean IsScanning { get; set; }
		void Load();
		Boolean IsMotorAdded(MotorAxis motorAxis);
		void AddManualMotor(MotorAxis motorAxis);
		void RemoveManualMotor(MotorAxis motorAxis);
		void Save();
	}
}
