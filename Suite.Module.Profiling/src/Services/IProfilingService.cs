/*
 * Declares the operations a profiling data service offers: it saves profile experiments, profiles,
 * measurement series and analysis settings, and loads them back as chart series, settings objects,
 * names and sensors. Several save and load methods take a profileAnalysisSettingsId, which links
 * analysis data and Ds/theta settings to one analysis-settings record. Callers depend only on this
 * interface, so any implementation can be supplied.
 */
using System.Collections.Generic;
using Suite.Module.Profiling.Models;
using Suite.ServiceAgent;
using Suite.Infrastructure.Enums;
using System.Linq;
using System;
using System.Collections.ObjectModel;
using Suite.Module.Profiling.ViewModels;

namespace Suite.Module.Profiling.Services
{
    public interface IProfilingService
    {
        /// <summary>
        /// Returns the stored ProfileAnalysisSetting rather than void, so the caller gets back the
        /// record it has just saved.
        /// </summary>
        ProfileAnalysisSetting SaveProfileAnalysisSettings(long profileId, long startDepth, long endDepth, long maxZones, long minWidthZone, string boundaryCondition, float bottomConcentration, float topConcentration, float topFlux, float bottomFlux, string selectedSensor);
        void SaveProfileAnalysisData(long profileAnalysisSettingsId, long profileId, string selectedSensor, System.Collections.ObjectModel.ObservableCollection<SensorChartSeries> analysisDataSeries);
        /// <summary>
        /// Ds/theta table rows are saved together with a single concentration, zone count and
        /// formula string for the given settings id.
        /// </summary>
        void SaveDsAndThetaSettings(long profileAnalysisSettingsId, System.Collections.ObjectModel.ObservableCollection<DsAndThetaTableData> dsThetaTableData, float concentration, long zones, string formular);

        #region Save 
        long SaveProfileExperiment(long experimentId, long profileExperimentNumber);
        Profile SaveProfile(long profileExperimentId, string name);
        void SaveProfileMeasurementData(long profileId, ObservableCollection<SensorChartSeries> dataSeries, int firstDataIndex);
        #endregion

        #region Load
        ObservableCollection<AnalysisSettings> LoadAllProfileAnalyseSettings(long profileExperimentId);
        AnalysisSettings LoadProfileAnalysisAndDsThetaSettings(long profileAnalysisId);
        ObservableCollection<SensorChartSeries> LoadAnalysisData(long profileAnalysisSettingsId);
        ObservableCollection<SensorChartSeries> LoadAllProfileMeasurementData(long profileExperimentId);
        /// <summary>
        /// Takes both an experiment id and an analysis-settings id and returns measurement and
        /// analysis series in one collection.
        /// </summary>
        ObservableCollection<SensorChartSeries> LoadAllProfileMeasurementAndAnalysisData(long experimentId, long profileAnalysisSettingsId);
        string GetDescription(CommentType type, long descriptionLinkId);
        #endregion

        #region GET
        string GetProfileName(long profileId);
        string GetProfileExperimentName(long profileExperimentId);
        void UpdateCalibratedvalue(System.Collections.ObjectModel.ObservableCollection<SensorChartSeries> dataSeries);
        /// <summary>
        /// Besides the query, this hands the caller an IDisposable through the out parameter, which
        /// the caller owns and disposes once it has finished with the query.
        /// </summary>
        IQueryable<ProfileMeasurementData> LoadDataForProfile(long profileExperimentId, out IDisposable dbResource);
        IList<Sensor> GetProfileSensors(long profileId);
        IList<ServiceAgent.ProfileExperiment> GetProfilesFromAllExperiments();
        #endregion
    }
}
