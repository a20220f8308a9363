/*
 * Drives four jobs of the common module through view models or models taken from the resolver:
 * licence registration and trial start, the list of LAN device addresses, importing deployments
 * from a scanned field device and logger, and the description dialog. Each test that touches the
 * common database, licence file or session file wraps them in a SuiteDataScope, and copies in a
 * fresh common database where it needs one. The import test pumps a dispatcher, because the task
 * rows receive their issues through it. Two helpers mimic the import window and write comments
 * straight into the experiment file.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading;
using Suite.Device.Interfaces;
using Suite.Foundation;
using Suite.Infrastructure;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Events;
using Suite.Infrastructure.Tests;
using Suite.Module.Common.Models;
using Suite.Module.Common.ViewModels;
using Xunit;

namespace Suite.Device.Serial.Tests
{
    /// <summary>
    /// The jobs of the common module: the licence dialog, the LAN device addresses, the import from devices
    /// and the description dialog, through their view models as the views' locators make them.
    /// </summary>
    [Collection("Serial")]
    public class ModuleCommonTests : ExperimentFile
    {
        /// <summary>
        /// The address the simulated field device listens on. It is saved as a LAN device before
        /// the scan.
        /// </summary>
        private const string FieldDeviceAddress = "127.0.0.19";

        /// <summary>
        /// Derived from the common database's folder, so the session file the device manager writes
        /// lies beside it and the same scope covers it.
        /// </summary>
        private static readonly string SessionFilePath = Path.Combine(Path.GetDirectoryName(SuiteConnection.CommonDbPath), "session.xml");

        [Fact]
        public void LicenceDialog_RefusesAKey_AndStartsTheTrial_WhichLicensesTheProducts()
        {
            using (new SuiteDataScope(LicenseFileHandler.LicenseFilePath))
            {
                var viewModel = (RegisterLicenseViewModel)ProgramAssemblies.Resolver.Get(typeof(RegisterLicenseViewModel));
                // Each event appends its name, so the string records which confirmations fired and
                // in what order.
                var confirmed = "";
                viewModel.LicenseConfirmedValid += (sender, e) => confirmed += "licence ";
                viewModel.LicenseConfirmedValidProfile += (sender, e) => confirmed += "Profile ";
                viewModel.LicenseConfirmedValidRate += (sender, e) => confirmed += "Rate ";
                viewModel.LicenseConfirmedValidField += (sender, e) => confirmed += "Field ";
                Assert.Equal("Trial is not started yet", viewModel.TrialDaysLeft);
                Assert.False(License.IsProductLicenced);

                // A key that does not validate leaves IsLicenseValid false and the trial still
                // available.
                viewModel.LicenseNumber = "ABCDE-12345-F";
                Assert.False(viewModel.IsLicenseValid);

                Assert.True(viewModel.CanTrialBeStarted);
                viewModel.ActivateTrialCommand.Execute(null);

                // One confirmation starts one product at the application.
                Assert.Equal("licence Profile ", confirmed);
                // Starting the trial fires only the general and Profile confirmations, yet all
                // three product checks pass. The trial shows 14 days, with no serial key entered.
                Assert.Equal("Days left of this trial: 14", viewModel.TrialDaysLeft);
                Assert.False(viewModel.CanTrialBeStarted);
                Assert.True(License.CheckForLicensedProductProfile && License.CheckForLicensedProductRate && License.CheckForLicensedProductField);
                Assert.False(License.IsSerialKeyEntered);
            }
        }

        [Fact]
        public void LanDeviceAddresses_AreKeptInTheCommonDatabase_AndRemovedOneByOne()
        {
            using (new SuiteDataScope(SuiteConnection.CommonDbPath))
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CommonDB.s3db"), SuiteConnection.CommonDbPath);
                var model = ProgramAssemblies.Resolver.Get<IAddConnectionModel>();

                model.SaveDevice("192.168.1.20");
                model.SaveDevice("fe80::1");
                // Addresses come back in the order they were saved, and an IPv6 address is kept as
                // text like an IPv4 one.
                Assert.Equal(new[] { "192.168.1.20", "fe80::1" }, model.LoadDevices());

                model.RemoveDevice("192.168.1.20");
                Assert.Equal(new[] { "fe80::1" }, model.LoadDevices());
                // The infrastructure service reads the same stored list, so both readers agree
                // after a removal.
                Assert.Equal(new[] { "fe80::1" }, new Suite.Infrastructure.Services.InfrastructureService().LoadFieldDevices());
            }
        }

        [Fact]
        public void ImportFromDevices_ListsTheDeploymentsOfTheExperimentType_ImportsOne_AndCancelsAnother()
        {
            using (new SuiteDataScope(SuiteConnection.CommonDbPath, LicenseFileHandler.LicenseFilePath, SessionFilePath))
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CommonDB.s3db"), SuiteConnection.CommonDbPath);
                ProgramAssemblies.Resolver.Get<IAddConnectionModel>().SaveDevice(FieldDeviceAddress);
                // The import tasks' rows take their issues through the dispatcher of the window's thread.
                MonoDispatcher.Install();
                using (var fieldDevice = new SerialStandIn("FieldDevice/fielddevice.py", FieldDeviceAddress))
                using (var logger = new SerialStandIn("MiniDataLogger/logger.py"))
                {
                    var scanned = new ManualResetEventSlim();
                    InfrastructureEvents.DevicesChangedEventHandler published = (sender, e) => scanned.Set();
                    App.DeviceManager.AllDaqDevicesChanged += published;
                    try
                    {
                        App.DeviceManager.ScanDaqDevices();
                        // Both simulators are started before the scan. The handler is removed in
                        // finally, so later tests on the shared device manager see no leftover
                        // subscription.
                        Assert.True(scanned.Wait(TimeSpan.FromMinutes(2)), "The scan did not end.");

                        // As the menu opens the import window: its locator's view model, then the experiment type.
                        var viewModel = (ExperimentImportViewModel)ProgramAssemblies.Resolver.Get(typeof(ExperimentImportViewModel));
                        viewModel.ExperimentType = ExperimentType.Logger;
                        // After the type is set, the test waits for the deployment list by polling
                        // IsBusy for up to two minutes.
                        Assert.True(SpinWait.SpinUntil(() => !viewModel.IsBusy, 120000));
                        // The logger lists its logger deployments; the field device lists all it keeps.
                        Assert.Equal(new[] { "BELVAVIO-Mini 4711|Deployment 1", "BELVAVIO-Mini 4711|Deployment 2 (with MUX)", "Field MultiMeter 1410|EC run", "Field MultiMeter 1410|Logger run 1/2", "Field MultiMeter 1410|Profile run" },
                                     viewModel.ImportExperiments.Select(e => e.DeviceName + "|" + e.Name).OrderBy(n => n));

                        var imported = Import(viewModel.ImportExperiments.Single(e => e.Name == "Logger run 1/2"));
                        // The task's state comes from Update calls made inside the pump, which
                        // also delivers the task's issues; up to a minute is allowed.
                        Assert.True(DispatcherPump.Until(() => { imported.Update(); return imported.IsCompleted; }, 60000));
                        // A finished task reports Success, and its action turns into showing the
                        // folder.
                        Assert.Equal("Success", imported.Status);
                        Assert.Equal("Show in folder", imported.TaskActionTitle);
                        Assert.Contains(imported.Issues, issue => issue.Model.Message == "Import successfully completed");

                        // A second import is cancelled through its action, whose title reads
                        // Cancel while it runs. Once the task is cancelled, the command can no
                        // longer execute.
                        var cancelled = Import(viewModel.ImportExperiments.Single(e => e.Name == "Deployment 2 (with MUX)"));
                        Assert.Equal("Cancel", cancelled.TaskActionTitle);
                        cancelled.TaskActionCommand.Execute(null);
                        Assert.True(DispatcherPump.Until(() => { cancelled.Update(); return cancelled.IsCompleted; }, 60000));
                        Assert.Equal("Cancelled", cancelled.Status);
                        Assert.False(cancelled.TaskActionCommand.CanExecute(null));
                    }
                    finally
                    {
                        App.DeviceManager.AllDaqDevicesChanged -= published;
                        App.DeviceManager.DisconnectDevices();
                    }
                }
            }
        }

        [Fact]
        public void DescriptionDialog_ShowsTheStoredDescriptionWithoutItsPrefix()
        {
            // The first and third texts lose everything up to ' - ', while the second is shown
            // whole, so only some leading forms count as a prefix.
            AddComment("Calibration", 7, "Recalculation 12.5 - Buffer at 20 °C");
            AddComment("Calibration", 8, "Slope 3 - Recalculation of the slope");
            AddComment("ProfileExperiment", 9, "Profile experiment 4 - Transect A");

            Assert.Equal("Buffer at 20 °C", new DescriptionViewModel(CommentType.Calibration, 7).Description);
            Assert.Equal("Slope 3 - Recalculation of the slope", new DescriptionViewModel(CommentType.Calibration, 8).Description);
            Assert.Equal("Transect A", new DescriptionViewModel(CommentType.ProfileExperiment, 9).Description);
        }

        /// <summary>
        /// As the import window does for each selected experiment: a copy of the experiment template in
        /// a new file, the experiment's importer, and the task's row in the import tasks window.
        /// </summary>
        private ExperimentImportTaskViewModel Import(IDeviceImportExperiment experiment)
        {
            // Each import gets a new file, named by a Guid, beside the current experiment file and
            // filled from the default experiment template.
            var path = Path.Combine(Path.GetDirectoryName(SuiteConnection.CurrentDbPath), Guid.NewGuid().ToString("N") + ".ulog");
            // Each task uses its own shallow copy of the importer, as the import window does, and
            // the task view model wraps the running import.
            var importer = experiment.Importer.CopyShallow();
            File.Copy(ApplicationConstants.DefaultDb, path, true);
            return new ExperimentImportTaskViewModel(experiment, path, importer.Import(experiment, path));
        }

        private void AddComment(string type, long linkId, string text)
        {
            using (var connection = new SQLiteConnection("Data Source=" + SuiteConnection.CurrentDbPath))
            {
                connection.Open();
                // Parameters keep the text, degree sign included, out of the SQL. CommentType is
                // stored by name, and DescriptionLinkId is the id that DescriptionViewModel is
                // given.
                var command = new SQLiteCommand("INSERT INTO Comments (Text, ExperimentId, CommentType, DescriptionLinkId) VALUES (@text, @experiment, @type, @link)", connection);
                command.Parameters.AddWithValue("@text", text);
                command.Parameters.AddWithValue("@experiment", App.ExperimentSettings.ExperimentId);
                command.Parameters.AddWithValue("@type", type);
                command.Parameters.AddWithValue("@link", linkId);
                command.ExecuteNonQuery();
            }
        }
    }
}
