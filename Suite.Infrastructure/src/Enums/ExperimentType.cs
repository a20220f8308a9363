/*
 * Experiment kinds; None comes last, so the zero default is Profiling.
 */
namespace Suite.Infrastructure.Enums
{
    public enum ExperimentType
    {
        Profiling,
        Photo,
        Logger,
        Rate,
        Stox,
        None
    }
}
