/*
 * Temperature channel of the meter: it uses single-point calibration, reports raw values in
 * temperature units and returns NaN from both calibrated-value overloads, so callers read it
 * through its buffered raw value; RegisterType lets the registrar recreate it by channel number.
 */
using Suite.Device.Enums;
using Suite.Device.Sensors;
using Suite.Foundation;

namespace Suite.Device.Firesting
{
    internal sealed class FirestingTemperatureSensor : FirestingSensor
    {
        public FirestingTemperatureSensor(int channelNumber, double limit) : base(channelNumber, limit)
        {
            // Set again after the base constructor has already received the same number.
            ChannelNumber = channelNumber;
            CalibrationType = CalibrationType.SinglePoint;
            RawUnit = SensorUnit.Temperature;
        }

        internal static void RegisterType(ISensorRegistrar registrar)
        {
            LoadTimeFactory ltf = delegate(int no) { return new FirestingTemperatureSensor(no, 0); };
            registrar.Register("LabOptodeTemperature", ltf, typeof (FirestingTemperatureSensor));
        }

        public override double SWcalibratedValue(double dphi, double temperature)
        {
            return double.NaN;
        }

        public override double SWcalibratedValue(double dphi, double temperature, double pressure,
            double salinity)
        {
            return double.NaN;
        }
    }
}
