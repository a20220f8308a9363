/*
 * Routes an experiment to the application for its type, using licence flags read once in the
 * constructor. The public StartApplication parses the type and stores the load and temp flags in
 * fields. It then either resolves the Logger, Profiling, Photo or Rate application through the
 * dependency resolver, or shows the licence registration window, whose confirmation events call
 * StartApplication again. The generic start step fills the shared AppInfrastructure with settings,
 * context, mode, calibrations and devices before resolving the application type. It clears the
 * resolver's AppContext afterwards, even on failure. An update check runs alongside, and its
 * completion handler sends the firmware version through the infrastructure messenger.
 */
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Suite.Application.Common;
using Suite.Application.Exceptions;
using Suite.Application.Logger.Views;
using Suite.Application.Profiling;
using Suite.Application.Rate;
using Suite.Foundation;
using Suite.Foundation.Converters;
using Suite.Infrastructure;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Helpers;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.Messages;
using Suite.Infrastructure.Services;
using Suite.Module.Common.ViewModels;
using Suite.Module.Common.Views;
using Suite.Application.Sloper;
using System;
using System.Reflection;
using Suite.Application.Service;
using Suite.ServiceAgent;
using Suite.Utilities;
using System.ComponentModel;

namespace Suite.Application.Models
{
    public class ApplicationModel
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IApplicationService _service;
        /// <summary>
        /// True when at least one of the Profile, Rate or Field licences was found; it is set only
        /// in the constructor.
        /// </summary>
        private readonly bool _isLicensed;
        private readonly bool _isLicensedProfile;
        private readonly bool _isLicensedRate;
        private readonly bool _isLicensedField;

        /// <summary>
        /// The lookup runs as a field initializer when the model is built, and the cast to the
        /// concrete type lets the experiment settings, context, mode and device data be assigned.
        /// </summary>
        AppInfrastructure appInfrastructure = (AppInfrastructure)DependencyResolver.Instance.Get<IAppInfrastructure>();
        /// <summary>
        /// One updater serves every start; its background worker's completion reports the firmware
        /// version.
        /// </summary>
        private SuiteUpdater suiteUpdater = new SuiteUpdater();


        /// <summary>
        /// These three fields hold the values from the latest public StartApplication call and are
        /// read by the generic overload, so that call must run first.
        /// </summary>
        private ExperimentType _experimentType;
        private bool _isTempFile;
        private bool _isLoad;

        /// <summary>
        /// The licence flags are readonly, so the values read here hold for the model's whole
        /// lifetime.
        /// </summary>
        public ApplicationModel(IApplicationService service)
        {
            Log.Info("Product version: " + HardwareHelpers.GetVersionNumber(true));
            _service = service;
            // Check for Licenses
            _isLicensedProfile = Suite.Foundation.License.CheckForLicensedProductProfile;
            _isLicensedRate = Suite.Foundation.License.CheckForLicensedProductRate;
            _isLicensedField = Suite.Foundation.License.CheckForLicensedProductField;
            if (_isLicensedProfile || _isLicensedRate || _isLicensedField)
            {
                _isLicensed = true;
            }
            // Only licences that are present get logged.
            if (_isLicensedProfile) Log.Info("Product has Profile license: " + _isLicensedProfile);
            if (_isLicensedRate) Log.Info("Product has Rate license: " + _isLicensedRate);
            if (_isLicensedField) Log.Info("Product has Field license: " + _isLicensedField);
        }

