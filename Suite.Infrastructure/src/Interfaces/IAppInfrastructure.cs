using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Windows;
using Suite.Device;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Helpers;
using Telerik.Windows.Controls.Navigation;
using GalaSoft.MvvmLight.Messaging;

namespace Suite.Infrastructure.Interfaces
{
    /// <summary>
    /// Global interface for the Infrastructure assembly
    /// </summary>
    public interface IAppInfrastructure
    {
        /// <summary>
        /// Typed as object, so callers must cast to the concrete context they expect.
        /// </summary>
        object AppContext { get; }
        IDeviceManager DeviceManager { get; }
        /// <summary>
        /// Different modes for the application
        /// </summary>
        AppMode AppMode { get; set; }

        /// <summary>
        /// Configurations of the current experiment.
        /// </summary>
        IExperimentConfiguration ExperimentConfiguration { get; set; }

        CalibrationsHelper CalibrationsHelper { get; }

        /// <summary>
        /// This is used to notify other modules that the experiment has been created.
        /// </summary>
        event EventHandler ExperimentStarted;

        /// <summary>
        /// This is used to notify other modules that the experiment has been updated such as conductivity.
        /// </summary>
        event EventHandler ExperimentUpdated;

        /// <summary>
        /// Raised so modules can release state tied to the closed experiment.
        /// </summary>
        event EventHandler CloseExperiment;
        /// <summary>
        /// Raised after the title changes; GetApplicationTitle returns the new text.
        /// </summary>
        event EventHandler ApplicationTitleChanged;
        
        bool IsMeasuring { get; }

        /// <summary>
        /// The ID of the currently active subexperiment. Null is returned when no experiment is active.
        /// </summary>
        long? LatestSubExperimentId { get; }

        /// <summary>
        /// Gets the application's environment/settings.
        /// </summary>
        ExperimentSettings ExperimentSettings { get; }

        /// <summary>
        /// Shared messenger instance used for messages between modules.
        /// </summary>
        Messenger Messenger { get; }

        /// <summary>
        /// Identifiers of the panes currently open.
        /// </summary>
        IList<string> OpenPaneIds { get; }

        /// <summary>
        /// Starts an experiment in the current experiment mode. 
        /// </summary>
        void StartExperiment();

        /// <summary>
        /// This update the experiment if needed.
        /// </summary>
        void UpdateExperiment();

        void UpdateApplicationTitle();

        string GetApplicationTitle();

        /// <summary>
        /// Creates the database file for an experiment at the given path.
        /// </summary>
        void CreateExperimentDatabase(string filePath);

        void CloseModules();

        /// <summary>
        /// Reports whether this instance holds the single-instance lock that TakeSemaphore
        /// acquires.
        /// </summary>
        bool HasSemaphoreBeenTaken { get; }
        /// <summary>
        /// True when the open experiment file is temporary rather than chosen by the user.
        /// </summary>
        bool IsTempFile { get; }

        void CloseApplication();

        /// <summary>
        /// Acquires the single-instance lock for this process.
        /// </summary>
        void TakeSemaphore();

        /// <summary>
        /// Checks whether the semaphore has been taken.
        /// </summary>
        bool IsSemaphoreTaken();

        /// <summary>
        /// Gets the icon of the running process.
        /// </summary>
        System.Windows.Media.ImageSource GetApplicationIcon();
    }
}
