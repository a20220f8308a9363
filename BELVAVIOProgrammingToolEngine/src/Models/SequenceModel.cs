/*
 * Holds one sequence as two lists, its statement nodes and its connections, and raises Updated
 * after every edit and whenever a statement's model changes. The order of the statements list
 * matters: SaveState writes each connection as indices into it, and the loading constructor
 * resolves those indices against the statements it re-adds in saved order. TraverseStatements
 * walks from the first statement along DONE connections, recursing through branch pins and
 * inlining embedded sequences. While it runs, isTraversing flags this sequence so that an
 * embedding cycle can be detected. CheckStatements follows every out connection to tell each
 * statement whether it can be reached.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MivetixNET;
using SequenceTool.Models.Persistence;
using SequenceTool.Statements;

namespace SequenceTool.Models
{
    /// <summary>
    /// A named sequence of the project: its statements, each in a cell of the grid, and the
    /// connections between them. The script of a sequence starts at its first statement (the
    /// statement that no connection enters, first by row and column) and follows the DONE pins;
    /// the other out pins lead into the statement's branches. Statements off that path are not
    /// connected and stay out of the script.
    /// </summary>
    public class SequenceModel
    {
        /// <summary>
        /// Depth given to the action history that is created in the constructor.
        /// </summary>
        private const int HISTORY_DEPTH = 100;

        private readonly IProjectModel project;
        private readonly List<StatementNode> statements = new List<StatementNode>();
        private readonly List<Connection> connections = new List<Connection>();
        private StatementNode activeStatement;
        /// <summary>
        /// True only while this sequence's own TraverseStatements runs. Traverse in another
        /// sequence reads it to detect an embedding cycle.
        /// </summary>
        private bool isTraversing;

        public SequenceModel(IProjectModel project, string name)
        {
            this.project = project;
            Name = name;
            History = new SequenceActionHistory(HISTORY_DEPTH);
        }

        /// <summary>
        /// Loads a saved sequence; unknown statement kinds and bad statement data are a
        /// DataException.
        /// </summary>
        public SequenceModel(ISection section, IProjectModel project)
            : this(project, section.GetSingleDataSection("Name").Value)
        {
            var statementsSection = section.GetSingleDataSection("Statements");
            // A missing Statements section, or one with no Statement children, leaves the sequence
            // without statements.
            foreach (var statementSection in (statementsSection != null ? statementsSection.FindSections("Statement") : null) ?? new List<ISection>())
            {
                var type = statementSection.GetSingleDataSection("Type").Value;
                // The saved Type is matched against the factory names in CreateFactory, and the
                // factory builds the statement from its Data section.
                var statement = CreateFactory(type).CreateStatement(statementSection.GetSingleDataSection("Data"), project);
                // Cell takes the column first, then the row, both parsed by ReadInt.
                statement.Cell = new Cell(ReadInt(statementSection, "Column"), ReadInt(statementSection, "Row"));
                // InternalAddStatement subscribes to the statement's changes without raising
                // Updated during loading.
                InternalAddStatement(statement);
            }

            var connectionsSection = section.GetSingleDataSection("Connections");
            foreach (var connectionSection in (connectionsSection != null ? connectionsSection.FindSections("Connection") : null) ?? new List<ISection>())
            {
                // From and To are indices into the statements just loaded, in their saved order,
                // so they match the indices SaveState wrote.
                var from = StatementAt(ReadInt(connectionSection, "From"));
                var to = StatementAt(ReadInt(connectionSection, "To"));
                var pinName = connectionSection.GetSingleDataSection("OutPin").Value;
                // The out pin is found by its saved name. The in pin is the target statement's
                // first InPin.
                var outPin = from.ViewModel.Pins.OfType<OutPin>().FirstOrDefault(p => p.Name == pinName);
                var inPin = to.ViewModel.Pins.OfType<InPin>().FirstOrDefault();
                if (outPin == null || inPin == null)
                    throw new DataException("Invalid connection pin: " + pinName);
                // Connections are added directly to the list, so loading raises no Updated.
                connections.Add(new StatementToStatementConnection(from, outPin, to, inPin));
            }
        }

        public string Name { get; private set; }

        public ISequenceActionHistory History { get; private set; }

        public IEnumerable<StatementNode> AllStatements
        {
            get { return statements; }
        }

        public IEnumerable<Connection> Connections
        {
            get { return connections; }
        }

        /// <summary>
        /// The statement a followed run is at, or null.
        /// </summary>
        public StatementNode ActiveStatement
        {
            get { return activeStatement; }
            set
            {
                // The event is raised on every set, even when the value is unchanged.
                activeStatement = value;
                if (ActiveStatementChanged != null)
                    ActiveStatementChanged(this, EventArgs.Empty);
            }
        }

        public event SequenceUpdatedHandler Updated;

        public event EventHandler ActiveStatementChanged;

        public void SetName(string name)
        {
            Name = name;
            NotifyUpdated();
        }

        public void AddStatement(StatementNode statement)
        {
            InternalAddStatement(statement);
            NotifyUpdated();
        }

        /// <summary>
        /// Removes the statement with the connections that enter or leave it.
        /// </summary>
        public void RemoveStatement(StatementNode statement)
        {
            statements.Remove(statement);
            // Unsubscribing stops a removed statement's later changes from raising Updated for
            // this sequence.
            statement.Model.Changed -= OnStatementChanged;
            // Connections in both directions are dropped, so that no connection points at a
            // statement that is no longer in the list.
            connections.RemoveAll(c => c.OutNode == statement || ((StatementToStatementConnection)c).InNode == statement);
            NotifyUpdated();
        }

        public void MoveStatement(StatementNode statement, Cell cell)
        {
            statement.Cell = cell;
            NotifyUpdated();
        }

        public void AddConnection(Connection connection)
        {
            connections.Add(connection);
            NotifyUpdated();
        }

        public void RemoveConnection(Connection connection)
        {
            connections.Remove(connection);
            NotifyUpdated();
        }

        public void SaveState(ISection section)
        {
            section.AddSection("Name", Name);
            var statementsSection = section.AddSection("Statements");
            foreach (var statement in statements)
            {
                var statementSection = statementsSection.AddSection("Statement");
                // The view model's Name is saved as the Type, which CreateFactory matches again
                // when the sequence is loaded.
                statementSection.AddSection("Type", statement.ViewModel.Name);
                // The invariant culture keeps the digits parseable by ReadInt on any machine.
                statementSection.AddSection("Column", statement.Cell.column.ToString(CultureInfo.InvariantCulture));
                statementSection.AddSection("Row", statement.Cell.row.ToString(CultureInfo.InvariantCulture));
                statement.Model.SaveState(statementSection.AddSection("Data"));
            }
            var connectionsSection = section.AddSection("Connections");
            foreach (StatementToStatementConnection connection in connections)
            {
                var connectionSection = connectionsSection.AddSection("Connection");
                // Endpoints are stored as list indices. For example, a connection from the third
                // statement to the first is written with From 2 and To 0.
                connectionSection.AddSection("From", statements.IndexOf(connection.OutNode).ToString(CultureInfo.InvariantCulture));
                connectionSection.AddSection("OutPin", connection.OutPin.Name);
                connectionSection.AddSection("To", statements.IndexOf(connection.InNode).ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Adds the script statements of this sequence's path to the branch (the builder's main
        /// branch for null), with the sequences it embeds inlined. An unconfigured statement on
        /// the path is an UnconfiguredStatementException, a sequence that embeds itself a
        /// CircularReferenceException.
        /// </summary>
        public void TraverseStatements(Builder builder, IStatementBranch branch, ICollection<IErrorItem> errors)
        {
            // The flag stays set for the whole walk, including any embedded sequences, which is
            // how a nested embedding of this same sequence is caught.
            isTraversing = true;
            try
            {
                // Each call gets a fresh visited set, so an embedded sequence is walked with its
                // own set, separate from the sequence that embeds it.
                Traverse(FirstStatement(), branch ?? builder.Main(), builder, errors, new HashSet<StatementNode>());
            }
            finally
            {
                // Cleared even when the walk throws, so a failed traversal doesn't leave the
                // sequence marked as traversing.
                isTraversing = false;
            }
        }

        /// <summary>
        /// Checks every statement, telling it whether it is on the sequence's path.
        /// </summary>
        public void CheckStatements()
        {
            var connected = new HashSet<StatementNode>();
            var pending = new Stack<StatementNode>();
            // With no statements, or with every statement entered by a connection, nothing is
            // reachable and every statement is told it is unconnected.
            if (FirstStatement() != null)
                pending.Push(FirstStatement());
            while (pending.Count != 0)
            {
                var statement = pending.Pop();
                // Add returns false for a statement already seen, so cycles in the connections end
                // the walk.
                if (connected.Add(statement))
                {
                    // Unlike Traverse, this follows every out pin, not only DONE, so statements
                    // inside branches count as connected.
                    foreach (var next in OutConnections(statement))
                        pending.Push(next.InNode);
                }
            }
            // The loop iterates a copy, so changes to statements made during a check don't break
            // it.
            foreach (var statement in statements.ToList())
                statement.Model.CheckStatement(connected.Contains(statement));
        }

        private void Traverse(StatementNode statement, IStatementBranch branch, Builder builder, ICollection<IErrorItem> errors, ISet<StatementNode> visited)
        {
            // The loop ends after a statement with no DONE connection, or at a statement already
            // visited, so a DONE cycle adds each statement only once.
            while (statement != null && visited.Add(statement))
            {
                var embed = statement.Model as Statements.EmbedSequence.Model;
                if (embed != null)
                {
                    // The embedded sequence is looked up by name among the project's sequences. A
                    // name that matches none counts as an unconfigured statement.
                    var embedded = project.Sequences.FirstOrDefault(s => s.Name == embed.SequenceName);
                    if (embedded == null)
                        throw new UnconfiguredStatementException(this, statement);
                    // Example: A embeds B and B embeds A. While A traverses, its flag is set, so
                    // B's walk reaches the embed of A, finds the flag and throws.
                    if (embedded.isTraversing)
                        throw new CircularReferenceException(this, statement);
                    // The embedded statements go into the current branch, inline with this
                    // sequence's statements.
                    embedded.TraverseStatements(builder, branch, errors);
                }
                else
                {
                    if (!statement.Model.IsValid || statement.Model.Statement == null)
                        throw new UnconfiguredStatementException(this, statement);
                    branch.Add(statement.Model.Statement);
                    foreach (var pin in statement.ViewModel.Pins.OfType<OutPin>())
                    {
                        // Out pins that have no branch, such as DONE when it has none, are skipped
                        // here. DONE is followed after the loop.
                        var subBranch = statement.ViewModel.GetBranchByOutPin(pin);
                        if (subBranch == null)
                            continue;
                        // A branch keeps the statements of the previous traversal until cleared.
                        ((IDisposable)subBranch).Dispose();
                        // Only the first connection from the pin is followed.
                        var into = OutConnections(statement).FirstOrDefault(c => c.OutPin == pin);
                        if (into != null)
                            Traverse(into.InNode, subBranch, builder, errors, visited);
                    }
                }
                // DONE is followed after any branches, and also after an embedded sequence.
                var done = OutConnections(statement).FirstOrDefault(c => c.OutPin == statement.ViewModel.Done);
                statement = done != null ? done.InNode : null;
            }
        }

        private StatementNode FirstStatement()
        {
            // Example: two statements with no incoming connection, at row 0, column 2 and at row
            // 1, column 0. Row 0 sorts first, so the first of them starts the script. The result
            // is null when the list is empty or every statement is entered by a connection.
            return statements.Where(s => !connections.OfType<StatementToStatementConnection>().Any(c => c.InNode == s))
                .OrderBy(s => s.Cell.row).ThenBy(s => s.Cell.column).FirstOrDefault();
        }

        private IEnumerable<StatementToStatementConnection> OutConnections(StatementNode statement)
        {
            return connections.OfType<StatementToStatementConnection>().Where(c => c.OutNode == statement);
        }

        private void InternalAddStatement(StatementNode statement)
        {
            statements.Add(statement);
            statement.Model.Changed += OnStatementChanged;
        }

        /// <summary>
        /// The factory of a statement kind a project file names. Calls of core and tool methods
        /// load through a factory of their kind; the method is read from the saved call.
        /// </summary>
        private static StatementFactory CreateFactory(string type)
        {
            if (type == Statements.Assignment.Factory.NAME)
                return new Statements.Assignment.Factory();
            if (type == Statements.If.Factory.NAME)
                return new Statements.If.Factory();
            if (type == Statements.For.Factory.NAME)
                return new Statements.For.Factory();
            if (type == Statements.DoWhile.Factory.NAME)
                return new Statements.DoWhile.Factory();
            if (type == Statements.DoUntil.Factory.NAME)
                return new Statements.DoUntil.Factory();
            if (type == Statements.Repeat.Factory.NAME)
                return new Statements.Repeat.Factory();
            if (type == Statements.Exit.Factory.NAME)
                return new Statements.Exit.Factory();
            if (type == Statements.Continue.Factory.NAME)
                return new Statements.Continue.Factory();
            if (type == Statements.EmbedSequence.Factory.NAME)
                return new Statements.EmbedSequence.Factory();
            if (type == Statements.CoreMethodCall.Factory.NAME)
                return new Statements.CoreMethodCall.Factory(null);
            if (type == Statements.ToolCall.Factory.NAME)
                return new Statements.ToolCall.Factory(null, null);
            throw new DataException("Unknown statement type: " + type);
        }

        private StatementNode StatementAt(int index)
        {
            // A saved index outside the loaded statements is reported as bad data instead of
            // raising an index error.
            if (index < 0 || index >= statements.Count)
                throw new DataException("Invalid connection statement: " + index);
            return statements[index];
        }

        private static int ReadInt(ISection section, string name)
        {
            int value;
            var text = section.GetSingleDataSection(name).Value;
            // Parsed with the invariant culture, so "12" gives 12, while "1,2" or an empty text
            // throws a DataException that names the field.
            if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                throw new DataException("Invalid " + name + ": " + text);
            return value;
        }

        private void OnStatementChanged(object sender, EventArgs e)
        {
            NotifyUpdated();
        }

        private void NotifyUpdated()
        {
            if (Updated != null)
                Updated(new SequenceUpdatedEventArgs(this));
        }
    }
}
