/*
 * Drives the profile chart. It loads every sensor's profile series for the experiment through
 * IVisualizeModel, shifts the depths of zero-depth-adjusted profiles, and drops profiles that
 * don't match the selected sensor, cycle or x/y position. It also fills the pick lists with an
 * "All" entry plus each distinct value. The selections live on the model, and SetData resets them
 * to the first list entries, so ProfilePlot saves and restores them around Refresh. Three events
 * report chart, zero-depth and checkbox changes, and ProfileExperiment passes ZeroDepthChanged on
 * to the activity view.
 */
using Suite.Utilities.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using Suite.Infrastructure.Messages;
using Suite.Module.Profiling.Interfaces;
using Suite.Module.Profiling.Models;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.ViewModels;
using Suite.Utilities;
using Telerik.Windows.Controls;

namespace Suite.Module.Profiling.ViewModels
{
   public class VisualizeViewModel : Suite.Infrastructure.ViewModels.ViewModelBase
   {
      public readonly IVisualizeModel Model;
      public readonly IAppInfrastructure AppInfrastructure;
      public event EventHandler ZeroDepthChanged;
      public event EventHandler ProfileChartChanged;
      public event EventHandler ProfileVisibilityChanged;

      public VisualizeViewModel(IAppInfrastructure appInfrastructure, IVisualizeModel model)
      {
         PlotProfile = new RelayCommand(param =>
         {
            ProfilePlot();
         });
         ExportProfiles = new RelayCommand(param => ExportProfilesClick());

         AppInfrastructure = appInfrastructure;
         Model = model;
         // DataSeries has to exist before IsCheckAll is set below, because that setter walks
         // DataSeries.
         DataSeries = new ObservableCollection<SensorChartSeries>();
         SensorNames = new ObservableCollection<string>();
         Depths = new ObservableCollection<string>();
         Cycles = new ObservableCollection<string>();
         XPositions = new ObservableCollection<string>();
         YPositions = new ObservableCollection<string>();
         ShowStandardDeviation = false;
         IsCheckAll = true;
         IsProfilePlot = false;
         UsingZeroDepth = false;
         DepthAdjustedProfiles = new List<string>();
         ZeroDepthAdjustmentAmount = 0;

         // Unsubscribed and unregistered again in AppInfrastructureCloseExperiment, which also
         // nulls the collections.
         AppInfrastructure.CloseExperiment += AppInfrastructureCloseExperiment;
         AppInfrastructure.Messenger.Register<MsgProfilingSectionDeleted>(this, SectionDeleted);
         AppInfrastructure.Messenger.Register<MsgCalibrationChanged>(this, CalibrationChanged);
      }

      /// <summary>
      /// Skipped when no sensor is selected, where ProfilePlot would show the "No profiles to load"
      /// alert instead.
      /// </summary>
      private void CalibrationChanged(MsgCalibrationChanged message)
      {
         if(SelectedSensor != null)
            ProfilePlot();
      }

      /// <summary>
      /// The argument is only stored, and the data is loaded by the experiment id from the app's
      /// experiment settings. SetData then filters the fresh series by the current selections, and
      /// UpdateControls checks the position lists.
      /// </summary>
      public void Refresh(long profileExperimentId)
      {
         ProfileExperimentId = profileExperimentId;
         DataSeries = Model.LoadAllProfileMeasurementData(AppInfrastructure.ExperimentSettings.ExperimentId);

         // Depths come back unadjusted from each load, so the zero-depth shift is reapplied here
         // on every refresh. The key is profile id and sensor id with a separator between, e.g.
         // profile 12 on sensor 3 gives "12|3".
         if (UsingZeroDepth)
         {
            foreach (SensorChartSeries series in DataSeries)
            {
               foreach (SingleProfile profile in series.Profiles)
               {
                  foreach (ProfileData data in profile.Data)
                  {
                     if (DepthAdjustedProfiles.Contains(profile.Id + "|" + series.Sensor.Id.ToString(CultureInfo.InvariantCulture)))
                     {
                        // Example: a depth of 50 with an adjustment amount of 20 becomes 30.
                        data.MotorDepth = data.MotorDepth - ZeroDepthAdjustmentAmount;
                     }
                  }
               }
            }
         }
         
         SetData();
         UpdateControls();
      }

