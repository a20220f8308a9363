using Suite.Infrastructure.Interfaces;
using Suite.Module.SlopeExperiment.Services;

namespace Suite.Module.SlopeExperiment.Models
{
    /// <summary>
    /// The settings, measurement and overview of one sensor. The measurement samples with the
    /// settings; the overview loads when a sensor is chosen and again after each save.
    /// </summary>
    public class SlopeExperimentModel : ISlopeExperimentModel
    {
        private readonly IAppInfrastructure _appInfrastructure;

        public SlopeExperimentModel(IAppInfrastructure appInfrastructure, ISlopeExperimentService service, ISettingsModel settings, IOverviewModel overview)
        {
            _appInfrastructure = appInfrastructure;
            Settings = settings;
            Overview = overview;
            var measure = new MeasureModel(appInfrastructure, service, settings);
            Measure = measure;
            Settings.SensorSelected += (sender, e) => LoadOverview();
            measure.Saved += (sender, e) => LoadOverview();
        }

        public ISettingsModel Settings { get; set; }

        public IMeasureModel Measure { get; set; }

        public IOverviewModel Overview { get; set; }

        private void LoadOverview()
        {
            if (Settings.Sensor != null)
                Overview.Load(_appInfrastructure.ExperimentSettings.ExperimentId, Settings.Sensor.Id);
        }
    }
}
