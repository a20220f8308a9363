/*
 * Presents the single-selection list. On each SensorsChanged it rebuilds the items with light
 * sensors first, checks the first non-light sensor and reports it to the model. A non-light item's
 * command reaches the model through SensorSelectedChanged and SingleSensorSelected. Light items
 * only mirror their on/off state and are not wired for selection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Device.Sensors;
using Suite.Infrastructure;
using Suite.Infrastructure.Events;
using Suite.Infrastructure.ViewModels;
using Suite.Module.Sensors.Models;

namespace Suite.Module.Sensors.ViewModels
{
    public class SensorsViewModel : ViewModelBase
    {
        private readonly ISensorsModel _model;
        private ObservableCollection<SensorViewModel> _sensors = default;
        /// <summary>
        /// These lists are cleared and refilled on every Load.
        /// </summary>
        private IList<ISensor> _normal = new List<ISensor>();
        private IList<ISensor> _lights = new List<ISensor>();

        public ObservableCollection<SensorViewModel> Sensors
        {
            get => _sensors;
            set
            {
                _sensors = value;
                OnPropertyChanged(() => Sensors);
            }
        }
        public ICommand SensorSelectedCommand { get; set; }

        public SensorsViewModel(ISensorsModel model)
        {
            _model = model;
            Sensors = new ObservableCollection<SensorViewModel>();
            // Subscribing before Load lets the synchronous event fill Sensors while the
            // constructor is still running.
            _model.SensorsChanged += ModelOnSensorsChanged;

           _model.Load();
        }

        private void Load()
        {
            // A null model list leaves the shown items unchanged.
            if (_model.Sensors != null)
            {
                Sensors.Clear();
                _lights.Clear();
                _normal.Clear();

                foreach (var sensor in _model.Sensors)
                {
                    // Example of the split: model order [Temp, Light1, pH, Light2] is shown as
                    // Light1, Light2, Temp, pH, and Temp is checked.
                    if (sensor.Type == SensorType.Light)
                    {
                        _lights.Add(sensor);
                    }
                    else
                    {
                        _normal.Add(sensor);
                    }

                }

                foreach (var sensor in _lights)
                {
                    var item = new SensorViewModel {Sensor = sensor};
                    // A light sensor must carry a LightSensorSpecific, otherwise this cast throws.
                    var spec = (LightSensorSpecific) sensor.SensorSpecific;
                    spec.LightToOnChanged += (r, s) =>
                    {
                        item.IsLightOn = true;
                    };

                    spec.LightToOffChanged += (r, s) => {
                        item.IsLightOn = false;
                    };

                    Sensors.Add(item);
                }

                var i = 0;
                foreach (var sensor in _normal)
                {
                    var item = new SensorViewModel {Sensor = sensor};
                    item.SensorSelectedChanged += SensorViewModelOnSensorSelectedChanged;
                    // Only the first non-light item is checked here, although in Stox and Logger
                    // experiments the SensorViewModel constructor has already checked every item.
                    if (i == 0) item.IsSelected = true;
                    i++;
                    Sensors.Add(item);
                }

                // The default is reported only when a non-light sensor exists. SensorsModel.Load
                // then sends the same sensor again after this handler returns.
                if(_normal.Count >0)
                    _model.SingleSensorSelected(_normal[0]);
            }
        }

        private void ModelOnSensorsChanged(object sender, System.EventArgs eventArgs)
        {
            Load();
        }

        private void SensorViewModelOnSensorSelectedChanged(object sender, SingleSensorSelectedEventArgs eventArgs)
        {
            _model.SingleSensorSelected(eventArgs.Sensor);
        }
    }
}
