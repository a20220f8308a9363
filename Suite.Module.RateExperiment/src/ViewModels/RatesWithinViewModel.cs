/*
 * Drives the within-chamber rate view: the selections and column checkboxes live in an
 * IRatesWithinModel, and this class turns the model's measurements into chart data and a table.
 * UpdateChart first rebuilds the table. It then fills Points with the sampled curve and AreaData
 * with one rate segment per measurement matching the selected sensor and chamber, and raises
 * UpdateChartChanged. Changing the sensor or chamber reruns the whole chart, while the column
 * checkboxes only rebuild the table. Refresh reloads the model's measurements from the chambers
 * and their settings, and Export hands the model's measurements to the export dialog.
 */
using Suite.Utilities.ViewModel;
using System;
using System.Data;
using System.Reflection;
using System.Windows.Input;
using log4net;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Infrastructure;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.ViewModels;
using Suite.Module.ExperimentSettings.Models;
using Suite.Module.Export.Models;
using Suite.Module.Export.Views;
using Suite.Module.RateExperiment.Models;
using Suite.Module.RateExperiment.Services;
using Telerik.Windows.Data;

namespace Suite.Module.RateExperiment.ViewModels
{
    using System.Collections.Generic;
    using System.Linq;

    public class RatesWithinViewModel : ViewModelBase
    {
        /// <summary>
        /// Chart series: the sampled curve points, and the start/end and slope segments of each
        /// within-rate measurement; UpdateChart clears both and refills them in place.
        /// </summary>
        private RadObservableCollection<Point> _points;
        private RadObservableCollection<AreaViewModel> _areaData;

        private readonly IAppInfrastructure _appInfrastructure;
        private readonly IRatesWithinModel _model;

        private DataTable _chamberMeasurements;
        private bool _canExport;
        private IList<MeasurementData> _measurements;
        private readonly IRateExperimentService _service;
        public RadObservableCollection<Point> Points
        {
            get { return _points; }
            set
            {
                _points = value;
                OnPropertyChanged(() => Points);
            }
        }

        public RadObservableCollection<AreaViewModel> AreaData
        {
            get { return _areaData; }
            set
            {
                _areaData = value;
                OnPropertyChanged(() => AreaData);
            }
        }

       
        public DataTable ChamberMeasurements
        {
            get { return _chamberMeasurements; }
            set
            {
                _chamberMeasurements = value;
                OnPropertyChanged(() => ChamberMeasurements);
            }
        }

        public IEnumerable<ISensor> Sensors
        {
            // The concentration sensors are offered, whose measurements the model keeps, as the
            // rates-between view does; the query is re-run on each read, so the list follows the
            // device manager's current sensors.
            get { return _appInfrastructure.DeviceManager.ExperimentSensors.Where(s => s.Unit == SensorUnit.umolL); }
        }

        /// <summary>
        /// Setting the sensor or chamber stores it in the model and at once rebuilds the chart and
        /// table; neither setter raises a property change here.
        /// </summary>
        public ISensor SelectedSensor
        {
            get { return _model.SelectedSensor; }
            set
            {
                _model.SelectedSensor = value;
                UpdateChart();
            }
        }

        public decimal SelectedChamberNr
        {
            get { return _model.SelectedChamberNr; }
            set
            {
                _model.SelectedChamberNr = value;
                UpdateChart();
            }
        }

        /// <summary>
        /// Each column checkbox notifies the view, then regenerates the table through UpdateData;
        /// the chart is left as it is.
        /// </summary>
        public bool IsRateChecked
        {
            get { return _model.IsRateChecked; }
            set
            {
                _model.IsRateChecked = value;
                OnPropertyChanged(() => IsRateChecked);
                UpdateData();
            }
        }

        public bool IsSlopeChecked
        {
            get { return _model.IsSlopeChecked; }
            set
            {
                _model.IsSlopeChecked = value;
                OnPropertyChanged(() => IsSlopeChecked);
                UpdateData();
            }
        }

        public bool IsConfidenceChecked
        {
            get { return _model.IsConfidenceChecked; }
            set
            {
                _model.IsConfidenceChecked = value;
                OnPropertyChanged(() => IsConfidenceChecked);
                UpdateData();
            }
        }

        public bool IsAvgConcChecked
        {
            get { return _model.IsAvgConcChecked; }
            set
            {
                _model.IsAvgConcChecked = value;
                OnPropertyChanged(() => IsAvgConcChecked);
                UpdateData();
            }
        }

        public bool IsStartChecked
        {
            get { return _model.IsStartChecked; }
            set
            {
                _model.IsStartChecked = value;
                OnPropertyChanged(() => IsStartChecked);
                UpdateData();
            }
        }

