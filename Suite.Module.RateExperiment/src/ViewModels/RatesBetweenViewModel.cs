/*
 * Presents between-measurement rate results for one chosen sensor and chamber. Each bound option
 * writes through to the IRatesBetweenModel and then rebuilds the results table with UpdateData,
 * the chart with UpdateChart, or both. UpdateChart itself starts with UpdateData, then refills
 * Points and AreaData from the model's measurement list, keeping only entries for the selected
 * sensor and chamber. It ends by raising UpdateChartChanged for the view, and Refresh hands new
 * chamber data to the model before rebuilding the chart.
 */
namespace Suite.Module.RateExperiment.ViewModels
{
    using System;
    using Suite.Utilities.ViewModel;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Linq;
    using System.Reflection;
    using Suite.Infrastructure;
    using Suite.Infrastructure.Interfaces;
    using Suite.Infrastructure.ViewModels;
    using Suite.Module.ExperimentSettings.Models;
    using Suite.Module.RateExperiment.Models;
    using System.Windows.Input;
    using Suite.Module.RateExperiment.Services;
    using log4net;

    using Telerik.Windows.Data;
    using Suite.Device.Interfaces;
    using Suite.Device.Enums;
    using Suite.Module.Export.Models;
    using Suite.Module.Export.Views;

    public class RatesBetweenViewModel : ViewModelBase
    {
        private RadObservableCollection<Suite.Module.RateExperiment.Models.Point> _points;
        private RadObservableCollection<AreaViewModel> _areaData;
        private readonly IRatesBetweenModel _model;
        private DataTable _chamberMeasurements;
        private readonly IAppInfrastructure _appInfrastructure;
        private readonly IRateExperimentService _service;
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public event EventHandler UpdateChartChanged;

        /// <summary>
        /// Raised after ChamberMeasurements has been replaced, with null event arguments.
        /// </summary>
        public event EventHandler UpdateSelectedRow;
        public ICommand ExportCommand { get; set; }

        public RadObservableCollection<Suite.Module.RateExperiment.Models.Point> Points
        {
            get
            {
                return _points;
            }

            set
            {
                _points = value;
                OnPropertyChanged(() => Points);
            }
        }

        public RadObservableCollection<AreaViewModel> AreaData
        {
            get
            {
                return _areaData;
            }

            set
            {
                _areaData = value;
                OnPropertyChanged(() => AreaData);
            }
        }
        public DataTable ChamberMeasurements
        {
            get
            {
                return _chamberMeasurements;
            }

            set
            {
                _chamberMeasurements = value;
                OnPropertyChanged(() => ChamberMeasurements);
            }
        }

        /// <summary>
        /// Only sensors measuring in umolL are offered; the query is run again on each read.
        /// </summary>
        public IEnumerable<ISensor> Sensors
        {
            get
            {
                return _appInfrastructure.DeviceManager.ExperimentSensors.Where(s => s.Unit == SensorUnit.umolL);
            }
        }

        public ISensor SelectedSensor
        {
            get
            {
                return _model.SelectedSensor;
            }

            // UpdateChart starts with UpdateData, so the table is rebuilt twice on a sensor
            // change; no change notification is raised for SelectedSensor itself.
            set
            {
                _model.SelectedSensor = value;
                UpdateChart();
                UpdateData();
            }
        }

        /// <summary>
        /// Zero stands for no chamber chosen, in which case Refresh picks the first chamber.
        /// </summary>
        public decimal SelectedChamberNr
        {
            get
            {
                return _model.SelectedChamberNr;
            }

            set
            {
                _model.SelectedChamberNr = value;
                UpdateChart();
            }
        }

        /// <summary>
        /// This and the following column options only rebuild the table through GetData; the chart
        /// is left as it is.
        /// </summary>
        public bool IsRateChecked
        {
            get
            {
                return _model.IsRateChecked;
            }

            set
            {
                _model.IsRateChecked = value;
                OnPropertyChanged(() => IsRateChecked);
                UpdateData();
            }
        }

        public bool IsSlopeChecked
        {
            get
            {
                return _model.IsSlopeChecked;
            }

            set
            {
                _model.IsSlopeChecked = value;
                OnPropertyChanged(() => IsSlopeChecked);
                UpdateData();
            }
        }

        public bool IsConfidenceChecked
        {
            get
            {
                return _model.IsConfidenceChecked;
            }

            set
            {
                _model.IsConfidenceChecked = value;
                OnPropertyChanged(() => IsConfidenceChecked);
                UpdateData();
            }
        }

        public bool IsMidtimeConcChecked
        {
            get
            {
                return _model.IsMidtimeChecked;
            }

            set
            {
                _model.IsMidtimeChecked = value;
                OnPropertyChanged(() => IsMidtimeConcChecked);
                UpdateData();
            }
        }

        public bool IsStartChecked
        {
            get
            {
                return _model.IsStartChecked;
            }

            set
            {
                _model.IsStartChecked = value;
                OnPropertyChanged(() => IsStartChecked);
                UpdateData();
            }
        }

        public bool IsEndChecked
        {
            get
            {
                return _model.IsEndChecked;
            }

            set
            {
                _model.IsEndChecked = value;
                OnPropertyChanged(() => IsEndChecked);
                UpdateData();
            }
        }

