/*
 * Exports the raw data of each chamber in the given list through DataExporter, one section group
 * per chamber. A chamber gets a source only when the service returns rate sensors for it. If
 * building the source throws, the error is logged and that chamber is skipped, so the export goes
 * on with the remaining chambers.
 */
using System;
using System.Collections.Generic;
using Suite.Infrastructure.Interfaces;
using log4net;
using System.Reflection;
using Microsoft.Win32;
using Suite.Module.ExperimentSettings.Models;
using Suite.Module.RateExperiment.Services;
using Suite.Module.Export.Models;

namespace Suite.Module.RateExperiment.Models
{
    class ExportModel : AExportModel
    {
        static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        readonly IRateExperimentService _service;
        readonly IList<ChamberSettings> _chambers;
        
        public ExportModel(IRateExperimentService service, IList<ChamberSettings> chambers, IAppInfrastructure appInfrastructure) : base(appInfrastructure)
        {
            _service = service;
            _chambers = chambers;
        }

        protected override void ExportData(IExportWriter sink)
        {
            DataExporter exporter = new DataExporter();
            foreach (var chamber in _chambers)
            {
                // When CreateSource returns null, Export skips the chamber.
                exporter.Export(chamber.Id.ToString(), CreateSource(chamber.Id), sink);
            }
        }

        IExportItemSource<DataExportItem> CreateSource(long id)
        {
            IExportItemSource<DataExportItem> source = null;
            if (_service.GetRateSensors(id) != null)
            {
                try
                {
                    // Building the source reads the chamber's rate sensors and fixes the sensor
                    // columns of its table.
                    source = new ExportItemSource(_service, id, AppInfrastructure);
                }
                catch (Exception ex)
                {
                    Log.Error("Unable to export data: ", ex);
                }
            }
            return source;
        }
    }
}
