namespace Suite.Infrastructure.Interfaces
{
    /// <summary>
    /// The configuration of the current experiment, set by the experiment's own settings module.
    /// </summary>
    public interface IExperimentConfiguration
    {
    }
}
