/*
 * Empty event data: a handler learns only that SequencesChanged was raised.
 */
using System;

namespace SequenceTool.Models
{
    public class SequencesChangedEventArgs : EventArgs
    {
    }
}
