/*
 * Holds the settings for one analysis of a profile. These are the depth range StartDepth to
 * EndDepth, the zone limits, a BoundaryCondition string with top and bottom concentration and flux
 * values, and a name. The sensor is kept as a string, not as an id.
 */
namespace Suite.ServiceAgent
{
    public class ProfileAnalysisSetting
    {
        public long Id { get; set; }
        public long ProfileId { get; set; }
        public long StartDepth { get; set; }
        public long EndDepth { get; set; }
        public long MaxZones { get; set; }
        public long MinWidthZone { get; set; }
        public string BoundaryCondition { get; set; }
        public double BottomConcentration { get; set; }
        public double TopConcentration { get; set; }
        public double TopFlux { get; set; }
        public double BottomFlux { get; set; }
        public string Name { get; set; }
        public string Sensor { get; set; }
    }
}
