using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Suite.ApplicationContext;
using Suite.Device.Interfaces;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Helpers;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.Messages;
using Suite.Foundation;
using Suite.Utilities;

using System.Threading;

using log4net;

using GalaSoft.MvvmLight.Messaging;

namespace Suite.Infrastructure
{
    /// <summary>
    /// Main App infrastructure object
    /// </summary>
    public sealed class AppInfrastructure : IAppInfrastructure
    {
        private Messenger _messenger;

        /// <summary>
        /// Prevents an application from having multiple instances
        /// </summary>
        private Semaphore _semaphore;

        private Version briteZaFirmwareVersion;
        public Version BriteZaFirmwareVersion
        {
            get
            {
                return this.briteZaFirmwareVersion;
            }
            set
            {
                this.briteZaFirmwareVersion = value;
            }
        }
    private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public AppInfrastructure(IDeviceManager deviceManager)
        {
            DeviceManager = deviceManager;
            OpenPaneIds = new List<string>();
            // The global context installed below wraps this instance and reads AppMode on each
            // access, so later mode changes show without setting it again.
            HasSemaphoreBeenTaken = false;

            // Setting global accessor for current context
            Suite.ApplicationContext.Detail.Setter.Set(new ApplicationContext(this));
            
            // Registering goes through the Messenger getter, which creates this instance's own
            // bus. Only messages sent on it update IsMeasuring and LatestSubExperimentId, not
            // those sent on Messenger.Default.
            this.Messenger.Register<MsgMeasuringStateChanged>(this, this.MeasuringStateChanged);
            this.Messenger.Register<MsgSubExperimentIdChanged>(this, this.SubExperimentIdChanged);
        }

        private void SubExperimentIdChanged(MsgSubExperimentIdChanged message)
        {
            this.LatestSubExperimentId = message.NewSubExperimentId;
        }

        private void MeasuringStateChanged(MsgMeasuringStateChanged message)
        {
            this.IsMeasuring = message.IsMeasuring;
        }

        /// <summary>
        /// Is measuring
        /// </summary>
        public bool IsMeasuring { get; set; }

        /// <summary>
        /// The latest subexperiment id
        /// </summary>
        public long? LatestSubExperimentId { get; set; }

        /// <summary>
        /// Occurs when experiment has been started
        /// </summary>
        public event EventHandler ExperimentStarted;

        /// <summary>
        /// Occurs when experiment is has been updated
        /// </summary>
        public event EventHandler ExperimentUpdated;

        /// <summary>
        /// Occurs when modules have to close
        /// </summary>
        public event EventHandler CloseExperiment;

        /// <summary>
        /// Occurs when the application title has been changed
        /// </summary>
        public event EventHandler ApplicationTitleChanged;


        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether it is a temporary file
        /// </summary>
        public bool IsTempFile { get; set; }

        /// <summary>
        /// Set when a read-only experiment is opened through a temporary copy, which is what
        /// IsTempFile tells the modules.
        /// </summary>
        public bool ExperimentOpenedAsReadOnly
        {
            get { return IsTempFile; }
            set { IsTempFile = value; }
        }

        /// <summary>
        /// Refreshes the application title
        /// Should be called when measurement has been saved with a different name that the temporary
        /// </summary>
        public void UpdateApplicationTitle()
        {
            // This event and the experiment events are raised with null EventArgs, so handlers
            // must not use e.
            if (ApplicationTitleChanged != null)
                ApplicationTitleChanged(this, null);
        }

        /// <summary>
        /// Gets the application title
        /// </summary>
        /// <returns>The full application title containing the experiment identifier</returns>
        public string GetApplicationTitle()
        {
            string expname;
            // In New mode only the fixed name and experiment type appear. Otherwise the database
            // file name comes first, e.g. "run1.db - ... Rate". Logger experiments never get the
            // trial suffix, even when unlicensed.
            if (AppMode == AppMode.New)
                expname = "Cyveto " + ExperimentSettings.Type.ToString();
            else
                expname = Path.GetFileName(SuiteConnection.CurrentDbPath) + " - Cyveto " + ExperimentSettings.Type.ToString();

            if (!License.IsProductLicenced)
            {
                if (ExperimentSettings.Type != ExperimentType.Logger)
                {
                    expname += " - TRIAL EDITION";   
                }
            }


            return expname;
        }

