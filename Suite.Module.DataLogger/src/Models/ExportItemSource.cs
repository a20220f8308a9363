/*
 * Feeds the export module a logger run's stored readings in parts, sensor by sensor. The
 * constructor decides which live sensors to export. Each FetchPart call then refills the caller's
 * buffer with the rows each sensor has not yet returned, tracked by per-sensor id cursors.
 * Repeated calls therefore walk through the stored data, and a call that returns an empty buffer
 * marks the end.
 */
using System.Collections.Generic;
using System.Linq;
using Suite.Device.Interfaces;
using Suite.Device.Sensors;
using Suite.Foundation.Converters;
using Suite.Infrastructure.Interfaces;
using Suite.Module.DataLogger.Services;
using Suite.Module.Export.Models;
using System.Windows.Controls;

namespace Suite.Module.DataLogger.Models
{
    class ExportItemSource : IExportItemSource<DataExportItem>
    {
        private readonly IDataLoggerService _service;
        private readonly long _deviceId;
        private readonly long _loggerId;
        private List<ISensor> mySensors;
        IAppInfrastructure _appInfrastructure;
        /// <summary>
        /// Last row id read per sensor. A sensor missing from the map starts at 0.
        /// </summary>
        private readonly Dictionary<ISensor, int> _lastIds = new Dictionary<ISensor, int>();

        public ExportItemSource(IDataLoggerService service, long daqId, long deviceId, long loggerId, IAppInfrastructure appInfrastructure)
        {
            _service = service;
            _deviceId = deviceId;
            _loggerId = loggerId;
            _appInfrastructure = appInfrastructure;
            // The sensor list is fixed here, and every FetchPart call iterates it.
            Sensors = FindSensors(deviceId, daqId).ToList();
        }

        private IEnumerable<ISensor> FindSensors(long deviceId, long daqId)
        {
            // deviceId 0 means every experiment sensor. Otherwise the logger's sensors from that
            // device are mapped to live sensors, and unmatched ones are left out.
            if (deviceId != 0)
                return _service.GetLoggerExportSensors(_loggerId, daqId).Where(s => s.DeviceId == _deviceId).Select(
                    loggerSensor => _appInfrastructure.DeviceManager.ExperimentSensors.FirstOrDefault(s => s.Id == loggerSensor.Id)).Where(s => s != null).ToList();
            return _appInfrastructure.DeviceManager.ExperimentSensors;
        }

        public IEnumerable<ISensor> Sensors
        {
            get => mySensors;
            // Copied into a list so the source sequence is evaluated once.
            set { mySensors = value.ToList(); }
        }

        /// <summary>
        /// _lastIds holds a paging cursor per sensor. Each call loads only rows after a sensor's
        /// cursor and moves it to the last id read for that sensor.
        /// </summary>
        public void FetchPart(IList<DataExportItem> partBuffer)
        {
            partBuffer.Clear();
            foreach (var sensor in Sensors)
            {
                int sensorLastId;
                // For a sensor not yet read, TryGetValue leaves sensorLastId at 0, so loading
                // starts from the first row.
                _lastIds.TryGetValue(sensor, out sensorLastId);
                // The load call fills this with the resource behind its rows. It is disposed in
                // the finally block even when loading or reading throws.
                System.IDisposable dispo = null;
                try
                {
                    // A nonzero device id loads that device's rows. Device id 0 loads the logger's
                    // data for the sensor.
                    var reduceResult = _deviceId != 0
                        ? _service.LoadLoggerDataForDevice(_deviceId, _loggerId, sensor.Id, sensorLastId, ref dispo)
                        : _service.LoadAllLoggerData(_loggerId, sensor.Id, System.DateTime.Now, -1, sensorLastId, ref dispo, true);
                    foreach (var data in reduceResult)
                    {
                        // The cursor moves with each row, so after the loop it holds the last id
                        // returned for this sensor.
                        _lastIds[sensor] = (int) data.Id;
                        var time = UnixTimeConverter.FromDBTime(data.Time);
                        // A missing calibrated value is exported as 0, not left empty.
                        float calibratedValue = 0;
                        if (data.CalibratedSensorSignal.HasValue)
                            calibratedValue = (float) data.CalibratedSensorSignal.Value;

                        partBuffer.Add(new DataExportItem
                        {
                            Time = time,
                            UnCalibratedValue = data.SensorSignal,
                            CalibratedValue = calibratedValue,
                            MotorPositionZ = data.MotorPositionZ,
                            CalibrationID = data.CalibrationId
                        });
                    }
                }
                finally
                {
                    dispo?.Dispose();
                }
            }
        }
    }
}
