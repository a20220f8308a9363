/*
 * Scans for instruments through the instruments view model while a simulated logger runs, then
 * disconnects the last scanned channel and saves in started mode. It then reads the experiment's
 * device and sensor links straight from the experiment database. The common database and session
 * file are covered by a SuiteDataScope for the length of the test.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Suite.Infrastructure;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Tests;
using Suite.Module.Instruments.ViewModels;
using Suite.ServiceAgent;
using Xunit;

namespace Suite.Device.Serial.Tests
{
    [Collection("Serial")]
    public class InstrumentsTests : ExperimentFile
    {
        private static readonly string SessionFilePath = Path.Combine(Path.GetDirectoryName(SuiteConnection.CommonDbPath), "session.xml");

        [Fact]
        public void ScannedInstrumentsAreSavedWithTheExperimentAndReadBack()
        {
            using (new SuiteDataScope(SuiteConnection.CommonDbPath, SessionFilePath))
            using (var logger = new SerialStandIn("MiniDataLogger/logger.py"))
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CommonDB.s3db"), SuiteConnection.CommonDbPath);
                App.AppMode = AppMode.New;
                // As the instruments view's locator makes it, when a new experiment is set up.
                var viewModel = (InstrumentsViewModel)ProgramAssemblies.Resolver.Get(typeof(InstrumentsViewModel));
                var scanned = new ManualResetEventSlim();
                viewModel.PropertyChanged += (sender, e) => scanned.Set();
                viewModel.ScanDAQDevicesCommand.Execute(null);
                // The first PropertyChanged after the scan command is taken as the end of the
                // scan, and the wait allows up to two minutes.
                Assert.True(scanned.Wait(120000));
                // The device manager saves the session of the scan after publishing it.
                for (var i = 0; i < 100 && !File.Exists(SessionFilePath); i++)
                    Thread.Sleep(100);
                // The session file is polled for up to 100 times 100 ms, ten seconds.
                // Disconnecting in finally releases the scanned devices even when an assertion
                // fails.
                try
                {
                    var instruments = viewModel.Instruments;
                    Assert.Contains(instruments, instrument => instrument.Device.Name == "BELVAVIO-Mini 4711");
                    // Only the last channel is turned off, so the saved sensors must be all the
                    // others, while its device still counts.
                    instruments.Last().IsConnected = false;

                    App.AppMode = AppMode.Started;
                    viewModel.Save();

                    var recorded = instruments.Where(instrument => instrument.IsConnected).ToList();
                    using (var db = new ExperimentDB(SuiteConnection.ConnectionString))
                    {
                        long experimentId = App.ExperimentSettings.ExperimentId;
                        var devices = db.ExperimentDevices.Where(link => link.ExperimentId == experimentId)
                            .Join(db.Devices, link => link.DeviceId, device => device.Id, (link, device) => device.Name).ToList();
                        var sensors = db.DeviceSensors.Where(link => link.ExperimentId == experimentId)
                            .Join(db.Sensors, link => link.SensorId, sensor => sensor.Id, (link, sensor) => sensor).ToList();
                        // Every scanned device is linked to the experiment, disconnected channels
                        // included, but only connected sensors are linked. Assert.Equal on
                        // sequences also checks that the database order follows the instrument
                        // order.
                        Assert.Equal(instruments.Select(instrument => instrument.Device).Distinct().Select(device => device.Name), devices);
                        Assert.Equal(recorded.Select(instrument => instrument.Sensor.Name), sensors.Select(sensor => sensor.Name));
                        Assert.Equal(recorded.Select(instrument => instrument.Sensor.Id), sensors.Select(sensor => sensor.Id));
                    }
                }
                finally
                {
                    App.DeviceManager.DisconnectDevices();
                }
            }
        }
    }
}
