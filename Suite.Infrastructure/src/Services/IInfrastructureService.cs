/*
 * Declares the service calls for motors, experiments, field devices and sensor calibrations, which
 * are looked up by experiment id, sensor and device serial number.
 */
using System.Collections.Generic;
using Suite.Device;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Device.Motor.Interface;
using Suite.ServiceAgent;

namespace Suite.Infrastructure.Services
{
    public interface IInfrastructureService
    {
        /// <summary>
        /// Axis and mode are strings here, unlike the MotorAxis enum that IDeviceManager uses.
        /// </summary>
        long AddMotor(string axis, long acceleration, long velocity, string mode);

        long SaveMotorPositions(IEnumerable<IMotorDevice> motors);

        void CreateExperiment(ExperimentSettings experimentSettings);

        IEnumerable<string> LoadFieldDevices();

        IList<ICalibration> LoadCalibrations(long experimentId, long sensorId);

        NPointCalibration LoadImportedCalibrations(string deviceSerialNumber, ISensor sensor, SensorType type);

        /// <summary>
        /// Reads the selected calibration for one sensor in one experiment as an id, while
        /// SetSelectedCalibration takes the calibration object instead.
        /// </summary>
        long GetSelectedCalibrationId(long experimentId, ISensor sensor);

        void SetSelectedCalibration(long experimentId, ISensor sensor, ICalibration calibration);

        long GetCalibrationExpId(ICalibration calibration);

        /// <summary>
        /// Each of the next two methods looks up by serial number and sensor, and returns its own
        /// calibration type.
        /// </summary>
        FirestingCalibration GetLastFirestingCalibration(string deviceSerialNumber, ISensor sensor);

        ExpressionCalibration GetLastExpressionCalibration(string serialNumber, ISensor sensor);

        BriteZaCalibration LoadImportedBriteZaCalibrations(string serialNumber, ISensor sensor, SensorType type);
    }
}
