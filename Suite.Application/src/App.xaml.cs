namespace Suite.Application
{
    #region

    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Net;
    using System.Reflection;
    using System.Threading;
    using System.Windows;
    using System.Windows.Markup;
    using System.Windows.Threading;
    using GalaSoft.MvvmLight.Threading;
    using log4net;
    using Microsoft.Win32;
    using Suite.Foundation;
    using Suite.Infrastructure;
    using Suite.Utilities;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.SplashScreen;

    #endregion

    public partial class App : Application
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private bool _ishandled;
        private Timer _crashKillTimer;

        /// <summary>
        /// Order matters: the dispatcher helper, PATH and culture are set before any window or
        /// chart exists, and both crash handlers are attached before startup work begins.
        /// </summary>
        private App()
        {
            // MVVM Light captures the dispatcher of the calling thread, so this must run on the UI
            // thread.
            DispatcherHelper.Initialize();
            var key = Registry.LocalMachine.OpenSubKey(
                "SYSTEM\\CurrentControlSet\\Control\\Session Manager\\Environment");
            // Without the key, PATH stays as the process inherited it.
            if (key != null)
            {
                var localMachineValue = (string)key.GetValue("PATH");
                var processValue = Environment.GetEnvironmentVariable("PATH", EnvironmentVariableTarget.Process);
                // Machine entries come first and so win on lookup. Entries in both lists appear
                // twice. A missing machine value leaves a leading ';' before the process PATH.
                var value = localMachineValue + ";" + processValue;
                Environment.SetEnvironmentVariable("PATH", value, EnvironmentVariableTarget.Process);
            }

            Log.Info(Environment.GetEnvironmentVariable("PATH", EnvironmentVariableTarget.Process));

            // Runs before any window is built, so the key is already in place when the first chart
            // surface is created.
            SciChart.Charting.Visuals.SciChartSurface.SetRuntimeLicenseKey("YOUR-SCICHART-RUNTIME-LICENSE-KEY");

            // Only the UI thread is switched to the invariant culture; threads started later keep
            // the system culture.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;

            AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;

            // Reads CurrentCulture after the switch above, so WPF bindings format with that
            // culture. OverrideMetadata may be called only once per type, and this constructor
            // runs once per AppDomain.
            FrameworkElement.LanguageProperty.OverrideMetadata(
                typeof(FrameworkElement),
                new FrameworkPropertyMetadata(
                    XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));

            Dispatcher.UnhandledException += OnDispatcherUnhandledException;
        }

        /// <summary>
        /// This is called last chance and indicates that the application is in a bad
        /// corrupt state and will close itself down
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Only the first crash is reported. A later exception is left unhandled, and the
            // watchdog already started will end the process.
            if (_ishandled)
            {
                e.Handled = false;
                return;
            }

            _ishandled = true;
            StartCrashWatchdog();
            ExperimentHelper.DeleteLockFile(SuiteConnection.CurrentDbPath);
            Log.Fatal("Unhandled exception", e.Exception);

            Log.Info("Automatic error report sent on Suite crash (OnDispatcherUnhandledException)");

            // Leaving it unhandled lets the exception reach the AppDomain handler, which returns
            // early because _ishandled is already set.
            e.Handled = false; // CRASH FAST & EARLY

            ShowCrashDialog();

            // The upload runs off the UI thread and kills the process when it ends, whether or not
            // it succeeded.
            var workerDoHttpCommunication = new BackgroundWorker();
            workerDoHttpCommunication.DoWork += HttpCommunicationWorkerDoWork;
            workerDoHttpCommunication.WorkerSupportsCancellation = true;
            workerDoHttpCommunication.RunWorkerAsync();
        }

        private void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (_ishandled)
            {
                return;
            }

            _ishandled = true;
            StartCrashWatchdog();
            // Runs before logging so the experiment lock file is removed even if later steps fail.
            ExperimentHelper.DeleteLockFile(SuiteConnection.CurrentDbPath);

            Log.Fatal("Unhandled exception", e.ExceptionObject as Exception);
            ShowCrashDialog();
            // Runs synchronously on the crashing thread; e is null, which this method never reads.
            HttpCommunicationWorkerDoWork(sender, null);

            Log.Info("Automatic error report sent on Suite crash (CurrentDomainOnUnhandledException)");
        }

        /// <summary>
        /// Only WebException is logged, but any exception still reaches the finally block, so the
        /// process always ends here.
        /// </summary>
        private void HttpCommunicationWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                var logUploader = LogUploader.InstanceLogUploader;

                logUploader.CopyFilesToUploadFolder();
                logUploader.UploadFilesFromUploadFolder(UploadReason.UnhandledException);
            }
            catch (WebException httpEx)
            {
                Log.Warn("An error occured during a uploading to upload folder", httpEx);
            }
            finally
            {
                ForceKill();
            }
        }

        /// <summary>
        /// Exceptions are swallowed because the callers are crash paths and a timer callback, where
        /// a throw would have no handler.
        /// </summary>
        private static void ForceKill()
        {
            try
            {
                Process.GetCurrentProcess().Kill();
            }
            catch
            {
            }
        }

        // Shows the crash message on the dispatcher so the user sees why
        // the application is going down.
        private void ShowCrashDialog()
        {
            try
            {
                var d = System.Windows.Application.Current?.Dispatcher;
                if (d == null)
                {
                    return;
                }

                Action show = () =>
                {
                    try
                    {
                        DialogParameters p = new DialogParameters()
                        {
                            Content = "syteLor Solutions has encountered a serious error. \n\nPlease restart the software.\r\nIf the problem continues, please contact Cyveto.",
                            Header = "syteLor Solutions error",
                        };
                        SafeDialog.Alert(p);
                    }
                    catch (Exception dialogEx)
                    {
                        Log.Warn("Could not show crash dialog", dialogEx);
                    }
                };

                // On the UI thread the dialog is shown at once. From another thread it is queued
                // and may never show if the dispatcher has stopped, which is why the watchdog
                // exists.
                if (d.CheckAccess())
                {
                    show();
                }
                else
                {
                    d.BeginInvoke(show);
                }
            }
            catch (Exception ex)
            {
                Log.Warn("Could not dispatch crash dialog", ex);
            }
        }

        // Timer that kills the process 10 s after StartCrashWatchdog() is
        // called, also when the Dispatcher no longer pumps.
        private void StartCrashWatchdog()
        {
            try
            {
                // The timer fires once (infinite period). It is kept in a field so it stays
                // referenced until it fires.
                this._crashKillTimer = new Timer(_ => ForceKill(), null, TimeSpan.FromSeconds(10), Timeout.InfiniteTimeSpan);
            }
            catch (Exception ex)
            {
                Log.Warn("Could not start crash watchdog timer", ex);
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // Close the splash screen as soon as any dialog window is loaded.
            EventManager.RegisterClassHandler(
                typeof(RadWindow),
                FrameworkElement.LoadedEvent,
                new RoutedEventHandler(OnAnyDialogLoaded),
                handledEventsToo: true);

            // Set image, content and footer of the splash screen directly.
            var dataContext = (SplashScreenDataContext)RadSplashScreenManager.SplashScreenDataContext;
            dataContext.ImagePath = "pack://application:,,,/Images/splash.png";

            // The arguments here exclude the executable. The match is case-sensitive, and the
            // result is used only for splash text: "Logger" shows "Loading syteLor Log", and any
            // unknown or missing argument shows "Loading syteLor".
            var startupMode = e.Args.Length > 0 ? e.Args[0] : "";
            switch (startupMode)
            {
                case "Logger":
                    startupMode = "Log";
                    break;
                case "Profiling":
                    startupMode = "Profile";
                    break;
                case "Rate":
                case "Photo":
                case "Stox":
                case "Field":
                    break;
                default:
                    startupMode = "";
                    break;
            }
            dataContext.Content = string.IsNullOrEmpty(startupMode) ? "Loading syteLor" : $"Loading syteLor {startupMode}";
            dataContext.Footer = "Copyright © 2010-2026, Cyveto A/S";

            // Shown only after image, content and footer are set.
            RadSplashScreenManager.Show();
        }

        private void OnAnyDialogLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var dispatcherObject = sender as System.Windows.Threading.DispatcherObject;
                // Dialogs on another dispatcher's thread are ignored, so the splash is only closed
                // from this dispatcher's thread.
                if (dispatcherObject != null && dispatcherObject.Dispatcher != Dispatcher)
                {
                    return;
                }

                if (RadSplashScreenManager.IsSplashScreenActive)
                {
                    RadSplashScreenManager.Close();
                }
            }
            catch (Exception ex)
            {
                Log.Warn("Splash backstop failed to close the splash", ex);
            }
        }
    }
}
