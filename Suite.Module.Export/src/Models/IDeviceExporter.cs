/*
 * Contract for exporting a source's data for one named device into a writer.
 */
namespace Suite.Module.Export.Models
{
    public interface IDeviceExporter<in TSource>
    {
        void Export(string device, TSource source, IExportWriter sink);
    }
}
