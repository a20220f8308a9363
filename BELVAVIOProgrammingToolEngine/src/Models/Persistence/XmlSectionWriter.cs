/*
 * Serializes a section tree to a stream as indented XML, walking it depth-first from the root so
 * that each section becomes an element nested inside its parent's element. A section's value, when
 * it has one, becomes the element's text.
 */
using System.IO;
using System.Text;
using System.Xml;

namespace SequenceTool.Models.Persistence
{
    /// <summary>
    /// Writes a section tree as XML: one element per section, its value as the element's text.
    /// </summary>
    public class XmlSectionWriter : ISectionWriter
    {
        public void Write(Stream outStream, ISection root)
        {
            // UTF8Encoding(false) writes no byte-order mark, and Indent puts each nested element
            // on its own line.
            var settings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) };
            // Disposing the writer flushes the XML into outStream. The default settings leave
            // outStream open for the caller.
            using (XmlWriter writer = XmlWriter.Create(outStream, settings))
            {
                WriteSection(writer, root);
            }
        }

        private static void WriteSection(XmlWriter writer, ISection section)
        {
            writer.WriteStartElement(section.Name);
            // A null value writes no text, so the element has only its children, or is written
            // empty.
            if (section.Value != null)
                writer.WriteString(section.Value);
            // Only Section instances carry children. Any other ISection is written as a leaf
            // element.
            var withSections = section as Section;
            if (withSections != null)
            {
                foreach (ISection child in withSections.Sections)
                    WriteSection(writer, child);
            }
            writer.WriteEndElement();
        }
    }
}
