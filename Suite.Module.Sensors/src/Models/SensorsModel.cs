/*
 * Builds the single-selection list from the sensors of every experiment DAQ device. It raises
 * SensorsChanged and then sends the first non-light sensor through the messenger as the default
 * selection. Handlers of the event therefore finish before that default message goes out.
 */
using System;
using System.Collections.Generic;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.Messages;

namespace Suite.Module.Sensors.Models
{
    public class SensorsModel : ISensorsModel
    {
        private readonly IAppInfrastructure _appInfrastructure;

        public event EventHandler SensorsChanged;

        public IList<ISensor> Sensors { get; private set; }

        public SensorsModel(IAppInfrastructure appInfrastructure)
        {
            _appInfrastructure = appInfrastructure;
        }

        public void Load()
        {
            // A new list replaces the old one instead of clearing it, so Sensors is empty rather
            // than null when there are no DAQ devices.
            Sensors = new List<ISensor>();
           
            if (_appInfrastructure.DeviceManager.ExperimentDaqDevices != null)
                foreach (var daqDevice  in _appInfrastructure.DeviceManager.ExperimentDaqDevices)
                {
                    foreach (var sensor in daqDevice.Sensors)
                    {
                        Sensors.Add(sensor);
                    }
                }

            // SensorsViewModel handles this event by reporting its first non-light sensor. That
            // sensor is the same one the loop below picks, so a subscribed view model causes it to
            // be sent twice.
            SensorsChanged?.Invoke(this, null);
            if (Sensors.Count > 0)
            {
                foreach (var sensor in Sensors)
                {
                    // Light sensors are skipped: for [Light, Temp, pH] the message carries Temp,
                    // and if every sensor is a light sensor nothing is sent.
                    if (sensor.Type != SensorType.Light)
                    {
                        SingleSensorSelected(sensor);
                        return;
                    }
                }
            }

        }

        public void SingleSensorSelected(ISensor sensor)
        {
            _appInfrastructure.Messenger.Send(new MsgSingleSelectedSensor {Sensor = sensor });
        }
    }
}
