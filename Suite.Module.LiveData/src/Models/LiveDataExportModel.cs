using Suite.Module.Common.ViewModels;
using Suite.Module.Export.Models;
using Suite.Infrastructure.Interfaces;
using System;
using System.Collections.ObjectModel;

namespace Suite.Module.LiveData.Models {
    /// <summary>
    /// An exportable model class that exports the LiveData models
    /// </summary>
    class LiveDataExportModel : AExportModel {
        /// <summary>
        /// The models to export
        /// </summary>
        ObservableCollection<SensorChartSeriesModel> _models;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="models">The models to export</param>
        public LiveDataExportModel(ObservableCollection<SensorChartSeriesModel> models, IAppInfrastructure appInfrastructure) : base(appInfrastructure) {
            _models = models;
        }

        /// <summary>
        /// Exports the data
        /// </summary>
        /// <param name="sink">The export sink</param>
        protected override void ExportData(IExportWriter sink) {
            // TIME
            sink.BeginSectionGroup("Data");
            sink.DeclareField("Time (YYYY-MM-DD hh:mm:ss)", ExportedFieldType.String);

            // Delcare the fields for each series
            foreach (var model in _models) {
                // Column order must match the per-record value order below.
                sink.DeclareField(model.Sensor.Name + " (mv)", ExportedFieldType.Decimal);
            }
            // The first series supplies the time column for every row, so an empty collection
            // fails here and all series are read at its indices.
            var xvalues = _models[0].ChartData.XValues;

            // XVALUE1  YVALUE1 YVALUE2 YVALUE3...
            sink.BeginSection();
            for (int i = 0; i < xvalues.Count; i++) {
                sink.BeginRecord();
                sink.AddField(xvalues[i]);
                foreach (var model in _models) {
                    // Each series needs at least as many Y values as the first has X values,
                    // stored at matching positions.
                    sink.AddField(model.ChartData.YValues[i]);
                }
                sink.EndRecord();
            }
            sink.EndSection();
            sink.EndSectionGroup();
        }
    }
}
