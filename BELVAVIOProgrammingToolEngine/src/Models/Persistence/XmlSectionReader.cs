using System.IO;
using System.Xml;

namespace SequenceTool.Models.Persistence
{
    /// <summary>
    /// Reads the XML of XmlSectionWriter back into a section tree: an element without child
    /// elements is a data section holding its text (empty for an empty element).
    /// </summary>
    public class XmlSectionReader : ISectionReader
    {
        public ISection Read(Stream inStream)
        {
            var document = new XmlDocument();
            try
            {
                document.Load(inStream);
            }
            catch (XmlException e)
            {
                throw new DataException("Invalid project file: " + e.Message);
            }
            var root = new Section(document.DocumentElement.Name);
            ReadChildren(document.DocumentElement, root);
            return root;
        }

        private static void ReadChildren(XmlElement element, ISection section)
        {
            foreach (XmlNode node in element.ChildNodes)
            {
                var child = node as XmlElement;
                if (child == null)
                    continue;
                if (child.SelectSingleNode("*") == null)
                    section.AddSection(child.Name, child.InnerText);
                else
                    ReadChildren(child, section.AddSection(child.Name));
            }
        }
    }
}
