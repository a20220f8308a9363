/*
 * Builds a fresh common database with one FieldDevice row, starts SerialStandIn processes for the
 * field device, logger and motor controller, and resolves the application's infrastructure; the
 * tests then run the device manager's scans and check what it publishes. Published subscribes to
 * the DAQ and motor change events, starts a scan and treats the motor event as its end. Further
 * tests check that a saved session gives a new manager the same devices, that a truncated session
 * file does not stop a manager from being made, and that motor scans wait for a registered trial.
 * xUnit makes a new instance for each test, so setup and Dispose run around every test.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading;
using Suite.Device.Interfaces;
using Suite.Foundation;
using Suite.Infrastructure;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Events;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.Tests;
using Xunit;

namespace Suite.Device.Serial.Tests
{
    /// <summary>
    /// The device scans of the application's device manager, on its workers, over the devices that run
    /// here: the simulated boards under the multimeter and Firesting libraries, the stand-ins on serial
    /// ports, and the field device of stubs/FieldDevice on this machine, named in the common database's
    /// FieldDevice list.
    /// </summary>
    [Collection("Serial")]
    public sealed class DeviceScanTests : IDisposable
    {
        /// <summary>
        /// The same value goes into the FieldDevice table and to the field device's SerialStandIn,
        /// so the address the scan reads from the database and the one the device runs on always
        /// match.
        /// </summary>
        private const string FieldDeviceAddress = "127.0.0.16";

        /// <summary>
        /// The session file lives beside the common database.
        /// </summary>
        private static readonly string SessionFilePath = Path.Combine(Path.GetDirectoryName(SuiteConnection.CommonDbPath), "session.xml");

        /// <summary>
        /// Made in a field initializer, before the constructor body runs; Dispose releases it last.
        /// </summary>
        private readonly SuiteDataScope _suiteData = new SuiteDataScope(SuiteConnection.CommonDbPath, LicenseFileHandler.LicenseFilePath, SessionFilePath);
        private SerialStandIn _fieldDevice;
        private SerialStandIn _logger;
        private SerialStandIn _motorController;
        private AppInfrastructure _app;

        public DeviceScanTests()
        {
            MonoSerialEvents.Install();
            try
            {
                // File.Copy without overwrite throws IOException if a common database already
                // exists at that path.
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CommonDB.s3db"), SuiteConnection.CommonDbPath);
                using (var connection = new SQLiteConnection("Data Source=" + SuiteConnection.CommonDbPath))
                {
                    connection.Open();
                    var command = new SQLiteCommand("INSERT INTO FieldDevice (Ip) VALUES (@ip)", connection);
                    command.Parameters.AddWithValue("@ip", FieldDeviceAddress);
                    command.ExecuteNonQuery();
                }
                // All three processes are started before the infrastructure is resolved, so they
                // are already running when any scan begins.
                _fieldDevice = new SerialStandIn("FieldDevice/fielddevice.py", FieldDeviceAddress);
                _logger = new SerialStandIn("MiniDataLogger/logger.py");
                _motorController = new SerialStandIn("MotorControllers/mc232.py", "0");
                // Cast to the concrete type so ExperimentSettings can be set.
                _app = (AppInfrastructure)ProgramAssemblies.Resolver.Get<IAppInfrastructure>();
                _app.ExperimentSettings = new ExperimentSettings { Type = ExperimentType.Logger };
            }
            catch (Exception)
            {
                // Dispose tolerates the fields that were never set, thanks to its null-conditional
                // calls; the rethrow lets xUnit report the failed setup.
                Dispose();
                throw;
            }
        }

        [Fact]
        public void ScanFindsTheDevicesThatRunHere_AndTheSavedSessionGivesThemAgain()
        {
            // Without a registered trial, motor scans publish nothing, as the motor test shows.
            TrialHandler.RegisterTrial();

            var scanned = Published(_app.DeviceManager, manager => manager.ScanAllDevices());

            // Names are sorted so discovery order does not matter; the repeated name stands for
            // four separate devices.
            var names = scanned.Daqs.Select(d => ((IDevice)d).Name).OrderBy(n => n).ToList();
            Assert.Equal(new[]
            {
                "BELVAVIO-Mini 4711", "Field MultiMeter 1410", "MicroCYRANA4 S/N 10402", "MicroCYRANA6 S/N 10601", "MicroOptode Meter",
                "Opto-F1 BriteZa (005678)", "Opto-F4 BriteZa (001234)", "Opto-F4 BriteZa (001234)", "Opto-F4 BriteZa (001234)", "Opto-F4 BriteZa (001234)"
            }, names);
            Assert.Equal(new[] { _motorController.Port, "Motor 1", "Motor 2" }, scanned.Motors.Select(m => m.ConnectionPort).OrderBy(p => p));
            // Sensors are numbered across the devices of one scan.
            var numbers = scanned.Daqs.SelectMany(d => ((IDevice)d).Sensors).Select(s => s.Number).ToList();
            // Expected numbers run 1 to the sensor count in published order; for example, three
            // sensors must be numbered 1, 2, 3. The long cast matches the element type of Number.
            Assert.Equal(Enumerable.Range(1, numbers.Count).Select(n => (long)n), numbers);

            // The session is saved after the devices are published; the next start of the program reads it.
            for (var i = 0; i < 100 && !File.Exists(SessionFilePath); i++)
                Thread.Sleep(100);
            // The first manager lets go of its devices before the second is made and scans.
            _app.DeviceManager.DisconnectDevices();
            // A new instance of the same concrete type, which reads the saved session when it is
            // made.
            var next = (IDeviceManager)ProgramAssemblies.Resolver.Get(_app.DeviceManager.GetType());
            try
            {
                var restored = Published(next, manager => manager.ScanAllDevices());
                Assert.Equal(names, restored.Daqs.Select(d => ((IDevice)d).Name).OrderBy(n => n));
            }
            finally
            {
                next.DisconnectDevices();
            }
        }

        [Fact]
        public void ASessionFileCutOffWhileSaved_DoesNotStopTheDeviceManagerFromBeingMade()
        {
            // The text stops in the middle of an element, so the file is not well-formed XML.
            File.WriteAllText(SessionFilePath, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<session>\r\n  <version>0</version>\r\n  <devices>\r\n    <device>\r\n      <id>1</id>\r\n      <port>");

            var manager = (IDeviceManager)ProgramAssemblies.Resolver.Get(_app.DeviceManager.GetType());

            Assert.Equal(0, manager.DevicesFound());
        }

        [Fact]
        public void MotorScanRunsWhileAProductIsLicensed_AndIsSkippedOtherwise()
        {
            // Even a skipped motor scan must still raise MotorDevicesChanged, or Published would
            // time out.
            Assert.Empty(Published(_app.DeviceManager, manager => manager.ScanMotors()).Motors);

            TrialHandler.RegisterTrial();

            Assert.Equal(new[] { _motorController.Port, "Motor 1", "Motor 2" }, Published(_app.DeviceManager, manager => manager.ScanMotors()).Motors.Select(m => m.ConnectionPort).OrderBy(p => p));
        }

        private sealed class Devices
        {
            public List<ICOMDevice> Daqs;
            public List<ICOMDevice> Motors;
        }

        /// <summary>Runs a scan and returns what the device manager publishes when its worker is done.</summary>
        private static Devices Published(IDeviceManager manager, Action<IDeviceManager> scan)
        {
            var devices = new Devices();
            var done = new ManualResetEventSlim();
            // Daqs is filled only if the DAQ event comes before the motor event, because the motor
            // event alone ends the wait.
            InfrastructureEvents.DevicesChangedEventHandler daqs = (sender, e) => devices.Daqs = e.Devices.ToList();
            InfrastructureEvents.DevicesChangedEventHandler motors = (sender, e) =>
            {
                devices.Motors = e.Devices.ToList();
                done.Set();
            };
            manager.AllDaqDevicesChanged += daqs;
            manager.MotorDevicesChanged += motors;
            try
            {
                scan(manager);
                // Wait returns false after two minutes, failing the test with that message.
                Assert.True(done.Wait(TimeSpan.FromMinutes(2)), "The scan did not end.");
                return devices;
            }
            finally
            {
                // Unsubscribing in finally keeps later scans from writing into this call's holder.
                manager.AllDaqDevicesChanged -= daqs;
                manager.MotorDevicesChanged -= motors;
            }
        }

        public void Dispose()
        {
            // The device manager disconnects before the processes it talks to are stopped.
            _app?.DeviceManager.DisconnectDevices();
            _fieldDevice?.Dispose();
            _logger?.Dispose();
            _motorController?.Dispose();
            // Closes pooled SQLite connections so no handle on the database file outlives the
            // test.
            SQLiteConnection.ClearAllPools();
            _suiteData.Dispose();
        }
    }
}
