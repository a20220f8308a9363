using System.Collections.Generic;
using Suite.Infrastructure.Helpers;
using Suite.Module.ExperimentSettings.Models;

namespace Suite.Module.RateExperiment.Models
{
    /// <summary>
    /// Pairs each added measurement with the latest earlier one of the same sensor and chamber into
    /// MeasurementBetweenData.
    /// </summary>
    public class MeasurementsWrapper
    {
        public List<MeasurementBetweenData> Measurements { get; set; }
        readonly List<MeasurementData> _mData;

        public MeasurementsWrapper()
        {
            this.Measurements = new List<MeasurementBetweenData>();
            _mData = new List<MeasurementData>();
        }

        public void AddMeasurement(MeasurementData measurement, int beforeAfterSamples)
        {
            // M1's Concentration not known yet, need an instance of something that knows both measurements before it can be done.
            // However we dont know if we have found 2 with same config so we have to wait to next addMeasurement to see if it was true

            this._mData.Add(measurement);

            // A pair is only built when an earlier measurement with the same sensor and chamber
            // exists. M1 is the most recent such measurement.
            var previous = this.FindPreviousSameSensorAndChamber(measurement);
            if (previous == null)
            {
                this._tmpMeasurement = measurement;
                return;
            }
            else
            {
                var m = new MeasurementBetweenData();
                m.Chamber = measurement.Chamber;
                m.M1 = previous;
                m.M2 = measurement;
                m.Sensor = measurement.Sensor;
                m.Update(beforeAfterSamples);
                this.Measurements.Add(m);
            }
        }

        MeasurementData _tmpMeasurement { get; set; }

        private MeasurementData FindPreviousSameSensorAndChamber(MeasurementData measurement)
        {
            for (int i = this._mData.Count - 2; i >= 0; i--)
            {
                var candidate = this._mData[i];
                if (candidate.Sensor.Name == measurement.Sensor.Name && candidate.ChamberNumber == measurement.ChamberNumber)
                {
                    return candidate;
                }
            }
            return null;
        }

        /// <summary>
        /// Recomputes every pair, which appends to each pair's Points again.
        /// </summary>
        public void UpdateMeasurements(int beforeAfterSamples)
        {
            if (this.Measurements != null)
            {
                foreach (var measurement in this.Measurements)
                {
                    measurement.Update(beforeAfterSamples);
                }
            }
        }
    }
}
