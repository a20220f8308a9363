/*
 * Drives the rate experiment settings screen. It passes the model's chambers and chamber count to
 * bindings and decides from the app mode whether settings can be edited. On construction it either
 * loads a saved configuration (Loaded mode) or scans for DAQ devices. Starting asks for a database
 * path until its lock file is free, takes the single-run semaphore, creates the database, and
 * hands the instruments view model to the model before telling it to start. Afterwards it warns
 * about sensors that do not use µmol/L and posts battery status items for mini data loggers.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using Suite.Infrastructure;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.Messages;
using Suite.Infrastructure.ViewModels;
using Suite.Module.Common.ViewModels;
using Suite.Module.Common.Views;
using Suite.Module.ExperimentSettings.Models;
using Suite.Module.ExperimentSettings.Services;
using Suite.Module.Instruments.ViewModels;
using Suite.Module.Instruments.Views;
using Suite.Utilities;
using Suite.Utilities.ViewModel;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;

namespace Suite.Module.ExperimentSettings.ViewModels
{
    public class RateExperimentSettingsViewModel : Suite.Infrastructure.ViewModels.ViewModelBase
    {
        private readonly IAppInfrastructure _appInfrastructure;
        private readonly IRateExperimentSettingsModel _model;
        private MainView _instrumentsModule;

        /// <summary>
        /// The constructor casts this view's DataContext to InstrumentsViewModel and gives it to
        /// the model, so the view must be set before that cast.
        /// </summary>
        public MainView InstrumentsModule
        {
            get
            {
                return this._instrumentsModule;
            }
            set
            {
                this._instrumentsModule = value;
                OnPropertyChanged(() => InstrumentsModule);
            }
        }

        /// <summary>
        /// Pass-through to the model: nothing is stored here, so the view binds to the model's own
        /// collection.
        /// </summary>
        public RadObservableCollection<ChamberSettings> Chambers
        {
            get { return _model.Chambers; }
            set { _model.Chambers = value; OnPropertyChanged(() => Chambers); }
        }

        public int ChambersCount
        {
            get { return _model.ChambersCount; }
            set { _model.ChambersCount = value; OnPropertyChanged(() => ChambersCount); }
        }

        /// <summary>
        /// Settings are editable only while the app is in New mode; in every other mode they are
        /// read-only.
        /// </summary>
        public bool CanEditSettings
        {
            get { return _appInfrastructure.AppMode == AppMode.New; }
        }

        public bool IsReadonlySettings
        {
            get { return !CanEditSettings; }
        }

        /// <summary>
        /// True only in Loaded mode, whereas IsReadonlySettings is true in any mode other than New.
        /// </summary>
        public bool IsReadonly
        {
            get { return _appInfrastructure.AppMode == AppMode.Loaded; }
        }

        public ICommand StartExperimentCommand { get; set; }

        public ICommand ManageLANDevicesCommand { get; set; }

        public RateExperimentSettingsViewModel(IAppInfrastructure appInfrastructure, IRateExperimentSettingsModel model)
        {
            _appInfrastructure = appInfrastructure;
            _model = model;
            
            // Resolved first because the last step of this constructor reads its DataContext.
            InstrumentsModule = DependencyResolver.Instance.Get<MainView>(_appInfrastructure.AppContext);

            StartExperimentCommand = new RelayCommand(
                param => StartExperiment(),
                CanStartExperiment);

            ManageLANDevicesCommand = new RelayCommand(
                param => ManageLANDevicesClick(), 
                CanStartManageLANDevices);

            if (_appInfrastructure.AppMode == AppMode.Loaded)
            {
                // The handler is attached before LoadConfiguration runs, so a SettingsLoaded
                // raised during the load still makes bindings re-read Chambers and ChambersCount.
                _model.SettingsLoaded += (e, o) =>
                {
                    OnPropertyChanged(() => Chambers);
                    OnPropertyChanged(() => ChambersCount); 
                };
                _model.LoadConfiguration();
            }
            else
            {
                // New experiments need device discovery, and CanStartExperiment returns false
                // while DeviceManager.IsScanning is true.
                _appInfrastructure.DeviceManager.ScanDaqDevices();
            }

            _model.InstrumentsModule = (InstrumentsViewModel)InstrumentsModule.DataContext;
        }

        private void ManageLANDevicesClick()
        {
            var addConnectionView = new AddConnectionview();
            var dataContext = addConnectionView.DataContext as AddConnectionViewModel;

            // The dialog opens only when the view's DataContext is an AddConnectionViewModel, and
            // that view model's CloseWindow event closes it.
            if (dataContext != null)
            {
                dataContext.CloseWindow += (e, o) => addConnectionView.Close();

                // Owner is the single active window, or null when no window is active.
                addConnectionView.Owner = System.Windows.Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive);
                addConnectionView.IsTopmost = true;
                addConnectionView.ShowDialog();
            }
        }

        /// <summary>
        /// LAN device management is offered only for a new experiment.
        /// </summary>
        private bool CanStartManageLANDevices(object o)
        {
            if (_appInfrastructure.AppMode == AppMode.New)
                return true;

            return false;
        }

        private void StartExperiment()
        {
            SaveFileDialog saveFileDialog = null;

            bool fileLocked = false;

            // The save dialog repeats until the chosen path's lock file is not locked; the flag
            // becomes true only once such a path is picked.
            while (!fileLocked)
            {
                saveFileDialog = ExperimentHelper.SaveDatabaseFileDialog(_appInfrastructure.ExperimentSettings.Type.ToString(),
                    _appInfrastructure.ExperimentSettings.Type.ToString(), true);

                // Cancelling the dialog ends the start before the semaphore is taken or any
                // database is created.
                if (!ExperimentHelper.SaveDatabaseResult)
                {
                    return;
                }

                if (ExperimentHelper.IsLockFileLocked(saveFileDialog.FileName))
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = "The experiment is in use. Choose another filepath or close the experiment.",
                        Header = "File is in use",
                        Owner = System.Windows.Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive)
                    });
                }
                else
                {
                    fileLocked = true;
                }
            }

            // Only one run may hold the semaphore. If it is already taken, the user is told and
            // the start stops before a database is created.
            if (!_appInfrastructure.IsSemaphoreTaken())
            {
                _appInfrastructure.TakeSemaphore();
            }
            else
            {
                RadWindow.Alert(new DialogParameters
                {
                    Content = "An application is already running.\nOnly one application can run at a time",
                    Header = "Only one application can run at a time",
                    Owner = System.Windows.Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive)
                });

                return;
            }

            // Created only after the path is known to be free and the semaphore is held.
            _appInfrastructure.CreateExperimentDatabase(saveFileDialog.FileName);

            // Handed over again right before starting, so the model works with the instruments
            // view's current DataContext.
            _model.InstrumentsModule = (InstrumentsViewModel)InstrumentsModule.DataContext;

            _model.StartExperiment();

            // Raised so that bindings re-read the edit state after the start.
            OnPropertyChanged(() => CanEditSettings);
            OnPropertyChanged(() => IsReadonlySettings);

            bool multiChamber = false;
            if (_appInfrastructure.ExperimentSettings.Type == ExperimentType.Rate
            || _appInfrastructure.ExperimentSettings.Type == ExperimentType.Rate
            || _appInfrastructure.ExperimentSettings.Type == ExperimentType.Rate)
            {
                foreach (var daqDevice in _appInfrastructure.DeviceManager.ExperimentDaqDevices)
                {
                    foreach (var sensor in daqDevice.Sensors)
                    {
                        // Any sensor whose unit is not umolL sets the flag, and the flag leads to
                        // a single warning, not one per sensor.
                        if (sensor.Unit != Device.Enums.SensorUnit.umolL)
                        {
                            multiChamber = true;
                        }
                    }
                }

                if (multiChamber)
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = "The possibility for data analysis is limited\nfor sensors that do not use µmol/L as unit.",
                        Header = " ",
                        Owner = System.Windows.Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive)
                    });
                }
            }

            // Each mini data logger gets a battery status item in the status bar through the
            // messenger; other device types get none.
            foreach (AppDaqDevice appDaqDevice in _appInfrastructure.DeviceManager.ExperimentDaqDevices)
            {
                if (appDaqDevice.Device.DeviceType == Device.Enums.DeviceType.MiniDataLogger)
                {
                    var batteryMessage = new MsgAddStatusBarItem
                    {
                        BatteryStatusDevice = appDaqDevice.Device,
                        Type = StatusBarType.BatteryStatus
                    };
                    _appInfrastructure.Messenger.Send(batteryMessage);
                }
            }
        }

        private bool CanStartExperiment(object o)
        {
            // Starting is blocked outside New mode and while a device scan is running.
            if (_appInfrastructure.AppMode != AppMode.New
            || _appInfrastructure.DeviceManager.IsScanning)
                return false;

            // Starting also needs a non-null instruments list with at least one connected
            // instrument. For example, two devices and three chambers with no connected instrument
            // still give false.
            if (_appInfrastructure.DeviceManager.DevicesFound() > 0 && ChambersCount > 0 // We need at least 1 device and 1 chamber
            && _model.InstrumentsModule?.Instruments != null)
            {
                return (_model.InstrumentsModule.Instruments.Any(instrument => instrument.IsConnected));
            }
            return false;
        }
    }
}
