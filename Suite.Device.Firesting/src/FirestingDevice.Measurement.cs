using System;
using System.Linq;
using Suite.Device.FirestingV2.Wrapper;
using Suite.Device.Sensors;
using Suite.Utilities;

namespace Suite.Device.Firesting
{
    public partial class FirestingDevice
    {
        /// <summary>
        /// The last completed measurement, until the next tick hands it to the sensors.
        /// </summary>
        private Measurement[] _measurements;

        private void OnMeasurementCompleted(MeasurementEventArgs eventArgs)
        {
            lock (_monitor)
            {
                _measurements = eventArgs.Measurements;
                _isBusy = false;
            }
        }

        /// <summary>
        /// Gives each oxygen channel its phase (°) and the temperature sensor the external
        /// temperature (°C) of the last completed measurement; the registers hold thousandths.
        /// </summary>
        private void DoSensorMeasure()
        {
            if (_measurements == null)
            {
                return;
            }
            DateTime now = SteadyClock.Now;
            foreach (SwFirestingSensor sensor in _sensors.OfType<SwFirestingSensor>())
            {
                sensor.AddToBuffer(_measurements.Select(m => new SensorData { ChannelNumber = m.ChannelId, Time = now, Value = m.Dphi / 1000.0 }));
            }
            foreach (Measurement measurement in _measurements.Take(1))
            {
                _temperatureSensor.AddToBuffer(new[] { new SensorData { ChannelNumber = _temperatureSensor.ChannelNumber, Time = now, Value = measurement.ExternalTemperature / 1000.0 } });
            }
            _measurements = null;
        }
    }
}
