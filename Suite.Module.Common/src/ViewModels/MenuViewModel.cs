/*
 * Backs the main menu and the status bar. Each menu command is a RelayCommand that pairs an action
 * with a can-execute check, and most actions open a modal dialog owned by whichever window is
 * active. The experiment-file actions (calibration import, save-as, import from an instrument or a
 * directory, new and open) read the experiment type and app mode from the injected infrastructure,
 * and the current database path from SuiteConnection. The constructor subscribes to messenger
 * messages for deleting camera images, opening the image exporter and adding status bar items;
 * static flags guard the first three, so only the first instance created in a process receives
 * them. A ten-second dispatcher timer rewrites the battery text of status bar items added by
 * message, and bug reports upload on a background worker whose result is shown through the
 * dispatcher captured at construction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Ninject;
using log4net;
using Microsoft.Win32;
using Suite.Device;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Foundation;
using Suite.Infrastructure;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.Messages;
using Suite.Infrastructure.ViewModels;
using Suite.Module.Calibration.Helpers;
using Suite.Module.Calibration.Views;
using Suite.Module.Calibration.ViewModels;
using Suite.Module.Camera.Services;
using Suite.Module.Camera.ViewModels;
using Suite.Module.Camera.Views;
using Suite.Module.Common.Views;
using Suite.Utilities;
using Suite.Utilities.ViewModel;
using Suite.ServiceAgent;
using Suite.ApplicationContext;
using Telerik.Windows.Controls;

namespace Suite.Module.Common.ViewModels
{
    public class MenuViewModel : Suite.Infrastructure.ViewModels.ViewModelBase
    {
        /// <summary>
        /// These flags are static, so they are shared by every instance. Once the first instance
        /// sets one, later instances skip that registration, and the handler stays bound to the
        /// first instance for the life of the process.
        /// </summary>
        private static bool _deleteCameraImagesMessageRegistered = false;
        private static bool _deleteCameraImagesAttachedToSubExperimentMessageRegistered = false;
        private static bool _openCameraImageExporterMessageRegistered = false;

        /// <summary>
        /// Holds only the exporter window opened by an MsgLoadCameraImageExporter message, so the
        /// next such message can close it before opening a new one. Exporters opened from the menu
        /// command are not stored here.
        /// </summary>
        private CameraImageExportView _cameraImageExportView;
        private StatusBar _statusBar;
        private readonly IAppInfrastructure _appInfrastructure;
        private readonly ICameraImageService _cameraImageService;
        private string _downloadFromDeviceHeader;
        /// <summary>
        /// This is the dispatcher of the thread that ran the constructor. The bug-report completion
        /// handler uses it to post its alert back to that thread.
        /// </summary>
        private readonly Dispatcher _mainDispatcher;
        private Visibility _importCalibrationVisibility;
        /// <summary>
        /// Root folder under the machine-wide application data folder. The manual paths below are
        /// combined onto it, for example the Manuals\Sensors subfolder for sensor manuals.
        /// </summary>
        private readonly string _applicationDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Cyveto\SensorTrace Suite";
        /// <summary>
        /// Read once in the constructor from the device manager, so it holds the devices present at
        /// construction time.
        /// </summary>
        private IEnumerable<IDAQDevice> _instruments;
        private Visibility _saveAsVisibility = Visibility.Collapsed;
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Commands
        public ICommand AboutProgramCommand { get; set; }
        public ICommand ReportBugCommand { get; set; }
        public ICommand RegisterLicenseCommand { get; set; }
        public ICommand CloseCommand { get; set; }
        public ICommand NewCommand { get; set; }
        public ICommand OpenCommand { get; set; }
        public ICommand OpenCameraViewerCommand { get; set; }
        public ICommand OpenCameraSettingsCommand { get; set; }
        public ICommand OpenCameraImageExporterCommand { get; set; }
        public ICommand OpenSTOXCalculatorCommand { get; set; }
        public ICommand OpenO2CalculatorCommand { get; set; }
        public ICommand OpenH2CalculatorCommand { get; set; } 
        public ICommand OpenH2SCalculatorCommand { get; set; }
        public ICommand OpenN2OCalculatorCommand { get; set; }
        public ICommand SuiteManualCommand { get; set; }
        public ICommand SensorManualsCommand { get; set; }
        public ICommand InstrumentManualsCommand { get; set; }
        public ICommand DownloadFromDeviceCommand { get; set; }
        public ICommand ImportFromDirectoryCommand { get; set; }
        public ICommand SaveAsCommand { get; set; }
        public ICommand ImportCalibrationCommand { get; set; }
        public ICommand ShowInFolderCommand { get; set; }

        #endregion

        /// <summary>
        /// Ninject calls this constructor with both services. The order matters: the infrastructure
        /// must be stored before the device list, the ConcentrationView resolution and the
        /// messenger registrations use it.
        /// </summary>
        [Inject]
        public MenuViewModel(IAppInfrastructure appInfrastructure, ICameraImageService cameraImageService)
        {
            _appInfrastructure = appInfrastructure;
            _cameraImageService = cameraImageService;
            // A snapshot taken at construction; devices added later do not appear in this field.
            _instruments = _appInfrastructure.DeviceManager.CurrentDevices;

            // The can-execute delegates are re-queried by WPF, so a check that reads app mode or
            // experiment type enables or disables its menu item as those values change.
            AboutProgramCommand = new RelayCommand(param => OpenAboutProgram(), param => CanOpenAboutProgram());
            ReportBugCommand = new RelayCommand(param => SubmitBugReport(), param => CanSubmitBugReport());
            RegisterLicenseCommand = new RelayCommand(param => OpenRegisterLicense(), param => CanOpenRegisterLicense());

            CloseCommand = new RelayCommand(param => CloseApplication(), param => CanCloseApplication());
            NewCommand = new RelayCommand(param => StartNewExperiment(), param => CanStartNewExperiment());
            OpenCommand = new RelayCommand(param => OpenExperiment(), param => CanOpenExperiment());

            OpenCameraViewerCommand = new RelayCommand(param => OpenCameraViewer(), param => CanOpenCameraViewer());
            OpenCameraSettingsCommand = new RelayCommand(param => OpenCameraSettings(), param => CanOpenCameraSettings());
            OpenCameraImageExporterCommand = new RelayCommand(param => OpenCameraImageExporter(), param => CanOpenCameraImageExporter());

            OpenO2CalculatorCommand = new RelayCommand(param => OpenCalulator(CalculatorType.O2), param => CanOpenCalculator());
            OpenH2CalculatorCommand = new RelayCommand(param => OpenCalulator(CalculatorType.H2), param => CanOpenCalculator());
            OpenH2SCalculatorCommand = new RelayCommand(param => OpenCalulator(CalculatorType.H2S), param => CanOpenCalculator());
            OpenN2OCalculatorCommand = new RelayCommand(param => OpenCalulator(CalculatorType.N2O), param => CanOpenCalculator());

            SuiteManualCommand = new RelayCommand(param => OpenSuiteManual(), param => CanOpenSuiteManual());
            SensorManualsCommand = new RelayCommand(param => OpenSensorManuals(), param => CanOpenSensorManuals());
            InstrumentManualsCommand = new RelayCommand(param => OpenInstrumentManuals(), param => CanOpenInstrumentManuals());

            DownloadFromDeviceCommand = new RelayCommand(param => ImportFromDevice(), param => CanImportFromDevice());
            // This command is always enabled, so ImportFromDirectory's own mode and semaphore
            // checks are the only thing that stop it.
            ImportFromDirectoryCommand = new RelayCommand(param => ImportFromDirectory(), param => true);
            SaveAsCommand = new RelayCommand(param => SaveAs(), param => CanSaveAs());
            ImportCalibrationCommand = new RelayCommand(param => ImportCalibration(), param => CanImportCalibration());
            ShowInFolderCommand = new RelayCommand(param => ShowInFolder(), param => CanShowInFolder());

            // Resolved once and shared by every calculator window that OpenCalulator opens, so its
            // view model keeps its state between openings.
            ConcentrationView = DependencyResolver.Instance.Get<ConcentrationView>(_appInfrastructure.AppContext);
            
            // Only the first MenuViewModel in the process registers for image deletion; see the
            // static flags.
            if (!_deleteCameraImagesMessageRegistered)
            {
                _deleteCameraImagesMessageRegistered = true;
                _appInfrastructure.Messenger.Register<MsgDeleteCameraImages>(this, DeleteCameraImages);
            }

            if (!_deleteCameraImagesAttachedToSubExperimentMessageRegistered)
            {
                _deleteCameraImagesAttachedToSubExperimentMessageRegistered = true;
                _appInfrastructure.Messenger.Register<MsgDeleteCameraImagesAttachedToSubExperimentcs>(this, DeleteCameraImagesAttachedToSubExperiment);
            }

            if (!_openCameraImageExporterMessageRegistered)
            {
                _openCameraImageExporterMessageRegistered = true;
                _appInfrastructure.Messenger.Register<MsgLoadCameraImageExporter>(this, OpenCameraImageExporter);
            }

            // Unlike the three registrations above, this one is not guarded, so every instance
            // adds its own battery items to its own StatusBar.
            _appInfrastructure.Messenger.Register<MsgAddStatusBarItem>(this, AddStatusBarItem);

            // The timer runs on the current thread's dispatcher for as long as the view model
            // lives. StatusBar must be assigned before the first tick, ten seconds from now,
            // because the tick reads StatusBar.Items.
            DispatcherTimer dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Tick += DispatcherTimerTick;
            dispatcherTimer.Interval = new TimeSpan(0, 0, 10);
            dispatcherTimer.Start();

            // Captured here so that background-thread callbacks can marshal UI work back to the
            // constructing thread.
            _mainDispatcher = Dispatcher.CurrentDispatcher;
        }

        /// <summary>
        /// Recomputed on every read. The camera menu shows only when the named camera DLL sits in
        /// the same folder as the entry assembly.
        /// </summary>
        public Visibility ShowCameraMenuItem
        {
            get
            {
                string path = Assembly.GetEntryAssembly().Location;
                int index = path.LastIndexOf("\\");
                string str1 = path.Substring(0, index);

                if (!File.Exists(str1 + "\\uEyeDotNet.dll"))
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// The view assigns its status bar here. AddStatusBarItem and the timer tick both add to or
        /// read its Items.
        /// </summary>
        public StatusBar StatusBar
        {
            get { return _statusBar; }
            set
            {
                _statusBar = value;
                OnPropertyChanged(() => StatusBar);
            }
        }

        public string DownloadFromDeviceHeader
        {
            get { return _downloadFromDeviceHeader; }
            set
            {
                _downloadFromDeviceHeader = value;
                OnPropertyChanged(() => DownloadFromDeviceHeader);
            }
        }

        /// <summary>
        /// Lets the user pick another experiment file and copies its calibrations into the current
        /// database. It is refused when the file is the open experiment, and also when the file's
        /// database version is older than the latest version.
        /// </summary>
        private void ImportCalibration()
        {
            var experimentType = _appInfrastructure.ExperimentSettings.Type;
            string defaultExtension = "";
            string filter = "";
            // Each case puts the current experiment's own file type first in the filter, so the
            // dialog opens on that type. The default case uses the same list as Logger.
            switch (experimentType)
            {
                case ExperimentType.Logger:
                    defaultExtension = "ulog";
                    filter = "Logger file (*.ulog)|*.ulog|Profiler file (*.upro)|*.upro|Rate file (*.urat)|*.urat|Photo file (*.upho)|*.upho|All SensorTrace Suite types|*.ulog;*.upro;*.urat;*.upho";
                    break;
                case ExperimentType.Profiling:
                    defaultExtension = "upro";
                    filter = "Profiler file (*.upro)|*.upro|Logger file (*.ulog)|*.ulog|Rate file (*.urat)|*.urat|Photo file (*.upho)|*.upho|All SensorTrace Suite types|*.ulog;*.upro;*.urat;*.upho";
                    break;
                case ExperimentType.Rate:
                    defaultExtension = "urat";
                    filter = "Rate file (*.urat)|*.urat|Logger file (*.ulog)|*.ulog|Profiler file (*.upro)|*.upro|Photo file (*.upho)|*.upho|All SensorTrace Suite types|*.ulog;*.upro;*.urat;*.upho";
                    break;
                case ExperimentType.Photo:
                    defaultExtension = "upho";
                    filter = "Photo file (*.upho)|*.upho|Logger file (*.ulog)|*.ulog|Profiler file (*.upro)|*.upro|Rate file (*.urat)|*.urat|All SensorTrace Suite types|*.ulog;*.upro;*.urat;*.upho";
                    break;
                default:
                    defaultExtension = "ulog";
                    filter = "Logger file (*.ulog)|*.ulog|Profiler file (*.upro)|*.upro|Rate file (*.urat)|*.urat|Photo file (*.upho)|*.upho|All SensorTrace Suite types|*.ulog;*.upro;*.urat;*.upho";
                    break;
            }

            var dialog = new OpenFileDialog
            {
                DefaultExt = defaultExtension,
                Filter = filter
            };
            // A null or false result (the user cancelled) skips everything below.
            bool? result = dialog.ShowDialog();

            if (result == true)
            {
                string fileName = dialog.FileName;
                // Selecting the open experiment shows an alert. The following condition is then
                // false, so no import runs.
                if (fileName == SuiteConnection.CurrentDbPath)
                {
                    RadWindow.Alert("Calibrations cannot be imported from current experiment.");
                }

                if (fileName != SuiteConnection.CurrentDbPath)
                {
                    var importFileDbVersion = CalibrationImporter.GetImportFileDbVersion(fileName);
                    // Only the second dot-separated part of the latest version is compared. For
                    // example, if the latest is 1.23.0 and the file reports 21, then 21 < 23 and
                    // the import is refused.
                    var latestDbVersion = DatabaseUpdater.GetFullLatestDbVersion().Split('.')[1];

                    // Both strings are parsed as numbers. A file version equal to or newer than
                    // the latest part passes through to the import.
                    if (double.Parse(importFileDbVersion) < double.Parse(latestDbVersion))
                    {
                        var message =
                            "The calibration(s) you are attempting to import are in an experiment file\n" +
                            "with an older database format than the current uSense Solution database\n" +
                            "and must be updated first.\n\n" +
                            "To update the experiment file open it in uSense Solution.\n";

                        RadWindow.Alert(new DialogParameters()
                        {
                            Header = "Calibration import",
                            Content = message,
                            Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive)
                        });

                        // Stops here so that an out-of-date file is never read by ImportFromFile.
                        return;
                    }

                    // ImportFromFile returns the number of calibrations it imported. The helper is
                    // then refreshed so the new calibrations are visible before the count is
                    // reported.
                    var nImports = CalibrationImporter.ImportFromFile(fileName);

                    _appInfrastructure.CalibrationsHelper.Update();

                    RadWindow.Alert(new DialogParameters()
                    {
                        Header = "Calibration import",
                        Content = new TextBlock() { Text = $"Imported {nImports} calibration(s)" },
                        Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive)
                    });
                }
            }
        }

        /// <summary>
        /// Enabled for the four file-based experiment types, and only once an experiment is loaded
        /// rather than in New mode.
        /// </summary>
        private bool CanImportCalibration()
        {
            return (_appInfrastructure.ExperimentSettings.Type == ExperimentType.Logger
                || _appInfrastructure.ExperimentSettings.Type == ExperimentType.Profiling
                || _appInfrastructure.ExperimentSettings.Type == ExperimentType.Rate
                || _appInfrastructure.ExperimentSettings.Type == ExperimentType.Photo)
                && _appInfrastructure.AppMode != AppMode.New;
        }

        /// <summary>
        /// Selects the experiment file in a folder window. The path comes from Holder's
        /// ExperimentPath, not from SuiteConnection.CurrentDbPath.
        /// </summary>
        private void ShowInFolder()
        {
            var path = Holder.Get().ExperimentPath;
            FolderUtils.OpenFolderAndSelectItem(path);
        }

        private bool CanShowInFolder()
        {
            return _appInfrastructure.AppMode != AppMode.New;
        }

        /// <summary>
        /// Saves a temporary experiment under a user-chosen name by copying the whole database
        /// file, then switching the connection to the copy. The temporary file itself is left where
        /// it was.
        /// </summary>
        private void SaveAs()
        {
            var fromPath = SuiteConnection.CurrentDbPath;
            string path = null;
            var fileFilterName = _appInfrastructure.ExperimentSettings.Type.ToString();
            // The filter's label is the experiment type name, and its pattern is "*" followed by
            // whatever GetExtension returns for that name.
            var dialog = new SaveFileDialog
            {
                InitialDirectory = ApplicationConstants.DocumentsDatabaseFolder,
                Filter = fileFilterName + "|*" + ExperimentHelper.GetExtension(fileFilterName)
            };

            if (dialog.ShowDialog() == true)
            {
                path = dialog.FileName;
            }

            // path stays null when the dialog is cancelled, and then nothing is copied or
            // switched.
            if (path != null)
            {
                // The dialog has already confirmed replacing an existing file.
                File.Copy(fromPath, path, true);
                // The connection string and CurrentDbPath change only after the copy succeeds. If
                // File.Copy throws, the app keeps working against the original file.
                SuiteConnection.ConnectionString = SuiteConnection.CreateExpConnectionString(path);
                SuiteConnection.CurrentDbPath = path;
                _appInfrastructure.UpdateApplicationTitle();
            }


        }

        /// <summary>
        /// Save-as is offered only while the open experiment is a temporary file.
        /// </summary>
        private bool CanSaveAs()
        {
            return _appInfrastructure.IsTempFile;
        }

        /// <summary>
        /// Opens the experiment import window, after two guards. The first refuses when an
        /// experiment file is already open (Started mode). The second refuses while the shared
        /// semaphore is held, which the alert text describes as an experiment running in this or
        /// another instance.
        /// </summary>
        private void ImportFromDevice()
        {
            if (_appInfrastructure.AppMode == AppMode.Started)
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Content = new TextBlock()
                    {
                        Text =
                            "Cannot import experiments from an instrument while an exeriment file is open. Please open a new Suite instance in experiment mode to import",
                        TextWrapping = TextWrapping.Wrap,
                        Width = 400
                    },
                    Header = "Cannot import experiments",
                    Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive)
                });
                return;
            }

            if (_appInfrastructure.IsSemaphoreTaken())
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Content = new TextBlock()
                    {
                        Text = "Cannot import experiments from an instrument while an experiment is running either in this Suite instance or in another Suite instance on this computer.\nPlease stop the running experiment to import",
                        TextWrapping = TextWrapping.Wrap,
                        Width = 400
                    },
                    Header = "Cannot import experiments",
                    Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive)
                });
                return;
            }

            // If the window's DataContext is not an ExperimentImportViewModel, nothing is shown
            // and the method returns silently.
            var window = new ExperimentImportView();

            if (window.DataContext is ExperimentImportViewModel viewModel)
            {
                // Lets the view model close its own window; ShowDialog below then returns.
                viewModel.CloseWindow += (d, e) => window.Close();
                viewModel.ExperimentType = _appInfrastructure.ExperimentSettings.Type;
                window.Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive);
                window.IsTopmost = false;
                // Modal: this call blocks until the import window closes.
                window.ShowDialog();
            }
        }

        /// <summary>
        /// Enabled only in New mode and only for Logger or Profiling experiments. In Started mode
        /// the command is disabled, so the Started guard above is rarely reached through it.
        /// </summary>
        private bool CanImportFromDevice()
        {
            return _appInfrastructure.AppMode == AppMode.New
                && (_appInfrastructure.ExperimentSettings.Type == ExperimentType.Logger
                || _appInfrastructure.ExperimentSettings.Type == ExperimentType.Profiling);
        }

        /// <summary>
        /// Same flow and same guards as ImportFromDevice. Because ImportFromDirectoryCommand is
        /// always enabled, these guards are what stop an import in Started mode or while the
        /// semaphore is taken.
        /// </summary>
        private void ImportFromDirectory()
        {
            if (_appInfrastructure.AppMode == AppMode.Started)
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Content = new TextBlock()
                    {
                        Text =
                            "Cannot import experiments from an instrument while an exeriment file is open. Please open a new Suite instance in experiment mode to import",
                        TextWrapping = TextWrapping.Wrap,
                        Width = 400
                    },
                    Header = "Cannot import experiments",
                    Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive)
                });
                return;
            }

            if (_appInfrastructure.IsSemaphoreTaken())
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Content = new TextBlock()
                    {
                        Text =
                            "Cannot import experiments from an instrument while an experiment is running either in this Suite instance or in another Suite instance on this computer.\nPlease stop the running experiment to import",
                        TextWrapping = TextWrapping.Wrap,
                        Width = 400
                    },
                    Header = "Cannot import experiments",
                    Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive)
                });
                return;
            }

            var window = new ExperimentImportView();

            if (window.DataContext is ExperimentImportViewModel viewModel)
            {
                viewModel.CloseWindow += (d, e) => window.Close();
                viewModel.ExperimentType = _appInfrastructure.ExperimentSettings.Type;
                window.Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive);
                window.IsTopmost = false;
                window.ShowDialog();
            }
        }

        /// <summary>
        /// Polls every battery item each tick. A battery level of -1 or a null power value shows
        /// Unknown; otherwise, for example, level 80 gives "&lt;device name&gt; battery status: 80%
        /// supply type:  &lt;power&gt;".
        /// </summary>
        private void DispatcherTimerTick(object sender, EventArgs e)
        {
            if (StatusBar.Items != null && StatusBar.Items.Count > 0)
            {
                // Items is only read and modified in place here, so the loop does not change the
                // collection it enumerates.
                foreach (var item in StatusBar.Items)
                {
                    if (item is SuiteStatusBarItem statusBarItem && statusBarItem.Type == StatusBarType.BatteryStatus)
                    {
                        var batteryAmount = statusBarItem.BatteryStatusDevice.GetBatteryStatus();
                        var power = statusBarItem.BatteryStatusDevice.GetExtPowerStatus();
                        if (batteryAmount != -1 && power != null)
                        {
                            statusBarItem.Content = $"{statusBarItem.BatteryStatusDevice.Name} battery status: " + batteryAmount + "% supply type:  " + power;
                        }
                        else
                        {
                            statusBarItem.Content = $"{statusBarItem.BatteryStatusDevice.Name} battery status: " + "Unknown";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only BatteryStatus messages produce an item; other status bar types are ignored. The new
        /// item shows no text until the next timer tick, up to ten seconds later.
        /// </summary>
        private void AddStatusBarItem(MsgAddStatusBarItem message)
        {
            if (message.Type == StatusBarType.BatteryStatus)
            {
                var statusBarItem = new SuiteStatusBarItem
                {
                    BatteryStatusDevice = message.BatteryStatusDevice,
                    Type = StatusBarType.BatteryStatus
                };

                StatusBar.Items.Add(statusBarItem);
                
            }
        }

        /// <summary>
        /// A status bar item that carries the device to poll and its status type, so the timer tick
        /// can find battery items among any others in the bar.
        /// </summary>
        private class SuiteStatusBarItem : StatusBarItem
        {
            public SuiteStatusBarItem()
            {
                HorizontalAlignment = HorizontalAlignment.Right;
            }

            public IDAQDevice BatteryStatusDevice { get; set; }
            public StatusBarType Type { get; set; }
        }

        /// <summary>
        /// Opens the suite manual PDF through OpenFile, which shows an alert if the process cannot
        /// start.
        /// </summary>
        private void OpenSuiteManual()
        {
            OpenFile(Path.Combine(_applicationDataFolder, "Manuals\\SensorTrace Suite Manual.pdf"));
        }

        private bool CanOpenSuiteManual()
        {
            return true;
        }

        /// <summary>
        /// Starts Windows Explorer, located through the WINDIR environment variable, with the
        /// sensor manuals folder as its argument. Only FileNotFoundException is caught here; any
        /// other exception from Start propagates to the caller.
        /// </summary>
        private void OpenSensorManuals()
        {
            try
            {
                var sensorPath = Path.Combine(_applicationDataFolder, "Manuals\\Sensors");
                string windowsDir = Environment.GetEnvironmentVariable("WINDIR");

                var proc = new Process
                {
                    StartInfo =
                    {
                        FileName = windowsDir + @"\explorer.exe",
                        Arguments = sensorPath
                    }
                };
                proc.Start();
            }
            catch (FileNotFoundException ex)
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Content = "Failed to open sensors folder.",
                    Header = "Sensor manual error",
                    Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive)
                });
            }
        }

        private bool CanOpenSensorManuals()
        {
            return true;
        }

        /// <summary>
        /// Same as OpenSensorManuals, but opens the Instruments subfolder of the manuals.
        /// </summary>
        private void OpenInstrumentManuals()
        {
            try
            {
                var sensorPath = Path.Combine(_applicationDataFolder, "Manuals\\Instruments");
                string windowsDir = Environment.GetEnvironmentVariable("WINDIR");

                var proc = new Process
                {
                    StartInfo =
                    {
                        FileName = windowsDir + @"\explorer.exe",
                        Arguments = sensorPath
                    }
                };
                proc.Start();
            }
            catch (FileNotFoundException ex)
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Content = "Failed to open instruments folder.",
                    Header = "Instrument manual error",
                    Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive)
                });
            }
        }

        private bool CanOpenInstrumentManuals()
        {
            return true;
        }

        /// <summary>
        /// Starts a process whose file name is the document path, so the document opens with
        /// whatever program handles it. A Win32Exception from Start, such as one for a missing
        /// file, becomes a user alert.
        /// </summary>
        private void OpenFile(string fileName)
        {
            try
            {
                var proc = new Process
                {
                    StartInfo = new ProcessStartInfo
                    {
                        FileName = fileName
                    }
                };

                proc.Start();
            }
            catch (Win32Exception ex)
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Content = "Failed to open manual.",
                    Header = "Manual error",
                    Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive)
                });
            }
        }

        /// <summary>
        /// Set once in the constructor and reused by every calculator window, so the same view
        /// instance is the content of each window in turn.
        /// </summary>
        private ConcentrationView ConcentrationView { get; set; }

        /// <summary>
        /// Shows the shared ConcentrationView in a modal window. Each call resets the view model to
        /// air-saturation units, selection index 0 and the requested calculator type before
        /// opening. CanSave is false, so the calculator only displays results.
        /// </summary>
        private void OpenCalulator(CalculatorType calculatorType)
        {
            var window = new RadWindow();
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.Header = "Calculate concentration";
            window.ResizeMode = ResizeMode.NoResize;
            window.Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive);
            window.Content = ConcentrationView;
            window.BorderThickness = new Thickness(2);
            window.BorderBrush = new SolidColorBrush(Color.FromRgb(0, 0, 0));
            
            var viewModel = (ConcentrationViewModel)ConcentrationView.DataContext;
            viewModel.SetUnits(SensorUnit.Airsaturation);
            viewModel.SetUnitSelectionIndex(0);
            viewModel.SetCalculatorType(calculatorType);
            viewModel.CanSave = false;
            // Recomputes after units and type are set, so the window opens showing values for the
            // requested calculator rather than the previous one.
            viewModel.UpdateConcentration();

            // Either event closes the window. Each call adds new handlers to the shared view
            // model, and each handler closes the window it was created for.
            viewModel.CloseWindow += (d, e) => window.Close();
            viewModel.SetConcentration += (d, e) => window.Close();

            window.ShowDialog();
        }

        private bool CanOpenCalculator()
        {
            return true;
        }

        /// <summary>
        /// Opens the camera selector as a modal dialog, centred on screen and owned by the active
        /// window.
        /// </summary>
        private void OpenCameraViewer()
        {
            RadWindow window = new CameraSelectorView();
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive);
            window.ShowDialog();
        }

        private bool CanOpenCameraViewer()
        {
            return true;
        }

        /// <summary>
        /// Hosts a new CameraSettingsView in a fixed-size, black-bordered modal window.
        /// </summary>
        private void OpenCameraSettings()
        {
            var view = new CameraSettingsView();
            var cameraSettingsWindow = new RadWindow
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Header = "Camera Settings",
                ResizeMode = ResizeMode.NoResize,
                Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive),
                Content = view,
                BorderThickness = new Thickness(2),
                BorderBrush = new SolidColorBrush(Color.FromRgb(0, 0, 0))
            };
            
            cameraSettingsWindow.ShowDialog();
        }

        private bool CanOpenCameraSettings()
        {
            return true;
        }

        /// <summary>
        /// Handles MsgLoadCameraImageExporter. Any exporter a previous message opened is closed
        /// first, so at most one message-opened exporter exists. The new one is initialised with
        /// the message's image ids and shown modelessly.
        /// </summary>
        private void OpenCameraImageExporter(MsgLoadCameraImageExporter message)
        {
            if (_cameraImageExportView != null)
            {
                _cameraImageExportView.Close();
                _cameraImageExportView = null;
            }

            _cameraImageExportView = new CameraImageExportView
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive)
            };

            CameraImageExportViewModel viewModel = (CameraImageExportViewModel) _cameraImageExportView.DataContext;
            viewModel.Initialize(message.ImageIds);

            _cameraImageExportView.Show();
        }

        /// <summary>
        /// The menu-command variant. It initialises the exporter with all images and does not store
        /// the window, so each use opens another independent exporter.
        /// </summary>
        private void OpenCameraImageExporter()
        {
            var imageDownloader = new CameraImageExportView
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive)
            };
            var viewModel = (CameraImageExportViewModel)imageDownloader.DataContext;
            viewModel.Initialize(CameraImageExportInitializationMode.AllImages);
            imageDownloader.Show();
        }

        private bool CanOpenCameraImageExporter()
        {
            return true;
        }

        /// <summary>
        /// Tries every id, because |= does not short-circuit, so a failure never stops later
        /// deletions. If at least one deletion succeeded, MsgProjectItemAdded is sent; an empty id
        /// list sends nothing.
        /// </summary>
        private void DeleteCameraImages(MsgDeleteCameraImages obj)
        {
            var hasBeenDeleted = false;

            foreach (var imageId in obj.ImageIds)
            {
                hasBeenDeleted |= _cameraImageService.DeleteImage(imageId);
            }

            if (hasBeenDeleted)
            {
                var message = new MsgProjectItemAdded();
                _appInfrastructure.Messenger.Send(message);
            }
        }

        /// <summary>
        /// One service call removes all images for the given experiment and sub-experiment. The
        /// refresh message is sent only when the service reports that something was deleted.
        /// </summary>
        private void DeleteCameraImagesAttachedToSubExperiment(MsgDeleteCameraImagesAttachedToSubExperimentcs obj)
        {
            var hasBeenDeleted = _cameraImageService.DeleteImagesAttachedToSubExperiment(obj.ExperimentId, obj.SubExperimentId);

            if (hasBeenDeleted)
            {
                var message = new MsgProjectItemAdded();
                _appInfrastructure.Messenger.Send(message);
            }
        }

        /// <summary>
        /// Resolves the license window through the dependency resolver with the app context. A
        /// confirmed valid license updates the title before the window closes, so the title
        /// reflects the new license state.
        /// </summary>
        private void OpenRegisterLicense()
        {
            var window = DependencyResolver.Instance.Get<RegisterLicenseWindow>(_appInfrastructure.AppContext);
            var viewModel = (RegisterLicenseViewModel)window.DataContext;

            viewModel.CloseWindow += (d, e) => window.Close();
            viewModel.LicenseConfirmedValid += (d, e) =>
            {
                _appInfrastructure.UpdateApplicationTitle();
                window.Close();
            };

            window.ShowDialog();

        }

        private bool CanOpenRegisterLicense()
        {
            return true;
        }

        /// <summary>
        /// Runs log collection and upload on a BackgroundWorker, so the UI thread is not blocked
        /// during network access.
        /// </summary>
        private void SubmitBugReport()
        {
            Log.Info("User pressed submit bug report");

            var worker = new BackgroundWorker();
            worker.DoWork += HttpCommunicationWorkerDoWork;
            worker.RunWorkerCompleted += HttpCommunicationRunWorkerCompleted;

            worker.WorkerSupportsCancellation = true;
            worker.RunWorkerAsync();
        }

        private bool CanSubmitBugReport()
        {
            return true;
        }

        /// <summary>
        /// Runs when the upload finishes. e.Result carries the bool that
        /// HttpCommunicationWorkerDoWork stored, and the alert is posted through _mainDispatcher to
        /// the constructing thread.
        /// </summary>
        private void HttpCommunicationRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var result = (bool)e.Result;

            string message = result
                ? "Bug report submitted successfully."
                : String.Format("There is no connection to the internet!" +
                                "\nBug report is created, but could not be sent at this moment." +
                                "\nThe report will automatically be sent, upon next program start.");

            void update()
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Header = "Bug report",
                    Content = message,
                    Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive)
                });
            }

            _mainDispatcher.BeginInvoke((Action) update);
        }

        /// <summary>
        /// Runs on the worker thread. It first creates an event log covering the last seven days
        /// (today minus 7 days), then copies files to the upload folder and uploads them with the
        /// user-submitted reason. Upload success becomes e.Result.
        /// </summary>
        private void HttpCommunicationWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            var logUploader = LogUploader.InstanceLogUploader;
            EventLogManager.CreateEventLog(null, DateTime.Today.AddDays(-7));
            logUploader.CopyFilesToUploadFolder();
            var result = logUploader.UploadFilesFromUploadFolder(UploadReason.UserSubmitted);
            e.Result = result;
        }

        private void OpenAboutProgram()
        {
            var window = DependencyResolver.Instance.Get<AboutWindow>(_appInfrastructure.AppContext);
            window.ShowDialog();
        }

        private bool CanOpenAboutProgram()
        {
            return true;
        }

        /// <summary>
        /// Only sends MsgCloseApplication; the message's subscriber does the actual shutdown.
        /// </summary>
        private void CloseApplication()
        {
            _appInfrastructure.Messenger.Send(new MsgCloseApplication());
        }

        private bool CanCloseApplication()
        {
            return true;
        }

        /// <summary>
        /// Asks for confirmation. The answer arrives in NewExperimentConfirm through the dialog's
        /// Closed callback, not as a return value.
        /// </summary>
        private void StartNewExperiment()
        {
            RadWindow.Confirm(new DialogParameters()
            {
                Content = "This will close your current experiment." + "\n" + 
                    "All measurements have been saved." + "\n\n" + "Do you want to proceed?",
                Header = "New experiment",
                Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive),
                Closed = NewExperimentConfirm
            });
        }

        private bool CanStartNewExperiment()
        {
            return true;
        }

        /// <summary>
        /// A DialogResult of true means the user confirmed. Any other result, including a closed
        /// dialog, leaves this process running.
        /// </summary>
        private void NewExperimentConfirm(object sender, WindowClosedEventArgs eventArg)
        {
            if (eventArg.DialogResult == true)
            {
                // The new process is passed the current experiment type as its argument so it
                // starts in the same mode. This process gives back its lock file and semaphore,
                // then Environment.Exit ends it at once, without the normal WPF shutdown path.
                Process.Start(Assembly.GetEntryAssembly().Location, _appInfrastructure.ExperimentSettings.Type.ToString());
                _appInfrastructure.CloseApplication();
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// ExperimentHelper decides whether an experiment can be opened for the current type. Only
        /// in New mode, and only when it returns true, does this process release its resources and
        /// exit at once; in any other mode it keeps running.
        /// </summary>
        private void OpenExperiment()
        {
            var canOpenExperiment = ExperimentHelper.OpenExperiment(_appInfrastructure.ExperimentSettings.Type.ToString());

            if (_appInfrastructure.AppMode == AppMode.New && canOpenExperiment)
            {
                _appInfrastructure.CloseApplication();
                Environment.Exit(0);
            }
        }

        private bool CanOpenExperiment()
        {
            return true;
        }
    }
}
