/*
 * Shared helpers for a WPF application that uses Telerik controls. Two attached properties let
 * bound view models close dialogs by setting a result, a singleton command closes the window
 * passed to it, and SteadyClock derives the current time from one wall-clock snapshot plus a
 * stopwatch. ExperimentHelper drives the experiment save and open dialogs and the per-experiment
 * lock files through static state, and FieldDeviceSettings supplies host addresses. SuiteUpdater
 * posts machine data to an update server on a BackgroundWorker, uses the returned XML to refresh
 * the sensor properties file and offer a newer installer, then marshals confirmation dialogs to
 * the captured UI dispatcher. The dialogs chain in order: confirm, progress download, confirm
 * close-all, then launch the installer and exit, with the downloaded file handed between steps
 * through the _file field.
 */
using log4net;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Linq;
using Suite.Foundation;
using Suite.Utilities.Progressdialog;
using Telerik.Windows.Controls;

namespace Suite.Utilities
{
    /// <summary>
    /// Process-wide slot for a window reference; it stays null until some caller assigns it.
    /// </summary>
    public static class MainWindowHolder
    {
        public static System.Windows.Window Value { get; set; }
    }

    public class ModelTelerikDialogResult
    {
        /// <summary>
        /// Binding or setting this attached property on a RadWindow fires
        /// OnSetDialogResultCallback, which stores the value and closes the window. The callback
        /// fires only when the value changes, so setting the same value twice closes the window
        /// once.
        /// </summary>
        public static readonly DependencyProperty DialogResultProperty =
            DependencyProperty.RegisterAttached("DialogResult", typeof(bool?), typeof(ModelTelerikDialogResult),
                new PropertyMetadata(OnSetDialogResultCallback));

        public static void SetDialogResult(RadWindow childWindow, bool? dialogResult)
        {
            childWindow.SetValue(DialogResultProperty, dialogResult);
        }

        public static bool? GetDialogResult(RadWindow childWindow)
        {
            return childWindow.GetValue(DialogResultProperty) as bool?;
        }

        /// <summary>
        /// Targets that are not RadWindow instances are ignored. Unlike the WPF Window variant in
        /// ModelDialogResult, this callback also closes the window itself after storing the result.
        /// </summary>
        private static void OnSetDialogResultCallback(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs e)
        {
            var window = dependencyObject as RadWindow;

            if (window != null)
            {
                window.DialogResult = e.NewValue as bool?;
                window.Close();
            }
        }

    }

    public class SuiteUpdater
    {
        /// <summary>
        /// Server reply from the last SendUserData call, written on the worker thread; the confirm
        /// dialog's Closed lambda reads the installer url from it later, on the UI thread.
        /// </summary>
        private XDocument doc;
        /// <summary>
        /// Target of the most recent download, set by FetchSensorProperties or by the installer
        /// download; OnCloseAllConfirmed checks and launches whatever it points to.
        /// </summary>
        private FileInfo _file;
        /// <summary>
        /// Captured in CheckForNewerVersion so the worker can queue dialogs back to that thread;
        /// Dispatcher.CurrentDispatcher belongs to the calling thread, so the method must be called
        /// on the UI thread.
        /// </summary>
        private Dispatcher _mainDispatcher;

        /// <summary>
        /// Each CheckForNewerVersion call adds another DoWork handler and calls RunWorkerAsync,
        /// which throws while the worker is still busy, so call it once per updater.
        /// </summary>
        public BackgroundWorker bgw = new BackgroundWorker();
        public BackgroundWorker bgwSensor = new BackgroundWorker();

