/*
 * Lists the experiments on a named device and starts importing one into a suite experiment file,
 * returning an import task; it can delete experiments when CanDelete is set and can make a shallow
 * copy of itself.
 */
namespace Suite.Device.Interfaces
{
	using Suite.Foundation;
	using System.Collections.Generic;

	public interface IExperimentImporter
	{
		IEnumerable<IDeviceImportExperiment> ScanExperiments(string deviceName);
		IImportTask Import(IDeviceImportExperiment deviceImportExperiment, string suiteExperimentFilePath);
		bool CanDelete { get; }
		bool Delete(IDeviceImportExperiment experiment);
		IExperimentImporter CopyShallow();
	}
}
