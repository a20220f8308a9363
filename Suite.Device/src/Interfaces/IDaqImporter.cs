/*
 * Looks up the experiment importer for a given experiment type string.
 */
using Suite.Device.Interfaces;

namespace Suite.Device.Interfaces
{
    public interface IDAQImporter
    {
        IExperimentImporter GetImporter(string experimentType);
    }
}
