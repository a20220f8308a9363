/*
 * Exports the rates between measurements, then the raw data of every chamber in the current
 * experiment configuration. RatesBetweenDataExporter writes the rates table first. DataExporter
 * then adds one section group per chamber. A chamber whose source cannot be built is logged and
 * skipped.
 */
using System;
using Suite.Infrastructure.Interfaces;
using log4net;
using System.Reflection;
using Microsoft.Win32;
using Suite.Module.ExperimentSettings.Models;
using Suite.Module.RateExperiment.Services;
using Suite.Module.Export.Models;

// ReSharper disable once CheckNamespace

namespace Suite.Module.RateExperiment.Models
{
    class MeasurementBetweenExportModel : Export.Models.AExportModel
    {
        static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        readonly SimpleExportItemSource<MeasurementBetweenData> _measurementBetweenData;
        readonly IRateExperimentService _service;

        public MeasurementBetweenExportModel(SimpleExportItemSource<MeasurementBetweenData> measurementBetweenData, IRateExperimentService service, IAppInfrastructure appInfrastructure):base(appInfrastructure)
        {
            _measurementBetweenData = measurementBetweenData;
            _service = service;
        }

        protected override void ExportData(IExportWriter sink)
        {
            RatesBetweenDataExporter res = new RatesBetweenDataExporter();
            res.Export(_measurementBetweenData, sink);
            DataExporter exporter = new DataExporter();
            // The cast uses as, so a configuration of any other type gives null and the foreach
            // throws NullReferenceException.
            foreach (var chamber in (AppInfrastructure.ExperimentConfiguration as RateExperimentConfiguration).Chambers)
            {
                var chamberId = chamber.Id;
                exporter.Export(chamberId.ToString(), CreateSource(chamberId), sink);
            }
        }

        IExportItemSource<DataExportItem> CreateSource(long id)
        {
            // Unlike ExportModel, this makes no GetRateSensors check before building the source.
            IExportItemSource<DataExportItem> source = null;
            try
            {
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
