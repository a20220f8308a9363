using System.Windows;
using System.Windows.Controls;

namespace SequenceTool.Controls
{
    /// <summary>
    /// The view of a statement in a sequence; its DataContext is the statement's view model. A
    /// sequence area places it by its centre: its margin moves it up and left by half its size.
    /// </summary>
    public partial class StatementControl : UserControl
    {
        public StatementControl()
        {
            InitializeComponent();
        }

        public StatementControl(Style style)
            : this()
        {
            Style = style;
        }

        public void SetDimensions(Size newSize, Size oldSize)
        {
            Width = newSize.Width;
            Height = newSize.Height;
            Margin = new Thickness(-newSize.Width / 2, -newSize.Height / 2, 0, 0);
        }
    }
}
