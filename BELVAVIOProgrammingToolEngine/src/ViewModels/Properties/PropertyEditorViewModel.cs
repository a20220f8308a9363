using System.Collections.Generic;

namespace SequenceTool.ViewModels.Properties
{
    /// <summary>
    /// The properties the property editor shows: those of the selected statement, read-only
    /// while its sequence is.
    /// </summary>
    public class PropertyEditorViewModel : IPropertyEditorViewModel
    {
        public PropertyEditorViewModel(IEnumerable<IProperty> properties, bool isAvailable, bool isReadOnly)
        {
            Properties = properties;
            IsAvailable = isAvailable;
            IsReadOnly = isReadOnly;
        }

        public IEnumerable<IProperty> Properties { get; private set; }

        public bool IsAvailable { get; private set; }

        public bool IsReadOnly { get; private set; }
    }
}
