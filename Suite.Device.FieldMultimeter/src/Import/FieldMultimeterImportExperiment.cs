/*
 * Plain data holder for the device import-experiment interface, carrying an experiment's name,
 * device, timestamp, file version, deployment record, importer, result text and data size.
 */
using System;
using TelvaLio.Services.Deployments;

namespace Suite.Device.FieldMultimeter.Import
{
    public class FieldMultimeterImportExperiment : Interfaces.IDeviceImportExperiment
    {
        public string Name { get; set; }
        public string DeviceName { get; set; }
        public DateTime TimeStamp { get; set; }
        public Version FileVersion { get; set; }
        public IDeploymentRecord DeploymentRecord { get; set; }
        public Interfaces.IExperimentImporter Importer { get; set; }
        public string Result { get; set; }
        public string DataSize { get; set; }
    }
}
