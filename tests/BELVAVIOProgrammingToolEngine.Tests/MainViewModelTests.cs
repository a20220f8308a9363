/*
 * Runs the main window's jobs through MainViewModel over a fresh main model from Ui.FreshModel.
 * The dialog service is a RealProxy that records each call as a line of text and answers from a
 * table. The pane service is bound once to a recorder shared by the whole class. View-model work
 * runs inside Ui.Run, and results that arrive later, such as a connection or the end of a followed
 * run, are awaited with Ui.WaitFor between runs. Statements are built as the toolbox builds them:
 * Node creates the view model by reflection, Assign places an assignment in a cell, and Connect
 * chains two of them. Five of the six tests end by comparing the recorded dialog calls with an
 * exact list, so an extra, missing or reordered dialog fails them.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using SequenceTool;
using SequenceTool.Models;
using SequenceTool.Statements;
using SequenceTool.ViewModels;
using Xunit;

namespace BELVAVIOProgrammingToolEngine.Tests
{
    /// <summary>The main window's jobs through its view model over the main model, as the window's locator makes it.</summary>
    [Collection("Engine")]
    public class MainViewModelTests
    {
        /// <summary>The user's side of the main dialogs: each call is noted with its text arguments; questions get Answers, else yes.</summary>
        private class Dialogs : RealProxy
        {
            /// <summary>
            /// One entry per call: the method name, then its string arguments in order, joined by
            /// single spaces. Null strings and non-string arguments are left out, so
            /// ReportInvalidTargetAddress(" ") is recorded as "ReportInvalidTargetAddress" followed
            /// by two spaces.
            /// </summary>
            public readonly List<string> Calls = new List<string>();
            /// <summary>
            /// Keyed by method name only, so overloads share an answer. A stored null is returned
            /// as null, even for a method that returns bool.
            /// </summary>
            public readonly Dictionary<string, object> Answers = new Dictionary<string, object>();

            public Dialogs()
                : base(typeof(IMainDialogService))
            {
            }

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                Calls.Add(string.Join(" ", new[] { call.MethodName }.Concat(call.InArgs.OfType<string>())));
                object answer;
                // The true default applies only when no answer is stored. A key stored with null
                // makes TryGetValue succeed, so null is returned as it stands. Any other return
                // type without an answer gets null.
                if (!Answers.TryGetValue(call.MethodName, out answer) && ((System.Reflection.MethodInfo)call.MethodBase).ReturnType == typeof(bool))
                    answer = true;
                // The out-argument list is null with a count of 0, so no out or ref values are
                // handed back to the caller.
                return new ReturnMessage(answer, null, 0, call.LogicalCallContext, call);
            }
        }

        /// <summary>The main window's part: the panes it is asked to bring forward.</summary>
        private class Panes : IMainContextService
        {
            /// <summary>
            /// The same list collects requests from every test in the class, so a test that checks
            /// it must clear it first, as the error-check test does.
            /// </summary>
            public readonly List<MainContext> Focused = new List<MainContext>();

            public void FocusContent(MainContext context) => Focused.Add(context);
        }

        /// <summary>
        /// Registration happens when the class's static fields are initialized. It runs on the UI
        /// thread through Ui.Run and binds this one instance as a constant in the global resolver.
        /// </summary>
        private static readonly Panes panes = Register();

        private static Panes Register()
        {
            var registered = new Panes();
            Ui.Run(() => GlobalsHost.Instance.DependencyResolver.Bind<IMainContextService>().ToConstant(registered));
            return registered;
        }

        private static MainViewModel ViewModel(IMainModel model, Dialogs dialogs)
        {
            // The transparent proxy implements IMainDialogService by sending every interface call
            // through Dialogs.Invoke. The service manager is taken from the resolver, not faked.
            return new MainViewModel(model, (IMainDialogService)dialogs.GetTransparentProxy(), DependencyResolver.Get<IServiceManager>());
        }

        /// <summary>A statement as its factory makes it, with no view and no icon (their types are WPF's).</summary>
        private static StatementNode Node(StatementModel model, System.Type viewModelType, string name, string friendlyName)
        {
            // CreateInstance picks the constructor at run time from the four arguments. A
            // view-model type without a matching (model, string, string, reference) constructor
            // throws MissingMethodException.
            return new StatementNode(model, null, (StatementViewModel)System.Activator.CreateInstance(viewModelType, model, name, friendlyName, null));
        }

        /// <summary>An assignment as the toolbox makes it, placed in a cell.</summary>
        private static StatementNode Assign(IProjectModel project, string symbol, int column, int row)
        {
            var model = new SequenceTool.Statements.Assignment.Model(project) { Symbol = symbol };
            var node = Node(model, typeof(SequenceTool.Statements.Assignment.ViewModel), "Assign", "Assign");
            node.Cell = new Cell(column, row);
            return node;
        }

        private static void Connect(SequenceViewModel sequence, StatementNode from, StatementNode to)
        {
            // Links the source's Done pin to the target's input pin. Single throws if the target's
            // view model has no InPin or more than one.
            sequence.AddConnection(new StatementToStatementConnection(from, from.ViewModel.Done, to, to.ViewModel.Pins.OfType<InPin>().Single()));
        }

        [Fact]
        public void ProjectOpenedAtStartIsCheckedRunFollowedStoppedAndDisconnected()
        {
            var path = Path.Combine(Path.GetTempPath(), "engine-tests-start.xstp");
            using (new TargetStandIn())
            {
                var model = Ui.FreshModel();
                var dialogs = new Dialogs();
                SequenceViewModel main = null;
                StatementNode[] statements = null;
                var reached = new List<StatementNode>();
                var vm = Ui.Run(() =>
                {
                    // Saving with the target address and reopening from the file means the view
                    // model is created over a loaded project rather than a new one.
                    model.NewProject();
                    model.SetProjectTargetAddress(TargetStandIn.Address);
                    model.Save(path);
                    model.CloseProject();
                    // As App.OnStartup opens the project on its command line before the main window is made.
                    model.Load(path);
                    return ViewModel(model, dialogs);
                });

                Ui.Run(() =>
                {
                    // The project name is expected to be the file name without its .xstp
                    // extension, and the only document is the Main sequence.
                    Assert.Equal(new[] { "Main" }, vm.Documents.Select(d => d.Name).ToArray());
                    Assert.Equal("engine-tests-start", vm.ProjectName);
                    main = ((SequenceDocumentViewModel)vm.ActiveDocument).ViewModel;
                    // Running is not possible before a connection exists.
                    Assert.False(vm.RunOnTargetCommand.CanExecute(null));

                    vm.ConnectCommand.Execute(null);
                });
                // Connecting finishes later, so the test waits for IsConnected outside Ui.Run,
                // letting the UI thread process the result.
                Ui.WaitFor(() => vm.IsConnected, "the connection");

                Ui.Run(() =>
                {
                    // The tool call, as the toolbox makes it from the tool set that the connection brought.
                    var call = new SequenceTool.Statements.ToolCall.Factory("Pump", "Rate").CreateStatement(model.Project);
                    call.Cell = new Cell(0, 1);
                    // The three statements sit in one column, rows 0 to 2, and are chained in that
                    // order: i, then the tool call, then k.
                    statements = new[] { Assign(model.Project, "i", 0, 0), call, Assign(model.Project, "k", 0, 2) };
                    Assert.All(statements, s => Assert.True(main.AddStatement(s)));
                    Connect(main, statements[0], statements[1]);
                    Connect(main, statements[1], statements[2]);
                    // ActiveStatement may be null between statements. The handler records those
                    // nulls, and the comparison after the run drops them.
                    main.ActiveStatementChanged += () => reached.Add(main.ActiveStatement);

                    // The check must pass with no errors, which the final dialog list confirms
                    // with ReportCheckSequenceNoErrors. The run then starts in follow mode, making
                    // the sequence read-only.
                    vm.CheckSequenceCommand.Execute(null);
                    vm.RunOnTargetCommand.Execute(null);
                    Assert.True(vm.IsFollowing);
                    Assert.Equal(SequenceActivity.FollowingRunning, main.Activity);
                    Assert.True(main.IsReadOnly);
                });
                Ui.WaitFor(() => vm.IsEditing, "the end of the followed run");
                // Each statement must become active exactly once and in chain order. A repeat, a
                // skip or a different order fails the comparison.
                Assert.Equal(statements, Ui.Run(() => reached.Where(s => s != null).ToArray()));

                Ui.Run(() =>
                {
                    Assert.False(main.IsReadOnly);
                    // The second run is stopped at once. Stop is expected to return to editing
                    // within the same UI call, and Disconnect to clear IsConnected the same way.
                    vm.RunOnTargetCommand.Execute(null);
                    Assert.True(vm.IsFollowing);
                    vm.StopTargetCommand.Execute(null);
                    Assert.True(vm.IsEditing);
                    vm.DisconnectCommand.Execute(null);
                    Assert.False(vm.IsConnected);
                });
                // Running, following, stopping and disconnecting are expected to raise no dialog
                // at all. Only the connection report and the check result are recorded.
                Assert.Equal(new[] { "ReportConnecting " + TargetStandIn.Address, "ReportCheckSequenceNoErrors" }, dialogs.Calls);
            }
        }

        [Fact]
        public void ProjectFileThatCannotBeOpenedIsReportedAndANewProjectTakesItsPlace()
        {
            var missing = Path.Combine(Path.GetTempPath(), "engine-tests-missing.xstp");
            var invalid = Path.Combine(Path.GetTempPath(), "engine-tests-invalid.xstp");
            // Deleting the file makes sure the first path really does not exist. The second file
            // exists but holds text that is not a project, so the two failures take different
            // reports.
            File.Delete(missing);
            File.WriteAllText(invalid, "not a project");
            var model = Ui.FreshModel();
            var dialogs = new Dialogs();
            Ui.Run(() =>
            {
                model.NewProject();
                var vm = ViewModel(model, dialogs);

                vm.OpenRecentProjectCommand.Execute(missing);
                vm.OpenRecentProjectCommand.Execute(invalid);

                // After both failed opens, the model still holds a new project with its Main
                // document.
                Assert.True(model.Project.IsNew);
                Assert.Equal(new[] { "Main" }, vm.Documents.Select(d => d.Name).ToArray());
            });
            Assert.Equal(new[] { "ReportProjectLoadFailed " + missing, "ReportInvalidProject " + invalid }, dialogs.Calls);
        }

        [Fact]
        public void CheckListsAnUnconfiguredStatementWhichTheErrorSelects()
        {
            var model = Ui.FreshModel();
            var dialogs = new Dialogs();
            Ui.Run(() =>
            {
                model.NewProject();
                var vm = ViewModel(model, dialogs);
                var main = vm.FindSequence("Main");
                // The embedded-sequence statement is added without choosing a sequence, which the
                // check is expected to report as an error.
                var embedding = new SequenceTool.Statements.EmbedSequence.Model(model.Project);
                var statement = Node(embedding, typeof(SequenceTool.Statements.EmbedSequence.ViewModel), "EmbedSequence", "Sequence");
                main.AddStatement(statement);
                var selected = new List<StatementNode>();
                main.SelectRequested += (statements, connections) => selected.AddRange(statements);
                panes.Focused.Clear();

                vm.CheckSequenceCommand.Execute(null);

                // Errors bring a single request to focus the Errors pane. Nothing else is focused,
                // since the list was cleared before the check.
                Assert.Equal(new[] { "ReportCheckSequenceErrors" }, dialogs.Calls);
                Assert.Equal(MainContext.Errors, panes.Focused.Single());
                var error = vm.Errors.Single();
                // The location matches the sequence name Main and the friendly name "Sequence"
                // passed to Node.
                Assert.Equal("Main: Sequence", error.Location);
                // Selecting the error is expected to raise SelectRequested with exactly the faulty
                // statement.
                vm.SelectErrorItem(error);
                Assert.Equal(new[] { statement }, selected);
            });
        }

        [Fact]
        public void StatementsTakeFreeCellsOnlyAndLeaveWithTheirConnections()
        {
            var model = Ui.FreshModel();
            Ui.Run(() =>
            {
                model.NewProject();
                var main = ViewModel(model, new Dialogs()).FindSequence("Main");
                StatementNode a = Assign(model.Project, "a", 0, 0), b = Assign(model.Project, "b", 1, 0);
                main.AddStatement(a);
                main.AddStatement(b);
                // The cell (1,0) is already taken by b, so a third statement placed there is
                // refused.
                Assert.False(main.AddStatement(Assign(model.Project, "c", 1, 0)));
                Connect(main, a, b);

                // This move would put a on b's cell (1,0), so it is refused and a stays in column
                // 0.
                main.MoveStatements(1, 0, new[] { a });
                Assert.Equal(0, a.Cell.column);
                // Moving both together succeeds: a goes from (0,0) to (1,1) and b from (1,0) to
                // (2,1), keeping their one-column spacing.
                main.MoveStatements(1, 1, new[] { a, b });
                Assert.Equal(new[] { 1, 1, 2, 1 }, new[] { a.Cell.column, a.Cell.row, b.Cell.column, b.Cell.row });

                // Marking the path from a marks its one outgoing connection, the link to b.
                main.MarkStatementPath(a);
                Assert.Single(main.MarkedConnections);
                var removed = new List<object>();
                main.ElementsRemoved += (statements, connections) => removed.AddRange(statements.Concat<object>(connections));
                main.SelectStatement(a);
                main.RemoveSelection();
                Assert.Equal(new[] { b }, main.AllStatements);
                Assert.Empty(main.Connections);
                // Removing a also removes its connection to b, so the event reports two elements:
                // one statement and one connection.
                Assert.Equal(2, removed.Count);

                model.Project.IsReadOnly = true;
                // A read-only project refuses new statements even in a free cell such as (5,5).
                Assert.False(main.AddStatement(Assign(model.Project, "d", 5, 5)));
                model.Project.IsReadOnly = false;
            });
        }

        [Fact]
        public void ConnectReportsAnInvalidAddressAndAFailedAttempt()
        {
            var model = Ui.FreshModel();
            var dialogs = new Dialogs();
            var vm = Ui.Run(() =>
            {
                model.NewProject();
                var created = ViewModel(model, dialogs);
                // A blank address is refused before any attempt, so the state stays Idle and only
                // ReportInvalidTargetAddress is recorded.
                model.SetProjectTargetAddress(" ");
                created.ConnectCommand.Execute(null);
                Assert.Equal(ConnectionState.Idle, model.ConnectionState);
                model.SetProjectTargetAddress(TargetStandIn.Address);
                // No TargetStandIn runs in this test. The expected calls end in
                // ReportConnectionError, after which the state returns to Idle.
                created.ConnectCommand.Execute(null);
                return created;
            });
            Ui.WaitFor(() => model.ConnectionState == ConnectionState.Idle, "the end of the connection attempt");
            Assert.Equal(new[] { "ReportInvalidTargetAddress  ", "ReportConnecting " + TargetStandIn.Address, "ReportConnectionError" }, dialogs.Calls);
            Assert.False(Ui.Run(() => vm.IsConnected));
        }

        [Fact]
        public void ClosingAModifiedProjectAsksToSaveItFirst()
        {
            var path = Path.Combine(Path.GetTempPath(), "engine-tests-close.xstp");
            // The file is deleted first, so the content read back at the end can only come from
            // this test's save.
            File.Delete(path);
            var model = Ui.FreshModel();
            var dialogs = new Dialogs();
            Ui.Run(() =>
            {
                model.NewProject();
                var vm = ViewModel(model, dialogs);
                // Changing the address modifies the project, which is what makes closing ask about
                // saving.
                model.SetProjectTargetAddress("127.0.0.9");

                // A null answer to the save question cancels the close, so CloseProject returns
                // false and the project stays open.
                dialogs.Answers["ConfirmSaveProject"] = null;
                Assert.False(vm.CloseProject());
                Assert.True(model.IsProjectOpen);

                // Answering yes and supplying a path saves the project and then closes it, leaving
                // no documents.
                dialogs.Answers["ConfirmSaveProject"] = true;
                dialogs.Answers["RequestProjectSavePath"] = path;
                Assert.True(vm.CloseProject());
                Assert.False(model.IsProjectOpen);
                Assert.Empty(vm.Documents);
            });
            Assert.Contains("<TargetAddress>127.0.0.9</TargetAddress>", File.ReadAllText(path));
            // The save-path request receives ".xstp" as its only string argument. A successful
            // save is then reported with the chosen path.
            Assert.Equal(new[] { "ConfirmSaveProject", "ConfirmSaveProject", "RequestProjectSavePath .xstp", "ReportProjectSaveSuccess " + path }, dialogs.Calls);
        }
    }
}
