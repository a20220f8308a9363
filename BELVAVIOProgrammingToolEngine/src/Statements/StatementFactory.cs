using System.Windows.Media;
using SequenceTool.Controls;
using SequenceTool.Models;
using SequenceTool.Models.Persistence;

namespace SequenceTool.Statements
{
    /// <summary>
    /// Makes the statements of one kind, new or from their saved section. Name is the kind's name
    /// in project files.
    /// </summary>
    public abstract class StatementFactory
    {
        protected StatementFactory(string name, string friendlyName)
        {
            Name = name;
            FriendlyName = friendlyName;
        }

        public string Name { get; private set; }

        public string FriendlyName { get; private set; }

        public abstract ImageSource Icon { get; }

        public abstract StatementNode CreateStatement(IProjectModel projectModel);

        public abstract StatementNode CreateStatement(ISection section, IProjectModel projectModel);

        /// <summary>
        /// A statement node with the view model bound to its view.
        /// </summary>
        protected static StatementNode CreateNode(StatementModel model, StatementViewModel viewModel, StatementControl view)
        {
            view.DataContext = viewModel;
            return new StatementNode(model, view, viewModel);
        }
    }
}
