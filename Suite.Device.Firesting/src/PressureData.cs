/*
 * Pressure reading with optional temperature and humidity, as sent to observers by the pressure
 * provider.
 */
namespace Suite.Device.Firesting
{
    public class PressureData
    {
        public float Temperature { get; set; }
        public float Humidity { get; set; }
        public float Pressure { get; set; }

        /// <summary>
        /// Used by the provider; Temperature and Humidity stay at 0.
        /// </summary>
        public PressureData(float pres)
        {
            this.Pressure = pres;
        }

        public PressureData(float temp, float humid, float pres)
        {
            Temperature = temp;
            Humidity = humid;
            this.Pressure = pres;
        }
    }
}