        public bool IsEndChecked
        {
            get { return _model.IsEndChecked; }
            set
            {
                _model.IsEndChecked = value;
                OnPropertyChanged(() => IsEndChecked);
                UpdateData();
            }
        }

        /// <summary>
        /// Reading or writing sets CanExport to whether the list is non-null, so each read of this
        /// property also raises a CanExport change.
        /// </summary>
        public IList<MeasurementData> Measurements
        {
            get
            {
                CanExport = _measurements != null;
                return _measurements;
            }
            private set
            {
                _measurements = value;
                CanExport = value != null;
            }
        }

        public event EventHandler UpdateChartChanged;
        public event EventHandler UpdateSelectedRow;


        public ICommand ExportCommand { get; set; }

        public RatesWithinViewModel(IAppInfrastructure appInfrastructure, IRateExperimentService service, IRatesWithinModel model)
        {
            _appInfrastructure = appInfrastructure;
            _model = model;
            _service = service;
            // The collections must exist before SelectedSensor is set below, because that setter
            // calls UpdateChart, which clears both.
            AreaData = new RadObservableCollection<AreaViewModel>();
            Points = new RadObservableCollection<Point>();
            ExportCommand = new RelayCommand(param => Export());
            CanExport = false;
            // The first sensor from the filtered list becomes the default; with no matching
            // sensor, the selection stays as the model holds it.
            if (Sensors != null && Sensors.Any())
            {
                SelectedSensor = Sensors.FirstOrDefault();
            }
        }
        public bool CanExport
        {
            get { return _canExport; }
            set
            {
                _canExport = value;
                OnPropertyChanged(() => CanExport);
            }
        }

        void Export()
        {
            // Exports the model's full measurement list, not only the rows of the selected sensor
            // and chamber shown in the chart.
            ExportHelper.ShowExportDialog(new MeasurementWithinExportModel(new SimpleExportItemSource<MeasurementData>(_model.AppInfrastructure, _model.Measurements), _service, _appInfrastructure));
        }

        public void Refresh(IList<ChamberViewModel> chambers, List<ChamberSettings> chamberConfigurations)
        {
            // With no chamber chosen yet (0), the first chamber is picked; its setter already
            // redraws with the old measurements, and the UpdateChart below redraws again after the
            // reload.
            if (SelectedChamberNr == 0 && chambers.Count > 0)
            {
                SelectedChamberNr = chambers[0].ChamberNumber;
            }
            _model.RefreshMeasurements(chambers, chamberConfigurations);
            UpdateChart();
        }

        private void UpdateData()
        {
            // The table is rebuilt from the model on each call, then UpdateSelectedRow is raised
            // so listeners can react to the new table.
            ChamberMeasurements = _model.GetData(false);
            if (null != UpdateSelectedRow)
                UpdateSelectedRow(this, null);
        }

        public void UpdateChart()
        {
            UpdateData();
            AreaData.Clear();
            Points.Clear();
            // Assigning Measurements also updates CanExport, so export turns off when the model
            // has no measurements.
            Measurements = _model.Measurements;
            if (_model.Measurements != null)
            {
                foreach (var measurement in _model.Measurements)
                {
                    // The sensor test uses == on the ISensor interface type, which compares
                    // references, so a measurement must carry the very sensor object held as
                    // SelectedSensor.
                    if (measurement.Sensor == SelectedSensor && measurement.ChamberNumber == SelectedChamberNr)
                    {
                        //fill the points list
                        foreach (var chartObject in measurement.Points)
                        {
                            // Samples without ValueY2 are skipped: for three samples with ValueY2
                            // of 1.2, 1.4 and null, only two points are added, each plotting
                            // Category as the time.
                            if (chartObject.ValueY2.HasValue) Points.Add(new Point { Time = chartObject.Category, Y = chartObject.ValueY2.Value});
                        }
                        // One area per matching measurement, carrying its start and end, its
                        // slope-line endpoints and its within rate.
                        var area = new AreaViewModel
                        {
                            Start = measurement.Start,
                            End = measurement.End,
                            Rate = measurement.RateWithin,
                            SlopeStart = measurement.SlopeStart,
                            SlopeEnd = measurement.SlopeEnd,
                        };
                        AreaData.Add(area);//Now area has both slope-line values & coordinates. 
                    }
                }
                // Raised only when the model has measurements; with none, the series are cleared
                // but listeners are not told.
                if (null != UpdateChartChanged)
                    UpdateChartChanged(this, null);

            }
        }


        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    }
}
