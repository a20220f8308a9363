/*
 * Sets up a rate experiment with two chambers through the resolved settings model and starts it.
 * The test then checks the start message, the application mode, the chamber configuration and the
 * experiment type stored in the database.
 */
using System.Collections.Generic;
using System.Linq;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Messages;
using Suite.Infrastructure.Tests;
using Suite.Module.ExperimentSettings.Models;
using Suite.Module.Instruments.ViewModels;
using Suite.ServiceAgent;
using Xunit;

namespace Suite.Module.Data.Tests
{
    public class RateSettingsTests : ExperimentFile
    {
        [Fact]
        public void RateSetUpWithTwoChambersStartsTheExperimentWithItsConfiguration()
        {
            // The mode is saved here and restored in the finally block, so later tests see the
            // mode they had before.
            var mode = App.AppMode;
            App.AppMode = AppMode.New;
            App.ExperimentSettings.Type = ExperimentType.Rate;
            // As the rate set-up's view model gets its model and the instruments pane's view model.
            var model = ProgramAssemblies.Resolver.Get<IRateExperimentSettingsModel>();
            model.InstrumentsModule = (InstrumentsViewModel)ProgramAssemblies.Resolver.Get(typeof(InstrumentsViewModel));
            var started = new List<MsgStartExperiment>();
            var receiver = new object();
            // Every MsgStartExperiment sent while the test runs is collected, so the test can
            // check that exactly one was sent.
            App.Messenger.Register<MsgStartExperiment>(receiver, started.Add);
            try
            {
                // After the count is set, the chambers are numbered 1 and 2 and each has a volume
                // of 1000, as the assertions below check.
                model.ChambersCount = 2;
                model.Chambers[1].Name = "Control";
                model.StartExperiment();

                Assert.Single(started);
                Assert.Equal(AppMode.Started, App.AppMode);
                var configuration = Assert.IsType<RateExperimentConfiguration>(App.ExperimentConfiguration);
                Assert.Equal(new[] { 1m, 2m }, configuration.Chambers.Select(chamber => chamber.Number));
                Assert.Equal("Control", configuration.Chambers[1].Name);
                Assert.All(configuration.Chambers, chamber => Assert.Equal(1000, chamber.Volume));
                using (var db = new ExperimentDB(Suite.Infrastructure.SuiteConnection.ConnectionString))
                {
                    // The experiment row is read through a new context, so the check sees what was
                    // written to the file.
                    Assert.Equal("Rate", db.Experiments.Single(e => e.Id == App.ExperimentSettings.ExperimentId).ExpType);
                }
            }
            finally
            {
                App.Messenger.Unregister(receiver);
                App.AppMode = mode;
            }
        }
    }
}
