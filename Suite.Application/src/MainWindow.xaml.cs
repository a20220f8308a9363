namespace Suite.Application
{
    #region

    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Net;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Markup;
    using System.Windows.Media;
    using log4net;
    using Models;
    using Service;
    using ServiceAgent;
    using Suite.Foundation;
    using Suite.Infrastructure;
    using Suite.Infrastructure.Enums;
    using Suite.Infrastructure.Interfaces;
    using Suite.Utilities;
    using Telerik.Windows.Controls;

    #endregion

    public partial class MainWindow : Window
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private bool _experimentIsReadOnly;
        /// <summary>
        /// The initializer runs before the constructor body. The cast throws if the resolver
        /// returns another IAppInfrastructure implementation.
        /// </summary>
        private AppInfrastructure appInfrastructure = (AppInfrastructure)DependencyResolver.Instance.Get<IAppInfrastructure>();

        /// <summary>
        ///     Main startup method.
        /// </summary>
        public MainWindow()
        {
            Log.Info("Starting application (First log entry)");

            // Licence files come first. PrepareUi runs before InitializeComponent so the Telerik
            // theme is set before controls are created. DbSplit runs before CommonDbUpdater so the
            // common database exists before it is updated.
            CheckForLicenseFileProfile();
            CheckForLicenseFileRate();
            CheckForLicenseFileField();
            Log.Info(HardwareHelpers.GetSystemInfo());

            PrepareUi();

            InitializeComponent();
            // The owner SafeDialog falls back to while no other window is active.
            MainWindowHolder.Value = this;

            DbSplit();

            var communicationWorker = new BackgroundWorker();
            communicationWorker.DoWork += HttpCommunicationWorkerDoWork;
            communicationWorker.WorkerSupportsCancellation = true;
            // The startup log upload runs in parallel with the common database update below.
            communicationWorker.RunWorkerAsync();

            CommonDbUpdater();

            Log.Info("Application started.");

            // May close this window, so it comes after all shared setup.
            HandleCommandLineArguments();
            CheckForPresitneSuite();
        }

        private void PrepareUi()
        {
            System.Windows.Application.Current.MainWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            System.Windows.Application.Current.MainWindow.WindowState = WindowState.Maximized;
            StyleManager.ApplicationTheme = new Windows11Theme();
            Windows11Palette.Palette.FontFamily = new FontFamily(new Uri("pack://application:,,,/resources/"), "./#Gilroy");
            Windows11Palette.LoadPreset(Windows11Palette.ColorVariation.System);
            Windows11Palette.Palette.AccentColor = System.Windows.Media.Color.FromRgb(202, 210, 43);
            Windows11Palette.Palette.AccentSelectedColor = System.Windows.Media.Color.FromRgb(113, 190, 221);
            Windows11Palette.Palette.SelectedColor = System.Windows.Media.Color.FromRgb(113, 190, 221);
            Windows11Palette.Palette.CornerRadius = new CornerRadius(4);
            var visualMarg = new System.Windows.Thickness(3, 3, 3, 3);
            Windows11Palette.Palette.FocusColor = System.Windows.Media.Color.FromRgb(202, 210, 43);
            Windows11Palette.Palette.FocusVisualMargin = visualMarg;
            
            // The current culture is invariant here because the App constructor set it.
            Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.Name);
        }

        private static void DbSplit()
        {
            var databaseSplitter = new DatabaseSplitter();
            if (databaseSplitter.IsOldDatabasePresent())
            {
                // The old database is brought as far forward as possible before it is split. Once
                // it is gone, later starts skip this block.
                var databaseUpdater = new DatabaseUpdater(ApplicationConstants.OldDatabasePath); // To make sure the db is updated (as far as possible)
                databaseUpdater.UpdateOldDatabaseBeforeSplit();
                databaseSplitter.Split();
            }
        }

        private static void CommonDbUpdater()
        {
            var databaseUpdater = new DatabaseUpdater(SuiteConnection.CommonDbPath);
            if (databaseUpdater.NeedUpdate)
            {
                databaseUpdater.Run();
            }

            // Runs on every start, whether or not an update was needed.
            databaseUpdater.FixInterferenceCbgColumn();

            Log.Info("Current database version: " + databaseUpdater.GetFullDbVersion() + ", latest version: " + DatabaseUpdater.GetFullLatestDbVersion());
        }

        /// <summary>
        ///     Method checks if this suite manage to find any old eventlog, and if not we assume that this is a new clean Suite
        /// </summary>
        private static void CheckForPresitneSuite()
        {
            HardwareHelpers.IsSuitePristine();
        }

        /// <summary>
        /// An existing file is never overwritten. A new one holds this machine's hardware id,
        /// encrypted for the Profiling type, and is then marked System and Hidden. The Rate and
        /// Field methods differ only in path and encryption type.
        /// </summary>
        private static void CheckForLicenseFileProfile()
        {
            if (!File.Exists(LicenseFileHandler.LicenseFilePathProfile))
            {
                var sw = new StreamWriter(LicenseFileHandler.LicenseFilePathProfile);
                sw.Write(Cryptography.Encrypt("<Data><HardwareId>" + HardwareHelpers.GetHardwareId() + "</HardwareId></Data>", true, Cryptography.ApplicationEncryptionType.Profiling));
                sw.Close();
                File.SetAttributes(LicenseFileHandler.LicenseFilePathProfile, File.GetAttributes(LicenseFileHandler.LicenseFilePathProfile) | FileAttributes.System | FileAttributes.Hidden);
            }
        }

        private static void CheckForLicenseFileRate()
        {
            if (!File.Exists(LicenseFileHandler.LicenseFilePathRate))
            {
                var sw = new StreamWriter(LicenseFileHandler.LicenseFilePathRate);
                sw.Write(Cryptography.Encrypt("<Data><HardwareId>" + HardwareHelpers.GetHardwareId() + "</HardwareId></Data>", true, Cryptography.ApplicationEncryptionType.Rate));
                sw.Close();
                File.SetAttributes(LicenseFileHandler.LicenseFilePathRate, File.GetAttributes(LicenseFileHandler.LicenseFilePathRate) | FileAttributes.System | FileAttributes.Hidden);
            }
        }

        private static void CheckForLicenseFileField()
        {
            if (!File.Exists(LicenseFileHandler.LicenseFilePathField))
            {
                var sw = new StreamWriter(LicenseFileHandler.LicenseFilePathField);
                sw.Write(Cryptography.Encrypt("<Data><HardwareId>" + HardwareHelpers.GetHardwareId() + "</HardwareId></Data>", true, Cryptography.ApplicationEncryptionType.Field));
                sw.Close();
                File.SetAttributes(LicenseFileHandler.LicenseFilePathField, File.GetAttributes(LicenseFileHandler.LicenseFilePathField) | FileAttributes.System | FileAttributes.Hidden);
            }
        }


        private void HandleCommandLineArguments()
        {
            // Unlike StartupEventArgs.Args, index 0 here is the executable, so args[1] is the mode
            // and args[2] the file.
            var args = Environment.GetCommandLineArgs();
            if (args.Length < 2)
            {
                return;
            }

            // TryParse accepts numeric strings such as "42", so IsDefined rejects values outside
            // the enum. Matching is case-sensitive.
            if (!Enum.TryParse(args[1], out ExperimentType loadedStartMode) || !Enum.IsDefined(typeof(ExperimentType), loadedStartMode))
            {
                Log.Warn(string.Format("Ignoring unrecognized startup mode argument '{0}'.", args[1]));
                return;
            }

            var filename = "";
            // The file is the third argument; a fourth (the device scan's "debug") leaves it in place.
            if (args.Length >= 3 && !string.IsNullOrEmpty(args[2]))
            {
                filename = args[2];
            }

            Experiment loadedExperiment;

            if (filename == "")
            {
                // No file: a new experiment of the requested type starts, and this window closes.
                loadedExperiment = new Experiment { Description = " ", ExpType = loadedStartMode.ToString() };

                var applicationModel = (ApplicationModel)DataContext;
                applicationModel.StartApplication(loadedExperiment, false, false);
                Close();
                return;
            }

            // Backslashes become forward slashes before the lock check, so lock files use that
            // form of the path.
            filename = filename.Replace(@"\", "/");
            var tempFile = false; // True means the file is a temp file and should not be overwritten. (Opened as read)

            if (ExperimentHelper.IsLockFileLocked(filename))
            {
                RadWindow.Alert("This file is already open.");
                Close();
                return;
            }

            var fi = new FileInfo(filename);

            if (fi.IsReadOnly)
            {
                _experimentIsReadOnly = true;
                appInfrastructure.ExperimentOpenedAsReadOnly = true;
                try
                {
                    // For example, "run.exp" becomes "<temp>run.exp_unsaved_<guid>" plus the
                    // type's extension. GetTempPath ends with a separator, so plain concatenation
                    // is enough.
                    var tempFilename = Path.GetTempPath() + fi.Name + "_unsaved_" +
                                              Guid.NewGuid().ToString() + ExperimentHelper.GetExtension(loadedStartMode.ToString());
                    File.Copy(Path.Combine(filename), tempFilename, true);     // Kopierere experimentet over i temp mappen (%tmp%)
                    var tempFileInfo = new FileInfo(tempFilename);
                    tempFileInfo.IsReadOnly = false;
                    tempFileInfo.Attributes = FileAttributes.Temporary;
                    if (_experimentIsReadOnly)
                    {
                        filename = tempFilename;         // Og saa blot operere paa tempfilen
                    }

                    tempFile = true;
                    Log.Info("Experiment is read only, tempfile is created and copied to " + filename);
                }
                catch (Exception ex)
                {
                    Log.Error(string.Format("Unable to copy read only file to temp folder {0}", ex));
                    RadWindow.Alert("Unable to copy read only file to temp folder!");
                    Close();
                    return;
                }
            }

            // The lock is taken on the path actually opened, which is the temp copy for read-only
            // files.
            ExperimentHelper.CreateLockFile(filename);
            if (!UpdateExperimentDb(filename))
            {
                // UpdateExperimentDb has already closed the window on every false result.
                return;
            }

            var applicationModel1 = (ApplicationModel)DataContext;
            SuiteConnection.ConnectionString = SuiteConnection.CreateExpConnectionString(filename);
            // The AppDomain crash handler deletes the lock file at CurrentDbPath, so this must
            // match the path passed to CreateLockFile.
            SuiteConnection.CurrentDbPath = filename;

            var service = new ApplicationService();
            loadedExperiment = service.LoadExperiment();

            applicationModel1.StartApplication(loadedExperiment, true, tempFile);
            Close();
        }

        /// <summary>
        /// Checks run in order: unreadable, up to date, updatable, older, newer. Every false result
        /// shows an alert and closes the window first.
        /// </summary>
        private bool UpdateExperimentDb(string pathToLoadFile)
        {
            try
            {
                var databaseUpdater = new ExperimentUpdater(pathToLoadFile);

                if (!databaseUpdater.IsReadable)
                {
                    Log.Error("Experiment file " + pathToLoadFile + " is corrupt or not a valid experiment database.");
                    RadWindow.Alert("The experiment file could not be opened: it is corrupt or not a valid syteLor Solutions experiment.");
                    Close();
                    return false;
                }

                if (databaseUpdater.IsUpToDate)
                {
                    return true;
                }

                if (databaseUpdater.CanUpdate)
                {
                    Log.Info("Opened experiment file " + pathToLoadFile + " which is out of needs. Attempting to update.");
                    if (databaseUpdater.Update())
                    {
                        Log.Info("Successfully updated exeriment file " + pathToLoadFile);
                        return true;
                    }

                    Log.Error("Experiment update step step failed for file " + pathToLoadFile + ".");
                    RadWindow.Alert("Experiment file " + pathToLoadFile + " is out of date and update failed.");
                    Close();
                    return false;
                }

                if (!databaseUpdater.IsNewer)
                {
                    // Viser kun fejlmeddelse hvis denne versions database er ældre
                    Log.Error("Attempt to open experiment file " + pathToLoadFile + " which is out of date and cannot be updated.");
                    RadWindow.Alert("Experiment file " + pathToLoadFile + " is out of date and cannot be updated.");
                    Close();
                    return false;
                }

                Log.Error("Attempt to open experiment file " + pathToLoadFile + " which is made with a newer version of syteLor Solutions.");
                RadWindow.Alert("Experiment file " + pathToLoadFile + " is made with a newer version of syteLor Solutions.");
                Close();
                return false;
            }
            catch (Exception ex)
            {
                // Any exception gets the same "cannot be updated" message.
                Log.Error("Experiment update step step failed", ex);
                RadWindow.Alert("Experiment file " + pathToLoadFile + " is out of date and cannot be updated.");
                Close();
                return false;
            }
        }

        #region Communication With Server

        private void HttpCommunicationWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                var logUploader = LogUploader.InstanceLogUploader;

                var uploadReason = UploadReason.StartupAutoSent;

                // Log files are copied only when a dead session is found. The upload is still
                // attempted with reason StartupAutoSent, so files left in the upload folder from earlier are
                // sent.
                if (EventLogManager.AnyDeadSuites())
                {
                    logUploader.CopyFilesToUploadFolder();
                    uploadReason = UploadReason.UnhandledException;
                }

                if (logUploader.UploadFilesFromUploadFolder(uploadReason))
                {
                    Log.Info("Automatic log sent on Suite startup");
                }

                e.Cancel = true;
            }
            catch (WebException httpEx)
            {
                Log.Warn("An error occured during a httprequest", httpEx);
            }
        }
        #endregion
    }
}
