/*
 * Declares a model holding a list of measurement models for one sensor, filled by Load for an
 * experiment and sensor pair, with OverviewsChanged as its only event.
 */
using System;
using System.Collections.Generic;

namespace Suite.Module.SlopeExperiment.Models
{
    public interface IOverviewModel
    {
        long SensorId { get; set; }

        IList<MeasureModel> MeasureModels { get; set; }

        event EventHandler OverviewsChanged;

        void Load(long experimentId, long sensorId);
    }
}
