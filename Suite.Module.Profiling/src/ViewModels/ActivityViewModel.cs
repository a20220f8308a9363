/*
 * Drives the activity analysis view. It picks a sensor and one of its measured profiles from the
 * model's DataSeries, turns that profile into an observed depth profile and fits it with
 * ProfileAnalyzer. Choosing a sensor refills ProfileNames and selects the first one. Choosing a
 * profile rebuilds ObservedProfile, seeds the depth range and the boundary concentrations from its
 * ends, and clears earlier results. Analyze fills Statistics and selects the preferred statistic,
 * whose setter publishes the simulated profile and the split areas. Refresh reloads data and
 * reapplies any stored zero-depth shift. The plot lists are published through plain events, not
 * property notifications.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.ViewModels;
using Suite.Module.Profiling.Interfaces;
using Suite.Module.Profiling.Models;
using Suite.ProfileAnalysis;
using Suite.Utilities.ViewModel;

namespace Suite.Module.Profiling.ViewModels
{
    /// <summary>
    /// The activity (rate zone) analysis of one measured profile: the profile of the selected
    /// sensor is fitted with ProfileAnalyzer over the depth range, with the zone diffusivities of
    /// the Ds/θ table and the chosen boundary condition; one statistic per zone count, the
    /// preferred one selected, its simulated profile and positive and negative rate zones drawn.
    /// </summary>
    public class ActivityViewModel : Infrastructure.ViewModels.ViewModelBase
    {
        private readonly IAppInfrastructure _appInfrastructure;
        private readonly IActivityModel _model;
        /// <summary>
        /// Holds the solutions of the last Analyze and is emptied by ClearResults.
        /// SelectedStatistic looks up its solution here by zone count.
        /// </summary>
        private List<ZoneSolution> _solutions = new List<ZoneSolution>();
        private Statistic _selectedStatistic;
        /// <summary>
        /// The stored shift is reapplied by Refresh, because freshly loaded data does not carry it.
        /// </summary>
        private long _adjustment;
        /// <summary>
        /// Names the sensor and profile ids the stored shift applies to. While it is null, Refresh
        /// applies no shift.
        /// </summary>
        private ActivityDepthUpdaterEventArgs _adjusted;
        private DsAndThetaViewModel _dsAndTheta;

        public ActivityViewModel(IAppInfrastructure appInfrastructure, IActivityModel model)
        {
            _appInfrastructure = appInfrastructure;
            _model = model;
            _model.DsThetaTableData = new ObservableCollection<DsAndThetaTableData>();
            // Defaults to at most 3 zones, with concentrations given at top and bottom.
            _model.MaxZones = 3;
            _model.SelectedBoundary = ProfileAnalyzer.ConcentrationTopBottom;
            SimulatedProfile = new List<MeasureData>();
            ObservedProfile = new List<MeasureData>();
            PositiveAreas = new List<AreaData>();
            NegativeAreas = new List<AreaData>();
            SensorNames = new ObservableCollection<string>();
            ProfileNames = new ObservableCollection<string>();
            AnalyzeCommand = new RelayCommand(param => Analyze());
            // Export and Save stay disabled until a statistic is selected.
            ExportCommand = new RelayCommand(param => Export(), param => SelectedStatistic != null);
            SaveCommand = new RelayCommand(param => Save(), param => SelectedStatistic != null);
        }

        public event EventHandler ProfileAnalysisComplete;
        public event EventHandler ClearingGraph;
        public event EventHandler PlotAnalysisDataReady;
        public event EventHandler PlotObservedProfile;

        public ICommand AnalyzeCommand { get; set; }
        public ICommand ExportCommand { get; set; }
        public ICommand SaveCommand { get; set; }

        public IActivityModel Model => _model;

        public ObservableCollection<SensorChartSeries> DataSeries => _model.DataSeries;

        public ObservableCollection<Statistic> Statistics => _model.Statistics;

        public ObservableCollection<string> SensorNames { get; }

        public ObservableCollection<string> ProfileNames { get; }

        public IList<string> Boundaries => ProfileAnalyzer.BoundaryConditions;

        public List<MeasureData> SimulatedProfile { get; private set; }

        public List<MeasureData> ObservedProfile { get; private set; }

        public List<AreaData> PositiveAreas { get; private set; }

        public List<AreaData> NegativeAreas { get; private set; }

        public string SelectedSensor
        {
            get { return _model.SelectedSensor; }
            set
            {
                _model.SelectedSensor = value;
                OnPropertyChanged(() => SelectedSensor);
                ProfileNames.Clear();
                // An unknown sensor name gives an empty list. Selecting the first profile, or
                // null, then runs the profile setter, so changing sensor always clears the
                // results.
                foreach (var profile in SelectedSeries()?.Profiles ?? new ObservableCollection<SingleProfile>())
                    ProfileNames.Add(profile.ProfileName);
                SelectedProfile = ProfileNames.FirstOrDefault();
            }
        }

        public string SelectedProfile
        {
            get { return _model.SelectedProfile; }
            set
            {
                _model.SelectedProfile = value;
                OnPropertyChanged(() => SelectedProfile);
                ObservedProfile = (SelectedData() ?? Enumerable.Empty<ProfileData>())
                    .Select(d => new MeasureData { XValue = d.XCalibrated, YValue = d.MotorDepth }).OrderBy(d => d.YValue).ToList();
                if (ObservedProfile.Count > 0)
                {
                    // Points from depth 0 with value 210 to depth 2000 with value 5 give
                    // StartDepth 0, EndDepth 2000, TopConc 210 and BottomConc 5. An empty profile
                    // leaves the previous values in place.
                    StartDepth = (int)ObservedProfile.First().YValue;
                    EndDepth = (int)ObservedProfile.Last().YValue;
                    TopConcNumeric = (float)ObservedProfile.First().XValue;
                    BottomConcNumeric = (float)ObservedProfile.Last().XValue;
                }
                // The earlier fit belonged to another profile, so it is cleared before the view is
                // told to plot.
                ClearResults();
                PlotObservedProfile?.Invoke(this, EventArgs.Empty);
            }
        }

        public string SelectedBoundary
        {
            get { return _model.SelectedBoundary; }
            set { _model.SelectedBoundary = value; OnPropertyChanged(() => SelectedBoundary); }
        }

        public int StartDepth
        {
            get { return _model.StartDepth; }
            set { _model.StartDepth = value; OnPropertyChanged(() => StartDepth); }
        }

        public int EndDepth
        {
            get { return _model.EndDepth; }
            set { _model.EndDepth = value; OnPropertyChanged(() => EndDepth); }
        }

        public int MaxZones
        {
            get { return _model.MaxZones; }
            set { _model.MaxZones = value; OnPropertyChanged(() => MaxZones); }
        }

        public int MinWidthZone
        {
            get { return _model.MinWidthZone; }
            set { _model.MinWidthZone = value; OnPropertyChanged(() => MinWidthZone); }
        }

        public float TopConcNumeric
        {
            get { return _model.TopConcNumeric; }
            set { _model.TopConcNumeric = value; OnPropertyChanged(() => TopConcNumeric); }
        }

        public float TopFluxNumeric
        {
            get { return _model.TopFluxNumeric; }
            set { _model.TopFluxNumeric = value; OnPropertyChanged(() => TopFluxNumeric); }
        }

        public float BottomConcNumeric
        {
            get { return _model.BottomConcNumeric; }
            set { _model.BottomConcNumeric = value; OnPropertyChanged(() => BottomConcNumeric); }
        }

        public float BottomFluxNumeric
        {
            get { return _model.BottomFluxNumeric; }
            set { _model.BottomFluxNumeric = value; OnPropertyChanged(() => BottomFluxNumeric); }
        }

        /// <summary>
        /// The zone rows (start, end, porosity, Ds) the fit takes its diffusivities from.
        /// </summary>
        public ObservableCollection<DsAndThetaTableData> DsThetaTableData
        {
            get { return _model.DsThetaTableData; }
            set { _model.DsThetaTableData = value; OnPropertyChanged(() => DsThetaTableData); }
        }

        /// <summary>
        /// Shows the solution with this statistic's zone count.
        /// </summary>
        public Statistic SelectedStatistic
        {
            get { return _selectedStatistic; }
            set
            {
                _selectedStatistic = value;
                OnPropertyChanged(() => SelectedStatistic);
                // A null value matches no solution, so the method returns early and the shown
                // simulated profile and areas stay. ClearResults resets those itself.
                var solution = _solutions.FirstOrDefault(s => value != null && s.Zones == value.Zone);
                if (solution == null)
                    return;
                SimulatedProfile = solution.SimulatedProfile;
                // A zone whose X3 is exactly 0 counts as positive.
                PositiveAreas = solution.Areas.Where(a => a.X3 >= 0).ToList();
                NegativeAreas = solution.Areas.Where(a => a.X3 < 0).ToList();
                // Raised only when a matching solution exists.
                ProfileAnalysisComplete?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Loads the profiles measured in the experiment.
        /// </summary>
        public void Refresh(long profileExperimentId)
        {
            // Data is loaded for the whole current experiment, while solutions are loaded for the
            // id passed in.
            _model.DataSeries = _model.LoadAllProfileMeasurementData(_appInfrastructure.ExperimentSettings.ExperimentId);
            _model.LoadAllSolutions(profileExperimentId);
            if (_adjusted != null)
                ApplyAdjustment();
            OnPropertyChanged(() => DataSeries);
            ClearingGraph?.Invoke(this, EventArgs.Empty);
            // Kept because the names are rebuilt. If the name is still present it stays selected;
            // otherwise the first sensor is chosen, or null when there is none.
            var selected = SelectedSensor;
            SensorNames.Clear();
            foreach (var series in DataSeries)
                SensorNames.Add(series.SensorName);
            // The setter runs even for an unchanged name, so the profile list and observed profile
            // are rebuilt from the reloaded data.
            SelectedSensor = SensorNames.Contains(selected) ? selected : SensorNames.FirstOrDefault();
        }

        /// <summary>
        /// The zero depth moved in the visualisation: the same profiles of the same sensors are
        /// shifted here, and the analysis starts over on them.
        /// </summary>
        public void UpdateWithAdjustedDepths(long zeroDepthAdjustmentAmount, string selectedSensor, ActivityDepthUpdaterEventArgs eventArgs)
        {
            _adjustment = zeroDepthAdjustmentAmount;
            _adjusted = eventArgs;
            ApplyAdjustment();
            // Assigning the current sensor runs its setter, which rebuilds the profile names and
            // observed profile from the shifted depths and clears the results.
            SelectedSensor = SelectedSensor;
        }

        private void ApplyAdjustment()
        {
            // Shifts MotorDepth in place on the matching profiles of the matching sensors: an
            // adjustment of 500 turns depth 1500 into 1000. A second call on the same objects
            // shifts them again.
            foreach (var series in DataSeries.Where(s => _adjusted.SensorsToAdjustDepth.Contains(s.Sensor.Id)))
                foreach (var profile in series.Profiles.Where(p => _adjusted.ProfilesToAdjustDepth.Contains(p.Id)))
                    foreach (var data in profile.Data)
                        data.MotorDepth -= _adjustment;
        }

        /// <summary>
        /// Fits the selected profile and lists one statistic per zone count.
        /// </summary>
        public void Analyze()
        {
            // One diffusion layer per table row, in table order. Every setting is read at the
            // moment of the call.
            var analyzer = new ProfileAnalyzer(DsThetaTableData.Select(row => new DiffusionLayer
            {
                Start = row.Start,
                End = row.End,
                Porosity = row.Porosity,
                Ds = row.DiffusionCoefficient
            }))
            {
                StartDepth = StartDepth,
                EndDepth = EndDepth,
                MaxZones = MaxZones,
                MinZoneWidth = MinWidthZone,
                BoundaryCondition = SelectedBoundary,
                TopConcentration = TopConcNumeric,
                TopFlux = TopFluxNumeric,
                BottomConcentration = BottomConcNumeric,
                BottomFlux = BottomFluxNumeric
            };
            // The fit uses ObservedProfile as built when the profile was selected: calibrated,
            // sorted, and after any shift.
            _solutions = analyzer.Analyze(ObservedProfile);
            // AllAreas collects the areas of every zone count's solution, not only the selected
            // one.
            _model.AllAreas = _solutions.SelectMany(s => s.Areas).ToList();
            Statistics.Clear();
            foreach (var solution in _solutions)
            {
                Statistics.Add(new Statistic
                {
                    Zone = solution.Zones,
                    Sse = solution.Sse,
                    PValue = solution.PValue,
                    TopConcentration = solution.TopConcentration,
                    BottomConcentration = solution.BottomConcentration,
                    TopFlux = solution.TopFlux,
                    BottomFlux = solution.BottomFlux,
                    IntegratedPod = solution.IntegratedProduction
                });
            }
            // When Preferred returns null, for example with no solutions, the selection becomes
            // null and nothing new is drawn.
            var preferred = ProfileAnalyzer.Preferred(_solutions);
            SelectedStatistic = Statistics.FirstOrDefault(s => preferred != null && s.Zone == preferred.Zones);
        }

        private SensorChartSeries SelectedSeries()
        {
            // Matched by display name; with duplicate names the first series wins.
            return DataSeries?.FirstOrDefault(s => s.SensorName == SelectedSensor);
        }

        private IEnumerable<ProfileData> SelectedData()
        {
            return SelectedSeries()?.Profiles.FirstOrDefault(p => p.ProfileName == SelectedProfile)?.Data;
        }

        private void ClearResults()
        {
            _solutions = new List<ZoneSolution>();
            Statistics.Clear();
            SimulatedProfile = new List<MeasureData>();
            PositiveAreas = new List<AreaData>();
            NegativeAreas = new List<AreaData>();
            // The field is cleared directly, because the setter would find no solution and return
            // early. The notification still updates bindings and the command states.
            _selectedStatistic = null;
            OnPropertyChanged(() => SelectedStatistic);
        }

        private void Export()
        {
            _model.ExportStatistics(SimulatedProfile, ObservedProfile, SelectedStatistic, Statistics);
        }

        /// <summary>
        /// Stores the analysis settings, the Ds/θ rows and the observed profile with the selected
        /// profile.
        /// </summary>
        private void Save()
        {
            var profile = SelectedSeries()?.Profiles.FirstOrDefault(p => p.ProfileName == SelectedProfile);
            if (profile == null)
                return;
            // The model's DataSeries is narrowed to one series holding only this profile before
            // SaveSolution runs. Refresh then reloads the full data.
            var series = new SensorChartSeries { Sensor = SelectedSeries().Sensor };
            series.Profiles.Add(profile);
            _model.DataSeries = new ObservableCollection<SensorChartSeries> { series };
            _model.SaveSolution(profile.Id, 0, DsThetaTableData.Count, null);
            // Refresh also rebuilds the sensor and profile selection from the reloaded data.
            Refresh(profile.Id);
        }

        /// <summary>
        /// The Ds/θ table editor, made when the view first shows it; it edits the model's rows.
        /// </summary>
        public DsAndThetaViewModel DsAndTheta
        {
            get
            {
                // Created once and handed the table collection current at that moment. If
                // DsThetaTableData is later replaced, this editor keeps the old collection.
                return _dsAndTheta ?? (_dsAndTheta = new DsAndThetaViewModel(_appInfrastructure) { TableData = DsThetaTableData });
            }
        }
    }
}
