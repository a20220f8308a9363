/*
 * Keeps the settings of one diffusion analysis as plain properties and sends them to the profiling
 * service, which does the storing and loading. Most methods just forward their arguments to that
 * service and return its result. SaveSolution is the one place where the model's own state is
 * used: the depth, zone, boundary and sensor values must be set before it is called. After a save
 * or a load-all, AnalysisSettings holds a collection returned by the service. Statistics export
 * goes through ExportHelper instead, with this model passed along.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.Enums;
using Suite.Module.Export.Models;
using Suite.Module.Export.Views;
using Suite.Module.Profiling.Interfaces;
using Suite.Module.Profiling.ViewModels;
using Suite.ProfileAnalysis;
using Suite.ServiceAgent;
using Suite.Module.Profiling.Services;

namespace Suite.Module.Profiling.Models
{
   /// <summary>
   /// Holds the settings of the diffusion analysis (depth range, zones, boundary values) and passes
   /// them to the profiling service for saving and loading.
   /// </summary>
   public class ActivityModel : IActivityModel
   {
      #region Fields

      /// <summary>
      /// Only used here to be handed on to the export model in ExportStatistics.
      /// </summary>
      readonly IAppInfrastructure _appInfrastructure;
      readonly IProfilingService _service;

      #endregion

      #region Constructor

      public ActivityModel(IAppInfrastructure appInfrastructure, IProfilingService service)
      {
         _appInfrastructure = appInfrastructure;
         _service = service;
         // These three collections start empty so that bindings see no null. DsThetaTableData and
         // AllAreas are not created here and stay null until a caller assigns them.
         Statistics = new ObservableCollection<Statistic>();
         DataSeries = new ObservableCollection<SensorChartSeries>();
         AnalysisSettings = new ObservableCollection<AnalysisSettings>();
      }

      #endregion

      #region Properties

      public ObservableCollection<SensorChartSeries> DataSeries { get; set; }

      public ObservableCollection<Statistic> Statistics { get; set; }

      public List<AreaData> AllAreas { get; set; }

      public string SelectedSensor { get; set; }

      public string SelectedProfile { get; set; }

      public string SelectedAnalysis { get; set; }


      public string SelectedBoundary { get; set; }

      public int StartDepth { get; set; }

      public int EndDepth { get; set; }

      public int MaxZones { get; set; }

      public int MinWidthZone { get; set; }

      public float TopConcNumeric { get; set; }

      public float TopFluxNumeric { get; set; }

      public float BottomConcNumeric { get; set; }

      public float BottomFluxNumeric { get; set; }


      public ObservableCollection<DsAndThetaTableData> DsThetaTableData { get; set; }

      public ObservableCollection<AnalysisSettings> AnalysisSettings { get; set; }

      #endregion

      #region Public Methods

      public string GetDescription(CommentType type, long descriptionLinkId)
      {
         return _service.GetDescription(type, descriptionLinkId);
      }


      public string GetProfileExperimentName(long profileExperimentId)
      {
         return _service.GetProfileExperimentName(profileExperimentId);
      }

      public void Disconnect()
      {
      }

      public ObservableCollection<SensorChartSeries> GetAnalysisData(long profileAnalysisId)
      {
         return _service.LoadAnalysisData(profileAnalysisId);
      }

      /// <summary>
      /// Order matters: the analysis settings are saved first because their new Id links the
      /// Ds/theta rows and the analysis data. The solution list is then reloaded.
      /// </summary>
      public void SaveSolution(long profileId, float concentration, long zones, string formular)
      {
         // The boundary values go in the order bottom conc, top conc, top flux, bottom flux, not
         // the order the properties are declared in. A reordering here must match the service's
         // parameter order.
         ProfileAnalysisSetting profileAnalysisSetting = _service.SaveProfileAnalysisSettings(profileId, StartDepth, EndDepth, MaxZones, MinWidthZone,
         SelectedBoundary, BottomConcNumeric, TopConcNumeric, TopFluxNumeric, BottomFluxNumeric, SelectedSensor);
         // Both later saves key on the Id of the setting row returned above.
         _service.SaveDsAndThetaSettings(profileAnalysisSetting.Id, DsThetaTableData, concentration, zones, formular);
         // DataSeries is saved as it stands, so any filtering of it before the call is what gets
         // stored.
         _service.SaveProfileAnalysisData(profileAnalysisSetting.Id, profileId, SelectedSensor, DataSeries);

         // This replaces the collection made in the constructor rather than refilling it, so code
         // that held the old reference keeps the old list.
         AnalysisSettings = _service.LoadAllProfileAnalyseSettings(profileId);
      }

      public void LoadAllSolutions(long profileId)
      {
         AnalysisSettings = _service.LoadAllProfileAnalyseSettings(profileId);
      }

      public AnalysisSettings LoadSolution(long profileAnalyseId)
      {
         return _service.LoadProfileAnalysisAndDsThetaSettings(profileAnalyseId);
      }

      public ObservableCollection<SensorChartSeries> LoadAllProfileMeasurementData(long experimentId)
      {
         return _service.LoadAllProfileMeasurementData(experimentId);
      }

      public ObservableCollection<SensorChartSeries> LoadAllProfileMeasurementAndAnalysisData(long experimentId,
         long profileAnalysisSettingsId)
      {
         return _service.LoadAllProfileMeasurementAndAnalysisData(experimentId, profileAnalysisSettingsId);
      }

      /// <summary>
      /// The Statistics parameter hides the property of the same name, so the caller's collection
      /// is exported, not the model's own.
      /// </summary>
      public void ExportStatistics(List<MeasureData> simulatedProfile, List<MeasureData> observedProfile, Statistic selectedStatistic, ObservableCollection<Statistic> Statistics)
      {
         // Passing this lets the export model read the current analysis settings from the model.
         ExportHelper.ShowExportDialog(new ActivityExportModel(this, simulatedProfile, observedProfile, selectedStatistic, Statistics, _appInfrastructure));
      }
      #endregion
   }
}
