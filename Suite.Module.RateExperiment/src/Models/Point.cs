/*
 * Holds an id, a timestamp and a pair of X and Y values.
 */
using System;

namespace Suite.Module.RateExperiment.Models
{
    public class Point
    {
        public long Id { get; set; }
        public DateTime Time { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
    }
}
