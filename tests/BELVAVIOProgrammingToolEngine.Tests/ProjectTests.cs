/*
 * Exercise the project lifecycle of IMainModel. A new project is saved to a path and loaded back
 * with its script, and files of another major or a newer version are refused. Embedding statements
 * follow sequence renames and removals, statements are made as the toolbox makes them, and the
 * check yields a deployment. Every call on the model goes through Ui.Run, and each test saves to
 * its own file in the temp folder.
 */
using System;
using System.IO;
using System.Linq;
using SequenceTool;
using SequenceTool.Models;
using SequenceTool.Statements;
using Xunit;

namespace BELVAVIOProgrammingToolEngine.Tests
{
    /// <summary>
    /// xUnit runs tests of one collection one at a time, so these never overlap with other tests in
    /// the Engine collection.
    /// </summary>
    [Collection("Engine")]
    public class ProjectTests
    {
        /// <summary>
        /// A fixed name per test, so "new" always gives engine-tests-new.xstp in the temp folder
        /// and a rerun overwrites the file left before.
        /// </summary>
        private static string TempPath(string name)
        {
            return Path.Combine(Path.GetTempPath(), "engine-tests-" + name + ".xstp");
        }

        [Fact]
        public void NewProjectIsSavedUnderAPathAndLoadsBack()
        {
            IMainModel model;
            // The target's tool set, which the project keeps, holds the method of the tool call.
            using (new TargetStandIn())
            {
                // The model is connected and disconnected while TargetStandIn is alive; the rest
                // of the test runs without it, relying on the tool set the project kept.
                model = TargetTests.Connected();
                Ui.Run(() => model.Disconnect());
            }
            var path = TempPath("new");
            string script = null;
            Ui.Run(() =>
            {
                model.SetProjectTargetAddress("127.0.0.9");
                Assert.True(model.Project.IsNew);
                // A new project has no path yet, so Save without one throws instead of writing.
                Assert.Throws<InvalidOperationException>(() => model.Save());
                // An assignment, then a loop whose body is a tool call, as the toolbox makes them.
                var main = model.Project.Sequences.Single();
                // The third factory takes the tool and method names, which is where the CALL
                // Pump.Rate text asserted below comes from.
                var factories = new StatementFactory[] { new SequenceTool.Statements.Assignment.Factory(), new SequenceTool.Statements.For.Factory(), new SequenceTool.Statements.ToolCall.Factory("Pump", "Rate") };
                var statements = factories.Select(f => f.CreateStatement(model.Project)).ToArray();
                ((SequenceTool.Statements.Assignment.Model)statements[0].Model).Symbol = "n";
                for (int i = 0; i < statements.Length; i++)
                {
                    // Each statement gets its own cell, Cell(0, 0) to Cell(0, 2), before it is
                    // added to Main.
                    statements[i].Cell = new Cell(0, i);
                    main.AddStatement(statements[i]);
                }
                // The assignment's Done pin feeds the loop's only input, and the loop's LOOP
                // output feeds the tool call, which puts the tool call in the loop's body.
                main.AddConnection(new StatementToStatementConnection(statements[0], statements[0].ViewModel.Done, statements[1], statements[1].ViewModel.Pins.OfType<InPin>().Single()));
                main.AddConnection(new StatementToStatementConnection(statements[1], statements[1].ViewModel.Pins.OfType<OutPin>().Single(p => p.Name == "LOOP"), statements[2], statements[2].ViewModel.Pins.OfType<InPin>().Single()));
                // The script is kept from before the save so the check after loading can be
                // compared against it.
                script = model.Check().Value.Script;
                model.Save(path);
                model.CloseProject();
                // Closing before loading means everything asserted below comes from the file
                // alone.
                model.Load(path);
            });

            Ui.Run(() =>
            {
                Assert.Equal(new[] { "Main" }, model.Project.Sequences.Select(s => s.Name).ToArray());
                Assert.Contains("CALL Pump.Rate(", script);
                Assert.Equal(script, model.Check().Value.Script);
                Assert.Equal("Pump.Rate", model.Project.Sequences.Single().AllStatements.Single(s => s.ViewModel.Name == "ToolCall").ViewModel.FriendlyName);
                Assert.Equal("127.0.0.9", model.Project.TargetAddress);
                // The project's name is the file name without .xstp, so joining it to the file's
                // folder gives the path minus its extension; after a load the project is neither
                // new nor modified.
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
            // The version the file carries is that of the assembly holding DependencyResolver.
            var version = typeof(DependencyResolver).Assembly.GetName().Version;

            foreach (var other in new[] { new Version(version.Major + 1, 0, 0, 0), new Version(version.Major, version.Minor + 1, 0, 0) })
            {
                // Matching the closing '<' as well swaps only the whole value of the AppVersion
                // element.
                File.WriteAllText(path, saved.Replace("<AppVersion>" + version + "<", "<AppVersion>" + other + "<"));
                Ui.Run(() => Assert.Throws<DataVersionException>(() => model.Load(path)));
                // A refused load leaves no project open, not a half-loaded one.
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
                // The embedding model is made against the project but added to no sequence; the
                // rename and removal still reach it through the project.
                var embedding = new SequenceTool.Statements.EmbedSequence.Model(project) { SequenceName = "Fill" };

                project.RenameSequence("Fill", "Flush");
                Assert.Equal("Flush", embedding.SequenceName);
                // Sorting the names keeps the assert independent of the order Sequences lists them
                // in.
                Assert.Equal(new[] { "Flush", "Main" }, model.Project.Sequences.Select(s => s.Name).OrderBy(n => n).ToArray());
                Assert.True(project.IsModified);

                project.RemoveSequence(project.Sequences.Single(s => s.Name == "Flush"));
                // Removing the sequence clears the embedding's name to "" instead of leaving the
                // removed name.
                Assert.Equal("", embedding.SequenceName);
                Assert.Equal(new[] { "Main" }, model.Project.Sequences.Select(s => s.Name).ToArray());
            });
        }

        [Fact]
        public void StepsAsTheToolboxMakesThemCheckAndSequenceStepsLoadBackWithTheirChoice()
        {
            var model = Ui.FreshModel();
            var path = TempPath("steps");
            Ui.Run(() =>
            {
                model.NewProject();
                model.Project.AddSequence("Fill");
                var main = model.Project.Sequences.Single(s => s.Name == "Main");
                // The assignment is added without a cell of its own, while the embeddings take
                // Cell(0, 1) and Cell(0, 2).
                var assign = new SequenceTool.Statements.Assignment.Factory().CreateStatement(model.Project);
                var factory = new SequenceTool.Statements.EmbedSequence.Factory();
                var embeddings = new[] { factory.CreateStatement(model.Project), factory.CreateStatement(model.Project) };
                main.AddStatement(assign);
                for (int i = 0; i < embeddings.Length; i++)
                {
                    embeddings[i].Cell = new Cell(0, i + 1);
                    main.AddStatement(embeddings[i]);
                }
                // Only the second embedding gets a sequence chosen; the first keeps an empty name,
                // which the check still accepts without errors.
                var choice = embeddings[1].ViewModel.Properties.OfType<SequenceTool.ViewModels.ListProperty>().Single();
                // The choice offers every sequence of the project, Main included.
                Assert.Equal(new[] { "Fill", "Main" }, choice.List.OrderBy(n => n).ToArray());
                choice.Value = "Fill";

                var deployment = model.Check();
                Assert.Empty(model.Errors);
                // The script opens with the assignment as its factory made it, symbol i and value
                // 0, since nothing here changes it.
                Assert.StartsWith("1 LET i = 0", deployment.Value.Script);

                model.Save(path);
                model.CloseProject();
                model.Load(path);
                var loaded = model.Project.Sequences.Single(s => s.Name == "Main").AllStatements.Select(s => s.Model).OfType<SequenceTool.Statements.EmbedSequence.Model>();
                // After the reload one embedding still has "" and the other Fill; sorting puts ""
                // first.
                Assert.Equal(new[] { "", "Fill" }, loaded.Select(m => m.SequenceName).OrderBy(n => n).ToArray());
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
                // Before any check there is nothing to time, so CreateTimingModel throws.
                Assert.Throws<InvalidOperationException>(() => model.CreateTimingModel());

                var deployment = model.Check();

                // One check raises ErrorListChanged exactly once, even when the list stays empty.
                Assert.Equal(1, errorListChanges);
                Assert.Empty(model.Errors);
                Assert.True(model.HasValidScript);
                // An empty new project checks to an empty script, still counted as valid, and its
                // timing model has no children.
                Assert.Equal("", deployment.Value.Script);
                Assert.Empty(model.CreateTimingModel().Children);
            });
        }
    }
}
