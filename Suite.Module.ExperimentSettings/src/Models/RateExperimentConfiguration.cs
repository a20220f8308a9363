/*
 * Experiment configuration that holds chambers, a decimal value per sensor and the currently
 * selected sensor. The constructor subscribes to single-sensor selection messages, so
 * SelectedSensor follows the latest MsgSingleSelectedSensor for as long as the messenger keeps
 * that registration.
 */
using Suite.Infrastructure.Messages;

namespace Suite.Module.ExperimentSettings.Models
{
    using System.Collections.Generic;

    using Suite.Device.Interfaces;
    using Suite.Infrastructure.Interfaces;

    public class RateExperimentConfiguration : IExperimentConfiguration
    {
        private readonly IAppInfrastructure _appInfrastructure;
        public Telerik.Windows.Data.RadObservableCollection<ChamberSettings> Chambers { get; set; }

        public IDictionary<ISensor, decimal> SensorsMeasuring { get; set; }

        public Device.Interfaces.ISensor SelectedSensor { get; set; }

        public decimal LastChamberMeasured { get; set; }

        public RateExperimentConfiguration(IAppInfrastructure appInfrastructure)
        {
            _appInfrastructure = appInfrastructure;
            // Starts empty rather than null, so callers can add entries without a check.
            SensorsMeasuring = new Dictionary<ISensor, decimal>();

            _appInfrastructure.Messenger.Register<MsgSingleSelectedSensor>(this, SensorSelected);
        }

        private void SensorSelected(MsgSingleSelectedSensor obj)
        {
            SelectedSensor = obj.Sensor;
        }
        
    }
}
