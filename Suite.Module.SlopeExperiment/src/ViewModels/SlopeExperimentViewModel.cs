/*
 * Wraps one slope-experiment model for display by building settings, overview and measure child
 * view models from the model's parts. It also turns the measure view model's light-status and
 * measuring events into a busy indicator with a message. The two box headers are read from the
 * model's measure sensor on every get. For that reason, SetSensor stores the sensor and then
 * raises change notifications for both headers.
 */
using Suite.Device.Interfaces;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.ViewModels;
using Suite.Module.SlopeExperiment.Models;

namespace Suite.Module.SlopeExperiment.ViewModels
{
    public class SlopeExperimentViewModel : ViewModelBase
    {
        readonly IAppInfrastructure _appInfrastructure;
        readonly ISlopeExperimentModel _model;

        SettingsViewModel _settings;
        OverviewViewModel _overview;
        MeasureViewModel _measure;

        bool _isBusy;
        string _busyContent;

        public SlopeExperimentViewModel(IAppInfrastructure appInfrastructure, ISlopeExperimentModel model)
        {
            this._appInfrastructure = appInfrastructure;
            this._model = model;
            Settings = new SettingsViewModel(_model.Settings);
            Overview = new OverviewViewModel(_appInfrastructure, _model.Overview);
            Measure = new MeasureViewModel(_model.Measure);

            // Each handler sets BusyContent before IsBusy, so the message text is already in place
            // when the busy state turns on.
            Measure.ShowLightStatusInfo += (sender, e) =>
            {
                BusyContent = "Turn off the light";
                IsBusy = true;
            };

            // Hiding the light-status info clears only the flag and leaves the last BusyContent
            // text in place.
            Measure.HideLightStatusInfo += (sender, e) => IsBusy = false;

            Measure.ShowMeasureInfo += (sender, e) =>
            {
                BusyContent = "Measuring...";
                IsBusy = true;
            };
        }

        /// <summary>
        /// Computed on every get with no backing field, so bindings see a new value only when
        /// SetSensor notifies. For example, a sensor named A1 gives "Overview A1", and a null
        /// sensor gives "Overview".
        /// </summary>
        public string OverviewBoxHeader
        {
            get
            {
                if (_model.Measure.Sensor != null)
                    return "Overview " + _model.Measure.Sensor.Name;

                return "Overview";
            }
        }

        public SettingsViewModel Settings
        {
            get { return _settings; }
            set
            {
                _settings = value;
                OnPropertyChanged(() => Settings);
            }
        }

        public OverviewViewModel Overview
        {
            get { return _overview; }
            set
            {
                _overview = value;
                OnPropertyChanged(() => Overview);
            }
        }

        public MeasureViewModel Measure
        {
            get { return _measure; }
            set
            {
                _measure = value;
                OnPropertyChanged(() => Measure);
            }
        }

        public string BusyContent
        {
            get { return _busyContent; }
            set
            {
                _busyContent = value;
                OnPropertyChanged(() => BusyContent);
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                OnPropertyChanged(() => IsBusy);
            }
        }

        /// <summary>
        /// Follows the same rule as OverviewBoxHeader, using the "Measure" prefix instead.
        /// </summary>
        public string MeasureBoxHeader
        {
            get
            {
                if (_model.Measure.Sensor != null)
                    return "Measure " + _model.Measure.Sensor.Name;

                return "Measure";
            }
        }

        /// <summary>
        /// Gives the measure and settings models the same sensor. The two header notifications are
        /// needed because the headers are derived from that sensor and have no setters that would
        /// raise them.
        /// </summary>
        public void SetSensor(ISensor sensor)
        {
            _model.Measure.Sensor = sensor;
            _model.Settings.Sensor = sensor;
            OnPropertyChanged(() => MeasureBoxHeader);
            OnPropertyChanged(() => OverviewBoxHeader);
        }
    }
}