      /// <summary>
      /// Each position list holds "All" plus its distinct values, so a count of 2, e.g. "All" and
      /// "0", means every profile shares one position; HasXMotor or HasYMotor is then set false.
      /// </summary>
      public void UpdateControls()
      {
         const int profileHasOnlyOnePosition = 2;
         HasXMotor = true;
         HasYMotor = true;
         if (XPositions.Count == profileHasOnlyOnePosition)
            HasXMotor = false;
         if (YPositions.Count == profileHasOnlyOnePosition)
            HasYMotor = false;
      }

      /// <summary>
      /// Refresh filters by the current selections, but SetData resets them to the first list
      /// entries, so they are saved before and written back after. ProfileChartChanged and the
      /// DataSeries notice come only after they are restored.
      /// </summary>
      public void ProfilePlot()
      {
         if (SelectedSensor != null)
         {
            IsCheckAll = true;
            IsProfilePlot = true;
            string tempSelectedSensor = SelectedSensor;
            string tempSelectedDepth = SelectedDepth;
            string tempSelectedCycle = SelectedCycle;
            string tempSelectedXPosition = SelectedXPosition;
            string tempSelectedYPosition = SelectedYPosition;
            Refresh(ProfileExperimentId);
            SelectedSensor = tempSelectedSensor;
            SelectedDepth = tempSelectedDepth;
            SelectedCycle = tempSelectedCycle;
            SelectedXPosition = tempSelectedXPosition;
            SelectedYPosition = tempSelectedYPosition;

            if (ProfileChartChanged != null)
               ProfileChartChanged(this, null);

            OnPropertyChanged(() => DataSeries);
         }
         else
         {
            // Reached only when no sensor is selected; the alert is owned by the active window, or
            // by none if no window is active.
            var param = new DialogParameters
            {
               Content = "No profiles to load",
               Header = "Profile plot",
               Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive)
            };
            RadWindow.Alert(param);
         }
      }

      /// <summary>
      /// Collects the ids of checked profiles and, once each, the ids of their sensors. The
      /// argument object goes out as the event's sender with null arguments, which is where
      /// ProfileExperiment's handler looks for it.
      /// </summary>
      public void AdjustActivityDepths()
      {
         var eventArgs = new ActivityDepthUpdaterEventArgs();
         foreach (var series in DataSeries)
         {
            foreach (var profile in series.Profiles)
            {
               if (profile.IsChecked)
               {
                  eventArgs.ProfilesToAdjustDepth.Add(profile.Id);
                  if (!eventArgs.SensorsToAdjustDepth.Contains(series.Sensor.Id))
                     eventArgs.SensorsToAdjustDepth.Add(series.Sensor.Id);
               }
            }
         }
         ZeroDepthChanged?.Invoke(eventArgs, null);
      }

