using SequenceTool.Models;

namespace SequenceTool.ViewModels
{
    /// <summary>
    /// An entry of the error list: the error's message and where it is (the statement of a
    /// sequence, or the line and column of the script).
    /// </summary>
    public struct ErrorItemViewModel
    {
        public ErrorItemViewModel(IErrorItem model)
        {
            Model = model;
        }

        public IErrorItem Model { get; private set; }

        public string Message
        {
            get { return Model.Message; }
        }

        public string Location
        {
            get
            {
                SequenceErrorItem sequenceError = Model as SequenceErrorItem;
                if (sequenceError != null)
                    return sequenceError.Sequence.Name + ": " + sequenceError.Statement.ViewModel.FriendlyName;
                ScriptErrorItem scriptError = Model as ScriptErrorItem;
                return scriptError != null ? string.Format("Line {0}, column {1}", scriptError.Line, scriptError.Column) : string.Empty;
            }
        }
    }
}
