/*
 * Class with two private properties, an EEPROM format and an optode sensor type, and an empty
 * constructor.
 */
namespace Suite.Device.Firesting
{
    public class OptoSensor
    {
        private EepromFormats EepromFormat { get; set; }
        private OptoSensorTypes OptoSensorType { get; set; }

        public OptoSensor()
        {
        }
    }
}
