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
        private int _lastId;

        public ExportItemSource(IDataLoggerService service, long daqId, long deviceId, long loggerId, IAppInfrastructure appInfrastructure)
        {
            _service = service;
            _deviceId = deviceId;
            _loggerId = loggerId;
            _appInfrastructure = appInfrastructure;
            Sensors = FindSensors(deviceId, daqId).ToList();
        }

        private IEnumerable<ISensor> FindSensors(long deviceId, long daqId)
        {
            // deviceId 0 means every experiment sensor. Otherwise the logger's sensors from that
            // device are mapped to live sensors, and unmatched ones become null.
            if (deviceId != 0)
                return _service.GetLoggerExportSensors(_loggerId, daqId).Where(s => s.DeviceId == _deviceId).Select(
                    loggerSensor => _appInfrastructure.DeviceManager.ExperimentSensors.FirstOrDefault(s => s.Id == loggerSensor.Id)).ToList();
            return _appInfrastructure.DeviceManager.ExperimentSensors;
        }

        public IEnumerable<ISensor> Sensors
        {
            get => mySensors;
            set { mySensors = value.ToList(); }
        }

        /// <summary>
        /// _lastId is the paging cursor. Each call loads only rows after it and moves it to the
        /// last id read, which comes from the last sensor processed.
        /// </summary>
        public void FetchPart(IList<DataExportItem> partBuffer)
        {
            int holder = _lastId;
            partBuffer.Clear();
            foreach (var sensor in Sensors)
            {
                System.IDisposable dispo = null;
                var reduceResult = _deviceId != 0
                    ? _service.LoadLoggerDataForDevice(_deviceId, _loggerId, sensor.Id, _lastId, ref dispo)
                    : _service.LoadAllLoggerData(_loggerId, sensor.Id, System.DateTime.Now, -1, _lastId, ref dispo, true);
                // An empty result for a sensor ends this part, and later sensors are not read.
                if (!reduceResult.Any())
                    break;
                foreach (var data in reduceResult)
                {
                    holder = (int) data.Id;
                    var time = UnixTimeConverter.FromDBTime(data.Time);
                    // A missing calibrated value is exported as 0.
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
                // Disposed only after all rows have been enumerated, since the reader backs the
                // result.
                dispo.Dispose();
            }
            _lastId = holder;
        }
    }
}
