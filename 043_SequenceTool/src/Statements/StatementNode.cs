using SequenceTool.Controls;

namespace SequenceTool.Statements
{
    /// <summary>
    /// One statement of a sequence: its model, its view model and view, and the cell of the
    /// sequence grid it stands in.
    /// </summary>
    public class StatementNode
    {
        public StatementNode(StatementModel model, StatementControl visual, StatementViewModel viewModel)
        {
            Model = model;
            Visual = visual;
            ViewModel = viewModel;
        }

        public StatementModel Model { get; private set; }

        public StatementControl Visual { get; private set; }

        public StatementViewModel ViewModel { get; private set; }

        public Cell Cell { get; set; }
    }
}
