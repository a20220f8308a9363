/*
 * Wraps one sensor for binding, with selection and light-on flags that each raise a
 * property-change notification. Its command raises SensorSelectedChanged and then marks the item
 * selected. On construction it reads the experiment type and preselects itself for Stox and Logger
 * experiments.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Input;
using Suite.Device.Interfaces;
using Suite.Infrastructure;
using Suite.Infrastructure.Events;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.ViewModels;
using Suite.Utilities.ViewModel;

namespace Suite.Module.Sensors.ViewModels
{
    public class SensorViewModel : ViewModelBase
    {
        private ISensor _sensor;
        private bool _isLightOn;
        private bool _isSelected;

        public bool IsLightOn
        {
            get => _isLightOn;
            set
            {
                _isLightOn = value;
                OnPropertyChanged(()=>IsLightOn);
            }
        }

        public ISensor Sensor
        {
            get => _sensor;
            set
            {
                _sensor = value;
                OnPropertyChanged(()=>Sensor);
            }
        }

        public bool IsSelected
        {
            get => _isSelected;

            set
            {
                _isSelected = value;
                OnPropertyChanged(()=>IsSelected);
            }
        }

        public delegate void SensorSelectedEventHandler(object sender, SingleSensorSelectedEventArgs eventArgs);

        public event SensorSelectedEventHandler SensorSelectedChanged;
        public ICommand SensorSelectedCommand { get; set; }

        public SensorViewModel()
        {
            // The resolved service is cast to the concrete AppInfrastructure, so a different
            // registered implementation makes this constructor throw.
            var appInf = (AppInfrastructure) DependencyResolver.Instance.Get<IAppInfrastructure>();
            SensorSelectedCommand = new RelayCommand(Selected);

            // For Stox and Logger experiments every new item starts checked. Other experiment
            // types start unchecked.
            if (appInf.ExperimentSettings.Type == Infrastructure.Enums.ExperimentType.Stox || appInf.ExperimentSettings.Type == Infrastructure.Enums.ExperimentType.Logger)
            {
                IsSelected = true;
            }
        }

        private void Selected(object sensor)
        {
            // The command parameter is reported rather than this item's Sensor, so the binding
            // must pass the sensor. A non-ISensor parameter throws on the cast, and a null one is
            // reported as null.
            SensorSelectedChanged?.Invoke(this, new SingleSensorSelectedEventArgs {Sensor = (ISensor) sensor});
            // The flag is set after the event and is only ever set to true here.
            IsSelected = true;
        }
    }
}
