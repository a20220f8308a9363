/*
 * Holds one fit over a slope between Start and End: slope, intercept, RSquare and StDev. It also
 * has the same statistics for the steady-state range SteadyStateStart to SteadyStateEnd, plus a
 * comment, an IsReCalculation flag and optional created and updated times.
 */
using System;

namespace Suite.ServiceAgent
{
    public class SlopeCalculation
    {
        public long Id { get; set; }
        public long SlopeId { get; set; }
        public double Start { get; set; }
        public double End { get; set; }
        public double Slope { get; set; }
        public double SteadyState { get; set; }
        public double RSquare { get; set; }
        public double StDev { get; set; }
        public double Intercept { get; set; }
        public bool IsReCalculation { get; set; }
        public string Comment { get; set; }
        public Nullable<long> TimeCreated { get; set; }
        public Nullable<long> TimeUpdated { get; set; }
        public double SteadyStateStart { get; set; }
        public double SteadyStateEnd { get; set; }
        public double SteadyStateSlope { get; set; }
        public double SteadyStateStDev { get; set; }
        public double SteadyStateRSquare { get; set; }
    }
}
