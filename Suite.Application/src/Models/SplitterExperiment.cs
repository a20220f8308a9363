namespace Suite.Application.Models
{
    public class SplitterExperiment
    {
        public int Id { get; set; }

        public int MasterExperimentId { get; set; }
        
        public string Name { get; set; }
        
        public string ExpType { get; set; }
    }
}
