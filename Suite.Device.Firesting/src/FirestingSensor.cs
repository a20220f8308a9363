/*
 * Base for the meter's sensors. It returns the newest buffered raw value under the sensor's lock
 * and exposes four signal-quality flags that outside code sets and subclasses read. Converting a
 * phase and a temperature into a calibrated value is left to subclasses.
 */
using Suite.Device.Sensors;

namespace Suite.Device.Firesting
{
    public abstract class FirestingSensor : Sensor
    {
        protected FirestingSensor(int channelNumber, double limit) : base(channelNumber, limit)
        {
        }

        /// <summary>
        /// Both arguments are ignored. With a write position of 3 the value at index 2 is returned;
        /// at 0 it wraps to the last array slot; past BufferSize slot 0 is used; an empty buffer
        /// gives NaN.
        /// </summary>
        public override double GetLastValue(double maxPeriod, double samplePeriod)
        {
            lock (Monitor)
            {
                double result;
                if (BufferSize > 0)
                {
                    if (BufferWritePos > BufferSize)
                    {
                        result = Buffer[0].Value;
                    }
                    else
                    {
                        int index = BufferWritePos - 1;
                        if (index < 0)
                        {
                            index = Buffer.Length - 1;
                        }
                        result = Buffer[index].Value;
                    }
                }
                else
                {
                    result = double.NaN;
                }
                return result;
            }
        }

        public bool IsSignalLow { protected get; set; }

        public bool IsSignalHigh { protected get; set; }

        public bool IsReferenceSignalLow { protected get; set; }

        public bool IsReferenceSignalHigh { protected get; set; }

        public abstract double SWcalibratedValue(double dphi, double temperature);

        public abstract double SWcalibratedValue(double dphi, double temperature, double pressure,
            double salinity);
    }
}
