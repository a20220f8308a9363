/*
 * Supplies a chamber's stored measurements to the exporter in parts. The constructor fixes the
 * sensor list once: either the chamber's rate sensors matched to experiment sensors, or all
 * experiment sensors. Each FetchPart call passes the service the id of the last row it returned,
 * maps every row to its sensor through the chamber's rate measurements and fills the caller's
 * buffer. An empty buffer means there is no more data.
 */
using System.Collections.Generic;
using System.Linq;
using Suite.Device.Interfaces;
using Suite.Infrastructure.Interfaces;
using Suite.Module.Export.Models;
using Suite.Module.RateExperiment.Services;
using Suite.Foundation.Converters;

namespace Suite.Module.RateExperiment.Models
{
    public struct DataExportItem
    {
        public System.DateTime Time { get; set; }
        public double? UnCalibratedValue { get; set; }
        public double? CalibratedValue { get; set; }
        public long MeasurementNr { get; set; }
        public ISensor Sensor { get; set; }
        public double? TemperatureValue { get; set; }
    }

    class ExportItemSource : IExportItemSource<DataExportItem>
    {
        readonly IRateExperimentService _service;
        readonly long _chamberId;
        readonly IAppInfrastructure _appInfrastructure;
        /// <summary>
        /// Id of the last row returned; it starts at 0 and advances only after a whole part has
        /// been mapped.
        /// </summary>
        int _lastId;

        public ExportItemSource(IRateExperimentService service, long chamberId, IAppInfrastructure appInfrastructure)
        {
            _service = service;
            _chamberId = chamberId;
            _appInfrastructure = appInfrastructure;
            // Built into a list once, so every enumeration of Sensors yields the same sensors in
            // the same order.
            Sensors = FindSensors(_chamberId).ToList();
        }

        /// <summary>
        /// Leaves _chamberId at 0 and uses all experiment sensors.
        /// </summary>
        public ExportItemSource(IRateExperimentService service, IAppInfrastructure appInfrastructure)
        {
            _service = service;
            _appInfrastructure = appInfrastructure;
            Sensors = FindAllSensors().ToList();
        }

        IEnumerable<ISensor> FindAllSensors()
        {
            return _appInfrastructure.DeviceManager.ExperimentSensors;
        }

        IEnumerable<ISensor> FindSensors(long chamberId)
        {
            if (chamberId != 0)
            {
                // A rate sensor with no matching experiment sensor is left out.
                return _service.GetRateSensors(_chamberId).Select(rateSensor => _appInfrastructure.DeviceManager.ExperimentSensors.FirstOrDefault(s => s.Number == rateSensor.SensorNr)).Where(s => s != null).ToList();
            }
            return _appInfrastructure.DeviceManager.ExperimentSensors;
        }

        IAppInfrastructure AppInfrastructure
        {
            get { return _appInfrastructure; }
        }

        public IEnumerable<ISensor> Sensors { get; }

        public void FetchPart(IList<DataExportItem> partBuffer)
        {
            // Works on a copy, so _lastId stays where it was if a row fails to map.
            var tmpLastId = _lastId;
            partBuffer.Clear();

            System.IDisposable disposable = null;
            // The service returns a disposable through the ref argument, and it is disposed on
            // both return paths once the rows have been read.
            var measurementData = _service.LoadDataForChamber(_chamberId, _lastId, ref disposable);
            if (!measurementData.Any())
            {
                disposable.Dispose();
                return;
            }

            var rateMeasurements = _service.GetRateMeasurements(_chamberId);
            // ToDictionary throws on a duplicate Id, and the indexer below throws
            // KeyNotFoundException for a row whose MeasurementId has no rate measurement.
            var idToSensorMapping = rateMeasurements.ToDictionary(l => l.Id, l => l.SensorId);
            foreach (var measurement in measurementData)
            {
                tmpLastId = (int)measurement.Id;
                var time = UnixTimeConverter.FromDBTime(measurement.Time);
                var sensorId = idToSensorMapping[measurement.MeasurementId];
                // Null when the sensor id is not among Sensors.
                var sensor = Sensors.FirstOrDefault(s => s.Id == sensorId);
                var rawValue = measurement.SensorValue;
                // A missing calibrated value is stored as NaN, while the raw and temperature
                // values keep their nulls.
                var calVal = measurement.SensorValueCalibrated ?? double.NaN;
                var temperatureVal = measurement.TemperatureSensorCalibrated;
                partBuffer.Add(new DataExportItem()
                {
                    Time = time,
                    UnCalibratedValue = rawValue,
                    CalibratedValue = calVal,
                    MeasurementNr = measurement.MeasurementId,
                    Sensor = sensor,
                    TemperatureValue = temperatureVal
                });
            }
            disposable.Dispose();
            _lastId = tmpLastId;
        }
    }
}
