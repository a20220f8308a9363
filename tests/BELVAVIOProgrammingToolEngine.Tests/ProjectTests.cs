using System;
using System.IO;
using System.Linq;
using SequenceTool;
using SequenceTool.Models;
using Xunit;

namespace BELVAVIOProgrammingToolEngine.Tests
{
    [Collection("Engine")]
    public class ProjectTests
    {
        private static string TempPath(string name)
        {
            return Path.Combine(Path.GetTempPath(), "engine-tests-" + name + ".xstp");
        }

        [Fact]
        public void NewProjectIsSavedUnderAPathAndLoadsBack()
        {
            var model = Ui.FreshModel();
            var path = TempPath("new");
            Ui.Run(() =>
            {
                model.NewProject();
                model.SetProjectTargetAddress("127.0.0.9");
                Assert.True(model.Project.IsNew);
                Assert.Throws<InvalidOperationException>(() => model.Save());
                model.Save(path);
                model.CloseProject();
                model.Load(path);
            });

            Ui.Run(() =>
            {
                Assert.Equal(new[] { "Main" }, model.Project.Sequences.Select(s => s.Name).ToArray());
                Assert.Equal("127.0.0.9", model.Project.TargetAddress);
                Assert.Equal(new[] { path.Replace(".xstp", ""), "False", "False" },
                    new[] { Path.Combine(Path.GetDirectoryName(path), model.Project.Name), model.Project.IsNew.ToString(), model.Project.IsModified.ToString() });
            });
        }

        [Fact]
        public void ProjectOfAnotherMajorOrANewerVersionIsRefused()
        {
            var model = Ui.FreshModel();
            var path = TempPath("version");
            Ui.Run(() =>
            {
                model.NewProject();
                model.Save(path);
                model.CloseProject();
            });
            var saved = File.ReadAllText(path);
            var version = typeof(DependencyResolver).Assembly.GetName().Version;

            foreach (var other in new[] { new Version(version.Major + 1, 0, 0, 0), new Version(version.Major, version.Minor + 1, 0, 0) })
            {
                File.WriteAllText(path, saved.Replace("<AppVersion>" + version + "<", "<AppVersion>" + other + "<"));
                Ui.Run(() => Assert.Throws<DataVersionException>(() => model.Load(path)));
                Assert.False(Ui.Run(() => model.IsProjectOpen));
            }

            File.WriteAllText(path, saved.Replace("<AppVersion>" + version + "<", "<AppVersion>2.3.1.0<"));
            Ui.Run(() => model.Load(path));
            Assert.True(Ui.Run(() => model.IsProjectOpen));
        }

        [Fact]
        public void SequencesAreAddedRenamedAndRemovedWithTheEmbeddingStatementFollowing()
        {
            var model = Ui.FreshModel();
            Ui.Run(() =>
            {
                model.NewProject();
                var project = model.Project;
                project.AddSequence("Fill");
                Assert.True(project.IsModified);
                var embedding = new SequenceTool.Statements.EmbedSequence.Model(project) { SequenceName = "Fill" };

                project.RenameSequence("Fill", "Flush");
                Assert.Equal("Flush", embedding.SequenceName);
                Assert.Equal(new[] { "Flush", "Main" }, model.Project.Sequences.Select(s => s.Name).OrderBy(n => n).ToArray());
                Assert.True(project.IsModified);

                project.RemoveSequence(project.Sequences.Single(s => s.Name == "Flush"));
                Assert.Equal("", embedding.SequenceName);
                Assert.Equal(new[] { "Main" }, model.Project.Sequences.Select(s => s.Name).ToArray());
            });
        }

        [Fact]
        public void CheckOfTheProjectGivesItsDeploymentAndReportsTheErrorList()
        {
            var model = Ui.FreshModel();
            Ui.Run(() =>
            {
                model.NewProject();
                int errorListChanges = 0;
                model.ErrorListChanged += (sender, e) => errorListChanges++;
                Assert.Throws<InvalidOperationException>(() => model.CreateTimingModel());

                var deployment = model.Check();

                Assert.Equal(1, errorListChanges);
                Assert.Empty(model.Errors);
                Assert.True(model.HasValidScript);
                Assert.Equal("", deployment.Value.Script);
                Assert.Empty(model.CreateTimingModel().Children);
            });
        }
    }
}
