using SequenceTool.Controls;

namespace SequenceTool.Statements
{
    /// <summary>
    /// One statement of a sequence: its model, its view model and view, and the cell of the
    /// sequence grid it stands in. The view is held as an object, so that the models that hold
    /// nodes load where WPF is absent (the tests under Mono).
    /// </summary>
    public class StatementNode
    {
        private readonly object visual;

        public StatementNode(StatementModel model, StatementControl visual, StatementViewModel viewModel)
        {
            Model = model;
            this.visual = visual;
            ViewModel = viewModel;
        }

        public StatementModel Model { get; private set; }

        public StatementControl Visual
        {
            get { return (StatementControl)visual; }
        }

        public StatementViewModel ViewModel { get; private set; }

        public Cell Cell { get; set; }
    }
}
