using System;

namespace Suite.Utilities
{
    public enum Direction
    {
        Negative,
        Positive
    }

    public static class MotorCalculator
    {
        /// <summary>
        ///     The travel along a sensor tilted by the given angle (degrees from vertical) that reaches the given vertical distance.
        /// </summary>
        public static int CalculateDistanceUsingSensorAngle(int distance, int sensorAngle)
        {
            return (int)Math.Round(distance / Math.Cos(sensorAngle * Math.PI / 180.0));
        }
    }
}
