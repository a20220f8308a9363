/*
 * Holds one motor column's value for a data row: the column label, its scaled position, its axis,
 * and a mode that starts as None.
 */
using Suite.Device.Enums;
using Suite.Device.Motor.Enums;

namespace Suite.Device.FieldMultimeter.Import
{
    public class Motor
    {
        public Motor()
        {
            Mode=MotorMode.None;
        }
        #region Properties

        public string Name { get; set; }
        public double Position { get; set; }
        public MotorAxis Axis { get; set; }
        public MotorMode Mode { get; private set; }

        #endregion
    }
}
