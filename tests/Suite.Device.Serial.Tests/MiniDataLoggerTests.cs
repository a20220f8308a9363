using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using Suite.Device.Interfaces;
using Suite.Device.MiniDataLogger;
using Suite.Foundation;
using Suite.Foundation.Converters;
using Xunit;
using MiniDataLoggerDevice = Suite.Device.MiniDataLogger.Device;

namespace Suite.Device.Serial.Tests
{
    /// <summary>
    /// The MiniDataLogger stand-in, found and connected by the driver's own port scan, for the tests of one class.
    /// </summary>
    public sealed class MiniDataLoggerFixture : IDisposable
    {
        public SerialStandIn Logger { get; } = new SerialStandIn("MiniDataLogger/logger.py");

        private readonly List<MiniDataLoggerDevice> found = new Enumerator().FindDevices().Cast<MiniDataLoggerDevice>().ToList();

        public MiniDataLoggerDevice Device => found.SingleOrDefault(d => d.ConnectionPort == Logger.Port);

        public void Dispose()
        {
            found.ForEach(d => d.Disconnect());
            Logger.Dispose();
        }
    }

    [Collection("Serial")]
    public class MiniDataLoggerTests : IClassFixture<MiniDataLoggerFixture>, IDisposable
    {
        private readonly MiniDataLoggerFixture fixture;
        private readonly string folder = Path.Combine(Path.GetTempPath(), "Suite.Device.Serial.Tests." + Guid.NewGuid().ToString("N"));

        public MiniDataLoggerTests(MiniDataLoggerFixture fixture)
        {
            this.fixture = fixture;
            Directory.CreateDirectory(folder);
        }

        private MiniDataLoggerDevice Device => fixture.Device;

        [Fact]
        public void Discovery_FindsTheLoggerWithItsChannels()
        {
            Assert.NotNull(Device);
            Assert.Equal("BELVAVIO-Mini 4711", Device.Name);
            Assert.Equal(MiniDataLoggerDevice.ConnectionState.Connected, Device.CurrentConnectionState);
            Assert.Equal(new[] { "O2", "H2S", "Temperature" }, Device.Sensors.Select(s => s.Type.ToString()));
            Assert.Equal(new[] { 0, 1, 2 }, Device.Sensors.Select(s => s.ChannelNumber));
            Assert.Equal(new Version(1, 4, 2), Device.Info.FwVersion);
        }

        [Fact]
        public void Readings_ReachTheSensorBuffersAtTheirTime_WithTheStateInfo()
        {
            DeviceStateInfo state = null;
            MiniDataLoggerDevice.StateInfoChangedHandler handler = info => state = info;
            Device.StateInfoChanged += handler;
            try
            {
                // Waits up to ten seconds for both a state-info event and data on every sensor;
                // the finally removes the handler from the shared device.
                Assert.True(SpinWait.SpinUntil(() => state != null && Device.Sensors.All(s => s.IsDataAvailable), 10000));
            }
            finally
            {
                Device.StateInfoChanged -= handler;
            }

            var now = DateTime.Now;
            foreach (var sensor in Device.Sensors)
            {
                var last = sensor.GetValues(DateTime.MinValue, DateTime.MaxValue).Last();
                // The stand-in's channel n reads 100 (n + 1) +- 10.
                Assert.InRange(last.Value, 100 * (sensor.ChannelNumber + 1) - 10, 100 * (sensor.ChannelNumber + 1) + 10);
                // Now is taken after the wait, so the newest reading must lie from 3 s before it
                // to 1 s after.
                Assert.InRange(last.Time, now.AddSeconds(-3), now.AddSeconds(1));
            }
            Assert.Equal(DeviceStateInfo.State.Idle, state.CurrenState);
            Assert.Equal(new SupplyInfo(SupplyType.Battery, BatteryState.OK, 87), state.SupplyInfo);
            Assert.Equal(64, state.StorageInfo.TotalMB);
        }