        /// <summary>
        /// Creates a new database for current experiment
        /// </summary>
        /// <param name="filePath">The full file path</param>
        public void CreateExperimentDatabase(string filePath)
        {
            // Overwrite is on, so an existing file at filePath is replaced by a fresh copy of the
            // default database. The copy must exist before the connection string and lock file
            // below refer to it.
            File.Copy(ApplicationConstants.DefaultDb, filePath, true);

            // Backslashes become forward slashes only in the connection string; CurrentDbPath
            // keeps the path as given.
            SuiteConnection.ConnectionString = SuiteConnection.CreateExpConnectionString(filePath.Replace("\\", "/"));
            SuiteConnection.CurrentDbPath = filePath;

            ExperimentHelper.CreateLockFile(filePath);
        }

        /// <summary>
        /// Executes any experiment initialization mechanism
        /// which should be automatically executed
        /// </summary>
        public void StartExperiment()
        {
            if (ExperimentStarted != null)
                ExperimentStarted(this, null);
        }

        /// <summary>
        /// Notifies listeners that the experiment has been updated
        /// </summary>
        public void UpdateExperiment()
        {
            if (ExperimentUpdated != null)
                ExperimentUpdated(this, null);
        }

        /// <summary>
        /// Closes all modules which need closing at close of experiment
        /// </summary>
        public void CloseModules()
        {
            if (CloseExperiment != null)
                CloseExperiment(this, null);
        }

        /// <summary>
        /// Closes the application.
        /// Executes any logic which should be automatically executed
        /// </summary>
        public void CloseApplication()
        {
            EventLogManager.RemoveCurrentProcessId();

            var dbPath = SuiteConnection.CurrentDbPath;
            try
            {
                ExperimentHelper.DeleteLockFile(dbPath);
            }
            catch (DirectoryNotFoundException exception)
            {
                Log.Error("Unable to delete lockfile on Suite close " , exception);    
            }
            // Both blocks catch only DirectoryNotFoundException. Any other I/O or access error
            // leaves CloseApplication before the semaphore is released.
            try
            {
                // GetTempPath ends with a backslash, so the appended "\\" lets the two compare
                // equal. For example, "C:\Temp\exp.db" gives "C:\Temp\". A file in a subfolder of
                // the temp folder does not match and is kept.
                var path = Path.GetDirectoryName(dbPath) + "\\";

                if (dbPath != null)
                {
                    var attributes = File.GetAttributes(dbPath);
                    var tempPath = Path.GetTempPath();

                    // The file is deleted only when it is both marked Temporary and sits directly
                    // in the temp folder. Files saved elsewhere are never removed here.
                    if ((attributes & FileAttributes.Temporary) == FileAttributes.Temporary &&
                        path == tempPath)
                    {
                        File.Delete(dbPath);
                        Log.Info("Deleted read only file: " + dbPath);
                    }
                }
            }
            catch (DirectoryNotFoundException exception)
            {
                Log.Error("Unable to delete read only file on Suite close. Experiment path: " + dbPath, exception);
            }
            // Released last, so the named lock stays held until the lock file and any temporary
            // database have been removed.
            ReleaseSemaphore();
        }

        /// <summary>
        /// Prevents application from having multiple instances
        /// </summary>
        public void TakeSemaphore()
        {
            // A named, system-wide semaphore with one slot: the first call in any process creates
            // it, and later calls open the same one. WaitOne(1) waits at most one millisecond for
            // the slot.
            _semaphore = new Semaphore(1, 1, "SuiteLock");
            _semaphore.WaitOne(1);

            HasSemaphoreBeenTaken = true;
        }

