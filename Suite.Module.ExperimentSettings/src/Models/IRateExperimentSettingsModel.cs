/*
 * Contract for the rate settings model: it holds chambers, their count and the instruments view
 * model, loads a stored configuration, raises SettingsLoaded and starts the experiment.
 */
using System;
using Suite.Module.Instruments.ViewModels;
using Telerik.Windows.Data;

namespace Suite.Module.ExperimentSettings.Models
{
    public interface IRateExperimentSettingsModel
    {
        void StartExperiment();
        int ChambersCount { get; set; }
        RadObservableCollection<ChamberSettings> Chambers { get; set; }
        InstrumentsViewModel InstrumentsModule { get; set; }

        void LoadConfiguration();
        
        event EventHandler SettingsLoaded; 
    }
}
