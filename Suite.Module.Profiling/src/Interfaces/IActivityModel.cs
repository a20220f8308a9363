/*
 * Declares the contract a view model uses for profile analysis. It holds the statistics, the
 * Ds/theta table rows, the chart series and the saved analysis settings as observable collections.
 * It holds the selected sensor, profile, analysis and boundary as strings. It also holds the
 * numeric inputs for the depth range, the zone limits, and the top and bottom concentration and
 * flux. Its methods save and load analysis solutions by id, export statistics comparing a
 * simulated profile with an observed one, and fetch descriptions, names and chart series from
 * stored data.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Suite.Infrastructure.Enums;
using Suite.Module.Profiling.Models;
using Suite.Module.Profiling.ViewModels;
using Suite.ProfileAnalysis;

namespace Suite.Module.Profiling.Interfaces
{
    public interface IActivityModel
    {
        ObservableCollection<Statistic> Statistics { get; set; }
        ObservableCollection<DsAndThetaTableData> DsThetaTableData { get; set; }
        ObservableCollection<SensorChartSeries> DataSeries { get; set; }
        string SelectedSensor { get; set; }

        string SelectedProfile { get; set; }
        List<AreaData> AllAreas { get; set; }
        string SelectedAnalysis { get; set; }

        string SelectedBoundary { get; set; }
        int StartDepth { get; set; }
        int EndDepth { get; set; }
        int MaxZones { get; set; }
        int MinWidthZone { get; set; }
        float TopConcNumeric { get; set; }
        float TopFluxNumeric { get; set; }
        float BottomConcNumeric { get; set; }
        float BottomFluxNumeric { get; set; }

        void ExportStatistics(List<MeasureData> simulatedProfile, List<MeasureData> observedProfile, Statistic selectedStatistic, ObservableCollection<Statistic> selectedStatisticalItem);

        /// <summary>
        /// A solution is saved as separate values: profile id, concentration, zone count and
        /// formular string.
        /// </summary>
        void SaveSolution(long profileId, float concentration, long zones, string formular);

        AnalysisSettings LoadSolution(long profileAnalyseId);

        void LoadAllSolutions(long profileId);

        void Disconnect();

        string GetDescription(CommentType type, long descriptionLinkId);
        string GetProfileExperimentName(long profileExperimentId);
        ObservableCollection<SensorChartSeries> GetAnalysisData(long profileAnalysisId);
        ObservableCollection<SensorChartSeries> LoadAllProfileMeasurementData(long experimentId);
        ObservableCollection<SensorChartSeries> LoadAllProfileMeasurementAndAnalysisData(long experimentId, long profileAnalysisSettingsId);

        ObservableCollection<AnalysisSettings> AnalysisSettings { get; set; }
    }
}
