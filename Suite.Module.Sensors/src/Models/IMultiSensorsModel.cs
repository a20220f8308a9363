/*
 * Contract for a model whose sensor list is filled by Load, with an event that announces a new
 * list.
 */
using System;
using System.Collections.Generic;
using Suite.Device.Interfaces;

namespace Suite.Module.Sensors.Models
{
    public interface IMultiSensorsModel
    {
        IList<ISensor> Sensors { get; }

        void Load();

        event EventHandler SensorsChanged;

    }
}
