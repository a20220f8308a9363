/*
 * Declares what the visualisation view needs: loading a profile experiment's chart series, its
 * name and its descriptions, and adding a timed comment. It also covers exporting profiles,
 * recalculating calibrated values on a given series collection, and string selections of sensor,
 * depth, cycle, and X and Y position.
 */
using System;
using System.Collections.ObjectModel;
using Suite.Infrastructure.Enums;
using Suite.Module.Profiling.Models;

namespace Suite.Module.Profiling.Interfaces
{
    public interface IVisualizeModel
    {
        ObservableCollection<SensorChartSeries> LoadAllProfileMeasurementData(long experimentId);
        void AddComment(DateTime time, string comment);  
        string GetDescription(CommentType type, long descriptionLinkId);
        string GetProfileExperimentName(long profileExperimentId);
        void ExportProfiles();
        void UpdateCalibratedvalue(ObservableCollection<SensorChartSeries> dataSeries);
        bool ShowCalibratedData { get; set; }
        string SelectedSensor { get; set; }
        string SelectedDepth { get; set; }
        string SelectedCycle { get; set; }
        string SelectedXPosition { get; set; }
        string SelectedYPosition { get; set; }
    }
}
