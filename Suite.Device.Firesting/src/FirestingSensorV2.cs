/*
 * Abstract base for the V2 optode channels. It adds signal status flags that outside code sets and
 * only subclasses read, returns the newest buffered sample, and leaves the two software
 * calibration conversions to each subclass.
 */
using Suite.Device.Enums;
using Suite.Device.FirestingV2.Wrapper;
using Suite.Device.Interfaces;
using Suite.Device.Sensors;
using Suite.Foundation;
using System;

namespace Suite.Device.Firesting
{
    public abstract class FirestingSensorV2 : Suite.Device.Sensors.Sensor
    {
        /// <summary>
        /// Public setter with a protected getter: code outside the class writes these, and
        /// subclasses read and expose them.
        /// </summary>
        public bool IsSignalLow { protected get; set; }
        public bool IsSignalHigh { protected get; set; }
        public bool IsReferenceSignalLow { protected get; set; }
        public bool IsReferenceSignalHigh { protected get; set; }
              
        protected FirestingSensorV2(int channelNumber, double limit)
            : base(channelNumber, limit)
        {
        }

        /// <summary>
        /// Both arguments are ignored; the result is read from the buffer under the Monitor lock,
        /// and NaN comes back when BufferSize is zero or less.
        /// </summary>
        public override double GetLastValue(double maxPeriod, double samplePeriod)
        {
            lock (this.Monitor)
            {
                double result;

                int lastIndex;
                if (this.BufferSize > 0)
                {
                    // When the write position is past BufferSize, the value in the first slot is
                    // returned.
                    if (this.BufferWritePos > this.BufferSize)
                    {
                        result = this.Buffer[0].Value;
                    }
                    else
                    {
                        // The newest sample sits one slot before the write position and wraps to
                        // the end at zero: with BufferWritePos 0 and a buffer of length 10, the
                        // result is Buffer[9].
                        lastIndex = this.BufferWritePos - 1;

                        if (lastIndex < 0)
                        {
                            lastIndex = this.Buffer.Length - 1;
                        }

                        result = this.Buffer[lastIndex].Value;
                    }
                }
                else
                {
                    result = double.NaN;
                }

                return result;
            }
        }

        public abstract double SWcalibratedValue(double dphi, double temperature);
        public abstract double SWcalibratedValue(double dphi, double temperature, double pressure, double salinity);
    }
}
