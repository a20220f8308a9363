/*
 * Carries a committed property value string as event data, fixed once constructed.
 */
using System;

namespace SequenceTool.ViewModels
{
    public class PropertyValueCommittedEventArgs : EventArgs
    {
        public PropertyValueCommittedEventArgs(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }
    }
}