        [Fact]
        public void Readings_OnAHostThatWritesDecimalsWithAComma_KeepTheirValues()
        {
            CultureInfo hostCulture = null;
            // Completion handlers run on the driver's worker thread, which also parses the readings.
            Device.GetSampleStateInfo((sender, e) =>
            {
                hostCulture = Thread.CurrentThread.CurrentCulture;
                // In de-DE the comma is the decimal separator and the dot groups thousands, so a
                // reading written as 105.3 and parsed with this culture would become 1053 and
                // leave the range below.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            }).Get();
            try
            {
                var seen = Device.Sensors.Select(s => s.LastSignalTime).ToList();
                // Only readings parsed after the culture change count: each sensor's last signal
                // time must pass the one saved just before.
                Assert.True(SpinWait.SpinUntil(() => Device.Sensors.Select((s, i) => s.LastSignalTime > seen[i]).All(newer => newer), 10000));
                foreach (var sensor in Device.Sensors)
                {
                    var last = sensor.GetValues(DateTime.MinValue, DateTime.MaxValue).Last();
                    Assert.InRange(last.Value, 100 * (sensor.ChannelNumber + 1) - 10, 100 * (sensor.ChannelNumber + 1) + 10);
                }
            }
            finally
            {
                // The worker thread serves the shared device in later tests, so its culture is put
                // back from a handler on that same thread.
                Device.GetSampleStateInfo((sender, e) => Thread.CurrentThread.CurrentCulture = hostCulture).Get();
            }
        }

        [Fact]
        public void ChannelSetting_WrittenThroughThePluginViewModel_IsReadBackFromTheDevice()
        {
            var settings = new MiniDataLogger.Plugins.ChannelSetting.ViewModel(Device, 1, Dispatcher.CurrentDispatcher, null);
            Assert.Equal(100, settings.Polarization);

            settings.Polarization = -650;
            settings.STOXenabled = true;
            settings.STOXonTime = 30;
            settings.STOXoffTime = 90;
            settings.SetCommand.Execute(null);

            Assert.Equal("H2S 1 -650 1 30 90", fixture.Logger.Ask("channel 1"));
            // A second view model, so the values come from the device and not from the first one's
            // fields.
            var readBack = new MiniDataLogger.Plugins.ChannelSetting.ViewModel(Device, 1, Dispatcher.CurrentDispatcher, null);
            Assert.Equal(new object[] { -650, true, 30, 90 }, new object[] { readBack.Polarization, readBack.STOXenabled, readBack.STOXonTime, readBack.STOXoffTime });
        }

        [Fact]
        public void SampleRate_SetThroughThePluginViewModel_ReachesTheDevice()
        {
            var settings = new MiniDataLogger.Plugins.DeviceSetting.ViewModel(Device, Dispatcher.CurrentDispatcher, null);
            Assert.Equal("Middel", settings.SamplingRateSelected);
            try
            {
                settings.SamplingRateSelected = "VeryLow";
                settings.SetCommand.Execute(null);
                Assert.Equal("VERYLOW", fixture.Logger.Ask("samplestate"));
            }
            finally
            {
                // The fixture's device is shared, so the rate is set back to Middel directly
                // through the driver, even if an assertion failed.
                Device.SetSampleStateInfo(new SampleStateInfo(SampleStateInfo.SampleState.Middel)).Get();
            }
        }

        [Fact]
        public void Clock_SetThenRead_GivesTheSetTimeAfterTheNextSecondPulse()
        {
            var time = new DateTime(2030, 1, 2, 3, 4, 5);
            // As the clock plug-in's view model sets it and then reads it back.
            Assert.True(Device.SetTime(time).Get());
            // Right after setting, only Item2 already holds the set time.
            var pending = Device.GetTime(null).Get();
            Assert.Equal(time, pending.Item2);

            // After a little more than one second, Item1 must have caught up: within 3 s from the
            // set time and equal to Item2.
            Thread.Sleep(1100);
            var read = Device.GetTime(null).Get();
            Assert.InRange(read.Item1, time, time.AddSeconds(3));
            Assert.Equal(read.Item1, read.Item2);
        }

        [Fact]
        public void MuxDeployment_ImportedIntoANewExperimentFile_HasEachDaqsRows_AndIsThenDeleted()
        {
            var deployments = Device.GetImporter("Logger").ScanExperiments(Device.Name).ToList();
            Assert.Equal(new[] { "Deployment 2 (with MUX)", "Deployment 1" }, deployments.Select(d => d.Name));
            var mux = deployments[0];

            var path = NewExperimentFile();
            Assert.Equal(ImportResult.Success, RunImport(mux, path).StateInfo.Result);

            // Per sensor: channel, type, row count, first and last signal, first and last time. The second DAQ's
            // signals are stored divided by 1000, as the transformer does for its second block.
            var start = new DateTime(2023, 9, 22, 21, 58, 0);
            // One row per sensor, ordered by channel; first and last signal follow insertion order
            // by Id, not time.
            var rows = Rows(path, "SELECT s.ChannelNr, s.Type, COUNT(*), " +
                "(SELECT SensorSignal FROM LoggerData WHERE SensorId = s.Id ORDER BY Id LIMIT 1), " +
                "(SELECT SensorSignal FROM LoggerData WHERE SensorId = s.Id ORDER BY Id DESC LIMIT 1), MIN(d.Time), MAX(d.Time) " +
                "FROM Sensor s JOIN LoggerData d ON d.SensorId = s.Id GROUP BY s.Id ORDER BY s.ChannelNr");
            Assert.Equal(5, rows.Count);
            // 1999 rows over 999 s fit a reading every half second (999 / 0.5 + 1 = 1999); the
            // second DAQ's 300 rows over 598 s fit one every 2 s (598 / 2 + 1 = 300).
            AssertRow(rows[0], 0, "Temperature", 1999, 18.0, 517.5, start, start.AddSeconds(999));
            AssertRow(rows[1], 1, "ReflectedLight", 1999, 0, 5994, start, start.AddSeconds(999));
            AssertRow(rows[2], 2, "Light", 1999, 0, 1.998, start, start.AddSeconds(999));
            AssertRow(rows[3], 3, "Current", 300, 1.5, 1.799, start, start.AddSeconds(598));
            AssertRow(rows[4], 4, "Light", 300, 2.5, 2.201, start, start.AddSeconds(598));
            // No Light row may have a calibrated signal that differs from its raw one.
            Assert.Equal("0", Scalar(path, "SELECT COUNT(*) FROM LoggerData d JOIN Sensor s ON d.SensorId = s.Id WHERE s.Type = 'Light' AND d.CalibratedSensorSignal <> d.SensorSignal"));
            // The experiment takes type Logger, the deployment's name as description, and one
            // LoggerSensor per sensor, five in all.
            Assert.Equal("Logger Deployment 2 (with MUX) 5", Scalar(path, "SELECT e.ExpType || ' ' || e.Description || ' ' || (SELECT COUNT(*) FROM LoggerSensor) FROM Experiment e"));

            Assert.True(mux.Importer.Delete(mux));
            Assert.Equal("1", fixture.Logger.Ask("deployments"));
            Assert.Equal(new[] { "Deployment 1" }, Device.GetImporter("Logger").ScanExperiments(Device.Name).Select(d => d.Name));
        }

        [Fact]
        public void ChunkWithAWrongCrc_IsAskedForAgainUntilTheFetcherGivesUp()
        {
            // Picked by name, since Deployment 1 is there whether or not the MUX test deleted its
            // deployment first.
            var deployment = Device.GetImporter("Logger").ScanExperiments(Device.Name).Single(d => d.Name == "Deployment 1");
            var chunks = int.Parse(fixture.Logger.Ask("chunks"));
            // Ask reads one line for each line written, so even an answer that isn't used is read
            // here and the next Ask stays in step.
            fixture.Logger.Ask("corrupt 5");

            var path = NewExperimentFile();
            var task = RunImport(deployment, path);

            Assert.Equal(ImportResult.Failure, task.StateInfo.Result);
            Assert.Contains(task.GetIssues(), i => i.Severity == ImportIssueSeverity.Error && i.Message == "Transfer error");
            // Exactly as many chunks as were corrupted, five, were sent during the import.
            Assert.Equal(chunks + 5, int.Parse(fixture.Logger.Ask("chunks")));
            Assert.Equal("0", Scalar(path, "SELECT COUNT(*) FROM Experiment"));
        }

        /// <summary>
        /// As the import window does: a copy of the experiment template, then the experiment's importer.
        /// </summary>
        private IImportTask RunImport(IDeviceImportExperiment experiment, string path)
        {
            var task = experiment.Importer.CopyShallow().Import(experiment, path);
            // Completed is reached on success and failure alike, as the CRC test relies on; the
            // wait allows up to a minute.
            Assert.True(SpinWait.SpinUntil(() => task.StateInfo.State == ImportState.Completed, 60000));
            return task;
        }

        private string NewExperimentFile()
        {
            var path = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".ulog");
            // The template copy has a fresh GUID name, so File.Copy, which refuses to overwrite,
            // never meets an existing file.
            File.Copy(ApplicationConstants.DefaultDb, path);
            return path;
        }

        private static void AssertRow(object[] row, int channel, string type, int count, double first, double last, DateTime firstTime, DateTime lastTime)
        {
            // System.Data.SQLite returns integer columns as long, so channel and count are boxed
            // as long for the comparison.
            Assert.Equal(new object[] { (long)channel, type, (long)count }, row.Take(3));
            Assert.Equal(first, (double)row[3], 4);
            Assert.Equal(last, (double)row[4], 4);
            Assert.Equal(new[] { firstTime, lastTime }, new[] { UnixTimeConverter.FromDBTime((long)row[5]), UnixTimeConverter.FromDBTime((long)row[6]) });
        }

        private static List<object[]> Rows(string path, string sql)
        {
            using (var connection = new SQLiteConnection("Data Source=" + path))
            {
                connection.Open();
                var rows = new List<object[]>();
                var reader = new SQLiteCommand(sql, connection).ExecuteReader();
                while (reader.Read())
                {
                    var row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    rows.Add(row);
                }
                return rows;
            }
        }

        private static string Scalar(string path, string sql)
        {
            return Convert.ToString(Rows(path, sql)[0][0]);
        }

        public void Dispose()
        {
            // Pooled connections and undisposed readers can keep an experiment file open; clearing
            // the pools and running finalizers first lets the folder be deleted.
            SQLiteConnection.ClearAllPools();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Directory.Delete(folder, true);
        }
    }

