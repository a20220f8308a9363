/*
 * Keeps the list of chambers for a rate experiment and shares it with the app through a
 * RateExperimentConfiguration that the constructor registers. Setting ChambersCount adds numbered
 * chambers or removes them from the end. Once the experiment has started, removal asks for
 * confirmation and also deletes the chambers' stored data. LoadConfiguration replaces the list
 * with the stored chambers, and StartExperiment creates and starts the experiment.
 */
namespace Suite.Module.ExperimentSettings.Models
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Threading;

    using Suite.Infrastructure.Enums;
    using Suite.Infrastructure.Interfaces;
    using Suite.Infrastructure.Services;
    using Suite.Module.Instruments.ViewModels;
    using Suite.ServiceAgent;

    using log4net;
    using System.Reflection;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Data;
    using Suite.Module.ExperimentSettings.Services;
    using Suite.Module.Instruments.Models;
    using Suite.Module.Instruments.Services;

    public class RateExperimentSettingsModel : IRateExperimentSettingsModel
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IAppInfrastructure _appInfrastructure;
        private readonly IInfrastructureService _infrastructureService;
        private readonly IExperimentSettingsService _service;

        protected RateExperimentConfiguration Configuration { get; set; }

        private int _chambersCount;

        /// <summary>
        /// The setter calls UpdateChambers even when the value is unchanged, so every assignment
        /// also updates the experiment.
        /// </summary>
        public int ChambersCount 
        {
            get
            {
                return _chambersCount;
            }
            set
            {
                _chambersCount = value;
                UpdateChambers();
            }
        }

        public RadObservableCollection<ChamberSettings> Chambers { get; set; }

        public InstrumentsViewModel InstrumentsModule { get; set; }
        
        public RateExperimentSettingsModel(
            IAppInfrastructure appInfrastructure,
            IInfrastructureService infrastructureService,
            IExperimentSettingsService service)
        {
            _appInfrastructure = appInfrastructure;
            _infrastructureService = infrastructureService;
            _service = service;

            Configuration = new RateExperimentConfiguration(_appInfrastructure);

            Chambers = new RadObservableCollection<ChamberSettings>();

            // A new experiment starts with chamber 1; in other modes the list stays empty until
            // LoadConfiguration.
            if (_appInfrastructure.AppMode == AppMode.New)
            {
                Chambers.Add(new ChamberSettings(1));
                ChambersCount = Chambers.Count;
            }

            Configuration.Chambers = Chambers;

            _appInfrastructure.ExperimentConfiguration = Configuration;

        }

        /// <summary>
        /// Remembers the target count between asking for confirmation and the dialog's callback.
        /// </summary>
        private int _chamberCountForDeletion;

        public event EventHandler SettingsLoaded;

        public void LoadConfiguration()
        {
            var chambers = _service.LoadExperimentConfiguration(_appInfrastructure.ExperimentSettings.ExperimentId);

            // This is a new collection object. Configuration is pointed at it, while anything
            // still holding the old collection keeps the old list.
            Chambers = new RadObservableCollection<ChamberSettings>(chambers);
            Configuration.Chambers = Chambers;
            // Equal to the list's size, so UpdateChambers adds or removes nothing here and only
            // updates the experiment.
            ChambersCount = Chambers.Count;
            
            // Raised with null event arguments.
            SettingsLoaded?.Invoke(this, null);
        }

        public void StartExperiment()
        {
            // The mode is switched first, so any later chamber reduction asks for confirmation.
            // InstrumentsModule must be set before this runs.
            _appInfrastructure.AppMode = AppMode.Started;
            
            _infrastructureService.CreateExperiment(_appInfrastructure.ExperimentSettings);

            InstrumentsModule.Save();

            _appInfrastructure.Messenger.Send(new Infrastructure.Messages.MsgStartExperiment());

            _appInfrastructure.StartExperiment();
        }

        private void UpdateChambers()
        {
            if (ChambersCount < Chambers.Count)
            {
                _chamberCountForDeletion = ChambersCount;
                // Once started, removal waits for the dialog. Until it closes, ChambersCount
                // already holds the new value while Chambers still has the old chambers.
                if (_appInfrastructure.AppMode == AppMode.Started)
                {
                    RadWindow.Confirm(new DialogParameters
                    {
                        Content = "This will delete chamber(s) and the measured data\n\nProceed?",
                        Header = "Delete of chamber(s)",
                        Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive),
                        Closed = OnChamberDeleteConfirmed
                    });
                }
                else
                {
                    // Removes from the end: going from 5 chambers to 3 drops indices 4 and 3,
                    // which are chambers 5 and 4.
                    for (int i = Chambers.Count - 1; i >= (_chamberCountForDeletion); i--)
                    {
                        Chambers.RemoveAt(i);
                    }
                }
            }
            else if(ChambersCount > Chambers.Count)
            {
                // Numbering continues from the current size, so growing from 2 to 4 adds chambers
                // 3 and 4.
                for (int i = Chambers.Count; i < ChambersCount; i++)
                {
                    Chambers.Add(new ChamberSettings(i + 1));
                }
            }

            // Runs on every path, including while the deletion dialog is still open.
            _appInfrastructure.UpdateExperiment();
        }

        private void OnChamberDeleteConfirmed(object sender, WindowClosedEventArgs eventArg)
        {
            if (eventArg.DialogResult == true)
            {
                // Only a confirmed dialog deletes. Each chamber is marked, removed from storage,
                // then removed from the list.
                for (int i = Chambers.Count - 1; i >= _chamberCountForDeletion; i--)
                {
                    Chambers[i].IsMainChamberDeleted = true;
                    _service.DeleteChambers(Chambers[i]);
                    Chambers.RemoveAt(i);
                }
                // Setting the count again runs UpdateChambers, which now finds the sizes equal and
                // only updates the experiment.
                ChambersCount = _chamberCountForDeletion;
            }
        }
    }
}
