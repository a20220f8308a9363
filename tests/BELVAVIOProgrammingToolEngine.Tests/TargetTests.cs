/*
 * Drives the main model against the process TargetStandIn starts: connecting and taking the
 * target's tool set and configuration, refusing and then accepting a saved tool set that differs,
 * deploying, running, following and deleting a sequence, monitoring expressions until a pause, and
 * receiving log entries under another time zone. Model calls go through Ui.Run on the dispatcher
 * thread. Outcomes that arrive later through events are awaited with Ui.WaitFor, which polls on
 * that thread and throws TimeoutException after ten seconds. Connected and ThreeSteps also serve
 * ServiceTests as the way to get a connected model and a three-statement deployment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MivetixClientEnv;
using MivetixNET;
using SequenceTool.Models;
using Xunit;

namespace BELVAVIOProgrammingToolEngine.Tests
{
    /// <summary>The target jobs against the stand-in target, through the main model.</summary>
    [Collection("Engine")]
    public class TargetTests
    {
        /// <summary>
        /// Builds a model on a new project addressed to the target and returns only after
        /// ConnectionState reaches Connected.
        /// </summary>
        internal static IMainModel Connected()
        {
            var model = Ui.FreshModel();
            Ui.Run(() =>
            {
                model.NewProject();
                model.SetProjectTargetAddress(TargetStandIn.Address);
                model.Connect();
            });
            Ui.WaitFor(() => model.ConnectionState == ConnectionState.Connected, "the connection");
            return model;
        }

        /// <summary>A script of three steps, as a check of a project with three statements makes it.</summary>
        internal static Deployment ThreeSteps(IMainModel model)
        {
            var builder = new Builder();
            builder.Main().Add(Builder.CreateAssignment("i", "0"));
            builder.Main().Add(Builder.CreateToolCallStatement("Pump", "Rate", new List<IToolCallStatement.ArgumentBinding>
            {
                new IToolCallStatement.ArgumentBinding { name = "rate", value = "2" }
            }));
            builder.Main().Add(Builder.CreateCallStatement("Sleep", new List<ICallStatement.ArgumentBinding>
            {
                new ICallStatement.ArgumentBinding { name = "seconds", value = "1" }
            }));
            // Takes the open project's Config, so the model needs an open project, as Connected
            // leaves it.
            return new Deployment(model.Project.Config, builder.Build());
        }

        [Fact]
        public void ConnectTakesTheTargetsToolSetAndSchemaAndAsksAboutADifferentToolSet()
        {
            var path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "engine-tests-tools.xstp");
            using (new TargetStandIn())
            {
                var model = Connected();
                Ui.Run(() =>
                {
                    // The expected values are the target's tool set, configuration and system
                    // info, taken over by Connect.
                    Assert.Equal(new[] { "Pump", "Valve" }, model.Project.Tools.Select(t => t.Name).ToArray());
                    Assert.Equal(new[] { "Run.MaxTime=60", "Run.Mode=Normal" }, model.Project.Config.Entries.Select(e => e.Key + "=" + e.Value).ToArray());
                    Assert.Equal("MaxTime", model.Project.MaxTimeConfigKey);
                    Assert.Equal("Sequencer stand-in", model.TargetSystemInfo.AppName);
                    model.Save(path);
                    model.Disconnect();
                    model.CloseProject();
                });
                // Raises one method duration in the saved file from 0.5 to 0.7 so that the
                // reloaded project's tool set differs from the target's; the replacement is
                // textual and matches only that exact element content.
                System.IO.File.WriteAllText(path, System.IO.File.ReadAllText(path).Replace("<DurationExpression>0.5<", "<DurationExpression>0.7<"));

                int differences = 0, stateChanges = 0;
                bool accept = false;
                Ui.Run(() =>
                {
                    model.Load(path);
                    // The handler reads accept each time it runs, so setting it to true later
                    // changes the answer for the second Connect without a new handler.
                    model.ToolSetDiff += (sender, e) =>
                    {
                        differences++;
                        e.Accept = accept;
                    };
                    model.StateChanged += (sender, e) => stateChanges++;
                    model.Connect();
                });
                // Refusing the diff ends the connection attempt, which raises one state change and
                // leaves the model Idle.
                Ui.WaitFor(() => stateChanges == 1, "the refused tool set's disconnection");
                Assert.Equal(new object[] { 1, ConnectionState.Idle }, Ui.Run(() => new object[] { differences, model.ConnectionState }));

                accept = true;
                Ui.Run(() => model.Connect());
                Ui.WaitFor(() => model.ConnectionState == ConnectionState.Connected, "the connection");
                // The count is cumulative: one diff at the refused connect and one at the accepted
                // one.
                Assert.Equal(2, differences);
                // Accepting took the target's tool set, so the edited 0.7 is back to 0.5.
                Assert.Equal("0.5", Ui.Run(() => model.Project.Tools.First().Methods.First().DurationExpression));
                Ui.Run(() => model.Disconnect());
            }
        }

        [Fact]
        public void ConnectToAnAbsentTargetEndsIdle()
        {
            // No TargetStandIn is started here, so nothing answers at the address and the attempt
            // has to fail.
            var model = Ui.FreshModel();
            int stateChanges = 0;
            Ui.Run(() =>
            {
                model.NewProject();
                model.SetProjectTargetAddress(TargetStandIn.Address);
                model.StateChanged += (sender, e) => stateChanges++;
                model.Connect();
                // Connect returns while the attempt is still running; its outcome arrives later as
                // one StateChanged.
                Assert.Equal(ConnectionState.Connecting, model.ConnectionState);
            });
            Ui.WaitFor(() => stateChanges == 1, "the end of the connection attempt");
            Assert.Equal(ConnectionState.Idle, Ui.Run(() => model.ConnectionState));
        }

        [Fact]
        public void DeployedSequenceIsListedRunFollowedToItsEndAndDeleted()
        {
            using (new TargetStandIn())
            {
                var model = Connected();
                var steps = 0;
                var id = Ui.Run(() =>
                {
                    Assert.True(model.DeployToTarget("Tank", ThreeSteps(model), 3, true, false));
                    var record = model.GetDeployedSequences().Single();
                    Assert.Equal("Tank", record.Name);
                    // The creation time has to come back within a minute of local now, which a
                    // wrong zone conversion would break.
                    Assert.InRange(record.CreationTimestamp, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
                    Assert.Equal(record.Id, model.GetActiveDeployedSequenceId());
                    Assert.Equal(record.Id, model.FindDeployedSequenceIdByName("Tank"));

                    // Attached before the run starts so every step update is counted; one per
                    // statement of ThreeSteps gives the 3 asserted below.
                    model.FollowStepUpdated += (sender, e) => steps++;
                    Assert.True(model.RunDeployedSequenceOnTarget(record.Id));
                    Assert.Equal(FollowResult.OK, model.FollowTarget());
                    Assert.Equal(EditingState.Following, model.EditingState);
                    Assert.Equal("Temporary", model.FollowedProject.Name);
                    return record.Id;
                });

                // Following ends when the run ends, which returns the editing state to Editing.
                Ui.WaitFor(() => model.EditingState == EditingState.Editing, "the end of the followed run");
                Assert.Equal(3, Ui.Run(() => steps));
                Ui.Run(() =>
                {
                    // Deleted while still connected, after which the list is empty.
                    Assert.True(model.DeleteSequence(id));
                    Assert.Empty(model.GetDeployedSequences());
                    model.Disconnect();
                });
            }
        }

        [Fact]
        public void MonitoredExpressionFollowsTheRunUntilPaused()
        {
            using (new TargetStandIn())
            {
                var model = Connected();
                IMonitoredExpression steps = null, call = null, unknown = null;
                Ui.Run(() =>
                {
                    steps = model.MonitoredExpressionModel.Monitor("steps");
                    call = model.MonitoredExpressionModel.Monitor("Pump.Rate()");
                    unknown = model.MonitoredExpressionModel.Monitor("pressure");
                    model.DeployToTarget("Tank", ThreeSteps(model), 3, true, false);
                    model.RunDeployedSequenceOnTarget(model.FindDeployedSequenceIdByName("Tank"));
                });
                // The plain name is Active, the tool method call is flagged HasSideEffects and the
                // unknown name is Invalid.
                Assert.Equal(new[] { MonitoredExpressionStatus.Active, MonitoredExpressionStatus.HasSideEffects, MonitoredExpressionStatus.Invalid },
                    Ui.Run(() => new[] { steps.Status, call.Status, unknown.Status }));

                // Waiting for a value of at least 2 ensures the run is under way before the pause
                // request.
                Ui.WaitFor(() => steps.Value != null && steps.Value.AsNumber >= 2, "the monitored step count");
                Ui.Run(() => Assert.True(model.RequestPauseTarget()));
                // Monitoring of the Active expression drops to Idle once the run is paused.
                Ui.WaitFor(() => steps.Status == MonitoredExpressionStatus.Idle, "monitoring to pause with the run");
                Ui.Run(() =>
                {
                    Assert.Equal(SequencerState.Paused, model.TargetSequencerState);
                    model.StopTarget();
                    model.Disconnect();
                    // After Disconnect an expression that is still monitored reports
                    // NotRegistered; Unmonitor then removes all three.
                    Assert.Equal(MonitoredExpressionStatus.NotRegistered, steps.Status);
                    model.MonitoredExpressionModel.Unmonitor(steps);
                    model.MonitoredExpressionModel.Unmonitor(call);
                    model.MonitoredExpressionModel.Unmonitor(unknown);
                });
            }
        }

        [Fact]
        public void LogEntriesOfTheTargetArriveInLocalTime()
        {
            var zone = Environment.GetEnvironmentVariable("TZ");
            // A zone hours away from UTC makes a timestamp left in UTC or in another zone fall
            // outside the one-minute window checked below.
            Environment.SetEnvironmentVariable("TZ", "Asia/Bangkok");
            // TimeZoneInfo caches the local zone, so clearing it makes DateTime.Now and
            // conversions read the new TZ; the finally block clears it again after restoring the
            // old value.
            TimeZoneInfo.ClearCachedData();
            try
            {
                using (new TargetStandIn())
                {
                    var model = Connected();
                    var entries = new List<ILogEntry>();
                    Ui.Run(() =>
                    {
                        // The second argument is ignored; only the received entries are collected.
                        model.LogEntriesReceived += (received, overflow) => entries.AddRange(received);
                        // A manual call of Pump.Prime with no arguments starts a run whose log
                        // entry is awaited.
                        model.InvokeToolMethod("Pump", "Prime", new List<IToolCallStatement.ArgumentBinding>());
                    });
                    Ui.WaitFor(() => entries.Any(e => e.Message.StartsWith("Started manual run")), "the log entry of the manual run");
                    var entry = Ui.Run(() => entries.First(e => e.Message.StartsWith("Started manual run")));
                    Assert.InRange(entry.Timestamp, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
                    Ui.Run(() => model.Disconnect());
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }
    }
}
