/*
 * Defines the context that callers read through Holder: a Mode plus an experiment path and
 * connection string.
 */
namespace Suite.ApplicationContext
{
    public enum Mode
    {
        New,
        Loaded,
        Started,
        Field,
        Lite,
        Multi
    }

    public interface IApplicationContext
    {
        Mode Mode { get; }

        string ExperimentPath { get; }
        string ExperimentConnectionString { get; }
    }
}
