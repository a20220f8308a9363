namespace Suite.Application.Models
{
    public class SplitterMasterExperiment
    {
        public int Id { get; set; }
        
        public string Name { get; set; }
    }
}
