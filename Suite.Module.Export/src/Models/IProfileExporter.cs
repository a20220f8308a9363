/*
 * Contract for exporting a source in the context of one profile experiment.
 */
using Suite.ServiceAgent;

namespace Suite.Module.Export.Models
{
    public interface IProfileExporter<in TSource>
    {
        void Export(ProfileExperiment profile, TSource source, IExportWriter sink);
    }
}
