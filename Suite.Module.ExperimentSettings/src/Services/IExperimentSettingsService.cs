/*
 * Loads the chamber settings for an experiment id and deletes a stored chamber by its settings'
 * Id.
 */
namespace Suite.Module.ExperimentSettings.Services
{
    using System.Collections.Generic;
    using Suite.Module.ExperimentSettings.Models;

    public interface IExperimentSettingsService
    {
        IList<ChamberSettings> LoadExperimentConfiguration(long experimentId);
        void DeleteChambers(ChamberSettings chamberSetting);
    }
}