    /// <summary>
    /// Cases that need a logger of their own: a MUX download whose first DAQ fails, and a disconnect.
    /// </summary>
    [Collection("Serial")]
    public class MiniDataLoggerOwnLoggerTests
    {
        [Fact]
        public void MuxDownload_WhoseFirstDaqFails_IsNotReportedAsASuccess()
        {
            // A fixture of its own, disposed at the end of the block, so the corruption never
            // reaches the shared logger.
            using (var fixture = new MiniDataLoggerFixture())
            {
                // Five chunks with a wrong CRC make the first DAQ give up; the second DAQ downloads whole.
                fixture.Logger.Ask("corrupt 5");
                // Get must give false: the download as a whole fails even though the second DAQ
                // arrived whole.
                Assert.False(fixture.Device.ReadDeploymentData(2, 2, new MemoryStream(), out _, null).Get());
            }
        }

        [Fact]
        public void Disconnect_FailsATaskStillQueued_AndWakesTheCallerWaitingForIt()
        {
            using (var fixture = new MiniDataLoggerFixture())
            {
                var device = fixture.Device;
                var running = new ManualResetEventSlim();
                // The first task's completion handler holds the worker while the second one waits in the queue.
                device.GetSampleStateInfo((sender, e) => { running.Set(); Thread.Sleep(1000); });
                // Waits until the first task's handler has started, so the worker is surely busy
                // before the second task is queued.
                Assert.True(running.Wait(10000));
                var queued = device.GetSampleStateInfo();
                var waiter = new Thread(() => queued.Get()) { IsBackground = true };
                waiter.Start();

                Assert.True(device.Disconnect());
                // Disconnect must complete the queued task, waking the waiter within five seconds.
                Assert.True(waiter.Join(5000));
                Assert.True(queued.IsCompleted);
            }
        }

        private sealed class ClockDialogs : MiniDataLogger.Plugins.Clock.IDialogService
        {
            public int Errors;
            public void ReportServiceError() => Errors++;
        }

        [Fact]
        public void ClockSet_OnALoggerThatIsNoLongerConnected_IsReportedAsAnError()
        {
            using (var fixture = new MiniDataLoggerFixture())
            {
                var dialogs = new ClockDialogs();
                var clock = new MiniDataLogger.Plugins.Clock.ViewModel(fixture.Device, Dispatcher.CurrentDispatcher, dialogs);
                // Polling is stopped first, so that no tick of the dialog's timer reaches the disconnected logger.
                clock.DisconnectCommand.Execute(null);
                Assert.True(fixture.Device.Disconnect());

                clock.SetCommand.Execute(null);

                Assert.Equal(1, dialogs.Errors);
            }
        }
    }
}
