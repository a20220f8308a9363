using System.Collections.Generic;
using System.ComponentModel;

namespace SequenceTool.ViewModels
{
    /// <summary>
    /// A document of the main window: its name, the project it belongs to (its context), and the
    /// data views keep with it under a key ("View", "Editor").
    /// </summary>
    public abstract class DocumentViewModel : INotifyPropertyChanged
    {
        private readonly Dictionary<string, object> data = new Dictionary<string, object>();

        protected DocumentViewModel(object context)
        {
            Context = context;
        }

        public abstract string Name { get; }

        public object Context { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public object GetData(string key)
        {
            object value;
            return data.TryGetValue(key, out value) ? value : null;
        }

        public void SetData(string key, object value)
        {
            data[key] = value;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
