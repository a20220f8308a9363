using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;

namespace SequenceTool.ViewModels
{
    /// <summary>
    /// A programming tool Property that has a list of allowed values
    /// </summary>
    public class ListProperty : Property
    {
        /// <summary>
        /// Backing field for List
        /// </summary>
        private ReadOnlyCollection<string> list = null;

        /// <summary>
        /// Concrete constructor for ListProperty. Exposes the name of the property only.
        /// </summary>
        /// <param name="name">The name of this property instance</param>
        public ListProperty(string name)
            : base(name, string.Empty)
        {
        }

        /// <summary>
        /// The permitted string list values of this property. Commits need to be from this list of strings.
        /// </summary>
        public ReadOnlyCollection<string> List
        {
            get
            {
                return list;
            }
            set
            {
                list = value;
                if (list != null)
                {
                    // Matching ignores case and surrounding whitespace, so " abc " survives a list
                    // containing "ABC"; an empty Value is always kept.
                    if (!Value.Equals(string.Empty) && !list.Contains(Value.Trim(), System.StringComparer.OrdinalIgnoreCase))
                    {
                        // A value not in the new list is reset rather than flagged, so replacing
                        // the list can silently discard user input.
                        Value = string.Empty;
                    }
                }
                else
                {
                    // Clearing the list also clears the value.
                    Value = string.Empty;
                }
                OnPropertyChanged("List");
                // ValueSuggestions returns the same list, so bindings to it must be refreshed
                // whenever List changes.
                OnPropertyChanged("ValueSuggestions");
            }
        }

        /// <summary>
        /// Overridden member for suggestion support
        /// </summary>
        public override IEnumerable<string> ValueSuggestions
        {
            // Null while no list has been assigned.
            get { return list; }
        }

        /// <summary>
        /// Overridden member for ListProperty-specific validation.
        /// </summary>
        protected override void OnValueCommit()
        {
            Validate();
        }

        /// <summary>
        /// Validates the current Value against List.
        /// </summary>
        private void Validate()
        {
            // With no list every value passes, and empty is always accepted; matching rules are
            // the same as in the List setter.
            if (list != null && !Value.Equals(string.Empty) && !list.Contains(Value.Trim(), System.StringComparer.OrdinalIgnoreCase))
            {
                Error = "Not a valid value: " + Value;
            }
        }
    }
}
