/*
 * Exports the rates within each measurement, then the raw data of every chamber in the current
 * experiment configuration. RatesWithinDataExporter writes the rates table first. DataExporter
 * then adds one section group per chamber and skips any chamber whose source fails to build, with
 * the error logged.
 */
using System;
using Suite.Infrastructure.Interfaces;
using log4net;
using System.Reflection;
using Microsoft.Win32;
using Suite.Module.ExperimentSettings.Models;
using Suite.Module.RateExperiment.Services;
using Suite.Module.Export.Models;

namespace Suite.Module.RateExperiment.Models
{
    class MeasurementWithinExportModel : AExportModel
    {
        static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        readonly SimpleExportItemSource<MeasurementData> _measurementWithinData;
        readonly IRateExperimentService _service;

        public MeasurementWithinExportModel(SimpleExportItemSource<MeasurementData> measurementWithinData, IRateExperimentService service, IAppInfrastructure appInfrastructure):base(appInfrastructure)
        {
            _measurementWithinData = measurementWithinData;
            _service = service;
        }

        protected override void ExportData(IExportWriter sink)
        {
            RatesWithinDataExporter res = new RatesWithinDataExporter();
            res.Export(_measurementWithinData, sink);
            DataExporter exporter = new DataExporter();
            // Requires the configuration to be a RateExperimentConfiguration; with as, any other
            // type gives null and the loop throws.
            foreach (var chamber in (AppInfrastructure.ExperimentConfiguration as RateExperimentConfiguration).Chambers)
            {
                var chamberId = chamber.Id;
                exporter.Export(chamberId.ToString(), CreateSource(chamberId), sink);
            }
        }

        IExportItemSource<DataExportItem> CreateSource(long id)
        {
            IExportItemSource<DataExportItem> source = null;
            try
            {
                // Building the source reads the chamber's rate sensors, which fixes the sensor
                // columns of that chamber's table.
                source = new ExportItemSource(_service, id, AppInfrastructure);
            }
            catch (Exception ex)
            {
                Log.Error("Unable to export data: ", ex);
            }
            return source;
        }
    }
}