        private readonly ILog _log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Lives under the common application data folder, so every user on the machine shares one
        /// copy; FetchSensorProperties keeps its backup beside it with ".old.xml" appended.
        /// </summary>
        public static readonly string SensorPropertiesFilePath =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), 
                "Cyveto", 
                "SensorTrace Suite",
                "sensor.xml");

        /// <summary>
        ///     The index of the window that is both visible and active; -1 when there is none.
        /// </summary>
        public static int SelectOwnerIndex(List<bool> visible, List<bool> active)
        {
            // The two lists are read in parallel, so active must have at least as many items as
            // visible. Example: visible [true, true] and active [false, true] give 1; all false
            // gives -1.
            for (var i = 0; i < visible.Count; i++)
            {
                if (visible[i] && active[i])
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Filled from the server reply on the worker thread; it stays null until a reply has been
        /// parsed.
        /// </summary>
        public Version BriteZaFirmwareVersion { get; set; }
        /// <summary>
        /// Set whenever the server reply parses, even when no download follows because the local
        /// file is current.
        /// </summary>
        public Version SensorPropertiesVersion { get; set; }

        /// <summary>
        /// Compares the integer version in the local sensor file with the server's and starts a
        /// download only when the server's is higher. Failures are logged, never thrown.
        /// </summary>
        public void CheckForNewSensors(XDocument serverXML)
        {
            // 0.0 makes a missing or unreadable local file count as older than any server version
            // of 1 or more. Example: server "3" gives 3.0 > 0.0 and a download; server "0" gives
            // 0.0 <= 0.0 and none.
            var fileVersion = new Version(0, 0);

            if (File.Exists(SensorPropertiesFilePath))
            {
                try
                {
                    var sensorPropertiesXml = XDocument.Load(SensorPropertiesFilePath);

                    // Only the first version element is read, and it must be a whole number; "3.1"
                    // fails int.Parse, is logged, and leaves 0.0, which forces a download.
                    fileVersion =
                        new Version(int.Parse(sensorPropertiesXml.Descendants("version").First().Value), 0);
                }
                catch (Exception ex)
                {
                    _log.Error("Attempt to parse local sensor.xaml version failed: " + ex.ToString());
                }
            }
            try
            {
                if (serverXML != null)
                {
                    // First() throws when the element is absent and int.Parse throws on
                    // non-integers; both land in the catch below, so nothing is downloaded.
                    var serverVersion =
                        new Version(int.Parse(serverXML.Descendants("sensor_properties_version").First().Value), 0);

                    if (serverVersion != null)
                    {
                        SensorPropertiesVersion = serverVersion;
                    }

                    // The url is read before the version comparison, so a reply without it aborts
                    // the check even when no download would be needed.
                    var url = serverXML.Descendants("sensor_properties_file_url").First().Value;

                    if (serverVersion <= fileVersion)
                        return;

                    // Returns as soon as the download has started, so the file is not yet replaced
                    // when this method returns.
                    FetchSensorProperties(url);
                }
            }
            catch (Exception e)
            {
                _log.Warn("Unable to connect to Cyveto: " + e);
            }
        }

        public void CheckForNewerVersion()
        {
            // Must run before the worker starts, because the DoWork lambda posts the dialog
            // through this dispatcher.
            _mainDispatcher = Dispatcher.CurrentDispatcher;

            // Runs on the calling thread before the worker starts, so a version string that
            // Version.Parse rejects throws to the caller here.
            var currentVersion = Version.Parse(HardwareHelpers.GetVersionNumber(false));

            bgw.DoWork += (sender, e) =>
            {
                try
                {
                    // Removes an installer left by an earlier run; the same temp path is the
                    // target of a later installer download. A locked file is only logged, and the
                    // check continues.
                    var oldInstallFile = Path.GetTempPath() + "suiteinstall.exe";
                    if (File.Exists(oldInstallFile))
                    {
                        File.Delete(oldInstallFile);
                    }
                }
                catch (Exception ex)
                {
                    _log.Warn("Error accessing autoupdatefile: " + ex);
                }
                try
                {
                    // SendUserData returns null on any failure, and then nothing else happens in
                    // this run.
                    doc = SendUserData();

                    if (doc != null)
                    {

                        // The sensor check runs before the application version comparison, so
                        // sensor properties are refreshed even when the application is current.
                        CheckForNewSensors(doc);

                        // new Version(string) needs at least major.minor; a single number throws,
                        // and the catch skips the application version check as well.
                        var firmware_version = new Version(doc.Descendants("briteza_firmware_version").First().Value);

                        if (firmware_version != null)
                        {
                            BriteZaFirmwareVersion = firmware_version;
                        }

                        var onlineVersion = new Version(doc.Descendants("version").First().Value);

                        // An equal or older online version ends the work without touching the
                        // registry.
                        if (onlineVersion <= currentVersion)
                            return;

                        // MaxValue is kept when the registry key is missing: Now minus MaxValue is
                        // negative, Days is below 8, and no prompt appears.
                        var updateTime = DateTime.MaxValue;

                        using (var rkey =
                            Registry.CurrentUser.OpenSubKey("SOFTWARE\\Cyveto SensorTrace Suite", true))
                        {
                            if (rkey != null)
                            {
                                if (!rkey.GetValueNames().Contains("UpdateTime"))
                                {
                                    // The first time the value is missing it is seeded with
                                    // MinValue, so the prompt appears on this run.
                                    rkey.SetValue("UpdateTime", DateTime.MinValue.ToBinary(), RegistryValueKind.QWord);
                                }
                                // Stored with ToBinary as a QWORD; the cast to long requires the
                                // value to be of that kind.
                                updateTime = DateTime.FromBinary((long)rkey.GetValue("UpdateTime"));
                            }
                        }

                        // Days counts whole days only: 7 days and 23 hours gives 7, so no prompt.
                        // A refusal stores Now, giving about an eight-day quiet period.
                        var timespan = DateTime.Now.Subtract(updateTime);

                        if (timespan.Days >= 8)
                        {
                            // RadWindow must be created on the UI thread; BeginInvoke queues the
                            // dialog without waiting, so the worker finishes at once.
                            _mainDispatcher.BeginInvoke(new Action(() =>
                            {
                                _log.Info("Found newer suite version.");

                                #region Found the new version
                                #region Confirm installation window
                                // Confirm new installation dialog
                                var dialogParameters1 = new DialogParameters()
                                {
                                    Content = "A newer version of SensorTrace Suite is available for download.\n" +
                                              "Do you want to download and install the new version?\n" +
                                              "The update time depends on your internet connection,\n" +
                                              "but it will be approximately 5-10 minutes.\n" +
                                              "All Suite instances will be closed!",
                                    Header = "Newer version available",
                                    Owner =
                                        Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive),
                                    Closed = (s, eargs) => OnCheckForNewerVersionConfirmed(eargs,
                                            doc.Descendants("url").First().Value)
                                };
                                // The Closed lambda reads the installer url from doc only when the
                                // user closes the dialog.
                                RadWindow.Confirm(dialogParameters1);
                                #endregion
                                #endregion
                            }));
                        }
                    }
                }
                catch (Exception ex)
                {
                    _log.Warn("Unable to connect to Cyveto: " + ex);
                }
            };

            bgw.RunWorkerAsync();
        }

        /// <summary>
        /// Posts form-encoded machine and license data and returns the parsed XML reply, or null
        /// after logging any exception.
        /// </summary>
        private XDocument SendUserData()
        {
            try
            {
                var args = Environment.GetCommandLineArgs();
                var caller = "Error";

                // The first argument after the program path is sent as aname; without one the
                // string "Error" is sent.
                if (args.Length > 1 && args[1] != null)
                {
                    caller = args[1];
                }

                //URL of the server that we post our data
                // The "UpdateCheckUrl" appSettings entry of the program's configuration, else the server's
                var httpWReq = (HttpWebRequest)WebRequest.Create(System.Configuration.ConfigurationManager.AppSettings["UpdateCheckUrl"] ?? "http://license.vendor.example/license.php");

                string sensorTraceSerialString;

                try
                {
                     // A CryptographicException from decryption is handled by the catch below,
                     // which picks between the trial text and "User has no license".
                     sensorTraceSerialString = Foundation.License.GetDecryptedLicense();
                        
                    // && binds tighter than ||, so the trial text is sent when there is no
                    // license, or when a registered trial is still valid even though a license
                    // decrypted.
                    if (sensorTraceSerialString == "User has no license" || TrialHandler.IsTrialRegistered() &&
                                TrialHandler.IsTrialStillValid())
                    {
                        sensorTraceSerialString =
                                    "Trial: " + TrialHandler.GetTrialDaysLeft();
                        }
                }
                catch (CryptographicException)
                {
                    sensorTraceSerialString = TrialHandler.IsTrialRegistered() && TrialHandler.IsTrialStillValid()
                            ? "Trial: " + TrialHandler.GetTrialDaysLeft()
                            : "User has no license";
                }

                var versionNumber = HardwareHelpers.GetVersionNumber(true);
                var hardwareId = HardwareHelpers.GetHardwareId();
                var systemInfo = HardwareHelpers.GetSystemInfo();

                // Only the system info is percent-escaped; the other values are inserted as they
                // are.
                var postString = "sn=" + sensorTraceSerialString + "&vn=" + versionNumber +
                    "&hid=" + hardwareId + "&aname=" + caller +
                    "&si=" + Uri.EscapeDataString(systemInfo);

                // ASCII encoding turns any non-ASCII character into '?', so the body length always
                // equals the character count.
                byte[] postBytes = Encoding.ASCII.GetBytes(postString);

                //Telling the HttpWebRequest that we're going to use POST

                httpWReq.Method = "POST";

                //Name of the user agent

                httpWReq.UserAgent = "Anonymous";

                //We're posting a form - this content is sent to the server.

                httpWReq.ContentType = "application/x-www-form-urlencoded";

                // Must equal the number of bytes written to the request stream below.
                httpWReq.ContentLength = postBytes.Length;

                //Streaming out our variables to the server
                using (Stream reqStream = httpWReq.GetRequestStream())
                {
                    reqStream.Write(postBytes, 0, postBytes.Length);
                    reqStream.Flush();
                }
                //Get a response from the server

                WebResponse webResponse = httpWReq.GetResponse();

                // A reply body that is not XML throws here, and the method then returns null.
                var doc = XDocument.Load(webResponse.GetResponseStream());

                // Logged only after the reply has parsed.
                _log.Info("The hardware id is: " + hardwareId);

                return doc;
            }
            catch (Exception e)
            {
                _log.Warn("An error occurred during httprequest to webhotel", e);
            }
            return null;
        }

        /// <summary>
        /// Moves the current sensor file to the backup path, downloads the new one into the
        /// original path in the background, and restores the backup when the download fails.
        /// </summary>
        private void FetchSensorProperties(string url)
        {
            bool result = false;

            // Example: ...\sensor.xml gives the backup ...\sensor.xml.old.xml.
            var path = SensorPropertiesFilePath + ".old.xml";

            _log.Info("Downloading the sensor.xml (sensor properties file)");
            
            var sensorPropertiesWebClient = new WebClient();
            
            // The move runs outside the try, so a failure here propagates to CheckForNewSensors
            // and is logged there as a connection warning.
            if (File.Exists(SensorPropertiesFilePath))
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                    _log.Error("Deleted backup file"); 
                }
                File.Move(SensorPropertiesFilePath, path);
            }

            try
            {
                var sensorPropertiesFile = SensorPropertiesFilePath;
                _file = new FileInfo(sensorPropertiesFile);

                // Pass some status information out of the lambdas.
                var stateMonitor = new object();
                var isComplete = false;
                var progress = 0;

                // Set up lambdas to handle download events.
                sensorPropertiesWebClient.DownloadProgressChanged +=
                    (sender, args) =>
                    {
                        lock (stateMonitor)
                        {
                            progress = (int)(100.0 * args.BytesReceived / args.TotalBytesToReceive);
                        }
                    };

                sensorPropertiesWebClient.DownloadFileCompleted +=
                    (sender, args) =>
                    {
                        lock (stateMonitor)
                        {
                            isComplete = true;
                            // Counts as success only when the transfer was neither cancelled nor
                            // failed.
                            result = !args.Cancelled && args.Error == null;
                        }

                        // A failed download leaves the sensor properties as they were.
                        if (!result && File.Exists(path))
                        {
                            // Overwrites whatever partial file the download left. The backup stays
                            // on disk after a successful download as well.
                            File.Copy(path, SensorPropertiesFilePath, true);
                            _log.Warn("Sensors file xml not downloaded, the previous one is kept.", args.Error);
                        }
                        else if (result)
                        {
                            _log.Info("Sensors file xml updated, download finished.");
                        }
                    };

                // Returns at once; the handlers above run as the transfer progresses and ends.
                sensorPropertiesWebClient.DownloadFileAsync(new Uri(url), _file.FullName);
                    // Calling DownloadFileAsync prevents WebException to be thrown.

            }
            catch (Exception e)
            {
                // Reached when the download cannot start, for example when the url is not a valid
                // Uri.
                sensorPropertiesWebClient.CancelAsync();

                // A download that cannot start leaves the sensor properties as they were.
                if (File.Exists(path))
                {
                    File.Copy(path, SensorPropertiesFilePath, true);
                }
                _log.Warn("Sensors file xml not downloaded, the previous one is kept.", e);
            }
        }

        /// <summary>
        /// Runs when the first confirm closes: true downloads the installer under a progress
        /// dialog, false records the refusal time, and null (closed without a choice) does nothing.
        /// </summary>
        private void OnCheckForNewerVersionConfirmed(WindowClosedEventArgs eventArg, string url)
        {
            if (eventArg.DialogResult != null && (bool)eventArg.DialogResult)
            {
                #region Confirmed the new installation

                #region Wait window

                // Wait for the download
                var progressDialogResult = ProgressDialog.Execute(
                        Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive),
                "Downloading new version of SensorTrace Suite",
                        bw =>
                        {
                            // Set only by the completion handler; stays false on cancellation or
                            // error.
                            bool result = false;

                            _log.Info("User pressed download new suite version");

                            var client = new WebClient();

                            try
                            {
                                var installfile = Path.GetTempPath() + "suiteinstall.exe";
                                // Points _file at the installer so OnCloseAllConfirmed can check
                                // and launch it.
                                _file = new FileInfo(installfile);

                                // Pass some status information out of the lambdas.
                                var stateMonitor = new object();
                                var isComplete = false;
                                var progress = 0;

                                // Set up lambdas to handle download events.
                                client.DownloadProgressChanged +=
                                    (sender, args) =>
                                    {
                                        lock (stateMonitor)
                                        {
                                            // Example: 512 of 2048 bytes gives 25.
                                            progress = (int)(100.0 * args.BytesReceived / args.TotalBytesToReceive);
                                        }
                                    };

                                client.DownloadFileCompleted +=
                                    (sender, args) =>
                                    {
                                        lock (stateMonitor)
                                        {
                                            isComplete = true;
                                            result = !args.Cancelled && args.Error == null;
                                        }
                                    };

                                client.DownloadFileAsync(new Uri(url), _file.FullName);
                                    // Calling DownloadFileAsync prevents WebException to be thrown.

                                // Loop until completed.
                                while (true)
                                {
                                    lock (stateMonitor)
                                    {
                                        if (isComplete)
                                        {
                                            break;
                                        }
                                        ProgressDialog.Report(bw, progress,
                                            string.Format("{0}% downloaded", progress));
                                    }
                                    Thread.Sleep(100);

                                    // On cancel the loop breaks before the completion handler can
                                    // set result, so the method returns false and no close-all
                                    // prompt follows.
                                    if (bw.CancellationPending)
                                    {
                                        client.CancelAsync();
                                        break;
                                    }
                                }

                                _log.Info("Suite update, download finished.");

                            }
                            catch (WebException e)
                            {
                                client.CancelAsync();
                            }

                            return result;
                        },
                        new ProgressDialogSettings(showTimeRemaining: true,
                            showCancelButton: true,
                            allowMarquee: false));

                #endregion

                #region Results window

                // Result window
                if (progressDialogResult.Result is bool && (bool)progressDialogResult.Result)
                {
                    var dialogParameters2 = new DialogParameters()
                    {
                        Content = "Do you want to close all instances of SensorTrace\n" +
                                  "Suite, and continue installation?",
                        Header = "Continue installation?",
                        Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive),
                        Closed = (s, eargs) => OnCloseAllConfirmed(eargs)
                    };
                    RadWindow.Confirm(dialogParameters2);
                }

                #endregion

                #endregion
            }
            if (eventArg.DialogResult != null && !(bool)eventArg.DialogResult)
            {
                #region Refused the new installation
                // Refused the new installation
                var rkey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Cyveto SensorTrace Suite", true);
                if (rkey != null)
                {
                    // Stores the refusal time that the eight-day check in CheckForNewerVersion
                    // reads.
                    rkey.SetValue("UpdateTime", DateTime.Now.ToBinary(), RegistryValueKind.QWord);
                    rkey.Close();
                }
                #endregion
            }
        }

        /// <summary>
        /// On confirmation, launches the downloaded installer and ends every running instance
        /// including this one; if the file is missing it shows an error instead.
        /// </summary>
        private void OnCloseAllConfirmed(WindowClosedEventArgs eventArg)
        {
            if (eventArg.DialogResult != null && (bool)eventArg.DialogResult)
            {
                #region Confirmed close all instances and continue installation

                // Only existence is checked, so a file of any size is launched.
                if (_file.Exists)
                {
                    #region Download good - Open install file and quit suite

                    // Find all suite Processes and kill them
                    var currProcess = Process.GetCurrentProcess();

                    // Other processes with this name are killed; this one is spared so it can
                    // still start the installer.
                    Process.GetProcessesByName("SensorTrace Suite").Where(t => t.Id != currProcess.Id).ToList().ForEach(t => t.Kill());
                    Process.GetProcessesByName("ProgrammingTool").ToList().ForEach(t => t.Kill());

                    _log.Info(String.Format("Download file size: {0}", _file.Length));
                    // The installer starts before this process ends.
                    Process.Start(_file.FullName);

                    // Runs before this process kills itself.
                    EventLogManager.RemoveCurrentProcessId();
                    currProcess.Kill();
                    Environment.Exit(0);

                    #endregion
                }
                else
                {
                    #region Download failed
                    var dialogParameters3 = new DialogParameters()
                    {
                        Content = "Could not download newest version",
                        Header = "Error",
                        Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive),
                    };
                    RadWindow.Confirm(dialogParameters3);
                    #endregion
                }
                #endregion
            }
        }
    }

    /// <summary>
    /// Singleton command whose parameter is the window to close; the private constructor keeps
    /// Instance the only object.
    /// </summary>
    public class CloseThisWindowCommand : ICommand
    {
        public static readonly ICommand Instance = new CloseThisWindowCommand();

        public bool CanExecute(object parameter)
        {
            return parameter is Window;
        }

        /// <summary>
        /// CanExecute depends only on the parameter's type, so there is never a change to raise;
        /// the empty accessors keep no subscribers.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        /// <summary>
        /// A parameter that is not a Window is ignored.
        /// </summary>
        public void Execute(object parameter)
        {
            if (this.CanExecute(parameter))
            {
                ((Window)parameter).Close();
            }
        }
        private CloseThisWindowCommand()
        {
        }
    }

    /// <summary>
    /// WPF Window version of the dialog-result attached property. Setting Window.DialogResult
    /// closes a window shown with ShowDialog and throws for one that was not shown modally.
    /// </summary>
    public class ModelDialogResult
    {
        public static readonly DependencyProperty DialogResultProperty =
            DependencyProperty.RegisterAttached("DialogResult", typeof(bool?), typeof(ModelDialogResult),
                new PropertyMetadata(OnSetDialogResultCallback));

        public static void SetDialogResult(Window childWindow, bool? dialogResult)
        {
            childWindow.SetValue(DialogResultProperty, dialogResult);
        }

        public static bool? GetDialogResult(Window childWindow)
        {
            return childWindow.GetValue(DialogResultProperty) as bool?;
        }

        private static void OnSetDialogResultCallback(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs e)
        {
            var window = dependencyObject as Window;

            if (window != null)
            {
                window.DialogResult = e.NewValue as bool?;
            }
        }
    }

    /// <summary>
    /// Time is a wall-clock snapshot plus stopwatch elapsed time, so changes to the system clock
    /// after Sync do not affect Now.
    /// </summary>
    public sealed class SteadyClock
    {
        static SteadyClock instance_;
        static object stateMonitor_;

        DateTime base_;
        Stopwatch watch_;

        /// <summary>
        /// Creates the lock before any call to Instance or Now can take it.
        /// </summary>
        static SteadyClock()
        {
            stateMonitor_ = new object();
        }

        public static SteadyClock Instance
        {
            get
            {
                lock (stateMonitor_)
                {
                    if (instance_ == null)
                    {
                        instance_ = new SteadyClock();
                    }
                    return instance_;
                }
            }
        }

        /// <summary>
        /// Always reads the singleton, at millisecond resolution. Example: base 12:00:00.000 and
        /// elapsed 1500 ms give 12:00:01.500.
        /// </summary>
        public static DateTime Now
        {
            get
            {
                lock (stateMonitor_)
                {
                    return Instance.base_.AddMilliseconds(Instance.watch_.ElapsedMilliseconds);
                }
            }
        }

        /// <summary>
        /// Extra instances can be built with this public constructor, but Now never reads them.
        /// </summary>
        public SteadyClock()
        {
            watch_ = new Stopwatch();
            Sync();
        }

        public void Sync()
        {
            var t = DateTime.Now;

            lock (stateMonitor_)
            {
                // Copies the fields with DateTimeKind.Unspecified, dropping the Local kind and any
                // sub-millisecond ticks.
                this.base_ = new DateTime(t.Year, t.Month, t.Day, t.Hour, t.Minute, t.Second, t.Millisecond, DateTimeKind.Unspecified);
                // Restarted under the same lock as the new base, so Now never combines a new base
                // with an old elapsed time.
                this.watch_.Restart();
            }
        }

    }

    public static class ExperimentHelper
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Mirrors the last answer given to the cloud-path warning.
        /// </summary>
        private static bool _result;

        /// <summary>
        /// Reset to false per save dialog and set true on confirm; the cloud warning's Closed
        /// handler overwrites it when the user answers.
        /// </summary>
        public static bool SaveDatabaseResult;

        /// <summary>
        /// A single writer for the whole process, so only the most recently created lock file is
        /// held open.
        /// </summary>
        private static StreamWriter _lockFile;

        /// <summary>
        /// Unknown types yield a filter string rather than an extension. Example: "Photo" gives
        /// ".upho".
        /// </summary>
        public static string GetExtension(string experimentType)
        {
            var extension = "";
            if (experimentType == "Logger")
            {
                extension = ".ulog";
            }
            else if (experimentType == "Rate")
            {
                extension = ".urat";
            }
            else if (experimentType == "Photo")
            {
                extension = ".upho";
            }
            else if (experimentType == "Profiling")
            {
                extension = ".upro";
            }
            else
            {
                extension = "All files (*.*)|*.*";
            }
            return extension;
        }

        public static SaveFileDialog SaveDatabaseFileDialog(string experimentType, string fileName, bool appendNumber)
        {
            if (!Directory.Exists(ApplicationConstants.DocumentsDatabaseFolder))
            {
                Directory.CreateDirectory(ApplicationConstants.DocumentsDatabaseFolder);
            }

            var saveFileDialog = new SaveFileDialog();

            SaveDatabaseResult = false;
            string location = ApplicationConstants.DocumentsDatabaseFolder;

            var extension = GetExtension(experimentType);

            string fileName2;

            // Numbering starts at 1 and counts up to the first free name in the default folder.
            // Example: "Run" with Run1.ulog present gives Run2.
            if (appendNumber)
            {
                int i = 0;
                do
                {
                    i++;
                    fileName2 = fileName + i;
                } while (File.Exists(Path.Combine(location, fileName2 + extension)));
            }
            else
            {
                fileName2 = fileName;
            }

            saveFileDialog.FileName = fileName2;
            saveFileDialog.InitialDirectory = location;
            saveFileDialog.Title = "Save database";
            saveFileDialog.DefaultExt = extension;
            saveFileDialog.Filter = experimentType + " experiment (*" + GetExtension(experimentType) + ")|*" +
                                    GetExtension(experimentType) + "|All files (*.*)|*.*";

            var result = saveFileDialog.ShowDialog();
            
                if (result.HasValue && result.Value)
            {
                SaveDatabaseResult = true;
            }

            // This check runs whether or not the user confirmed the dialog, and ignores case.
            if ((saveFileDialog.FileName.ToLower()).Contains("onedrive"))
            {
                Log.Warn("A cloud drive service path has been selected for the experiment database.");

                var message = 
                    "It appears you are saving the experiment data file on \r\n" +
                    "a cloud drive service (eg. OneDrive or similar) \r\n" +
                    "This could result in data loss as access to the file may be blocked during \r\n" +
                    "syncronization. \r\n" +
                    "We suggest you create a directory that is not synchronized, \r\n"+
                    "eg: \"C:\\MyExperiments\" for your experiment.\r\n" +
                    "A soon to be released update of the SensorTrace Suite will address\r\n" +
                    "this issue and allow for real-time back-up/cloud syncronization.\r\n\r\n\r\n" +
                    "Do you wish to continue anyway?";



                var parameters = new DialogParameters()
                {
                    Content = message,
                    Header = "Please confirm selected data file location.",
                    Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive),
                    Closed = OnClosed
                };

                // OnClosed updates SaveDatabaseResult when the user answers.
                RadWindow.Confirm(parameters);
            }
            return saveFileDialog;
        }

        private static void OnClosed(object sender, WindowClosedEventArgs e)
        {
            {
                // A null result (closed without a button) leaves SaveDatabaseResult unchanged.
                if (e.DialogResult != null)
                {
                    _result = (bool)e.DialogResult;
                    SaveDatabaseResult = _result;
                }
            }
        }

        /// <summary>
        /// Opens the chosen file in a new process of the entry assembly, passing the type and the
        /// quoted path. It returns false on cancel or a bad extension, and true does not mean the
        /// new process loaded the file.
        /// </summary>
        public static bool OpenExperiment(string experimentType)
        {
            bool success = true;

            if (!Directory.Exists(ApplicationConstants.DocumentsDatabaseFolder))
            {
                Directory.CreateDirectory(ApplicationConstants.DocumentsDatabaseFolder);
            }

            var openFileDialog = new System.Windows.Forms.OpenFileDialog
            {
                Title = "Open " + experimentType + " experiment",
                InitialDirectory = ApplicationConstants.DocumentsDatabaseFolder,
                Filter =
                    experimentType + " experiment (*" + GetExtension(experimentType) + ")|*" +
                    GetExtension(experimentType) + "|All files (*.*)|*.*"
            };

            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (!IsFileExtensionValid(openFileDialog.FileName))
                {
                    RadWindow.Alert("Selected file type is not valid");
                    success = false;
                }
                else
                {
                    Process.Start(Assembly.GetEntryAssembly().Location,
                        experimentType + " \"" + openFileDialog.FileName + "\"");
                }
            }
            else
            {
                success = false;
            }
            return success;
        }

        static bool IsFileExtensionValid(string filePath)
        {
            bool success = true;
            string utilityFileExtension = Path.GetExtension(filePath);

            // The comparison is case-sensitive, so ".ULOG" is rejected.
            if ((utilityFileExtension != ".ulog") && ((utilityFileExtension != ".urat") && (utilityFileExtension != ".upho") && (utilityFileExtension != ".upro")))
            {
                success = false;
            }

            return success;
        }

        public static void CreateLockFile(string experimentFilePath)
        {
            // Example: C:\data\run1.ulog gives C:\data\run1_lock.ulock.
            string lockFileName = Path.GetFileNameWithoutExtension(experimentFilePath) + "_lock.ulock";
            string lockFilePath = Path.GetDirectoryName(experimentFilePath) + "\\" + lockFileName;

            if (File.Exists(lockFilePath))
            {
                // Deleting first matters because creating a file over a hidden one fails on
                // Windows; it also closes any writer already held.
                DeleteLockFile(experimentFilePath);
            }

            _lockFile = new StreamWriter(lockFilePath);

            // Writes the process id, then reopens in append mode and keeps that writer open, so an
            // exclusive open in IsLockFileLocked fails while it is held.
            _lockFile.WriteLine(Process.GetCurrentProcess().Id);
            _lockFile.Close();

            _lockFile = new StreamWriter(lockFilePath, true);

            // Marks the lock file hidden and system so it stays out of normal folder listings.
            File.SetAttributes(lockFilePath, File.GetAttributes(lockFilePath) | FileAttributes.System | FileAttributes.Hidden);
        }

        public static void DeleteLockFile(string experimentFilePath)
        {
            string lockFileName = Path.GetFileNameWithoutExtension(experimentFilePath) + "_lock.ulock";
            string lockFilePath = Path.GetDirectoryName(experimentFilePath) + "\\" + lockFileName;
            {
                try
                {
                    // Closes whichever lock file this process holds, even one for another
                    // experiment, before deleting; failures are logged, not thrown.
                    _lockFile?.Close();
                    File.Delete(lockFilePath);
                }
                catch (Exception e)
                {
                    Log.Error("Could not delete the locking file at path: " + lockFilePath, e);
                }
            }
        }

        /// <summary>
        /// Returns false for a missing file and true when an exclusive open fails with IOException,
        /// which happens while any process holds it open.
        /// </summary>
        public static bool IsLockFileLocked(string experimentFilePath)
        {
            FileStream stream = null;
            var file = Path.GetFileNameWithoutExtension(experimentFilePath) + "_lock.ulock";
            var locfile = Path.GetDirectoryName(experimentFilePath) + "\\" + file;

            FileInfo fileInfo = new FileInfo(locfile);

            if (!File.Exists(locfile))
            {
                return false;
            }

            try
            {
                // FileShare.None fails whenever another handle is open, including the append
                // writer kept by CreateLockFile.
                stream = fileInfo.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }
            catch (IOException ex)
            {
                Log.Error("", ex);
                return true;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            // File is not locked
            return false;
        }
    }

    public static class FieldDeviceSettings
    {
        /// <summary>
        /// The direct mode addresses, or the hosts of the "FieldHostList" appSettings entry
        /// (separated by commas) when the program's configuration has one.
        /// </summary>
        public static List<string> FieldHostList
        {
            get
            {
                // A new list is built on every read, so callers can change it freely.
                List<string> tempHostList = new List<string>();

                var configuredHosts = System.Configuration.ConfigurationManager.AppSettings["FieldHostList"];
                if (configuredHosts != null)
                {
                    // Entries are trimmed and empty ones dropped. Example: "a, b,," gives [a, b];
                    // an empty setting gives an empty list, not the defaults.
                    tempHostList.AddRange(configuredHosts.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(host => host.Trim()));
                    return tempHostList;
                }

                // These four fixed hosts are used only when the setting is absent.
                tempHostList.Add("10.254.1.1");
                tempHostList.Add("10.254.2.1");
                tempHostList.Add("10.254.3.1");
                tempHostList.Add("10.254.4.1");

                return tempHostList;
            }
        }
    }
}