      /// <summary>
      /// Filters DataSeries in place and rebuilds the pick lists. Depths is cleared each time, but
      /// sensor names, cycles and positions only gain missing values, so old entries stay until
      /// SectionDeleted clears them. Only the sensor, cycle and x/y selections filter.
      /// </summary>
      public void SetData()
      {
         Depths.Clear();
         Depths.Add("All");
         if (!SensorNames.Contains("All Sensors"))
            SensorNames.Add("All Sensors");
         if (!Cycles.Contains("All"))
            Cycles.Add("All");
         if (!XPositions.Contains("All"))
            XPositions.Add("All");
         if (!YPositions.Contains("All"))
            YPositions.Add("All");

         int profileIndex = 1;
         foreach (SensorChartSeries series in DataSeries)
         {
            if (!SensorNames.Contains(series.SensorName))
               SensorNames.Add(series.SensorName);
            // With a single sensor selected, the other series stay in place but lose all their
            // profiles.
            if ((SelectedSensor != null) && SelectedSensor != "All Sensors")
            {
               if (SelectedSensor != null) 
                  if(SelectedSensor != series.SensorName)
                     series.Profiles.Clear();
            }

            // j counts removed profiles. After a Remove shifts the list left, i = k − j stays on
            // the same index, and the bound Count + j ends the loop once i reaches Count. Example:
            // with three profiles and the first removed, k = 0 removes index 0, then k = 1 and 2
            // visit indexes 0 and 1.
            for (int j = 0, k = 0; k < series.Profiles.Count + j; k++)
            {
               int i = k - j;
               // Each profile is judged by its first record, so every profile needs at least one
               // record. Values are compared as ToString text, the same form that goes into the
               // lists below.
               if (SelectedCycle != null)
                  if ((SelectedCycle != series.Profiles[i].Data[0].Cycle.ToString()) && (SelectedCycle != "All"))
                  {
                     series.Profiles.Remove(series.Profiles[i]);
                     j++;
                     continue;
                  }
               if (SelectedXPosition != null)
                  if ((SelectedXPosition != series.Profiles[i].Data[0].MotorXPosition.ToString()) && (SelectedXPosition != "All"))
                  {
                     series.Profiles.Remove(series.Profiles[i]);
                     j++;
                     continue;
                  }
               if (SelectedYPosition != null)
                  if ((SelectedYPosition != series.Profiles[i].Data[0].MotorYPosition.ToString()) && (SelectedYPosition != "All"))
                  {
                     series.Profiles.Remove(series.Profiles[i]);
                     j++;
                     continue;
                  }
            

               series.Profiles[i].IsChecked = true;
               series.Profiles[i].ProfileVisibilityCheckboxChanged += OnProfileVisibilityCheckboxChanged;
               // profileIndex runs across all series, so kept profiles get colours 1, 2, 3 in
               // order, and each series takes the colour of its last kept profile.
               series.Profiles[i].Color = series.Color = Helper.GetSensorColor(profileIndex);

               foreach (ProfileData data in series.Profiles[i].Data)
               {
                  // Written once per record, so the text ends with the last record's x and y.
                  series.Profiles[i].ProfileText = series.SensorName + " (" + series.Sensor.Unit + "), " + series.Profiles[i].ProfileName + ", x=" + data.MotorXPosition + ", y=" + data.MotorYPosition;
                  if (!Depths.Contains(data.MotorDepth.ToString()))
                     Depths.Add(data.MotorDepth.ToString());
                  if (!Cycles.Contains(data.Cycle.ToString()))
                     Cycles.Add(data.Cycle.ToString());
                  if (!XPositions.Contains(data.MotorXPosition.ToString()))
                     XPositions.Add(data.MotorXPosition.ToString());
                  if (!YPositions.Contains(data.MotorYPosition.ToString()))
                     YPositions.Add(data.MotorYPosition.ToString());
               }
               profileIndex++;
            }
         }
         // When the lists started empty, "All Sensors" and "All" were added first, so these lines
         // select the all entries.
         if (SensorNames.Count > 0)
            SelectedSensor = SensorNames[0];
         if (Depths.Count > 0)
            SelectedDepth = Depths[0];
         if (Cycles.Count > 0)
            SelectedCycle = Cycles[0];
         if (XPositions.Count > 0)
            SelectedXPosition = XPositions[0];
         if (YPositions.Count > 0)
            SelectedYPosition = YPositions[0];
      }

      /// <summary>
      /// Runs once: it unsubscribes itself and drops every messenger registration of this object
      /// before nulling the collections.
      /// </summary>
      void AppInfrastructureCloseExperiment(object sender, EventArgs e)
      {
         AppInfrastructure.CloseExperiment -= AppInfrastructureCloseExperiment;
         AppInfrastructure.Messenger.Unregister(this);
         DataSeries = null;
         SensorNames = null;
         Depths = null;
         Cycles = null;
         XPositions = null;
         YPositions = null;
      }

      /// <summary>
      /// The lists are emptied so that SetData rebuilds them with "All Sensors" and "All" first and
      /// selects those entries; ProfilePlot then finds a sensor selected and replots everything.
      /// </summary>
      void SectionDeleted(MsgProfilingSectionDeleted message)
      {
         SelectedSensor = null;
         SensorNames.Clear();
         Depths.Clear();
         XPositions.Clear();
         YPositions.Clear();
         Cycles.Clear();
         DataSeries = Model.LoadAllProfileMeasurementData(AppInfrastructure.ExperimentSettings.ExperimentId);
         SetData();
         ProfilePlot();
      }

      void OnProfileVisibilityCheckboxChanged(object sender, EventArgs e)
      {
         // The profile whose checkbox changed is passed on as the sender.
         ProfileVisibilityChanged?.Invoke(sender, e);
      }

      void ExportProfilesClick()
      {
         Model.ExportProfiles();
      }


      #region Properties

