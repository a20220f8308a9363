using System.Collections.Generic;
using System.Linq;

namespace SequenceTool.Models.Persistence
{
    /// <summary>
    /// A named node of the project tree: a value (a data section) or child sections, in the order
    /// they were added.
    /// </summary>
    public class Section : ISection
    {
        private readonly List<ISection> sections = new List<ISection>();

        public Section(string name)
            : this(name, null)
        {
        }

        public Section(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public string Value { get; set; }

        public bool HasSections
        {
            get { return sections.Count != 0; }
        }

        /// <summary>
        /// The child sections of that name, or null when there are none.
        /// </summary>
        public IList<ISection> FindSections(string name)
        {
            IList<ISection> found = sections.Where(s => s.Name == name).ToList();
            return found.Count != 0 ? found : null;
        }

        public ISection AddSection(string name)
        {
            return AddSection(name, null);
        }

        public ISection AddSection(string name, string value)
        {
            ISection section = new Section(name, value);
            sections.Add(section);
            return section;
        }

        internal IEnumerable<ISection> Sections
        {
            get { return sections; }
        }
    }
}
