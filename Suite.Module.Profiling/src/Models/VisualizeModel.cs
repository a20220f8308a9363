/*
 * Implements the visualisation model by forwarding the loading, description, name and calibration
 * calls to the profiling service. Comments are not stored here but sent over the application
 * messenger as profile comments. Export opens the export dialog with a DataExportModel. The
 * selection properties and ShowCalibratedData are plain state without change notification.
 */
using System;
using System.Collections.ObjectModel;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.Messages;
using Suite.Module.Profiling.Interfaces;
using Suite.Module.Profiling.Services;

namespace Suite.Module.Profiling.Models
{
    public class VisualizeModel : IVisualizeModel
    {
        private readonly IAppInfrastructure _appInfrastructure;
        private readonly IProfilingService _service;

        public VisualizeModel(IAppInfrastructure appInfrastructure, IProfilingService service)
        {
            _appInfrastructure = appInfrastructure;
            _service = service;
        }

        public void UpdateCalibratedvalue(ObservableCollection<SensorChartSeries> dataSeries)
        {
            _service.UpdateCalibratedvalue(dataSeries);
        }

        public ObservableCollection<SensorChartSeries> LoadAllProfileMeasurementData(long profileExperimentId)
        {
            return _service.LoadAllProfileMeasurementData(profileExperimentId);
        }

        public string GetDescription(CommentType type, long descriptionLinkId)
        {
            return _service.GetDescription(type, descriptionLinkId);
        }

        public string GetProfileExperimentName(long profileExperimentId)
        {
            return _service.GetProfileExperimentName(profileExperimentId);
        }

        public void AddComment(DateTime time, string comment)
        {
            // Sends the comment as a MsgAddComment of CommentType.Profile through the messenger
            // instead of calling the service.
            _appInfrastructure.Messenger.Send(new MsgAddComment(time, comment, CommentType.Profile, -1L));
        }

        public void ExportProfiles()
        {
            // A new export model is made on each call, and its export covers the profiles of all
            // experiments the service returns, not just one experiment.
            var source = new DataExportModel(_service, _appInfrastructure);
            Export.Views.ExportHelper.ShowExportDialog(source);
        }

        public bool ShowCalibratedData { get; set; }

        public string SelectedSensor { get; set; }

        public string SelectedDepth { get; set; }

        public string SelectedCycle { get; set; }

        public string SelectedXPosition { get; set; }
        public string SelectedYPosition { get; set; }
    }
}