        public int BeforeAfterSamples
        {
            get
            {
                return _model.BeforeAfterSamples;
            }

            // Measurements are recomputed in the model first, so that the chart and the table
            // built after it use the new sample count.
            set
            {
                _model.BeforeAfterSamples = value;
                _model.UpdateMeasurements();

                UpdateChart();
                ChamberMeasurements = _model.GetData(false);
                OnPropertyChanged(() => BeforeAfterSamples);
            }
        }

        public IList<Suite.Module.RateExperiment.Models.MeasurementBetweenData> Measurements { get; set; }

        /// <summary>
        /// AreaData and Points must exist before SelectedSensor is set, because its setter runs
        /// UpdateChart, which clears both collections.
        /// </summary>
        public RatesBetweenViewModel(IAppInfrastructure appInfrastructure, IRateExperimentService service, IRatesBetweenModel model)
        {
            _appInfrastructure = appInfrastructure;
            _model = model;
            _service = service;
            AreaData = new RadObservableCollection<AreaViewModel>();
            Points = new RadObservableCollection<Suite.Module.RateExperiment.Models.Point>();

            ExportCommand = new RelayCommand(
                param => Export());

            if (Sensors != null)
            {
                // With no matching sensor this assigns null, and UpdateChart then keeps only
                // measurements whose Sensor is null.
                SelectedSensor = Sensors.FirstOrDefault();
            }
        }

        public IList<ChamberViewModel> Chambers { get; set; }

        /// <summary>
        /// Passes the chamber configurations along with the chambers; otherwise this works the same
        /// as the other overload.
        /// </summary>
        public void Refresh(IList<ChamberViewModel> chambers, List<ChamberSettings> chamberConfigurations)
        {
            if (chambers != null)
            {
                Chambers = chambers;
                // Assigning the chamber already runs UpdateChart against the old measurements; the
                // UpdateChart after RefreshMeasurements shows the new ones.
                if (SelectedChamberNr == 0 && chambers.Count > 0)
                {
                    SelectedChamberNr = chambers[0].ChamberNumber;
                }

                _model.RefreshMeasurements(chambers, chamberConfigurations);

                UpdateChart();
            }
        }

        public void Refresh(IList<ChamberViewModel> chambers)
        {
            if (chambers != null)
            {
                Chambers = chambers;
                if (SelectedChamberNr == 0 && chambers.Count > 0)
                {
                    SelectedChamberNr = chambers[0].ChamberNumber;
                }

                _model.RefreshMeasurements(chambers);

                UpdateChart();
            }
        }

        /// <summary>
        /// Exports the model's full measurement list, not just the entries for the selected sensor
        /// and chamber.
        /// </summary>
        private void Export()
        {
            ExportHelper.ShowExportDialog(new MeasurementBetweenExportModel(new SimpleExportItemSource<MeasurementBetweenData>(_model.AppInfrastructure, _model.MeasurementsWrapper.Measurements), _service, _appInfrastructure));
        }
        private void UpdateData()
        {
            ChamberMeasurements = _model.GetData(false);
            if (UpdateSelectedRow != null)
            {
                UpdateSelectedRow(this, null);
            }
        }
        /// <summary>
        /// Rebuilds the chart data from scratch on each call: the table is refreshed, both
        /// collections are cleared, and Measurements is reloaded with every measurement from the
        /// model.
        /// </summary>
        public void UpdateChart()
        {
            UpdateData();

            AreaData.Clear();
            Points.Clear();

            Measurements = _model.GetAllMeasurements();

            // Without a measurement list the collections stay empty and UpdateChartChanged is not
            // raised.
            if (_model.MeasurementsWrapper != null && _model.MeasurementsWrapper.Measurements != null)
            {

                foreach (MeasurementBetweenData measurement in _model.MeasurementsWrapper.Measurements)
                {
                    // Sensors are compared with == on the ISensor interface type, which is
                    // reference identity, so the same sensor object must be shared; chamber
                    // numbers are compared as decimals.
                    if (measurement.Sensor == SelectedSensor && measurement.Chamber.Number == SelectedChamberNr)
                    {
                        foreach (ChartObject chartObj in measurement.Points)
                        {
                            // Points lacking ValueY2 are skipped rather than added.
                            if (chartObj.ValueY2.HasValue)
                            {
                                Points.Add(new Suite.Module.RateExperiment.Models.Point { Time = chartObj.Category, Y = chartObj.ValueY2.Value });
                            }
                        }
                        // One area per matching measurement, carrying its between window, slope
                        // window, M1/M2 values and rate.
                        AreaViewModel area = new AreaViewModel();
                        area.M1 = measurement.M1;
                        area.M2 = measurement.M2;
                        area.Start = measurement.BetweenStart;
                        area.End = measurement.BetweenEnd;
                        area.Rate = measurement.Rate;
                        area.SlopeStart = measurement.SlopeStart;
                        area.SlopeEnd = measurement.SlopeEnd;
                        AreaData.Add(area);
                    }
                }

                if (UpdateChartChanged != null)
                {
                    UpdateChartChanged(this, null);
                }
            }
        }
    }
}
