/*
 * Joins the module's motor settings, profiling, visualize and activity view models and relays
 * events between them. The motor settings object is handed to the profiling and visualize view
 * models. When a profiling run ends, the visualize and activity view models reload the experiment
 * and the chart is replotted. A zero-depth change on the chart goes to the activity view model,
 * and an analysis-settings message brings the activity pane to the front. The Set methods read
 * each other's fields, so SetMotorSettings has to run before SetProfiling and SetVisualize, and
 * SetActivity before any zero-depth change or end of profiling.
 */
using System;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.Messages;
using Suite.Module.Profiling.ViewModels;
using Telerik.Windows.Controls;

namespace Suite.Module.Profiling.Models
{
   public class ProfileExperiment
   {
      #region Event Handlers

      /// <summary>
      /// Runs once, since it unsubscribes itself first. The motor-settings and profiling
      /// subscriptions are removed only in Started mode, while the motor settings, visualize and
      /// activity references are cleared in any mode.
      /// </summary>
      void AppInfrastructureOnCloseExperiment(object sender, EventArgs eventArgs)
      {
         _appInfrastructure.CloseExperiment -= AppInfrastructureOnCloseExperiment;
         if (_appInfrastructure.AppMode == AppMode.Started)
         {
            _motorSettingsViewModel.SettingsChanged -= OnMotorSettingsChanged;
            _profilingViewModel.ProfilingEndedApplicationUpdate -= OnProfilingEndedApplicationUpdate;
         }
         _motorSettingsViewModel = null;
         _visualizeViewModel = null;
         _activityViewModel = null;
      }

      #endregion

      #region Constructor

      /// <summary>
      /// Subscribes to experiment close and to the analysis-settings message; the view models are
      /// attached afterwards through the Set methods or the other constructor.
      /// </summary>
      public ProfileExperiment(IAppInfrastructure appInfrastructure)
      {
         _appInfrastructure = appInfrastructure;
         _appInfrastructure.CloseExperiment += AppInfrastructureOnCloseExperiment;
         _appInfrastructure.Messenger.Register<MsgLoadProfileAnalyseSettings>(this, AnalysisSettingsLoaded);
      }

      /// <summary>
      /// The coordinator of the module's screens, made when the module is opened: the view models
      /// are joined in the order their links need.
      /// </summary>
      public ProfileExperiment(IAppInfrastructure appInfrastructure, MotorSettingsViewModel motorSettingsViewModel,
         ProfilingViewModel profilingViewModel, VisualizeViewModel visualizeViewModel, ActivityViewModel activityViewModel)
         : this(appInfrastructure)
      {
         SetMotorSettings(motorSettingsViewModel);
         SetProfiling(profilingViewModel);
         SetVisualize(visualizeViewModel);
         SetActivity(activityViewModel);
      }

      #endregion

      #region Public Methods

      public ProfilingViewModel Profiling => _profilingViewModel;

      /// <summary>
      /// Has to run before SetProfiling and SetVisualize, which copy this reference into their view
      /// models.
      /// </summary>
      public void SetMotorSettings(MotorSettingsViewModel motorSettingsViewModel)
      {
         _motorSettingsViewModel = motorSettingsViewModel;
         _motorSettingsViewModel.SettingsChanged += OnMotorSettingsChanged;
      }

      public void SetProfiling(ProfilingViewModel profilingViewModel)
      {
         _profilingViewModel = profilingViewModel;
         _profilingViewModel.MotorSettings = _motorSettingsViewModel;
         _profilingViewModel.ProfilingEndedApplicationUpdate += OnProfilingEndedApplicationUpdate;
      }

      public void SetVisualize(VisualizeViewModel visualizeViewModel)
      {
         _visualizeViewModel = visualizeViewModel;
         _visualizeViewModel.MotorSettings = _motorSettingsViewModel;
         _visualizeViewModel.ZeroDepthChanged += VisualizeViewZeroDepthChanged;
      }

      /// <summary>
      /// AdjustActivityDepths in VisualizeViewModel raises ZeroDepthChanged with its argument
      /// object as the sender, so the object is recovered here with as; any other sender gives
      /// null.
      /// </summary>
      void VisualizeViewZeroDepthChanged(object sender, EventArgs e)
      {
         var eventArgs = sender as ActivityDepthUpdaterEventArgs;
         _activityViewModel.UpdateWithAdjustedDepths(_visualizeViewModel.ZeroDepthAdjustmentAmount, _visualizeViewModel.SelectedSensor, eventArgs);
      }

      public void SetActivity(ActivityViewModel activityViewModel)
      {
         _activityViewModel = activityViewModel;
      }

      void OnProfilingEndedApplicationUpdate(object sender, EventArgs eventArgs)
      {
         // Both reloads use the profiling model's experiment id; ProfilePlot then reloads the
         // chart once more with its saved selections restored.
         _visualizeViewModel.Refresh(_profilingViewModel.Model.ProfileExperimentId);
         _visualizeViewModel.ProfilePlot();
         _activityViewModel.Refresh(_profilingViewModel.Model.ProfileExperimentId);
      }

      /// <summary>
      /// Reassigns the same motor settings object, so the profiling view model receives it again
      /// after every change.
      /// </summary>
      void OnMotorSettingsChanged(object sender, EventArgs eventArgs)
      {
         _profilingViewModel.MotorSettings = _motorSettingsViewModel;
      }

      /// <summary>
      /// Needs SetActivityPane to have been called first, because the stored pane is cast back to
      /// RadPane to activate it.
      /// </summary>
      void AnalysisSettingsLoaded(MsgLoadProfileAnalyseSettings message)
      {
         ((RadPane)_activityPane).IsActive = true;
      }

      public void SetActivityPane(RadPane activityPane)
      {
         _activityPane = activityPane;
      }

      #endregion

      #region Fields

      ProfilingViewModel _profilingViewModel;
      MotorSettingsViewModel _motorSettingsViewModel;
      VisualizeViewModel _visualizeViewModel;
      ActivityViewModel _activityViewModel;
      readonly IAppInfrastructure _appInfrastructure;
      // Held as its WPF base, so that the coordinator loads where the docking controls don't.
      System.Windows.Threading.DispatcherObject _activityPane;

      #endregion
   }
}
