/*
 * Checks the experiment's comments end to end against the test's experiment database: a message
 * sent through the messenger, a row edited in the pane and written back through the model, adds
 * made straight through the service, and the CSV export of what was stored. Each assertion reads
 * back through a new CommentsService, so it sees what reached the database rather than a copy held
 * by a model.
 */
using System;
using System.IO;
using System.Linq;
using Suite.Infrastructure;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Messages;
using Suite.Infrastructure.Services;
using Suite.Infrastructure.Tests;
using Suite.Module.Comments.Models;
using Suite.Module.Comments.Services;
using Suite.Module.Comments.ViewModels;
using Suite.Module.Export.Models;
using Xunit;

namespace Suite.Module.Data.Tests
{
    public class CommentsTests : ExperimentFile
    {
        [Fact]
        public void CommentSentByAModuleIsStoredOnceAndListedInThePane()
        {
            // As the application's start makes the comments model, and then the Comments pane's
            // view model is given its model (Mono lacks the Dispatcher.Invoke(Action) with which the
            // pane's view model adds its rows).
            ProgramAssemblies.Resolver.Get<ICommentsModel>();
            var paneModel = ProgramAssemblies.Resolver.Get<ICommentsModel>();
            var time = new DateTime(2026, 5, 4, 10, 30, 15);

            // As the logger sends it when it starts.
            App.Messenger.Send(new MsgAddComment(time, "Started logging", CommentType.Logger, -1));

            // Single() fails if the message was stored twice, which is the "once" this test
            // checks.
            var stored = new Suite.Module.Comments.Services.CommentsService().GetAllComments(App.ExperimentSettings.ExperimentId);
            Assert.Equal("Started logging", stored.Single().Text);
            Assert.Equal("Logger", stored.Single().CommentType);
            // The rows of the pane.
            var row = new CommentViewModel(paneModel.GetAllComments().Single());
            Assert.Equal("Started logging", row.Text);
            // The row keeps the time carried in the message.
            Assert.Equal(time, row.TimeUpdated);
        }

        [Fact]
        public void CommentTextEditedInThePaneIsStoredInTheExperiment()
        {
            var paneModel = ProgramAssemblies.Resolver.Get<ICommentsModel>();
            paneModel.AddComment(new DateTime(2026, 5, 4, 10, 30, 15), "Sample taken", CommentType.General, -1);

            // As the pane's grid writes the edited text into its row and then ends the edit.
            var row = new CommentViewModel(paneModel.GetAllComments().Single());
            row.Text = "Sample taken at 2 cm";
            // Setting the row's Text alone stores nothing; Update with the row's model is what
            // writes the edit to the database.
            paneModel.Update(row.Model);

            Assert.Equal("Sample taken at 2 cm", new CommentsService().GetAllComments(App.ExperimentSettings.ExperimentId).Single().Text);
        }

        [Fact]
        public void ADescriptionReplacedInOneExperimentLeavesAnotherExperimentsDescriptionOfTheSameLink()
        {
            var other = new Suite.Infrastructure.ExperimentSettings { Type = ExperimentType.Logger, ExperimentDescription = "Other" };
            // The second experiment gets its own id here, which the adds and the reads below use.
            new InfrastructureService().CreateExperiment(other);
            var service = new CommentsService();
            var time = new DateTime(2026, 5, 4, 10, 30, 15);

            // Every add below has the same time, type and link number 3, so the only difference
            // between the first add and the others is the experiment.
            service.AddComment(other.ExperimentId, time, "Profile of the other", CommentType.Profiling, 3);
            service.AddComment(App.ExperimentSettings.ExperimentId, time, "First profile", CommentType.Profiling, 3);
            // This add replaces the previous one in the same experiment rather than adding a row,
            // as Single() below shows, while the other experiment's comment stays.
            service.AddComment(App.ExperimentSettings.ExperimentId, time, "Profile renamed", CommentType.Profiling, 3);

            Assert.Equal("Profile of the other", service.GetAllComments(other.ExperimentId).Single().Text);
            Assert.Equal("Profile renamed", service.GetAllComments(App.ExperimentSettings.ExperimentId).Single().Text);
        }

        [Fact]
        public void CommentWithASemicolonAndQuotesStaysOneFieldOfTheCsvExport()
        {
            var comments = new Suite.Module.Comments.Services.CommentsService();
            comments.AddComment(App.ExperimentSettings.ExperimentId, new DateTime(2026, 5, 4, 10, 30, 15), "pH 7; \"buffer\" added", CommentType.General, -1);
            // The CSV is written next to the test's experiment database.
            var folder = Path.GetDirectoryName(SuiteConnection.CurrentDbPath);

            // As the export writes the comments of the experiment.
            using (var writer = new CsvExportWriter(folder))
            {
                new CommentDataExporter().Export(new SimpleExportItemSource<Suite.ServiceAgent.Comment>(App, comments.GetAllComments(App.ExperimentSettings.ExperimentId)), writer);
            }

            Assert.Equal("2026-05-04 10:30:15;General;\"pH 7; \"\"buffer\"\" added\";", File.ReadAllLines(Path.Combine(folder, "Comments.csv"))[1]);
        }
    }
}
