namespace Suite.Module.SlopeExperiment.Models
{
    /// <summary>
    /// One stored calculation of a sensor's slopes, as the overview lists it.
    /// </summary>
    public class SlopeOverviewModel
    {
        public long SlopeId { get; set; }

        public long CalculationId { get; set; }

        public string Comment { get; set; }
    }
}
