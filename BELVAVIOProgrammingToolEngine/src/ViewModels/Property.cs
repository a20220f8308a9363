/*
 * Backs one editable text property. Setting Value clears the error, runs the OnValueCommit check,
 * notifies, and raises ValueCommitted only if the check left no error. SetValueSilently stores
 * text and clears the error without running the check or raising the event. The string indexer
 * reports Error for the "Value" column and an empty string for any other name.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace SequenceTool.ViewModels
{
    /// <summary>
    /// An editable text property of a statement. Setting Value commits it: a subclass checks it in
    /// OnValueCommit and sets Error; without an error, ValueCommitted is raised.
    /// </summary>
    public class Property : IProperty
    {
        private string value;
        private string error;

        public Property(string name, string value)
            : this(name, value, string.Empty)
        {
        }

        public Property(string name, string value, string description)
        {
            Name = name;
            this.value = value;
            Description = description;
            error = string.Empty;
        }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public string Value
        {
            get { return value; }
            set
            {
                this.value = value;
                // Cleared before the check so that the previous value's error can't block this
                // commit; the override sets it again if the new value fails.
                Error = string.Empty;
                OnValueCommit();
                // Raised after the check, so bindings see the new text and its Error together;
                // failing text is still kept, and only the event is withheld.
                OnPropertyChanged("Value");
                // If OnValueCommit sets Error to a message, Length is above zero and no event is
                // raised; if it leaves Error empty, listeners receive the new value.
                if (Error.Length == 0 && ValueCommitted != null)
                    ValueCommitted(this, new PropertyValueCommittedEventArgs(value));
            }
        }

        public virtual IEnumerable<string> ValueSuggestions
        {
            // Null here means no suggestions; a subclass overrides this to offer them.
            get { return null; }
        }

        public string Error
        {
            get { return error; }
            protected set
            {
                // Null is stored as empty, so the Length check in Value never meets null.
                error = value ?? string.Empty;
                OnPropertyChanged("Error");
            }
        }

        public string this[string columnName]
        {
            get { return columnName == "Value" ? Error : string.Empty; }
        }

        public event PropertyValueCommittedHandler ValueCommitted;

        public event PropertyChangedEventHandler PropertyChanged;

        public void SetValueSilently(string value)
        {
            this.value = value;
            Error = string.Empty;
            OnPropertyChanged("Value");
        }

        protected virtual void OnValueCommit()
        {
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
