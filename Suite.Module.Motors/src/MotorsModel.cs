/*
 * Keeps a list of MotorModel wrappers in step with the device manager and the per-experiment
 * motors service. Load reads the saved devices for the current experiment, wraps them into Motors,
 * hands the same devices to the device manager and raises MotorsUpdated. In New app mode,
 * device-change events from the device manager also replace Motors. Save copies the helper's
 * motors into the device manager, saves them through the helper, stores the motor ids through the
 * service, then starts each device's position stream.
 */
using
System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using Suite.Device.Motor.Interface;
using Suite.Device.Enums;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.Events;
using Suite.Module.Motors.Services;

namespace
Suite.Module.Motors.Models
{
	public class MotorsModel : IMotorsModel
	{
		private static readonly ILog Log = LogManager.GetLogger(
			MethodBase.GetCurrentMethod().DeclaringType);

		private readonly IAppInfrastructure _appInfrastructure;
		private readonly IMotorsService _service;

		public IEnumerable<MotorModel> Motors { get; private set; }

		/// <summary>
		/// Holds no state of its own; reads and writes go straight to the device manager's flag.
		/// </summary>
		public bool IsScanning
		{
			get { return
			_appInfrastructure.DeviceManager.IsScanning; }
			set {
			_appInfrastructure.DeviceManager.IsScanning = value;
			}
		}

		public MotorsModel(IAppInfrastructure appInfrastructure, IMotorsService service)
		{
			Log.Info("Motors module initializing.");
			_appInfrastructure = appInfrastructure;
			_service = service;

			// Only New mode listens for device changes; in other modes Motors changes only through
			// Load.
			if (_appInfrastructure.AppMode == AppMode.New)
			{
				_appInfrastructure.DeviceManager.MotorDevicesChanged +=
					InfrastructureOnMotorDevicesChanged;
			}
		}

		public void ScanMotors()
		{
			_appInfrastructure.DeviceManager.IsScanning = true;
			_appInfrastructure.DeviceManager.ScanMotors();
		}

		public bool IsMotorAdded(MotorAxis motorAxis)
		{
			return _appInfrastructure.DeviceManager.MotorsHelper.IsMotorAdded(motorAxis);
		}

		public void AddManualMotor(MotorAxis motorAxis)
		{
			_appInfrastructure.DeviceManager.AddManualMotor(motorAxis);
		}

		public void RemoveManualMotor(MotorAxis motorAxis)
		{
			_appInfrastructure.DeviceManager.RemoveManualMotor(motorAxis);
		}

		public event EventHandler MotorsUpdated;

		public void Load()
		{
			IList<MotorModel> motorModels = new List<MotorModel>();

			var motors =
				_service.Load(_appInfrastructure.ExperimentSettings.ExperimentId);

			// A null result still leaves Motors as an empty list, while MotorDevices receives the
			// service result unchanged.
			if (motors != null)
			{
				foreach (var motor in motors)
					motorModels.Add(new MotorModel(motor));
			}

			Motors = motorModels;
			_appInfrastructure.DeviceManager.MotorDevices = motors;

			MotorsUpdated?.Invoke(this, null);
		}

		private void InfrastructureOnMotorDevicesChanged(object sender, DevicesChangedEventArgs eventArgs)
		{
			// With no devices, Motors keeps its old value, but MotorsUpdated is still raised
			// below.
			if (eventArgs.Devices != null)
			{
				Motors = eventArgs.Devices.Cast<IMotorDevice>()
					.Select(motorDevice => new MotorModel(motorDevice)).ToList();

				// MotorDevices comes from the helper's list, not from the devices carried by the
				// event.
				_appInfrastructure.DeviceManager.MotorDevices =
					_appInfrastructure.DeviceManager.MotorsHelper.Motors.ToList();

			}

			MotorsUpdated?.Invoke(this, null);
		}

		public void Save()
		{
			var motorsHelperMotors = _appInfrastructure.DeviceManager.MotorsHelper.Motors;

			if (motorsHelperMotors != null)
			{
				_appInfrastructure.DeviceManager.MotorDevices = motorsHelperMotors.ToList();

				_appInfrastructure.DeviceManager.MotorsHelper.SaveMotors();

				// The helper has already saved by this point, so a null Motors skips only the id
				// save and the stream start.
				if (Motors != null)
				{
					var motors = Motors.Select(motorModel => motorModel.Id).ToList();
					_service.Save(_appInfrastructure.ExperimentSettings.ExperimentId, motors);

					// Iterates the list just copied from the helper, not the devices behind
					// Motors.
					foreach (var motor in _appInfrastructure.DeviceManager.MotorDevices)
					{
						motor.StartPositionStream();
					}
				}
			}
		}
	}
}
