/*
 * Entity for ExperimentDB.DSAndThetaSettings: one Start-to-End range under a
 * ProfileAnalysisSettingsId, with porosity, diffusion coefficient, zone count, concentration and a
 * Formular string.
 */
using Suite.Foundation.Classes;

namespace Suite.ServiceAgent
{
    public class DSAndThetaSetting
    {
        public long Id { get; set; }
        public long ProfileAnalysisSettingsId { get; set; }
        public long Start { get; set; }
        public long End { get; set; }
        public double Porosity { get; set; }
        public double DiffusionCoefficient { get; set; }
        public long Zones { get; set; }
        public double Concentration { get; set; }
        public string Formular { get; set; }
    }
}
