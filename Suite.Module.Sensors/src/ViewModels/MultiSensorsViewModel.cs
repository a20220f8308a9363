/*
 * Presents the multi-selection list by wrapping each model sensor in a SensorViewModel and
 * mirroring the on/off state of light sensors. It answers MsgRequestSensorsSelected by sending
 * MsgSensorsSelected with the checked sensors. Every rebuild is driven by the model's
 * SensorsChanged event.
 */
using System.Collections.Generic;
using System.Linq;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Device.Sensors;
using Suite.Infrastructure;
using Suite.Infrastructure.Events;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.Messages;
using Suite.Infrastructure.ViewModels;
using Suite.Module.Sensors.Models;
using Telerik.Windows.Data;

namespace Suite.Module.Sensors.ViewModels
{
    public class MultiSensorsViewModel : ViewModelBase
    {
        private readonly IAppInfrastructure _appInfrastructure;
        private readonly IMultiSensorsModel _model;
        private RadObservableCollection<SensorViewModel> _sensors = default;

        public RadObservableCollection<SensorViewModel> Sensors
        {
            get => _sensors;
            set
            {
                _sensors = value;
                OnPropertyChanged(()=>Sensors);
            }
        }

        public MultiSensorsViewModel(IAppInfrastructure appInfrastructure , IMultiSensorsModel model)
        {
            _appInfrastructure = appInfrastructure;
            _model = model;
            Sensors = new RadObservableCollection<SensorViewModel>();
            // The handler must be attached before Load, because Load raises the event
            // synchronously and a later subscription would miss the first list.
            _model.SensorsChanged += (r, s) =>
            {
                CreateSensors();
            };

            _model.Load();

            _appInfrastructure.Messenger.Register<MsgRequestSensorsSelected>(this, SelectedSensorsRequested);
        }

        private void CreateSensors()
        {
            // A null model list leaves the current items as they are. Otherwise all items are
            // rebuilt from scratch in model order.
            if (_model.Sensors != null)
            {
                Sensors.Clear();
                foreach (var sensor in _model.Sensors)
                {
                    var item = new SensorViewModel();
                    if (sensor.Type == SensorType.Light)
                    {
                        item.Sensor = sensor;
                        // A light sensor must carry a LightSensorSpecific, because this cast
                        // throws for anything else.
                        var spec = (LightSensorSpecific) sensor.SensorSpecific;
                        // The lambdas capture this item, so the lamp's on and off events set its
                        // IsLightOn flag.
                        spec.LightToOnChanged += (r,s)=>
                        {
                            item.IsLightOn = true;
                        };

                        spec.LightToOffChanged += (r,s)=>{
                            item.IsLightOn = false;
                        };
                    }

                    item.Sensor = sensor;
                    Sensors.Add(item);
                }
            }
        }

        private void SelectedSensorsRequested(MsgRequestSensorsSelected obj)
        {
            var selSensors = new List<ISensor>();
            // Sensors is set in the constructor, so in practice the reply is always sent.
            if(Sensors != null)
            {
                // Only checked items are sent, in display order, and an empty list is still sent
                // when none are checked. In Stox and Logger experiments every item starts checked
                // by SensorViewModel's constructor.
                selSensors.AddRange(Sensors.Where(sensor => sensor.IsSelected).Select(sensor => sensor.Sensor));
                _appInfrastructure.Messenger.Send(new MsgSensorsSelected() { Sensors = selSensors });
            }
        }
    }
}
