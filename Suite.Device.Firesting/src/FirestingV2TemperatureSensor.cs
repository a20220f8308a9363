/*
 * Temperature channel for the V2 optode. It has no calibration, reports raw values in temperature
 * units, and registers a load-time factory. Both software calibration conversions return NaN,
 * because no oxygen conversion applies to this channel.
 */
using Suite.Device.Sensors;
using Suite.Device.Interfaces;
using Suite.Device.Firesting.Pressure;
using Suite.Device.Enums;
using Suite.Foundation;

namespace Suite.Device.Firesting
{
    public sealed class FirestingV2TemperatureSensor : Firesting.FirestingSensorV2
    {
        public FirestingV2TemperatureSensor(int channelNumber, double limit)
            : base(channelNumber, limit)
        {
            this.ChannelNumber = channelNumber;
            this.CalibrationType = Suite.Foundation.CalibrationType.None;
            this.RawUnit = SensorUnit.Temperature;
        }

        internal static void RegisterType(ISensorRegistrar registrar)
        {
            // Load-time instances get only the channel number from the factory; the limit is fixed
            // at 0.0.
            LoadTimeFactory createHandle = no => new FirestingV2TemperatureSensor(no, 0.0);
            registrar.Register("LabOptodeTemperatureV2", createHandle, typeof(FirestingV2TemperatureSensor));
        }
        public override double SWcalibratedValue(double dphi, double temperature)
        {
            return double.NaN;
        }
        public override double SWcalibratedValue(double dphi, double temperature, double pressure, double salinity)
        {
            return double.NaN;
        }
    }
}
