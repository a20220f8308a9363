using SequenceTool.Models;
using SequenceTool.Statements;

namespace SequenceTool.ViewModels
{
    /// <summary>
    /// A toolbox entry: makes the statements of its factory for the open project.
    /// </summary>
    internal class ToolBoxStatementFactory : IToolBoxStatementFactory
    {
        private readonly IProjectModel project;

        public ToolBoxStatementFactory(StatementFactory statementFactory, IProjectModel project)
        {
            StatementFactory = statementFactory;
            this.project = project;
        }

        public StatementFactory StatementFactory { get; private set; }

        public StatementNode CreateStatement()
        {
            return StatementFactory.CreateStatement(project);
        }
    }
}
