/*
 * Declares what a device manager offers: scanning for DAQ and motor devices, holding and
 * disconnecting them, updating calibrations, and raising an event when either device set or a
 * calibration changes.
 */
using System.Collections.Generic;
using Suite.Device.Interfaces;
using Suite.Device.Motor.Interface;
using Suite.Infrastructure.Events;
using Suite.Infrastructure.Helpers;

namespace Suite.Infrastructure.Interfaces
{
    public interface IDeviceManager
	{
		void ScanDaqDevices();

		void DisconnectDevices();

		/// <summary>
		/// Returns only a count, not the devices themselves.
		/// </summary>
		int DevicesFound();

		IEnumerable<IMotorDevice> MotorDevices{get;set;}

	    void ScanAllDevices();

	    void ScanMotors();

	    /// <summary>
	    /// Motors are added and removed by axis, using the MotorAxis enum.
	    /// </summary>
	    void AddManualMotor(Device.Enums.MotorAxis axis);

	    void RemoveManualMotor(Device.Enums.MotorAxis motorAxis);

	    event InfrastructureEvents.DevicesChangedEventHandler AllDaqDevicesChanged;

	    event InfrastructureEvents.DevicesChangedEventHandler MotorDevicesChanged;

	    event EventHandlers.CalibrationChangedEventHandler CalibrationChanged;

	    void UpdateCalibrations(CalibrationsHelper calibrationsHelper, ISensor sensor, Device.ICalibration calibration);

	    /// <summary>
	    /// Exposes the scanner, whose ScanDaqDevices takes a timeout value such as
	    /// FieldMultimeterScanTimeout.
	    /// </summary>
	    IDevicesEnumerator DevicesEnumerator { get; }

	    IEnumerable<AppDaqDevice> ExperimentDaqDevices { get; set; }

	    IEnumerable<ISensor> ExperimentSensors { get; }

		IEnumerable<IDAQDevice> CurrentDevices { get; }

	    MotorsHelper MotorsHelper { get; }

	    /// <summary>
	    /// The public setter lets callers change the scanning flag directly.
	    /// </summary>
	    bool IsScanning { get; set; }

	    int FieldMultimeterScanTimeout { get; }
    }
}
