/*
 * Wraps a SequenceModel for the sequence editor, passing edits through to the model and reporting
 * each change to the view through its own events. Additions, removals and moves go to Model first
 * and then raise ElementsAdded, ElementsRemoved or CellAssignmentChanged. Selection and marking
 * live only here, in lists the model never sees. Model and project events are relayed from the
 * constructor, while ActivityChanged is raised only when NotifyActivityChanged is called from
 * elsewhere in the assembly. Read-only state is read from the project on each call rather than
 * stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MivetixClientEnv;
using SequenceTool.Models;
using SequenceTool.Statements;

namespace SequenceTool.ViewModels
{
    /// <summary>
    /// A sequence as its editor shows it: its statements and connections, what is selected and
    /// marked, and whether it is edited or shows a followed run. Statements go into free cells
    /// only; a move that would put a statement on another is refused.
    /// </summary>
    public class SequenceViewModel : ProjectTreeItemViewModel
    {
        public delegate void ActiveStatementChangedHandler();

        public delegate void CellAssignmentChangedHandler();

        /// <summary>
        /// Carries the statements and connections a change concerns; either set may be empty, as
        /// AddStatement and AddConnection show.
        /// </summary>
        public delegate void ElementsHandler(ISet<StatementNode> statements, ISet<Connection> connections);

        /// <summary>
        /// Consulted only by Activity, to learn whether and how a run of this project is being
        /// followed.
        /// </summary>
        private readonly IMainModel mainModel;
        /// <summary>
        /// Selection and marking state held by this view model alone; the model's statements and
        /// connections are only referred to.
        /// </summary>
        private readonly List<StatementNode> selectedStatements = new List<StatementNode>();
        private readonly List<Connection> selectedConnections = new List<Connection>();
        /// <summary>
        /// Connections highlighted by MarkStatementPath; an entry appears at most once because
        /// marking checks before adding.
        /// </summary>
        private readonly List<Connection> markedConnections = new List<Connection>();

        /// <summary>
        /// The base is given the model's name once, but Name reads it from Model on each call, and
        /// the Updated handler below tells bindings to read it again.
        /// </summary>
        public SequenceViewModel(SequenceModel model, IProjectModel project, IMainModel mainModel)
            : base(model.Name, ProjectItemType.Sequence)
        {
            Model = model;
            Project = project;
            this.mainModel = mainModel;
            model.Updated += e => OnPropertyChanged("Name");
            // Relayed with no arguments, so handlers read the new value from ActiveStatement.
            model.ActiveStatementChanged += (sender, e) =>
            {
                if (ActiveStatementChanged != null)
                    ActiveStatementChanged();
            };
            // Re-raised with this view model as sender, so listeners need not know the project.
            project.IsReadOnlyChanged += (sender, e) =>
            {
                if (IsReadOnlyChanged != null)
                    IsReadOnlyChanged(this, EventArgs.Empty);
            };
        }

        public SequenceModel Model { get; private set; }

        public IProjectModel Project { get; private set; }

        public override string Name
        {
            get { return Model.Name; }
        }

        public bool IsReadOnly
        {
            get { return Project.IsReadOnly; }
        }

        /// <summary>
        /// Editing, or, while this sequence's project is followed, how the target's run goes.
        /// </summary>
        public SequenceActivity Activity
        {
            get
            {
                // Editing is chosen whenever the main model is not following or follows a
                // different project; following another project still reports Editing for this
                // sequence.
                if (mainModel.EditingState != EditingState.Following || mainModel.FollowedProject != Project)
                    return SequenceActivity.Editing;
                // Paused wins over a pending pause request; FollowingPausing means a pause was
                // requested while the target still runs.
                if (mainModel.TargetSequencerState == SequencerState.Paused)
                    return SequenceActivity.FollowingPaused;
                return mainModel.IsPauseRequestIssued ? SequenceActivity.FollowingPausing : SequenceActivity.FollowingRunning;
            }
        }

        public IEnumerable<StatementNode> AllStatements
        {
            get { return Model.AllStatements; }
        }

        public IEnumerable<Connection> Connections
        {
            get { return Model.Connections; }
        }

        public StatementNode ActiveStatement
        {
            get { return Model.ActiveStatement; }
        }

        public IEnumerable<StatementNode> SelectedStatements
        {
            get { return selectedStatements; }
        }

        public IEnumerable<Connection> SelectedConnections
        {
            get { return selectedConnections; }
        }

        public IEnumerable<Connection> MarkedConnections
        {
            get { return markedConnections; }
        }

        public event EventHandler ActivityChanged;

        public event EventHandler IsReadOnlyChanged;

        public event EventHandler SelectionChanged;

        public event ActiveStatementChangedHandler ActiveStatementChanged;

        public event CellAssignmentChangedHandler CellAssignmentChanged;

        public event ElementsHandler ElementsAdded;

        public event ElementsHandler ElementsRemoved;

        public event ElementsHandler SelectRequested;

        /// <summary>
        /// Matches on column and row values, not on the Cell instance, and returns the first
        /// statement found or null for a free cell.
        /// </summary>
        public StatementNode GetStatementByCell(Cell cell)
        {
            return AllStatements.FirstOrDefault(s => s.Cell.column == cell.column && s.Cell.row == cell.row);
        }

        /// <summary>
        /// Adds the statement at its cell; false when the sequence is read-only or the cell is
        /// taken.
        /// </summary>
        public bool AddStatement(StatementNode statement)
        {
            // Both refusals leave the model untouched and raise no event.
            if (IsReadOnly || GetStatementByCell(statement.Cell) != null)
                return false;
            Model.AddStatement(statement);
            NotifyElementsAdded(new HashSet<StatementNode> { statement }, new HashSet<Connection>());
            return true;
        }

        /// <summary>
        /// Goes straight to the model and out in ElementsAdded, with an empty statement set.
        /// </summary>
        public void AddConnection(Connection connection)
        {
            Model.AddConnection(connection);
            NotifyElementsAdded(new HashSet<StatementNode>(), new HashSet<Connection> { connection });
        }

        /// <summary>
        /// Removes the selected statements, with the connections that enter or leave them, and
        /// the selected connections.
        /// </summary>
        public void RemoveSelection()
        {
            if (IsReadOnly)
                return;
            // Copied into a set, which is both the work list and what ElementsRemoved reports.
            HashSet<StatementNode> statements = new HashSet<StatementNode>(selectedStatements);
            // A connection goes if it is selected itself or if either end is a statement being
            // removed; e.g. selecting only B in A→B→C removes B and both connections, and leaves A
            // and C.
            HashSet<Connection> connections = new HashSet<Connection>(Connections.Where(c => selectedConnections.Contains(c)
                || statements.Contains(c.OutNode) || statements.Contains(((StatementToStatementConnection)c).InNode)));
            // Connections go first, so at no step does the model hold a connection to a statement
            // it no longer has.
            foreach (Connection connection in connections)
                Model.RemoveConnection(connection);
            foreach (StatementNode statement in statements)
                Model.RemoveStatement(statement);
            // Raised once, after all removals, with both sets.
            if (ElementsRemoved != null)
                ElementsRemoved(statements, connections);
        }

        /// <summary>
        /// Moves the statements by the given columns and rows, unless one would land on a
        /// statement that stays.
        /// </summary>
        public void MoveStatements(int deltaColumn, int deltaRow, IEnumerable<StatementNode> statements)
        {
            // The given sequence is enumerated once into a list, which the test below searches
            // repeatedly.
            List<StatementNode> moved = statements.ToList();
            // For each statement the target cell is looked up; a free cell falls back to the
            // statement itself, so only a target held by a statement outside the moved set fails
            // the test. E.g. A at (1,1) and B at (2,1) moved one column right: A's target holds B,
            // which moves too, and B's target (3,1) is free, so both move.
            if (moved.Any(s => !moved.Contains(GetStatementByCell(new Cell(s.Cell.column + deltaColumn, s.Cell.row + deltaRow)) ?? s)))
                return;
            // Any refusal happens before this loop, so a move is applied to all statements or to
            // none.
            foreach (StatementNode statement in moved)
                Model.MoveStatement(statement, new Cell(statement.Cell.column + deltaColumn, statement.Cell.row + deltaRow));
            // Raised only when the move was applied.
            if (CellAssignmentChanged != null)
                CellAssignmentChanged();
        }

        public void SelectStatement(StatementNode statement)
        {
            selectedStatements.Add(statement);
            NotifySelectionChanged();
        }

        public void DeselectStatement(StatementNode statement)
        {
            selectedStatements.Remove(statement);
            NotifySelectionChanged();
        }

        public void DeselectStatements()
        {
            selectedStatements.Clear();
            NotifySelectionChanged();
        }

        /// <summary>
        /// Raises no event, unlike statement selection.
        /// </summary>
        public void SelectConnection(Connection connection)
        {
            selectedConnections.Add(connection);
        }

        public void DeselectConnection(Connection connection)
        {
            selectedConnections.Remove(connection);
        }

        public void DeselectConnections()
        {
            selectedConnections.Clear();
        }

        /// <summary>
        /// Asks the editor to select the statement in place of its selection.
        /// </summary>
        public void RequestSelect(StatementNode statement)
        {
            if (SelectRequested != null)
                SelectRequested(new HashSet<StatementNode> { statement }, new HashSet<Connection>());
        }

        /// <summary>
        /// Marks the connections of the path that leads on from the statement.
        /// </summary>
        public void MarkStatementPath(StatementNode statement)
        {
            // Depth-first walk with an explicit stack; the visited set stops cycles from being
            // walked forever. With A→B and B→A, both connections are marked and the walk ends when
            // A comes up again.
            Stack<StatementNode> pending = new Stack<StatementNode>();
            HashSet<StatementNode> visited = new HashSet<StatementNode>();
            pending.Push(statement);
            while (pending.Count != 0)
            {
                StatementNode from = pending.Pop();
                if (!visited.Add(from))
                    continue;
                // Only statement-to-statement connections are followed; marks from earlier calls
                // are kept, so marking two paths shows both.
                foreach (StatementToStatementConnection connection in Connections.OfType<StatementToStatementConnection>().Where(c => c.OutNode == from))
                {
                    if (!markedConnections.Contains(connection))
                        markedConnections.Add(connection);
                    pending.Push(connection.InNode);
                }
            }
        }

        public void UnmarkAll()
        {
            markedConnections.Clear();
        }

        /// <summary>
        /// Removes every marked connection that starts or ends at the statement, whichever path
        /// marked it.
        /// </summary>
        public void UnmarkStatement(StatementNode statement)
        {
            markedConnections.RemoveAll(c => c.OutNode == statement || ((StatementToStatementConnection)c).InNode == statement);
        }

        public void UnmarkConnection(Connection connection)
        {
            markedConnections.Remove(connection);
        }

        /// <summary>
        /// Internal, so only code in this assembly can tell the editor that Activity may now read
        /// differently.
        /// </summary>
        internal void NotifyActivityChanged()
        {
            if (ActivityChanged != null)
                ActivityChanged(this, EventArgs.Empty);
        }

        private void NotifyElementsAdded(ISet<StatementNode> statements, ISet<Connection> connections)
        {
            if (ElementsAdded != null)
                ElementsAdded(statements, connections);
        }

        private void NotifySelectionChanged()
        {
            if (SelectionChanged != null)
                SelectionChanged(this, EventArgs.Empty);
        }
    }
}