      public ICommand PlotProfile { get; set; }
      public ICommand ExportProfiles { get; set; }

      public ObservableCollection<SensorChartSeries> DataSeries { get; set; }

      public ObservableCollection<string> SensorNames { get; set; }

      public ObservableCollection<string> Depths { get; set; }

      public ObservableCollection<string> Cycles { get; set; }

      public ObservableCollection<string> XPositions { get; set; }

      public ObservableCollection<string> YPositions { get; set; }

      public List<string> DepthAdjustedProfiles{ get; set; }

      public MotorSettingsViewModel MotorSettings { get; set; }

      /// <summary>
      /// Gates the depth shift in Refresh; DepthAdjustedProfiles and ZeroDepthAdjustmentAmount take
      /// effect only while it is true.
      /// </summary>
      public bool UsingZeroDepth { get; set; }

      public long ZeroDepthAdjustmentAmount { get; set; }

      /// <summary>
      /// Stored on the model; ProfileChartChanged lets listeners redraw without a reload.
      /// </summary>
      public bool ShowCalibratedData
      {
         get { return Model.ShowCalibratedData; }
         set
         {
            Model.ShowCalibratedData = value;
            OnPropertyChanged(() => ShowCalibratedData);
            ProfileChartChanged?.Invoke(this, null);
         }
      }

      public bool IsProfilePlot
      {
         get { return _isProfilePlot; }
         set
         {
            _isProfilePlot = value;
            OnPropertyChanged(() => IsProfilePlot);
         }
      }


      /// <summary>
      /// Sets IsChecked on every profile in DataSeries, so DataSeries must not be null when this is
      /// assigned.
      /// </summary>
      public bool IsCheckAll
      {
         get { return _isCheckAll; }
         set
         {
            _isCheckAll = value;
            if (value)
            {
               foreach (SensorChartSeries series in DataSeries)
               {
                  foreach (SingleProfile profile in series.Profiles)
                  {
                     profile.IsChecked = true;
                  }
               }
            }
            else
            {
               foreach (SensorChartSeries series in DataSeries)
               {
                  foreach (SingleProfile profile in series.Profiles)
                  {
                     profile.IsChecked = false;
                  }
               }
            }
            OnPropertyChanged(() => IsCheckAll);
         }
      }

      public bool ShowStandardDeviation
      {
         get { return _showStandardDeviation; }
         set
         {
            _showStandardDeviation = value;
            OnPropertyChanged(() => ShowStandardDeviation);
         }
      }

      /// <summary>
      /// All five selections are kept on the model; setting one only raises PropertyChanged and
      /// does not replot.
      /// </summary>
      public string SelectedSensor
      {
         get { return Model.SelectedSensor; }
         set
         {
            Model.SelectedSensor = value;
            OnPropertyChanged(() => SelectedSensor);
         }
      }

      public string SelectedDepth
      {
         get { return Model.SelectedDepth; }
         set
         {
            Model.SelectedDepth = value;
            OnPropertyChanged(() => SelectedDepth);
         }
      }

      public string SelectedCycle
      {
         get { return Model.SelectedCycle; }
         set
         {
            Model.SelectedCycle = value;
            OnPropertyChanged(() => SelectedCycle);
         }
      }

      public string SelectedXPosition
      {
         get { return Model.SelectedXPosition; }
         set
         {
            Model.SelectedXPosition = value;
            OnPropertyChanged(() => SelectedXPosition);
         }
      }

      public string SelectedYPosition
      {
         get { return Model.SelectedYPosition; }
         set
         {
            Model.SelectedYPosition = value;
            OnPropertyChanged(() => SelectedYPosition);
         }
      }

      public long ProfileExperimentId { get; set; }

      /// <summary>
      /// Set by UpdateControls from the position list counts.
      /// </summary>
      public bool HasYMotor
      {
         get { return _hasYMotor; }
         set
         {
            _hasYMotor = value;
            OnPropertyChanged(() => HasYMotor);
         }
      }

      public bool HasXMotor
      {
         get { return _hasXMotor; }
         set
         {
            _hasXMotor = value;
            OnPropertyChanged(() => HasXMotor);
         }
      }

      #endregion

      #region Fields

      bool _hasYMotor;
      bool _hasXMotor;
      bool _isCheckAll;
      bool _showStandardDeviation;
      bool _isProfilePlot;

      #endregion
   }
}
