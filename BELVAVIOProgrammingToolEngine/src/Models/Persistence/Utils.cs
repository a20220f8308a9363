namespace SequenceTool.Models.Persistence
{
    public static class Utils
    {
        /// <summary>
        /// The one child section of that name, or null when there is none; several of that name
        /// are a DataException.
        /// </summary>
        public static ISection GetSingleDataSection(this ISection section, string name)
        {
            var sections = section.FindSections(name);
            if (sections == null)
                return null;
            if (sections.Count != 1)
                throw new DataException("More than one section " + name + " in " + section.Name);
            return sections[0];
        }
    }
}