        /// <summary>
        /// Example: ExpType "Rate" with the Rate licence starts RateApplication; without that
        /// licence the registration window opens instead.
        /// </summary>
        public void StartApplication(Experiment experiment, bool isLoad = false, bool isTempFile = false)
        {
            // Check experiment type valid

            if (experiment.ExpType == null)
                throw new ExperimentTypeNotFoundException(experiment.ExpType);

            // Enum.Parse is case-sensitive here and throws ArgumentException when ExpType names no
            // ExperimentType member, so "rate" fails rather than matching Rate.
            _experimentType = (ExperimentType)Enum.Parse(typeof(ExperimentType), experiment.ExpType);

            _isLoad = isLoad;
            _isTempFile = isTempFile;

            // Logger needs no licence and is started before any licence check.
            if (_experimentType == ExperimentType.Logger)
            {
                StartApplication<LoggerApplication>(experiment);
                return;
            }

            // A Photo or Profiling request without the Profile licence skips this block and ends at
            // the registration window, just as a Rate request without the Rate licence does.
            if (_experimentType == ExperimentType.Photo || _experimentType == ExperimentType.Profiling)
            {
                if (_isLicensedProfile)
                {
                    // The outer test limits this switch to the Photo and Profiling types.
                    switch (_experimentType)
                    {
                        case ExperimentType.Profiling:
                            StartApplication<ProfilingApplication>(experiment);
                            break;
                        // Photo maps to SloperApplication and Profiling to ProfilingApplication;
                        // keep this mapping in mind before renaming either case.
                        case ExperimentType.Photo:
                            StartApplication<SloperApplication>(experiment);
                            break;
                    }
                    // Returning keeps a licensed Photo or Profiling request from reaching the Rate
                    // test and the registration window.
                    return;
                }
            }

            // Every request not started above reaches the registration window below, including any
            // ExperimentType member without its own branch.
            if (_experimentType == ExperimentType.Rate && _isLicensedRate)
            {
                StartApplication<RateApplication>(experiment);
                return;
            }

            // The window is resolved under the resolver's current AppContext, and its DataContext
            // must be a RegisterLicenseViewModel or the cast throws.
            RegisterLicenseWindowV2 registerLicenseWindow = (RegisterLicenseWindowV2)DependencyResolver.Instance.Get<RegisterLicenseWindowV2>(DependencyResolver.Instance.AppContext);
            RegisterLicenseViewModel registerLicenseViewModel = (RegisterLicenseViewModel)registerLicenseWindow.DataContext;
            // Closing the window without confirming a licence starts nothing.
            registerLicenseViewModel.CloseWindow += (c, d) =>
            {
                registerLicenseWindow.Close();
            };
            // Each confirmation re-enters StartApplication with the same experiment, loaded and
            // temporary as it was asked for.
            registerLicenseViewModel.LicenseConfirmedValidProfile += (c, d) =>
            {
                registerLicenseWindow.Close();
                StartApplication(experiment, isLoad, isTempFile);
            };
            registerLicenseViewModel.LicenseConfirmedValidRate += (c, d) =>
            {
                registerLicenseWindow.Close();
                StartApplication(experiment, isLoad, isTempFile);
            };
            registerLicenseViewModel.LicenseConfirmedValidField += (c, d) =>
            {
                registerLicenseWindow.Close();
                StartApplication(experiment, isLoad, isTempFile);
            };

            // The splash screen is closed and an owner is chosen before ShowDialog, which blocks
            // until the window closes.
            registerLicenseWindow.IsTopmost = true;
            SafeDialog.EnsureSplashClosed();
            registerLicenseWindow.Owner = SafeDialog.PickOwner();
            registerLicenseWindow.ShowDialog();
        }

        /// <summary>
        /// Starts the application.
        /// </summary>
        /// <typeparam name="TApplicationType">The type of the application.</typeparam>
        /// <param name="experiment">The experiment.</param>
        private void StartApplication<TApplicationType>(Experiment experiment) where TApplicationType : IApplication
        {
            // The finally block keeps the AppContext set for this start from staying on the
            // resolver after resolution, whether it succeeds or throws.
            try
            {
                // The handler is added on every start, so after three starts one completed check
                // runs it three times.
                suiteUpdater.bgw.RunWorkerCompleted += Bgw_RunWorkerCompleted;
                suiteUpdater.CheckForNewerVersion();

                // The creation time is stored on the experiment in database form and converted
                // back for the experiment settings.
                experiment.TimeCreated = UnixTimeConverter.ToDBTime(DateTime.Now);

                // Log information

                Log.Info("Experiment Started");

                // Start experiment

                object appC = new object();
                // One new object serves as both contexts; the resolver's reference is cleared in
                // finally, while the infrastructure keeps its reference.
                DependencyResolver.Instance.AppContext = appC;
                // A new ExperimentSettings replaces any earlier one before it is filled and passed
                // to CalibrationsHelper.
                appInfrastructure.ExperimentSettings = new ExperimentSettings { Type = _experimentType };
                appInfrastructure.AppContext = appC;

                appInfrastructure.ExperimentSettings.ExperimentDescription = experiment.Description;
                appInfrastructure.ExperimentSettings.Created = UnixTimeConverter.FromDBTime(experiment.TimeCreated);
                appInfrastructure.AppMode = _isLoad ? AppMode.Loaded : AppMode.New;
                appInfrastructure.CalibrationsHelper = new CalibrationsHelper(
                    appInfrastructure.ExperimentSettings, appInfrastructure, new InfrastructureService());
                appInfrastructure.ExperimentSettings.ExperimentId = experiment.Id;

                // If load case, parse devices
                if (_isLoad)
                {
                    // Devices are fetched from the service only when an existing experiment is
                    // loaded, keyed by its Id.
                    appInfrastructure.DeviceManager.ExperimentDaqDevices = _service.LoadDevices(experiment.Id);
                }

                appInfrastructure.IsTempFile = _isTempFile;
                // Resolving TApplicationType right after this is what creates the application; the
                // instance is not kept here.
                EventLogManager.AddCurrentProcessId();
                // Get the application from DI

                DependencyResolver.Instance.Get<TApplicationType>();
            }
            finally
            {
                DependencyResolver.Instance.AppContext = null;
            }
        }

        /// <summary>
        /// Runs when the update check's worker finishes: the firmware version is stored on the
        /// infrastructure and broadcast in MsgFirmwareVersionCheckReady.
        /// </summary>
        private void Bgw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            appInfrastructure.BriteZaFirmwareVersion = suiteUpdater.BriteZaFirmwareVersion;
            System.Version appFirmwareVersion = suiteUpdater.BriteZaFirmwareVersion;

            appInfrastructure.Messenger.Send(new MsgFirmwareVersionCheckReady(appFirmwareVersion));
        }


    }
}
