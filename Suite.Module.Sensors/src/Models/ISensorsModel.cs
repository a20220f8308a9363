/*
 * Contract for the single-selection model: a sensor list filled by Load, a change event, and a
 * call that reports the one selected sensor.
 */
using System;
using System.Collections.Generic;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Infrastructure;

namespace Suite.Module.Sensors.Models
{
    public interface ISensorsModel
    {
        event EventHandler SensorsChanged;

        IList<ISensor> Sensors { get; }
        void SingleSensorSelected(ISensor sensor);
        void Load();
    }
}
