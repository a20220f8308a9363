/*
 * Handles startup, shutdown and crash reporting for a WPF application. OnStartup resolves the
 * project model and dialog service, logs the runtime environment and hooks AppDomain-level
 * exceptions. It then tries to open a project path given on the command line, falls back to a new
 * project, and finally registers three service factories. Unhandled exceptions from the dispatcher
 * or from other threads are logged, and the user is alerted when the failure ends the process.
 * FindDebugLibs resolves folders relative to the working directory and hands them to
 * PackageEnvironment to extend PATH.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using IxdeLio.Utils;
using log4net;
using SequenceTool.Models;
using SequenceTool.ViewModels;

namespace SequenceTool {
	public partial class App : AppBase {
		static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Both fields are assigned at the start of OnStartup and are null before that, so
		/// ProcessArgs must run only after they are set.
		/// </summary>
		IMainModel projectModel;
		IMainDialogService mainDialogService;

		/// <summary>
		/// Only exactly one argument counts as a project path; none or several are ignored. A file
		/// that can't be read (missing, locked) is reported too.
		/// </summary>
		protected virtual void ProcessArgs(string[] args) {
			if (args.Length == 1) {
				var projectPath = args[0];
				try {
					log.Info("Opening project path passed on command line: " + projectPath);
					projectModel.Load(projectPath);
				} catch (DataVersionException) {
					mainDialogService.ReportUnsupportedProjectVersion(projectPath);
				} catch (DataException) {
					mainDialogService.ReportInvalidProject(projectPath);
				} catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) {
					mainDialogService.ReportProjectLoadFailed(projectPath);
				}
			}
		}

		/// <summary>
		/// With the current directory C:\a\bin, the packages file resolves to C:\a\Packages.txt and
		/// the build-utils root to C:\BuildUtils.
		/// </summary>
		static void FindDebugLibs() {
			var currentDir = Environment.CurrentDirectory;
			var processGraphPackageRoot = currentDir + @"\..";
			var buildUtilsRoot = processGraphPackageRoot + @"\..\BuildUtils";
			var packagesFile = processGraphPackageRoot + @"\Packages.txt";

			PackageEnvironment.ReadPackagesFile(buildUtilsRoot, packagesFile);
		}

		void OnStartup(object sender, StartupEventArgs e) {
			projectModel = DependencyResolver.Get<IMainModel>();
			mainDialogService = DependencyResolver.Get<IMainDialogService>();

			log.Info("Application starting");
			log.Info(e.Args);
			LogEnvironment();
			// This is registered after environment logging, so exceptions thrown earlier in
			// startup are not routed to this handler.
			AppDomain.CurrentDomain.UnhandledException += OnCurrentDomainUnhandledException;

			ProcessArgs(e.Args);

			// Covers a missing argument, more than one argument, or a load that failed, so startup
			// continues with an empty project.
			if (!projectModel.IsProjectOpen) {
				projectModel.NewProject();
			}

			var servicesManager = DependencyResolver.Get<IServiceManager>();
			servicesManager.RegisterService(new Services.TelvaLio.Clock.Factory());
			servicesManager.RegisterService(new Services.TelvaLio.Deployments.Factory());
			servicesManager.RegisterService(new Services.TelvaLio.RemoteUserInterface.Factory());
		}

		void LogEnvironment() {
			// Any failure is downgraded to a warning so that logging problems cannot stop startup.
			try {
				var version = Assembly.GetExecutingAssembly();
				log.Info($"syteLor Field version {version.GetName().Version}");
				log.Info($"OS {Environment.OSVersion} ({(Environment.Is64BitOperatingSystem ? "64-bit" : "32-bit")}), CLR {Environment.Version}, {(Environment.Is64BitProcess ? "64-bit process" : "32-bit process")}");
				log.Info($"Culture {CultureInfo.CurrentCulture.Name} (UI {CultureInfo.CurrentUICulture.Name}), decimal separator '{NumberFormatInfo.CurrentInfo.NumberDecimalSeparator}'");
				log.Info($@"Log folder {Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Cyveto\syteLor Solutions\Logs")}");
			} catch (Exception ex) {
				log.Warn("Unable to log the environment", ex);
			}
		}

		void OnExit(object sender, ExitEventArgs e) {
			log.Info("Application shutting down");
		}

		void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e) {
			log.Fatal("Unhandled exception", e.Exception);
			// Leaving Handled false lets the exception continue and end the application after the
			// message box is closed.
			e.Handled = false; // Terminate the application
			MessageBox.Show(" syteLor Field has encountered a serious error. \n\nPlease restart the software.\r\nIf the problem continues, please contact Cyveto: " + e.Exception.Message,
				"Unrecoverable error",
				MessageBoxButton.OK,
				MessageBoxImage.Error);
		}

		void OnCurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e) {
			// Only when the runtime is about to end the process is the user shown a dialog;
			// otherwise a warning is logged. The cast yields null for non-Exception objects, so
			// those are logged without exception details.
			if (e.IsTerminating) {
				log.Fatal("Unhandled exception in non-UI thread", e.ExceptionObject as Exception);
				MessageBox.Show(" syteLor Field has encountered a serious error. \n\nPlease restart the software.\r\nIf the problem continues, please contact Cyveto.",
					"Unrecoverable error",
					MessageBoxButton.OK,
					MessageBoxImage.Error);
			} else {
				log.Warn("Unhandled exception in non-UI thread", e.ExceptionObject as Exception);
			}
		}
	}
}
