using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using SequenceTool.Statements;

namespace SequenceTool.Controls
{
    /// <summary>
    /// What a sequence area keeps with a connection: the regions of its two legs that a click or
    /// a rubber band hits, whether the rubber band holds it, and the transforms of its arrow and
    /// of the name of its out pin (no name for DONE).
    /// </summary>
    internal class ConnectionData
    {
        public ConnectionData(Connection connection)
        {
            SelectionRegions = new Rect[2];
            ArrowTransform = new TransformGroup { Children = { new RotateTransform(), new TranslateTransform() } };
            PinTextTransform = new TransformGroup { Children = { new RotateTransform(), new TranslateTransform() } };
            if (connection.OutPin != connection.OutNode.ViewModel.Done)
                PinText = new FormattedText(connection.OutPin.Name, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                    new Typeface(SystemFonts.MessageFontFamily.Source), 10, Brushes.Black);
        }

        public Rect[] SelectionRegions { get; private set; }

        public bool IsDragSelected { get; set; }

        public FormattedText PinText { get; private set; }

        public TransformGroup PinTextTransform { get; private set; }

        public TransformGroup ArrowTransform { get; private set; }

        public bool SelectionRegionContains(Point position)
        {
            return SelectionRegions.Any(region => region.Contains(position));
        }
    }
}
