using System;
using System.Windows;

namespace SequenceTool.Controls
{
    /// <summary>
    /// The region of a sequence area, in its own coordinates, that the area asks its host to
    /// scroll into view.
    /// </summary>
    public class SequenceAreaRequestViewEventArgs : EventArgs
    {
        public SequenceAreaRequestViewEventArgs(Point upperLeft, Point lowerRight)
        {
            UpperLeft = upperLeft;
            LowerRight = lowerRight;
        }

        public Point UpperLeft { get; private set; }

        public Point LowerRight { get; private set; }
    }
}
