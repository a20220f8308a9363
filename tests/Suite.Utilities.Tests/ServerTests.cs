using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Suite.Foundation;
using Suite.Utilities;
using Xunit;

namespace Suite.Utilities.Tests
{
    /// <summary>
    /// The log upload and the update check reach the server that the program's configuration names (the test's
    /// app.config, as the program's would in a run here).
    /// </summary>
    public class ServerTests
    {
        [Fact]
        public void BugReportUploadsTheZippedLogs()
        {
            var logFolder = Path.GetDirectoryName(ApplicationConstants.EventLogFilePath);
            Directory.CreateDirectory(logFolder);
            var logFile = Path.Combine(logFolder, "ServerTests-" + Guid.NewGuid().ToString("N") + ".log");
            File.WriteAllText(logFile, "the log of this run");
            try
            {
                using (var server = new LoopbackServer())
                {
                    // As the menu's bug report does.
                    EventLogManager.CreateEventLog(null, DateTime.Today.AddDays(-7));
                    LogUploader.InstanceLogUploader.CopyFilesToUploadFolder();
                    Assert.True(LogUploader.InstanceLogUploader.UploadFilesFromUploadFolder(UploadReason.UserSubmitted));

                    var request = server.Requests.Single();
                    Assert.Equal("/upload.php", request.Key.AbsolutePath);
                    Assert.Contains("Reason=UserSubmitted", request.Key.Query);
                    var body = Encoding.GetEncoding("ISO-8859-1").GetString(request.Value);
                    Assert.Contains("PK\u0003\u0004", body);
                    Assert.Contains(Path.GetFileName(logFile), body);
                    Assert.Empty(Directory.GetFileSystemEntries(ApplicationConstants.UploadFolderPath));
                }
            }
            finally
            {
                File.Delete(logFile);
            }
        }

        [Fact]
        public void UpdateCheckReadsTheVersionsTheServerAnswers()
        {
            var answer = "<suite><version>1.0.0</version><url>http://127.0.0.22:8722/suiteinstall.exe</url>" +
                         "<briteza_firmware_version>3.2.1</briteza_firmware_version><sensor_properties_version>0</sensor_properties_version>" +
                         "<sensor_properties_file_url>http://127.0.0.22:8722/sensor.xml</sensor_properties_file_url></suite>";
            using (var server = new LoopbackServer(answer))
            {
                var updater = new SuiteUpdater();
                var done = new ManualResetEvent(false);
                updater.bgw.RunWorkerCompleted += (sender, e) => done.Set();

                updater.CheckForNewerVersion();

                Assert.True(done.WaitOne(TimeSpan.FromSeconds(30)));
                Assert.Equal(new Version(3, 2, 1), updater.BriteZaFirmwareVersion);
                var request = server.Requests.Single();
                Assert.Equal("/license.php", request.Key.AbsolutePath);
                Assert.Contains("hid=" + HardwareHelpers.GetHardwareId(), Encoding.ASCII.GetString(request.Value));
            }
        }

        [Theory]
        // A newer version of the sensor properties at an address where nothing answers, and at one that is no URL.
        [InlineData("http://127.0.0.22:8723/sensor.xml")]
        [InlineData("sensor.xml")]
        public void SensorPropertiesThatFailToDownloadAreKept(string url)
        {
            const string properties = "<sensors><version>1</version></sensors>";
            Assert.Equal(properties, SensorPropertiesAfterUpdateCheck(properties, url, properties));
        }

        [Fact]
        public void ACutOffSensorPropertiesFileIsDownloadedAgain()
        {
            const string url = "http://127.0.0.22:8722/sensor.xml";
            Assert.Equal(ServerAnswer(url), SensorPropertiesAfterUpdateCheck("<sensors><vers", url, ServerAnswer(url)));
        }

        /// <summary>
        /// What the loopback server answers to every request: the update check's reply, which offers version 99 of
        /// the sensor properties at the given address.
        /// </summary>
        private static string ServerAnswer(string sensorPropertiesUrl)
        {
            return "<suite><version>1.0.0</version><url>http://127.0.0.22:8722/suiteinstall.exe</url>" +
                   "<briteza_firmware_version>3.2.1</briteza_firmware_version><sensor_properties_version>99</sensor_properties_version>" +
                   "<sensor_properties_file_url>" + sensorPropertiesUrl + "</sensor_properties_file_url></suite>";
        }

        /// <summary>
        /// Writes the local sensor properties, runs the update check and gives the local file once it reads as
        /// expected, or as it is ten seconds after the check.
        /// </summary>
        private static string SensorPropertiesAfterUpdateCheck(string properties, string url, string expected)
        {
            var file = SuiteUpdater.SensorPropertiesFilePath;
            var backup = file + ".testbackup";
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            if (File.Exists(file))
                File.Move(file, backup);
            File.WriteAllText(file, properties);
            try
            {
                using (new LoopbackServer(ServerAnswer(url)))
                {
                    var updater = new SuiteUpdater();
                    var done = new ManualResetEvent(false);
                    updater.bgw.RunWorkerCompleted += (sender, e) => done.Set();

                    updater.CheckForNewerVersion();

                    Assert.True(done.WaitOne(TimeSpan.FromSeconds(30)));
                    // The download ends after the check; the file is being written until then.
                    Func<string> content = () =>
                    {
                        try { return File.ReadAllText(file); }
                        catch (IOException) { return null; }
                    };
                    var waited = System.Diagnostics.Stopwatch.StartNew();
                    while (content() != expected && waited.Elapsed < TimeSpan.FromSeconds(10))
                        Thread.Sleep(100);
                    return content();
                }
            }
            finally
            {
                File.Delete(file);
                File.Delete(file + ".old.xml");
                if (File.Exists(backup))
                    File.Move(backup, file);
            }
        }
    }
}
