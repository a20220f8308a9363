using System.Collections.Generic;
using System.ComponentModel;

namespace SequenceTool.ViewModels
{
    /// <summary>
    /// A row of a name/value dialog: a named value, edited as free text, or chosen among its
    /// suggestions where it has them (an enumeration setting).
    /// </summary>
    public class ConfigNameValueBinding : INotifyPropertyChanged
    {
        private string value;

        public ConfigNameValueBinding(string name, string value, IEnumerable<string> suggestions = null, string description = "")
        {
            Name = name;
            this.value = value;
            Suggestions = suggestions;
            Description = description;
        }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public IEnumerable<string> Suggestions { get; private set; }

        public string Value
        {
            get { return value; }
            set
            {
                this.value = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Value"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
