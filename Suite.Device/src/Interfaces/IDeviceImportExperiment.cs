/*
 * Describes one experiment stored on a device, with its timestamp, size, result text and the
 * importer that handles it.
 */
namespace Suite.Device.Interfaces
{
	using System;

	public interface IDeviceImportExperiment
	{
		string Name { get; set; }
		string DeviceName { get; }
		DateTime TimeStamp { get; set; }
		IExperimentImporter Importer { get; set; }
		string Result { get; set; }
		string DataSize { get; set; }
	}
}