        /// <summary>
        /// Prevents application from having multiple instances
        /// Releases semaphore
        /// </summary>
        private void ReleaseSemaphore()
        {
            if (_semaphore != null)
            {
                _semaphore.Release();
                HasSemaphoreBeenTaken = false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether semaphore lock has been taken
        /// </summary>
        public bool HasSemaphoreBeenTaken { get; private set; }

        /// <summary>
        /// Gets the application icon
        /// </summary>
        public ImageSource GetApplicationIcon()
        {
            string iconPath;

            // Any other ExperimentType throws, so a new type needs its own icon path case here.
            switch (ExperimentSettings.Type)
            {
                case ExperimentType.Logger:
                    iconPath = ApplicationConstants.LoggerIconPath;
                    break;
                case ExperimentType.Profiling:
                    iconPath = ApplicationConstants.ProfilingIconPath;
                    break;
                case ExperimentType.Rate:
                    iconPath = ApplicationConstants.RateIconPath;
                    break;
                case ExperimentType.Photo:
                    iconPath = ApplicationConstants.PhotoIconPath;
                    break;
                default:
                    throw new Exception("Wrong applicationtype");
            }

            return BitmapFrame.Create(new Uri(iconPath, UriKind.RelativeOrAbsolute));
        }


        public bool IsSemaphoreTaken()
        {
            bool doesExist = true;
            try
            {
                // Returns true whenever a semaphore named "SuiteLock" exists in the current
                // session, including one created by this process's own TakeSemaphore. OpenExisting
                // throws only when none exists.
                Semaphore.OpenExisting("SuiteLock");
            }
            catch(WaitHandleCannotBeOpenedException)
            {
                doesExist = false;
            }

            return doesExist;
        }


        /// <summary>
        /// The message bus
        /// </summary>
        public Messenger Messenger
        {
            get { return _messenger ?? (_messenger = new Messenger()); }
        }

        /// <summary>
        /// Gets or sets the App Mode - i.e. is a new experiment (blank) or an opened experiment
        /// </summary>
        public AppMode AppMode { get; set; }

        /// <summary>
        /// Gets or sets the experiment configuration
        /// </summary>
        public IExperimentConfiguration ExperimentConfiguration { get; set; }

        /// <summary>
        /// Gets or sets the app context
        /// </summary>
        public object AppContext { get; set; }

        /// <summary>
        /// Gets or sets the experiment settings
        /// </summary>
        public ExperimentSettings ExperimentSettings { get; set; }

        /// <summary>
        /// Gets or sets the calibrations helper
        /// </summary>
        public CalibrationsHelper CalibrationsHelper { get; set; }

        /// <summary>
        /// The device manager
        /// </summary>
        public IDeviceManager DeviceManager { get; }

        public IList<string> OpenPaneIds { get; }

        #endregion Properties
        #region Nested type: ApplicationContext

        private class ApplicationContext : IApplicationContext
        {
            private readonly AppInfrastructure _owner;

            public ApplicationContext(AppInfrastructure owner)
            {
                _owner = owner;
            }

            public string ExperimentPath
            {
                // Both properties read the static SuiteConnection state, so they follow whatever
                // database was last set there.
                get { return SuiteConnection.CurrentDbPath; }
            }

            public string ExperimentConnectionString
            {
                get { return SuiteConnection.CreateExpConnectionString(SuiteConnection.CurrentDbPath); }
            }

            public Mode Mode
            {
                get 
                { 
                    // Each AppMode maps to the Mode of the same name. An AppMode with no case
                    // throws when Mode is read.
                    switch (_owner.AppMode)
                    {
                        case AppMode.New:
                            return Mode.New;
                        case AppMode.Loaded:
                            return Mode.Loaded;
                        case AppMode.Started:
                            return Mode.Started;
                        default:
                            throw new InvalidOperationException("Unexpected enum value");
                    }                    
                }    
            }
        }
        #endregion

    }
}
