/*
 * Keeps one SlopeExperimentViewModel per sensor and switches the exposed one whenever the
 * messenger reports a single selected sensor. A sensor's view model is created on its first
 * selection and cached in a dictionary keyed by that sensor. Selecting the sensor again therefore
 * brings back the same instance with its earlier state instead of a fresh one.
 */
using Suite.Device.Interfaces;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.Messages;
using Suite.Infrastructure.ViewModels;
using Suite.Module.SlopeExperiment.Models;
using Suite.Module.SlopeExperiment.Services;
using System.Collections.Generic;

namespace Suite.Module.SlopeExperiment.ViewModels
{
    public class SlopeExperimentsViewModel : ViewModelBase
    {
        readonly IAppInfrastructure _appInfrastructure;
        readonly ISlopeExperimentService _service;

        SlopeExperimentViewModel _slopeExperiment;

        /// <summary>
        /// Cache of the view models already built, keyed by the sensor that was selected.
        /// </summary>
        readonly Dictionary<ISensor, SlopeExperimentViewModel> _slopeExperiments;

        public SlopeExperimentViewModel SlopeExperiment
        {
            get { return _slopeExperiment; }
            set
            {
                _slopeExperiment = value;
                OnPropertyChanged(() => SlopeExperiment);
            }
        }

        public SlopeExperimentsViewModel(IAppInfrastructure appInfrastructure, ISlopeExperimentService service)
        {
            this._appInfrastructure = appInfrastructure;
            this._service = service;

            this._slopeExperiments = new Dictionary<ISensor, SlopeExperimentViewModel>();

            // Registered in the constructor, so selections reported before this object exists are
            // not seen.
            _appInfrastructure.Messenger.Register<MsgSingleSelectedSensor>(this, SensorSelectionChanged);
        }

        void SensorSelectionChanged(MsgSingleSelectedSensor message)
        {
            SlopeExperimentViewModel slopeExperimentViewModel = null;
            if (_slopeExperiments != null)
            {
                // Dictionary lookups throw ArgumentNullException when message.Sensor is null.
                if (_slopeExperiments.ContainsKey(message.Sensor))
                {
                    slopeExperimentViewModel = _slopeExperiments[message.Sensor];
                }
                else
                {
                    // The overview model gets its own new SlopeExperimentService, while the
                    // experiment model below uses the injected _service.
                    var overview = new OverviewModel(_appInfrastructure, new SlopeExperimentService());
                    slopeExperimentViewModel = new SlopeExperimentViewModel(_appInfrastructure, new SlopeExperimentModel(_appInfrastructure, _service, new SettingsModel(), overview));
                    // SetSensor fills both the measure and settings models with the sensor before
                    // the view model is cached. The overview model receives only the sensor's Id.
                    slopeExperimentViewModel.SetSensor(message.Sensor);

                    overview.SensorId = message.Sensor.Id;

                    _slopeExperiments.Add(message.Sensor, slopeExperimentViewModel);
                }
            }

            // Raises a change notification on every selection, including a reselection of the
            // sensor already shown.
            this.SlopeExperiment = slopeExperimentViewModel;
        }
    }
}
