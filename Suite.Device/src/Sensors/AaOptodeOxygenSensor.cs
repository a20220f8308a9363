/*
 * Optode oxygen channel with raw unit NA and expression-based calibration. RegisterType makes it
 * creatable by name through a sensor registrar.
 */
using Suite.Device.Enums;
using Suite.Device.Events;
using Suite.Device.Interfaces;
using Suite.Foundation;

namespace Suite.Device.Sensors
{
    internal class AaOptodeOxygenSensor : AaOptodeSensor
    {
        public AaOptodeOxygenSensor(int channelNumber, double limit)
            : base(channelNumber, limit)
        {
            RawUnit = SensorUnit.NA;
            CalibrationType = CalibrationType.Expression;
        }

        /// <summary>
        /// Registers oxygen sensor type.
        /// </summary>
        /// <param name="registrar">Instance of SensorRegistrar to be registrated on.</param>
        internal static void RegisterType(ISensorRegistrar registrar)
        {
            // The factory receives only the channel number and fixes the limit at 0, so all
            // registrar-built oxygen sensors start with that limit.
            LoadTimeFactory loadTimeFactory = delegate(int no)
            {
                return new AaOptodeOxygenSensor(no, 0);
            };

            registrar.Register("AaOptodeOxygen", loadTimeFactory, typeof(AaOptodeOxygenSensor));
        }
    }
}
