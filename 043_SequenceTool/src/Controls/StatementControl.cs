using System.Windows;
using System.Windows.Controls;

namespace SequenceTool.Controls
{
    /// <summary>
    /// The view of a statement in a sequence; its DataContext is the statement's view model.
    /// </summary>
    public class StatementControl : UserControl
    {
        public StatementControl()
        {
        }

        public StatementControl(Style style)
        {
            Style = style;
        }
    }
}
