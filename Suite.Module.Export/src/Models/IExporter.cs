/*
 * Contract for writing a whole source into an export writer.
 */
namespace Suite.Module.Export.Models
{
    public interface IExporter<in TSource>
    {
        void Export(TSource source, IExportWriter sink);
    }
}
