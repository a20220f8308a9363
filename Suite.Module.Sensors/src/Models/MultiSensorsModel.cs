/*
 * On Load, adopts the device manager's experiment sensors as the list for multi-selection and then
 * raises SensorsChanged so that subscribers can rebuild their items.
 */
using System;
using System.Collections.Generic;
using Suite.Device.Interfaces;
using Suite.Infrastructure.Interfaces;

namespace Suite.Module.Sensors.Models
{
    public class MultiSensorsModel : IMultiSensorsModel
    {
        private readonly IAppInfrastructure _appInfrastructure;

        public IList<ISensor> Sensors { get; private set; }

        public event EventHandler SensorsChanged;

        public MultiSensorsModel(IAppInfrastructure appInfrastructure)
        {
            _appInfrastructure = appInfrastructure;
        }

        public void Load()
        {
            // With no experiment sensors, Sensors keeps its earlier value (null before the first
            // successful Load) and no event is raised.
            if (_appInfrastructure.DeviceManager.ExperimentSensors != null)
            {
                Sensors = (IList<ISensor>)_appInfrastructure.DeviceManager.ExperimentSensors;
                // The event arguments are null, so handlers must not read them.
                SensorsChanged?.Invoke(this, null);
            }
        }
    }
}
