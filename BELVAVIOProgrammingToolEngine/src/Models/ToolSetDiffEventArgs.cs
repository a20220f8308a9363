using System;

namespace SequenceTool.Models
{
    /// <summary>
    /// Asks whether a differing tool set replaces the project's; it does unless a handler sets
    /// Accept to false.
    /// </summary>
    public class ToolSetDiffEventArgs : EventArgs
    {
        public ToolSetDiffEventArgs()
        {
            Accept = true;
        }

        public bool Accept { get; set; }
    }
}
