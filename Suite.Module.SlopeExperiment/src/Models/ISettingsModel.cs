/*
 * Declares acquisition settings as plain settable integers (samples, before and after switch,
 * interval start and end, minimum and maximum sampling) plus a sensor and a SensorSelected event.
 */
namespace Suite.Module.SlopeExperiment.Models
{
    using System;
    using Device.Interfaces;

    public interface ISettingsModel
    {
        int Samples { get; set; }

        int BeforeSwitch { get; set; }

        int AfterSwitch { get; set; }

        int IntervalStart { get; set; }

        int IntervalEnd { get; set; }

        int MinSampling { get; set; }

        int MaxSampling { get; set; }

        ISensor Sensor { get; set; }

        event EventHandler SensorSelected;
    }
}
