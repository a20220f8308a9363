/*
 * Optode pressure channel that reports raw values in kPa and is calibrated by expression.
 * RegisterType adds it to a sensor registrar under a name.
 */
using Suite.Device.Enums;
using Suite.Device.Events;
using Suite.Device.Interfaces;
using Suite.Foundation;

namespace Suite.Device.Sensors
{
    internal class AaOptodePressureSensor : AaOptodeSensor
    {
        public AaOptodePressureSensor(int channelNumber, double limit)
            : base(channelNumber, limit)
        {
            RawUnit = SensorUnit.kPa;
            CalibrationType = CalibrationType.Expression;
        }

        /// <summary>
        /// Registers pressure sensor type.
        /// </summary>
        /// <param name="registrar">Instance of SensorRegistrar to be registrated on.</param>
        internal static void RegisterType(ISensorRegistrar registrar)
        {
            // Sensors built through this factory always get a limit of 0, together with the
            // channel number the registrar passes in.
            LoadTimeFactory loadTimeFactory = delegate(int no)
            {
                return new AaOptodePressureSensor(no, 0);
            };

            registrar.Register("AaOptodePressure", loadTimeFactory, typeof(AaOptodePressureSensor));
        }
    }
}
