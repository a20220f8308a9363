/*
 * Supplies a slope's data to the exporter in parts, reading rows forward from a stored id cursor.
 * Each FetchPart call loads the rows after the cursor once per sensor. It appends them as one
 * block per sensor and calibrates each value for that sensor, so every block in a part holds the
 * same rows, in the order of Sensors. The cursor moves only after all sensors are read, and a part
 * comes back empty once no rows remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Suite.Device.Interfaces;
using Suite.Infrastructure.Interfaces;
using Suite.Module.Export.Models;
using Suite.Module.SlopeExperiment.Services;
using Suite.ServiceAgent;

namespace Suite.Module.SlopeExperiment.Models
{
    class ExportItemSource : IExportItemSource<DataExportItem>
    {
        private readonly ISlopeExperimentService _service;
    

        private readonly long _deviceId;
        private readonly long _slopeId;
    
        private readonly IAppInfrastructure _appInfrastructure;
        /// <summary>
        /// This is the id of the last row handed out. It starts at 0 and is passed to every load as
        /// its starting point.
        /// </summary>
        private int _lastId;
        
        public ExportItemSource(ISlopeExperimentService service, long deviceId, long slopeId,  IAppInfrastructure appInfrastructure)
        {
            _service = service;
            _deviceId = deviceId;
            _slopeId = slopeId;
           
            _appInfrastructure = appInfrastructure;
            // Materialized once, so every pass over Sensors, here and in the exporter, sees the
            // same sensors in the same order, which the block layout depends on.
            Sensors = FindSensors(deviceId).ToList();
        }

        private IEnumerable<ISensor> FindSensors(long deviceId)
        {
            // A device id of 0 takes every experiment sensor. Otherwise the slope's sensors for
            // this device are matched to experiment sensors by number, and unmatched ones are
            // left out.
            return deviceId == 0
                    ? _appInfrastructure.DeviceManager.ExperimentSensors
                    : _service.GetSlopeSensors(_slopeId).Where(s => s.DeviceId == _deviceId).Select(
                        sensor => _appInfrastructure.DeviceManager.ExperimentSensors.FirstOrDefault(
                                s => s.Number == sensor.SensorNr)).Where(s => s != null).ToList();
        }

        private IAppInfrastructure AppInfrastructure { get { return _appInfrastructure; } }
        public IEnumerable<ISensor> Sensors { get; private set; } 
        public void FetchPart(IList<DataExportItem> partBuffer)
        {
            // This is kept apart from _lastId so that each sensor's load starts from the same
            // cursor. It is committed to _lastId only after the loop.
            var lastId = _lastId;
            partBuffer.Clear();
            foreach (var sensor in Sensors)
            {
                IDisposable disposable = null;
                var dbset = _service.LoadDataForSlope(_slopeId, _lastId, ref disposable);
                // If the first sensor finds no rows, the buffer stays empty, which tells the
                // exporter to stop.
                if (!dbset.Any())
                {
                    if (disposable != null) { disposable.Dispose(); }
                    break;
                }

                foreach (var data in dbset)
                {
                    // After the loop, this holds the id of the last row enumerated, narrowed to
                    // int.
                    lastId = (int)data.Id;

                    var time = data.Time;
                    double value;
                    double unValue;
                    // Light sensors report through the light signal, all others through the
                    // sensor signal.
                    if (sensor != null && sensor.Type == Device.Enums.SensorType.Light)
                    {
                        unValue = data.LightSignal;
                        // Calibration is done per sensor, so the same raw row can yield a
                        // different calibrated value in each block.
                        value = AppInfrastructure.CalibrationsHelper.GetCalibratedValue(sensor, data.LightSignal);
                    }
                    else
                    {
                        unValue = data.SensorSignal;
                        value = AppInfrastructure.CalibrationsHelper.GetCalibratedValue(sensor, data.SensorSignal);
                    }
                    partBuffer.Add(new DataExportItem { Time = time, UnCalibratedSensorSignal = unValue, CalibratedSensorSignal = value, SlopeId = data.SlopeId });
                }
                disposable.Dispose();
            }
            _lastId = lastId;
        }
    }
}
