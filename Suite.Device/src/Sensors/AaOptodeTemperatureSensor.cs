/*
 * Optode temperature channel with raw unit Temperature and expression-based calibration.
 * RegisterType registers a factory so the sensor can be built from a channel number.
 */
using Suite.Device.Enums;
using Suite.Device.Events;
using Suite.Device.Interfaces;
using Suite.Foundation;

namespace Suite.Device.Sensors
{
    internal class AaOptodeTemperatureSensor : AaOptodeSensor
    {
        public AaOptodeTemperatureSensor(int channelNumber, double limit)
            : base(channelNumber, limit)
        {
            RawUnit = SensorUnit.Temperature;
            CalibrationType = CalibrationType.Expression;
        }

        /// <summary>
        /// Registers temperature sensor type.
        /// </summary>
        /// <param name="registrar">Instance of SensorRegistrar to be registrated on.</param>
        internal static void RegisterType(ISensorRegistrar registrar)
        {
            // Limit is always 0 for registrar-built sensors, and the type passed with the factory
            // is this class itself.
            LoadTimeFactory loadTimeFactory = delegate(int no)
                {
                    return new AaOptodeTemperatureSensor(no, 0);
                };

            registrar.Register("AaOptodeTemperature", loadTimeFactory, typeof(AaOptodeTemperatureSensor));
        }
    }
}
