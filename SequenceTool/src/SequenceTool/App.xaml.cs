/*
 * WPF application class that, on startup, resolves the project model and dialog service, hooks
 * unhandled-exception reporting, and opens a project named on the command line or else starts a
 * new one. It then registers three service factories. Failures on the UI thread and on other
 * threads are logged at fatal level and shown to the user in a message box, except non-terminating
 * failures on other threads, which only log a warning.
 */
using System;
using log4net;
using System.Windows;
using System.Reflection;
using System.Windows.Threading;
using SequenceTool.Models;
using SequenceTool.ViewModels;
using SequenceTool.Services.TelvaLio;

namespace SequenceTool
{
    public partial class App : AppBase
    {
        /// <summary>
        /// Assigned in the static constructor, so it is ready before any instance method logs.
        /// </summary>
        private static readonly ILog log;
        /// <summary>
        /// Null until OnStartup resolves it, so ProcessArgs must not run earlier.
        /// </summary>
        private IMainModel projectModel;
        private IMainDialogService mainDialogService;

        public App()
        {
        }

        /// <summary>
        /// Only a single argument is taken as a project path; with zero or several arguments
        /// nothing is opened. DataVersionException is caught before DataException, so a version
        /// mismatch gets its own report. Any other exception propagates out of startup.
        /// </summary>
        protected virtual void ProcessArgs(string[] args)
        {
            if (args.Length == 1)
            {
                string projectPath = args[0];
                try
                {
                    log.Info("Opening project path passed on command line: " + projectPath);

                    projectModel.Load(projectPath);
                }
                catch (DataVersionException)
                {
                    mainDialogService.ReportUnsupportedProjectVersion(projectPath);
                }
                catch (DataException)
                {
                    mainDialogService.ReportInvalidProject(projectPath);
                }
            }
        }

        static App()
        {
            log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        }

        private static void FindDebugLibs()
        {
            var binDir = Environment.CurrentDirectory + @"\..";
            var buildRoot = binDir + @"\..\BuildUtils";
            var packagesFile = binDir + @"\Packages.txt";
            IxdeLio.Utils.PackageEnvironment.ReadPackagesFile(buildRoot, packagesFile);
        }

        private void OnStartup(object sender, StartupEventArgs e)
        {
            // These must be resolved before ProcessArgs, which uses both.
            projectModel = DependencyResolver.Get<IMainModel>();
            mainDialogService = DependencyResolver.Get<IMainDialogService>();

            log.Info("Application starting");
            log.Info(e.Args);

            // Hooked before the project load, so failures on other threads from then on are
            // logged.
            AppDomain.CurrentDomain.UnhandledException += OnCurrentDomainUnhandledException;

            ProcessArgs(e.Args);

            // Covers both no argument and a load that failed with a reported error.
            if (!projectModel.IsProjectOpen)
            {
                projectModel.NewProject();
            }

            // Services are registered only once a project is open or newly created.
            var serviceManager = DependencyResolver.Get<IServiceManager>();
            serviceManager.RegisterService(new Clock.Factory());
            serviceManager.RegisterService(new Deployments.Factory());
            serviceManager.RegisterService(new RemoteUserInterface.Factory());
        }

        private void OnExit(object sender, ExitEventArgs e)
        {
            log.Info("Application shutting down");
        }

        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            log.Fatal("Unhandled exception", e.Exception);
            // Leaving Handled false lets WPF treat the exception as unhandled after this handler
            // returns, so the modal box below is shown before the process ends.
            e.Handled = false;

            MessageBox.Show(" ProgrammingTool has encountered a serious error. \n\n" +
                                    "Please restart the software. If problem continues, " +
                                    "please contact Cyveto: " + e.Exception.Message,
                            "Unrecoverable error", 
                            MessageBoxButton.OK, 
                            MessageBoxImage.Hand);
        }

        private void OnCurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // When the runtime is about to end the process, the user is told; otherwise the
            // exception is only logged as a warning. The "as" cast yields null when the thrown
            // object is not an Exception.
            if (e.IsTerminating)
            {
                log.Fatal("Unhandled exception in non-UI thread", e.ExceptionObject as Exception);
                MessageBox.Show(" ProgrammingTool has encountered a serious error. \n\n" +
                                        "Please restart the software. If problem continues, " +
                                        "please contact Cyveto.",
                                "Unrecoverable error", 
                                MessageBoxButton.OK, 
                                MessageBoxImage.Hand);
            }
            else
            {
                log.Warn("Unhandled exception in non-UI thread", e.ExceptionObject as Exception);
            }
        }
    }
}
