/*
 * Groups the settings, measurement and overview models into one experiment model, each part
 * replaceable through its setter.
 */
namespace Suite.Module.SlopeExperiment.Models
{
    public interface ISlopeExperimentModel
    {
        ISettingsModel Settings { get; set; }

        IMeasureModel Measure { get; set; }

        IOverviewModel Overview { get; set; }
    }
}
