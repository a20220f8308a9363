/*
 * The view model for the experiment settings screen. It resolves the instruments view and the
 * motor scan view, exposes commands to start an experiment and to manage LAN devices, and switches
 * between an info panel and the experiment controls. StartExperiment runs a fixed chain of steps:
 * choose an unlocked database path, check motor axes, take the semaphore, create the database,
 * drop disabled motors, switch to Started mode, create the experiment through the service, save
 * instrument and motor settings, broadcast the start, and update the status bar. Both commands are
 * only enabled while the application is in New mode.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using Suite.Device;
using Suite.Device.Enums;
using Suite.Infrastructure;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.Messages;
using Suite.Infrastructure.ViewModels;
using Suite.Module.Calibration.Models;
using Suite.Module.Instruments.Views;
using Suite.Module.Instruments.ViewModels;
using Suite.Module.Motors.ViewModels;
using Suite.Utilities;
using Suite.Utilities.ViewModel;
using Telerik.Windows.Controls;
using Suite.Infrastructure.Services;
using Suite.Module.Motors.Views;
using Suite.Module.Common.Views;
using Suite.Module.Camera.Views;
using MainView = Suite.Module.Instruments.Views.MainView;

namespace Suite.Module.Common.ViewModels
{
    public class ExperimentSettingsViewModel:Suite.Infrastructure.ViewModels.ViewModelBase
    {
        #region Fields
        private readonly IAppInfrastructure _appInfrastructure;
        /// <summary>
        /// The DataContext of this view is cast to InstrumentsViewModel when settings are saved and
        /// when connected instruments are counted, so it has to carry that type.
        /// </summary>
        private MainView _instrumentsModule;
        /// <summary>
        /// The DataContext of this view is cast to MotorsViewModel when settings are saved on
        /// start.
        /// </summary>
        private ScanView _motorsModule;
        private readonly IInfrastructureService _service;
        /// <summary>
        /// The constructor sets this and ExperimentControlsVisibility as opposites, so exactly one
        /// of the two panels is visible.
        /// </summary>
        private Visibility _newExperimentInfoVisibility;
        private Visibility _experimentControlsVisibility;
        #endregion

        #region Properties
        public MainView InstrumentsModule
        {
            get { return _instrumentsModule; }
            set
            {
                _instrumentsModule = value;
                OnPropertyChanged(() => InstrumentsModule); 
            }
        }

        public ScanView MotorsModule
        {
            get { return _motorsModule;}
            set
            {
                _motorsModule = value; 
                OnPropertyChanged(()=>MotorsModule);
            }
        }

        public Visibility NewExperimentInfoVisibility
        {
            get { return _newExperimentInfoVisibility; }
            set
            {
                _newExperimentInfoVisibility = value;
                OnPropertyChanged(()=>NewExperimentInfoVisibility);
            }
        }

        public Visibility ExperimentControlsVisibility
        {
            get { return _experimentControlsVisibility; }
            set
            {
                _experimentControlsVisibility = value;
                OnPropertyChanged(()=>ExperimentControlsVisibility);
            }
        }

        #endregion

        #region Commands
        /// <summary>
        /// Enabled only in New mode, through CanStartManageLANDevices.
        /// </summary>
        public ICommand ManageLANDevicesCommand { get; set;}
        public ICommand StartExperimentCommand { get; set; } 
        #endregion

        public ExperimentSettingsViewModel(IAppInfrastructure appInfrastructure, IInfrastructureService service)
        {
            _appInfrastructure = appInfrastructure;
            _service = service;
            // Both views are resolved against the application context and cast directly to their
            // concrete view types.
            var instrumentsModule = (MainView)DependencyResolver.Instance.Get<MainView>(_appInfrastructure.AppContext);
            var motorsModule= (ScanView)DependencyResolver.Instance.Get<ScanView>(_appInfrastructure.AppContext);
            InstrumentsModule = instrumentsModule;
            MotorsModule = motorsModule;
            // RelayCommand takes its can-execute predicate from CanStartExperiment, so the start
            // button follows app mode, scanning and instrument connection state.
            StartExperimentCommand = new RelayCommand(param => { StartExperiment();}, CanStartExperiment);
            ManageLANDevicesCommand=new RelayCommand(param => {ManageLANDevicesClick();}, CanStartManageLANDevices);
            // A taken semaphore while still in New mode shows only the info panel and starts no
            // scan. Every other case shows the controls.
            if (_appInfrastructure.HasSemaphoreBeenTaken && _appInfrastructure.AppMode == AppMode.New) 
            {
                NewExperimentInfoVisibility = Visibility.Visible;
                ExperimentControlsVisibility = Visibility.Collapsed;
            }
            else
            {
                NewExperimentInfoVisibility = Visibility.Collapsed;
                ExperimentControlsVisibility = Visibility.Visible;
                if(_appInfrastructure.AppMode==AppMode.New)
                {
                    // Devices are scanned only while no experiment has started yet.
                    _appInfrastructure.DeviceManager.ScanAllDevices();
                }
            }
        }
        /// <summary>
        /// Runs each start step in order and stops at the first check that fails. Returns taken
        /// before the semaphore step leave no database and no mode change behind.
        /// </summary>
        private void StartExperiment()
        {
            SaveFileDialog sfdDialog = null;

            var isCorrect = false;
            // Reopens the save dialog until the chosen path has no locked lock file. A cancel
            // leaves the loop through the return below.
            while (!isCorrect)
            {
                sfdDialog = ExperimentHelper.SaveDatabaseFileDialog(_appInfrastructure.ExperimentSettings.Type.ToString(), _appInfrastructure.ExperimentSettings.Type.ToString(), true);
                // The dialog result is read from the static ExperimentHelper.SaveDatabaseResult
                // rather than from the returned dialog.
                if (!ExperimentHelper.SaveDatabaseResult)
                {
                    return;
                }
                // Runs once for every path the user confirms, including paths that are then
                // rejected as locked.
                SteadyClock.Instance.Sync();
                if (!ExperimentHelper.IsLockFileLocked(sfdDialog.FileName))
                {
                    isCorrect = true;
                }
                else
                {
                    // The alert is owned by the active window. If no window is active, the owner
                    // is null.
                    RadWindow.Alert(new DialogParameters()
                    {   Content = "The experiment is in use. Choose another filepath or close the experiment.",
                        Header  = "File is in use",
                        Owner   = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive)
                    });
                }
            }
            // The timings printed after each step only measure the step. They do not change the
            // flow, and every Restart begins the next interval.
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            var experimentType = _appInfrastructure.ExperimentSettings.Type;
            // Each of the X, Y and Z axes may have at most one motor. The check runs before the
            // semaphore is taken and the database is created, so a rejected setup holds nothing
            // and leaves no experiment file behind.
            if (_appInfrastructure.DeviceManager.MotorDevices.Count(i => i.Axis == MotorAxis.X) > 1
                || _appInfrastructure.DeviceManager.MotorDevices.Count(i => i.Axis == MotorAxis.Y) > 1
                || _appInfrastructure.DeviceManager.MotorDevices.Count(i => i.Axis == MotorAxis.Z) > 1)
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Content = "It is not possible to have more than one motor pr axis.",
                    Header = "Motors",
                    Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive)
                });
                return;
            }
            stopWatch.Stop();
            Console.WriteLine(stopWatch.ElapsedMilliseconds);
            stopWatch.Restart();
            // With no semaphore held, this instance takes it. If one is already held, a Logger
            // experiment goes on without taking it, and any other type shows the alert and returns
            // before a database is created.
            if (!_appInfrastructure.IsSemaphoreTaken())
                _appInfrastructure.TakeSemaphore();
            else if (_appInfrastructure.ExperimentSettings.Type!= ExperimentType.Logger)
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Content = "An application is already running.\nOnly one application can run at a time",
                    Header = "Only one application can run at a time",
                    Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive)
                });
                return;
            }
            stopWatch.Stop();
            Console.WriteLine(stopWatch.ElapsedMilliseconds);
            stopWatch.Restart();

            // The database file is created at the path confirmed in the dialog loop.
            _appInfrastructure.CreateExperimentDatabase(sfdDialog.FileName);
            stopWatch.Stop();
            Console.WriteLine(stopWatch.ElapsedMilliseconds);
            stopWatch.Restart();
            // Motors whose axis is Disabled are removed. One list is assigned to both
            // MotorsHelper.Motors and DeviceManager.MotorDevices, so they share it. Example:
            // motors on X, Disabled and Y leave a two-item list holding X and Y.
            var mtrs = _appInfrastructure.DeviceManager.MotorsHelper.Motors.Where(motor => motor.Axis != MotorAxis.Disabled).ToList();
            _appInfrastructure.DeviceManager.MotorDevices = _appInfrastructure.DeviceManager.MotorsHelper.Motors = mtrs;
            stopWatch.Stop();
            Console.WriteLine(stopWatch.ElapsedMilliseconds);
            stopWatch.Restart();
            // From this point CanStartExperiment and CanStartManageLANDevices return false, so
            // neither command can run again during this experiment.
            _appInfrastructure.AppMode = AppMode.Started;

            stopWatch.Stop();
            Console.WriteLine(stopWatch.ElapsedMilliseconds);
            stopWatch.Restart();
            // The experiment is created from the current settings. After this the instrument and
            // motor view models save their settings, and only then is the start broadcast.
            _service.CreateExperiment(_appInfrastructure.ExperimentSettings);
            stopWatch.Stop();
            Console.WriteLine(stopWatch.ElapsedMilliseconds);
            stopWatch.Restart();
            ((InstrumentsViewModel)InstrumentsModule.DataContext).Save();
            stopWatch.Stop();
            Console.WriteLine(stopWatch.ElapsedMilliseconds);
            stopWatch.Restart();
            ((MotorsViewModel)MotorsModule.DataContext).Save();
            stopWatch.Stop();
            Console.WriteLine(stopWatch.ElapsedMilliseconds);
            stopWatch.Restart();
            // Subscribers receive this message after the settings have been saved and before the
            // infrastructure's StartExperiment runs.
            _appInfrastructure.Messenger.Send(new MsgStartExperiment());
            stopWatch.Stop();
            Console.WriteLine(stopWatch.ElapsedMilliseconds);
            stopWatch.Restart();
            _appInfrastructure.StartExperiment();
            stopWatch.Stop();
            Console.WriteLine(stopWatch.ElapsedMilliseconds);
            stopWatch.Restart();
            var showMessage = false;
            // The unit warning applies only to Profiling, Rate and Photo experiments.
            if (_appInfrastructure.ExperimentSettings.Type == ExperimentType.Profiling ||
                _appInfrastructure.ExperimentSettings.Type == ExperimentType.Rate ||
                _appInfrastructure.ExperimentSettings.Type == ExperimentType.Photo)
            {
                foreach (var daqDevice in _appInfrastructure.DeviceManager.ExperimentDaqDevices)
                {
                    foreach (var sensor in daqDevice.Sensors)
                    {
                        if (sensor.Unit != SensorUnit.umolL)
                        {
                            // A sensor not in µmol/L sets the flag unless the experiment is
                            // Profiling and the unit is saturation. Example: a saturation sensor
                            // raises the warning in a Rate experiment but not in a Profiling one,
                            // and a µmol/L sensor raises it in neither.
                            if (_appInfrastructure.ExperimentSettings.Type != ExperimentType.Profiling || sensor.Unit != SensorUnit.saturation)
                            {
                                showMessage = true;
                            }
                        }
                    }
                }
                // At most one alert is shown, however many sensors set the flag.
                if (showMessage)
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = "The possibility for data analysis is limited\nfor sensors that do not use µmol/L as unit.",
                        Header = " ",
                        Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive)
                    });
                }
            }
            
            stopWatch.Stop();
            Console.WriteLine(stopWatch.ElapsedMilliseconds);
            stopWatch.Restart();
            _appInfrastructure.UpdateApplicationTitle();

            stopWatch.Stop();
            Console.WriteLine(stopWatch.ElapsedMilliseconds);
            stopWatch.Restart();
            //create battery percentage statusbar items if any exist
            foreach (var daqDevice in _appInfrastructure.DeviceManager.ExperimentDaqDevices)
            {
                // Each MiniDataLogger among the experiment DAQ devices gets its own battery status
                // item. Other device types get none.
                if (daqDevice.Device.DeviceType == DeviceType.MiniDataLogger) 
                {
                    MsgAddStatusBarItem msg = new MsgAddStatusBarItem();
                    msg.BatteryStatusDevice = daqDevice.Device;
                    msg.Type = StatusBarType.BatteryStatus;
                    _appInfrastructure.Messenger.Send(msg);
                }
            }
            stopWatch.Stop();
            Console.WriteLine(stopWatch.ElapsedMilliseconds);


        }
        /// <summary>
        /// Opens the LAN connection window as a modal dialog owned by the active window. If its
        /// DataContext is not an AddConnectionViewModel, nothing is shown. The view model's
        /// CloseWindow event closes the dialog.
        /// </summary>
        private void ManageLANDevicesClick()
        {
            AddConnectionview addConnectionview = new AddConnectionview();
            AddConnectionViewModel context = addConnectionview.DataContext as AddConnectionViewModel;
            if (context != null)
            {
                context.CloseWindow += (d, e) => { addConnectionview.Close(); };
                addConnectionview.Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive);
                addConnectionview.ShowDialog();
            }
        }
        /// <summary>
        /// Returns true only in New mode with no device scan running, at least one device found,
        /// and at least one connected instrument. Example: two devices found but no connected
        /// instrument gives false.
        /// </summary>
        private bool CanStartExperiment(object o)
        {
            if (_appInfrastructure.AppMode != AppMode.New || _appInfrastructure.DeviceManager.IsScanning)
            {
                return false;
            }
            if(_appInfrastructure.DeviceManager.DevicesFound() >0)
            {
                var instrumentsViewModel=(InstrumentsViewModel) InstrumentsModule.DataContext;
                // A missing view model or a null Instruments list falls through to false.
                if (instrumentsViewModel?.Instruments != null)
                    return instrumentsViewModel.Instruments.Any(instrument => instrument.IsConnected);
            }
            return false;
        }

        /// <summary>
        /// Returns true only in New mode. After StartExperiment switches the mode to Started, LAN
        /// devices can no longer be managed from here.
        /// </summary>
        private bool CanStartManageLANDevices(object o)
        {
            if (_appInfrastructure.AppMode == AppMode.New)
            {
                return true;
            }
            return false;
        }
    }
}
