/*
 * Loads the stored calculations of one sensor in an experiment. Each overview row becomes its own
 * MeasureModel, filled by LoadMeasurement, and the sensor object is shared across them. The whole
 * list is built first and then swapped in before OverviewsChanged is raised.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Suite.Infrastructure.Interfaces;
using Suite.Module.SlopeExperiment.Services;

namespace Suite.Module.SlopeExperiment.Models
{
    /// <summary>
    /// The stored calculations of one sensor in an experiment, each loaded as a measurement.
    /// </summary>
    public class OverviewModel : IOverviewModel
    {
        private readonly IAppInfrastructure _appInfrastructure;
        private readonly ISlopeExperimentService _service;

        public OverviewModel(IAppInfrastructure appInfrastructure, ISlopeExperimentService service)
        {
            _appInfrastructure = appInfrastructure;
            _service = service;
            MeasureModels = new List<MeasureModel>();
        }

        public long SensorId { get; set; }

        public IList<MeasureModel> MeasureModels { get; set; }

        public event EventHandler OverviewsChanged;

        public void Load(long experimentId, long sensorId)
        {
            SensorId = sensorId;
            // Null when the sensor is not among the current experiment sensors; the models are
            // then built with a null Sensor.
            var sensor = _appInfrastructure.DeviceManager.ExperimentSensors.FirstOrDefault(s => s.Id == sensorId);
            var models = new List<MeasureModel>();
            foreach (var overview in _service.GetOverviewData(experimentId, sensorId))
            {
                // Each model gets its own default SettingsModel, because loading uses the stored
                // intervals rather than the settings.
                var model = new MeasureModel(_appInfrastructure, _service, new SettingsModel()) { Sensor = sensor };
                model.LoadMeasurement(overview.CalculationId);
                models.Add(model);
            }
            // The list is replaced rather than changed in place, so a listener never sees it half
            // filled.
            MeasureModels = models;
            OverviewsChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
