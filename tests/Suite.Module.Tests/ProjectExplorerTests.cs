/*
 * Seeds one experiment with a logger, a profile experiment, a slope, images, analysis settings and
 * a comment. The resolved explorer model is then reloaded for the logger, profiling and photo
 * experiment types. Each load's tree is checked for the records of that type, their names and IDs,
 * and their child analyses and snapshots.
 */
using System.Linq;
using Suite.Infrastructure;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Tests;
using Suite.Module.ProjectExplorer.Enums;
using Suite.Module.ProjectExplorer.Models;
using Suite.ServiceAgent;
using Xunit;

namespace Suite.Module.Tests
{
    public class ProjectExplorerTests : ExperimentFile
    {
        [Fact]
        public void TreeOfEachExperimentTypeListsItsRecordsWithTheirAnalysesAndSnapshots()
        {
            long experimentId = App.ExperimentSettings.ExperimentId;
            long loggerId, profileId, slopeId, calculationId;
            // The rows are added in three rounds. Each SaveChanges gives the new rows their Ids,
            // and the next round's foreign keys point at those Ids.
            using (var db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                // The logger is stored with an empty name, yet the tree shows it as "Logger 1".
                var logger = db.Loggers.Add(new Logger { ExperimentId = experimentId, Name = "" });
                var profileExperiment = db.ProfileExperiments.Add(new ProfileExperiment { ExperimentId = experimentId, Name = "Transect" });
                var sensor = db.Sensors.Add(new Sensor { Name = "O2 sensor" });
                db.SaveChanges();
                // The Stox setting is given the logger's Id, and the logger item's first child is
                // a StoxItem.
                db.StoxAnalysisSettings.Add(new StoxAnalysisSetting { ExperimentId = logger.Id });
                var profile = db.Profiles.Add(new Profile { ProfileExperimentId = profileExperiment.Id, Name = "Profile 1" });
                var slope = db.Slopes.Add(new Slope { ExperimentId = experimentId, SensorId = sensor.Id });
                // An image without a sub-experiment ends up under the "UniCam Snapshots" item. The
                // one linked to the logger by SubExperimentId ends up in the logger's camera
                // folder.
                db.Images.Add(new Image { ExperimentId = experimentId, Image_Name = "Overview" });
                db.Images.Add(new Image { ExperimentId = experimentId, SubExperimentId = logger.Id, Image_Name = "During logging" });
                db.SaveChanges();
                db.ProfileAnalysisSettings.Add(new ProfileAnalysisSetting { ProfileId = profile.Id, Name = "Flux" });
                var calculation = db.SlopeCalculations.Add(new SlopeCalculation { SlopeId = slope.Id, Comment = "Slope 1" });
                // A Profile-type comment linked by DescriptionLinkId to the profile becomes that
                // profile item's description.
                db.Comments.Add(new Comment { ExperimentId = experimentId, CommentType = CommentType.Profile.ToString(), DescriptionLinkId = profile.Id, Text = "Near the shore" });
                db.SaveChanges();
                loggerId = logger.Id;
                profileId = profile.Id;
                slopeId = slope.Id;
                calculationId = calculation.Id;
            }
            // As the explorer's view model makes it.
            var model = (IProjectExplorerModel)ProgramAssemblies.Resolver.Get(typeof(IProjectExplorerModel));

            // The same model is reloaded after each change of experiment type. Each Load builds
            // the tree for the type current at that moment.
            App.ExperimentSettings.Type = ExperimentType.Logger;
            model.Load();
            Assert.Equal(new[] { "UniCam Snapshots", "Logger 1" }, model.Items.Select(item => item.Name));
            var loggerItem = model.Items[1];
            Assert.Equal(loggerId, loggerItem.ContentId);
            Assert.Equal(new[] { ProjectItemType.StoxItem, ProjectItemType.CameraImageFolderItem }, loggerItem.Children.Select(item => item.Type).ToArray());
            Assert.Equal("During logging", loggerItem.Children[1].Children.Single().Name);
            Assert.Equal("Overview", model.Items[0].Children.Single().Name);

            App.ExperimentSettings.Type = ExperimentType.Profiling;
            model.Load();
            var profileItem = model.Items.Single(item => item.Name == "Transect").Children.Single();
            Assert.Equal(new object[] { profileId, "Near the shore", "Flux" }, new object[] { profileItem.ContentId, profileItem.Description, profileItem.Children[0].Name });

            App.ExperimentSettings.Type = ExperimentType.Photo;
            model.Load();
            // In a photo experiment, the slope's item is named after its sensor, and each slope
            // calculation is named by its Comment.
            var slopeItem = model.Items.Single(item => item.LoadType == LoadType.PhotoExperiment);
            Assert.Equal(new object[] { slopeId, "O2 sensor" }, new object[] { slopeItem.ContentId, slopeItem.Name });
            var calculationItem = slopeItem.Children.Single();
            Assert.Equal(new object[] { calculationId, "Slope 1", LoadType.PhotoCalculation }, new object[] { calculationItem.ContentId, calculationItem.Name, calculationItem.LoadType });
        }
    }
}
