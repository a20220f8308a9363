/*
 * Exports a slope experiment: first the calculation settings, then one data section group per
 * device of the slope. The constructor keeps the calculation and motor Z depth from the helper it
 * gets. ExportData rebuilds a helper from these before exporting it. Each device gets a new
 * DataExporter fed by its own ExportItemSource.
 */
using System;
using System.Reflection;
using log4net;
using Suite.Infrastructure.Interfaces;
using Suite.Module.Export.Models;
using Suite.Module.SlopeExperiment.Services;

namespace Suite.Module.SlopeExperiment.Models
{
    class ExportModel : AExportModel
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private int depth;
        private readonly ISlopeExperimentService _service;
        private readonly ServiceAgent.SlopeCalculation _slope;

        public ExportModel(ISlopeExperimentService service, SlopeCalculationHelper slope, IAppInfrastructure appInfrastructure) : base(appInfrastructure)
        {
            _service = service;
            _slope = slope.CalculationHelper;
            depth = slope.MotorZDepth;
        }
        protected override void ExportData(IExportWriter sink)
        {
            // A new helper is built for each export from the stored calculation, and the depth is
            // copied into it.
            var calculationMode = new SlopeCalculationHelper(_slope);
            calculationMode.MotorZDepth = depth;

            var calculationExport = new CalculationExporter();
            calculationExport.Export(calculationMode, sink);

            // The devices and the data belong to the slope, not to the calculation.
            var devices = _service.GetSlopeDevices(_slope.SlopeId);
            var displayName = 0;
            foreach (var device in devices)
            {
                // FireSting devices get a running number appended to the device object's name, so
                // two named A become A 1 and A 2. Other devices keep their names and leave the
                // count unchanged.
                if (device.Type == "FireSting")
                {
                    displayName++;
                    device.Name = $"{device.Name} {displayName}";
                }

                var export = new DataExporter();
                export.Export(device.Name, CreateSource(device.Id), sink);
            }
        }

        private IExportItemSource<DataExportItem> CreateSource(long deviceId)
        {
            // The source stays null when the sensor list is null, or when reading it or building
            // the source throws; in that case the exception is logged.
            IExportItemSource<DataExportItem> source = null;
            var sensors = _service.GetSlopeSensors(_slope.SlopeId);

            if (sensors != null)
            {
                try
                {
                    var lastDeviceId = new int[1];
                    foreach (var enumerator in sensors)
                    {
                        if (enumerator.DeviceId == lastDeviceId[0]) { continue; }
                        lastDeviceId[0] = (int)enumerator.DeviceId;
                    }
                    source = new ExportItemSource(_service, deviceId, _slope.SlopeId, AppInfrastructure);
                }
                catch (Exception ex)
                {
                    Log.Error("Unable to export data {0}", ex);
                }
            }
            return source;
        }
    }
}
