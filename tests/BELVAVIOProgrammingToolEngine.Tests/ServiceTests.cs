/*
 * Tests the target's clock and deployments services directly, each against the process that
 * TargetStandIn starts. Environment opens an HTTP transport to that address and looks up the
 * target's service record by type id, which the service takes in Connect. The dialog classes count
 * or record what a service reports and answer every question as a user who agrees would. The
 * deployments test first deploys and runs a sequence through the main model so that one finished
 * run exists, then disconnects the model and lists, downloads and deletes that run through the
 * service.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using SequenceTool.Models;
using SequenceTool.Services.TelvaLio.Deployments;
using TelvaLio.Services;
using Xunit;

namespace BELVAVIOProgrammingToolEngine.Tests
{
    /// <summary>The TelvaLio services of the stand-in target, through the engine's clock and deployments services.</summary>
    [Collection("Engine")]
    public class ServiceTests
    {
        /// <summary>What ServiceManager hands a service it starts for the target's service of that type.</summary>
        private class Environment : IServiceEnvironment
        {
            /// <summary>
            /// Connects as soon as it is built, with the long timeout, so it has to be created
            /// while the target process is running, inside the TargetStandIn block.
            /// </summary>
            public Environment(string typeId)
            {
                TargetAddress = TargetStandIn.Address;
                TransportFactory = TransportFactories.CreateForHttp(TargetAddress);
                var transport = TransportFactory.CreateInstance();
                transport.Connect(TimeoutType.LongTimeout);
                ServiceRecord = transport.GetServiceOfType(typeId);
            }

            public IServiceRecord ServiceRecord { get; private set; }
            public IService ServiceInstance { get; set; }
            public IClientTransportFactory TransportFactory { get; private set; }
            public string TargetAddress { get; private set; }
        }

        private class ClockDialogs : SequenceTool.Services.TelvaLio.Clock.IDialogService
        {
            /// <summary>
            /// Counts ReportServiceError calls; the clock test requires none.
            /// </summary>
            public int Errors;
            public void ReportServiceError() => Errors++;
        }

        /// <summary>The user's answers: yes to every question, downloads into Folder.</summary>
        private class DeploymentDialogs : IDialogService
        {
            public string Folder;
            public readonly List<string> Reports = new List<string>();
            public DownloadViewModel Download;
            public void ReportServiceError(string message = null) => Reports.Add("error " + message);
            public void ReportDeploymentDeleted(string deploymentName) => Reports.Add("deleted " + deploymentName);
            public void ReportNameCollisionSelectionError(IEnumerable<string> names) => Reports.Add("collision");
            public void ReportNoSelectionError() => Reports.Add("no selection");
            public void ReportInvalidDownloadPath() => Reports.Add("invalid path");
            /// <summary>
            /// Every confirmation returns true, so overwrite, delete and cancel prompts never stop
            /// DownloadSelected or DeleteSelected.
            /// </summary>
            public bool ConfirmOverwriteFiles(string[] overwritingFiles) => true;
            public bool ConfirmDelete(string deploymentName) => true;
            public bool ConfirmDeleteSelected() => true;
            public bool ConfirmCancelDownload() => true;
            /// <summary>
            /// Keeps the view model so the test can poll its State until the download completes.
            /// </summary>
            public void ShowDownload(DownloadViewModel viewModel) => Download = viewModel;
            public string RequestDownloadPath() => Folder;
        }

        [Fact]
        public void ClockIsReadAndSetInTheInvariantCalendar()
        {
            // Restored in the finally block so later tests on this thread keep their culture.
            var culture = Thread.CurrentThread.CurrentCulture;
            // The default calendar of th-TH is the Thai Buddhist one, so a date the clock service
            // formats or parses with the current culture would land centuries off and fail the
            // one-minute range below.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("th-TH");
            try
            {
                using (new TargetStandIn())
                {
                    var dialogs = new ClockDialogs();
                    var clock = new SequenceTool.Services.TelvaLio.Clock.Service(dialogs);
                    clock.Connect(new Environment("clock"));
                    clock.SetToLocalTime();

                    Assert.Equal(0, dialogs.Errors);
                    Assert.InRange(clock.TargetTime.Value, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void DeploymentOfARunIsListedDownloadedAndDeleted()
        {
            // Emptied and recreated on each run so the single-file search below finds only this
            // run's download.
            var folder = Path.Combine(Path.GetTempPath(), "engine-tests-deployments");
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            Directory.CreateDirectory(folder);
            using (new TargetStandIn())
            {
                var model = TargetTests.Connected();
                int stateChanges = 0;
                Ui.Run(() =>
                {
                    model.TargetSequencerStateChanged += (sender, e) => stateChanges++;
                    model.DeployToTarget("Tank", TargetTests.ThreeSteps(model), 3, true, false);
                    model.RunDeployedSequenceOnTarget(model.FindDeployedSequenceIdByName("Tank"));
                });
                // The handler was attached before deploying, so two state changes together with
                // the Completed state mark the run's end.
                Ui.WaitFor(() => stateChanges == 2 && model.TargetSequencerState == MivetixClientEnv.SequencerState.Completed, "the end of the run");
                Ui.Run(() => model.Disconnect());

                var dialogs = new DeploymentDialogs { Folder = folder };
                var deployments = new Service(dialogs);
                deployments.Connect(new Environment("deployments"));
                var deployment = deployments.Deployments.Single();
                // Single requires exactly one deployment on the target, the run just made.
                Assert.Equal(new[] { "Tank", "Completed" }, new[] { deployment.SequenceName, deployment.Result });

                deployment.IsSelected = true;
                deployments.DownloadSelected();
                var watch = System.Diagnostics.Stopwatch.StartNew();
                // Polls for up to ten seconds without failing on its own; a download that never
                // finishes shows up as the file search below failing.
                while (dialogs.Download.State != DownloadModelState.Completed && watch.Elapsed.TotalSeconds < 10)
                    Thread.Sleep(50);
                var file = Directory.GetFiles(folder, "*steps.csv", SearchOption.AllDirectories).Single();
                Assert.Equal(4, File.ReadAllLines(file).Length);

                deployments.DeleteSelected();
                Assert.Empty(deployments.Deployments);
                // The deletion is the only report, so no error, collision, missing selection or
                // invalid path was raised along the way.
                Assert.Equal(new[] { "deleted " + deployment.Name }, dialogs.Reports);
            }
        }
    }
}
