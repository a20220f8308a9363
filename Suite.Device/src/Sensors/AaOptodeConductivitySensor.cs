/*
 * Optode conductivity channel with raw unit NA and expression-based calibration. RegisterType
 * gives a registrar a factory that builds it from a channel number.
 */
using Suite.Device.Enums;
using Suite.Device.Events;
using Suite.Device.Interfaces;
using Suite.Foundation;

namespace Suite.Device.Sensors
{
    internal class AaOptodeConductivitySensor : AaOptodeSensor
    {
        public AaOptodeConductivitySensor(int channelNumber, double limit)
            : base(channelNumber, limit)
        {
            RawUnit = SensorUnit.NA;
            CalibrationType = CalibrationType.Expression;
        }

        /// <summary>
        /// Registers conductivity sensor type.
        /// </summary>
        /// <param name="registrar">Instance of SensorRegistrar to be registrated on.</param>
        internal static void RegisterType(ISensorRegistrar registrar)
        {
            // Every sensor the registrar creates through this factory gets a limit of 0; only
            // direct construction passes another limit.
            LoadTimeFactory loadTimeFactory = delegate(int no)
            {
                return new AaOptodeConductivitySensor(no, 0);
            };

            registrar.Register("AaOptodeConductivity", loadTimeFactory, typeof(AaOptodeConductivitySensor));
        }
    }
}
