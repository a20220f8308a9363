using System.Collections.Generic;

namespace SequenceTool.ViewModels
{
    /// <summary>
    /// What a name/value dialog (ConfigWindow) edits: its title and its rows.
    /// </summary>
    public class DialogModel
    {
        public DialogModel(string title, IList<ConfigNameValueBinding> items)
        {
            Title = title;
            Items = items;
        }

        public string Title { get; private set; }

        public IList<ConfigNameValueBinding> Items { get; private set; }
    }
}
