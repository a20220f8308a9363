/*
 * Runs one chamber's rate measurement: it samples the selected sensor on a timer, keeps the
 * samples in memory, saves them through the service, and fits a slope over a chosen time window.
 * While logging, each tick of the collection timer builds one sample and sends it to three places:
 * the live chart series, a ring buffer, and a pending list. The save timer empties the ring buffer
 * to storage every 5000 ms, and GetLastSensorsData empties the pending list into the current
 * measurement. These three paths share one lock. StartLogging and StopLogging open and close a
 * stored measurement record. Load and StopLogging merge all stored measurements of the chamber
 * into one span, which Calculate then uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Infrastructure;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.Messages;
using Suite.Module.Export.Views;
using Suite.Module.ExperimentSettings.Models;
using static Suite.Module.RateExperiment.Events.EventHandlers;
using Suite.Module.RateExperiment.Services;
using Suite.Module.RateExperiment.ViewModels;
using Suite.Utilities;

namespace Suite.Module.RateExperiment.Models
{
    /// <summary>
    /// One chamber's sensor logging, storage and slope calculation. Its Chamber settings must be
    /// assigned before most members are used.
    /// </summary>
    public class ChamberModel : IChamberModel
    {
        /// <summary>
        /// Slot count of the ring buffer and the capacity given to the chart. SaveData also uses it
        /// as the largest batch it sends in one call.
        /// </summary>
        private const int MAX_BUFFER_LENGTH = 100000;
        /// <summary>
        /// Number of filled slots in the ring buffer. It rises by one per sample and stops at the
        /// buffer length.
        /// </summary>
        private int _bufferSize;
        /// <summary>
        /// Next slot to write in the ring buffer. It wraps to 0 after the last slot.
        /// </summary>
        private int _bufferWritePos;
        private IList<ISensor> _sensorList;
        /// <summary>
        /// Per-sensor count of started measurements, in the same order as _sensorList. It supplies
        /// each new measurement's MeasurementNumber.
        /// </summary>
        private int[] _sensors;
        private readonly IAppInfrastructure _appInfrastructure;
        private readonly IRateExperimentService _service;
        private readonly RateExperimentConfiguration _configuration;
        private readonly DispatcherTimer _dataCollectTimer;
        private readonly DispatcherTimer _saveDataTimer;
        private ChartObject[] _buffer = new ChartObject[MAX_BUFFER_LENGTH];
        private IList<ChartObject> _sensorsData;
        /// <summary>
        /// First ring-buffer slot not yet saved. SaveData sets it to the write position after each
        /// flush.
        /// </summary>
        private int _lastSavedIndex;
        private bool _isMeasuring;
        /// <summary>
        /// Averaging period passed to the sensor for every reading, including the temperature
        /// reading.
        /// </summary>
        private const double MAX_AVERAGE_PERIOD = 0.1;
        /// <summary>
        /// True until the first StartLogging call, which records FirstMeasurementStartDate once.
        /// </summary>
        private bool _isFirstMeasurement;
        /// <summary>
        /// Lock shared by sample collection, saving and GetLastSensorsData, so a sample is never
        /// added while the buffer or pending list is being read.
        /// </summary>
        private readonly object _dataAccess = new object();
        private bool _useActualMeasurement;
        private MeasurementData _measurement;

        public ChamberModel(IAppInfrastructure appInfrastructure, IRateExperimentService service)
        {
            Frequency = 1;
            _appInfrastructure = appInfrastructure;
            _service = service;
            ChamberList = new List<ChamberViewModel>();
            ChamberSettingsList = new List<ChamberSettings>();
            _configuration = (RateExperimentConfiguration)_appInfrastructure.ExperimentConfiguration;
            Sensor = _configuration.SelectedSensor;
            Measurements = new List<MeasurementData>();
            Chart = new ChartViewModel(appInfrastructure, MAX_BUFFER_LENGTH);
            _sensorsData = new List<ChartObject>();

            var now = SteadyClock.Now;
            Calculation = new Models.Calculation();
            CalculateStart = now;
            CalculateEnd = now;
            ActualMeasurementStartDate = now;
            _isFirstMeasurement = true;

            // Timers exist only in a started experiment. In other modes they stay null, and every
            // later use is null-checked, so a loaded chamber never samples.
            if (_appInfrastructure.AppMode == AppMode.Started)
            {
                // The first tick comes after 1 ms. Each tick then resets the interval from
                // Frequency.
                _dataCollectTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(1.0) };
                _dataCollectTimer.Tick += OnDataCollectTimer;
                _saveDataTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(5000.0) };
                _saveDataTimer.Tick += OnSaveDataTimer;
            }
            _sensorList = _appInfrastructure.DeviceManager.ExperimentSensors.ToList();
            // One counter per experiment sensor, starting at 0.
            _sensors = new int[_sensorList.Count];
        }

        public ChartViewModel Chart { get; set; }
        public IList<MeasurementData> Measurements { get; set; }
        public ChamberSettings Chamber { get; set; }
        public IList<ChamberSettings> ChamberSettingsList { get; set; }
        public bool IsExportSeperate { get; set; }
        public double ChamberVolume => Chamber.VolumeConverted;

        /// <summary>
        /// True only when the selected sensor is calibrated and is not already logging in any
        /// chamber. SensorsMeasuring is keyed by sensor and shared through the configuration.
        /// </summary>
        public bool CanMeasure
        {
            get
            {
                if (_configuration.SelectedSensor != null)
                {
                    if (!_configuration.SelectedSensor.IsCalibrated)
                    {
                        return false;
                    }
                    if (!_configuration.SensorsMeasuring.ContainsKey(_configuration.SelectedSensor))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool IsCalibrated
        {
            get
            {
                if (_configuration.SelectedSensor != null && _configuration.SelectedSensor.IsCalibrated)
                {
                    return true;
                }
                return false;
            }
        }

        public decimal ChamberNumber
        {
            get
            {
                return Chamber.Number;
            }
            set
            {
                Chamber.Number = value;
            }
        }

        /// <summary>
        /// With no name set, the name falls back to the number: chamber 3 shows as "Chamber 3".
        /// </summary>
        public string ChamberName
        {
            get
            {
                return string.IsNullOrEmpty(Chamber.Name) ? "Chamber " + ChamberNumber.ToString() : Chamber.Name;
            }
            set
            {
                Chamber.Name = value;
            }
        }

        public bool UseActualMeasurement
        {
            get
            {
                return _useActualMeasurement;
            }
            set
            {
                _useActualMeasurement = value;
                // Switches the calculation start between the most recent logging start and the
                // start recorded at the first logging.
                CalculateStart = _useActualMeasurement ? ActualMeasurementStartDate : FirstMeasurementStartDate;
            }
        }

        /// <summary>
        /// Stops and detaches both timers before releasing the buffers and the chart. After this,
        /// StartLogging and Calculate return without doing anything because Chart is null.
        /// </summary>
        public void Disconnect()
        {
            if (_dataCollectTimer != null)
            {
                _dataCollectTimer.Tick -= OnDataCollectTimer;
                _dataCollectTimer.Stop();
            }
            if (_saveDataTimer != null)
            {
                _saveDataTimer.Tick -= OnSaveDataTimer;
                _saveDataTimer.Stop();
            }
            _buffer = null;
            Chart.Disconnect();
            Chart = null;
            Measurements = null;
            ChamberList = null;
            Sensor = null;
            _sensorList = null;
            _sensors = null;
            _sensorsData = null;
        }

        public void AddComment(DateTime time, string comment)
        {
            _appInfrastructure.Messenger.Send(new MsgAddComment(time, comment, CommentType.Rate, -1));
        }

        /// <summary>
        /// Only in a loaded experiment: merges the points of every stored measurement into one
        /// Measurement. That Measurement runs from the first measurement's Start to the last one's
        /// End.
        /// </summary>
        public void Load()
        {
            if (_appInfrastructure.AppMode == AppMode.Loaded)
            {
                Measurements = _service.Load(Chamber, _appInfrastructure.DeviceManager.ExperimentSensors, _appInfrastructure.CalibrationsHelper);
                Measurement = new MeasurementData();
                if (Measurements != null)
                {
                    if (Measurements.Count > 0)
                    {
                        CalculateStart = Measurement.Start = Measurements[0].Start;
                        CalculateEnd = Measurement.End = Measurements[Measurements.Count - 1].End;

                        foreach (var measurement in Measurements)
                        {
                            Measurement.Points.AddRange(measurement.Points);
                        }
                        // Passes true so the chart's existing calculation window is kept rather
                        // than reset to the data's full range.
                        Calculate(true);
                    }
                }
                CreateSeries();
            }
        }

        /// <summary>
        /// Does nothing without a chart or a selected sensor.
        /// </summary>
        public void StartLogging()
        {
            Sensor = _configuration.SelectedSensor;
            if (Chart != null && Sensor != null)
            {
                MeasureStart = SteadyClock.Now;
                string message = $"Started logging: Chamber {Chamber.Number}, {Sensor.Name}";
                _appInfrastructure.Messenger.Send(new MsgAddComment(MeasureStart, message, CommentType.Rate, -1));
                // Registering the sensor here makes CanMeasure false for it in every chamber until
                // StopLogging removes it.
                _configuration.SensorsMeasuring.Add(Sensor, ChamberNumber);
                _configuration.LastChamberMeasured = ChamberNumber;

                Chart.Data.Sensor = Sensor;

                // Only in actual-measurement mode does the calculation window restart at this
                // logging.
                if (UseActualMeasurement)
                {
                    CalculateStart = SteadyClock.Now;
                }
                ActualMeasurementStartDate = SteadyClock.Now;
                if (_isFirstMeasurement)
                {
                    // Records CalculateStart as it stands at the first logging.
                    // UseActualMeasurement returns to this value when switched off.
                    FirstMeasurementStartDate = CalculateStart;
                    _isFirstMeasurement = false;
                }

                Measurement = new MeasurementData
                {
                    Chamber = Chamber,
                    Sensor = Sensor,
                    Start = MeasureStart
                };

                // Counts by sensor name. For example, the second logging with the same sensor gets
                // MeasurementNumber 2.
                for (int i = 0; i < _sensorList.Count; i++)
                {
                    if (_sensorList[i].Name == Sensor.Name)
                    {
                        _sensors[i]++;
                        Measurement.MeasurementNumber = _sensors[i];
                    }
                }

                // The measurement record is saved before the timers start, because the saved
                // samples refer to it.
                _service.SaveMeasurement(Measurement);
                // Redraws the chart from the earlier measurements of this sensor so that new
                // samples continue after them.
                if (Measurements.Count > 0)
                {
                    Chart.Clear();

                    foreach (var measurement in Measurements)
                    {
                        if (measurement.Sensor == Sensor)
                        {
                            Chart.AddPoints(measurement.Points);
                        }
                    }
                }

                _saveDataTimer?.Start();
                if (_dataCollectTimer != null)
                {
                    // Resets to 1 ms so the first sample comes at once, whatever interval the last
                    // run left.
                    _dataCollectTimer.Interval = TimeSpan.FromMilliseconds(1.0);
                    _dataCollectTimer.Start();
                }
                IsMeasuring = true;
                CreateSeries();
            }
        }

        /// <summary>
        /// Opens a new numbered measurement record with the same MeasureStart and redraws earlier
        /// data, without touching the timers or the logging state.
        /// </summary>
        public void Refresh()
        {
            Measurement = new MeasurementData
            {
                Chamber = Chamber,
                Sensor = Sensor,
                Start = MeasureStart
            };

            for (int i = 0; i < _sensorList.Count; i++)
            {
                if (_sensorList[i].Name == Sensor.Name)
                {
                    _sensors[i]++;
                    Measurement.MeasurementNumber = _sensors[i];
                }
            }

            _service.SaveMeasurement(Measurement);
            if (Measurements.Count > 0)
            {
                Chart.Clear();

                foreach (var measurement in Measurements)
                {
                    if (measurement.Sensor == Sensor)
                    {
                        Chart.AddPoints(measurement.Points);
                    }
                }
            }
        }

        /// <summary>
        /// Stops sampling first, then flushes the unsaved part of the ring buffer before the end
        /// time is written. This keeps every collected sample in the stored measurement.
        /// </summary>
        public void StopLogging()
        {
            _dataCollectTimer?.Stop();

            if (_saveDataTimer != null)
            {
                _saveDataTimer.Stop();
                SaveData();
            }
            if (Chart != null)
            {
                MeasureEnd = SteadyClock.Now;
                Measurement.End = MeasureEnd;
                _service.UpdateMeasurement(Measurement);

                string message = $"Stopped logging: Chamber {Chamber.Number}, {Sensor.Name}";
                _appInfrastructure.Messenger.Send(new MsgAddComment(SteadyClock.Now, message, CommentType.Rate, -1));
                IsMeasuring = false;
                _configuration.SensorsMeasuring.Remove(Sensor);

                // Reloads all stored measurements and merges them into one Measurement, as Load
                // does. The comparison charts then read complete data.
                Measurements = _service.Load(Chamber, _appInfrastructure.DeviceManager.ExperimentSensors, _appInfrastructure.CalibrationsHelper);
                if (Measurements != null && Measurements.Count > 0)
                {
                    Measurement = new MeasurementData();
                    CalculateStart = Measurement.Start = Measurements[0].Start;
                    CalculateEnd = Measurement.End = Measurements[Measurements.Count - 1].End;
                    foreach (var measurement in Measurements)
                    {
                        Measurement.Points.AddRange(measurement.Points);
                    }
                }
                _sensorsData.Clear();
                // RateExperiment listens to this event and refreshes its comparison charts.
                ChamberMeasured?.Invoke(this, null);
            }
        }

        public void CreateSeries()
        {
            Chart.CreateSeries(Sensor);
        }

        public void CreateItem()
        {
            var subExperimentId = _service.CreateItem(_appInfrastructure.ExperimentSettings.ExperimentId, Chamber);
            _appInfrastructure.Messenger.Send(new MsgSubExperimentIdChanged { NewSubExperimentId = subExperimentId });
        }

        /// <summary>
        /// With isManualCalculate false, the window is first reset to the first and last dates in
        /// the chart data. With true, the chart's current CalculationStart and CalculationEnd are
        /// kept.
        /// </summary>
        public void Calculate(bool isManualCalculate)
        {
            if (Chart != null)
            {
                if (!isManualCalculate)
                {
                    FixStartEndTimes();
                }

                Calculation.Points.Clear();
                if (Measurements.Count > 0)
                {
                    foreach (var measurement in Measurements)
                    {
                        // Measurements are matched to the current sensor by reference.
                        if (measurement.Sensor == Sensor)
                        {
                            Calculation.Points.AddRange(measurement.Points.Where(p => p.Category >= Chart.CalculationStart && p.Category <= Chart.CalculationEnd).ToList());
                        }
                    }
                }
                // Adds the in-progress measurement's points within the window, on top of the
                // stored measurements.
                if (Measurement.Sensor == Sensor)
                {
                    Calculation.Points.AddRange(Measurement.Points.Where(p => p.Category >= Chart.CalculationStart && p.Category <= Chart.CalculationEnd).ToList());
                }
                Calculation.DoCalculations(Chamber.VolumeConverted);

                // A line needs at least two points.
                if (Calculation.Points.Count > 1)
                {
                    var startPoint = new ChartObject
                    {
                        Category = Calculation.Points[0].Category,
                        ValueY = Cyveto.Science.Science.CalculateSlopePoint(0, Calculation.Slope, Calculation.Intercept)
                    };
                    startPoint.ValueY2 = startPoint.ValueY;
                    var endPoint = new ChartObject
                    {
                        Category = Calculation.Points[Calculation.Points.Count - 1].Category
                    };
                    // The fitted line is evaluated in seconds from the first point. If the first
                    // and last points are 90000 ms apart, x = 90 and the end value is the line's
                    // value at 90.
                    var x = endPoint.Category.Subtract(startPoint.Category).TotalMilliseconds / 1000.0;
                    endPoint.ValueY = Cyveto.Science.Science.CalculateSlopePoint(x, Calculation.Slope, Calculation.Intercept);
                    endPoint.ValueY2 = endPoint.ValueY;
                    Chart.SlopeLine.AddData2(startPoint);
                    Chart.SlopeLine.AddData2(endPoint);
                    // When the slope series is full, its oldest two entries are dropped before the
                    // new pair is appended.
                    if (Chart.SlopeLine.ChartData.Count >= Chart.SlopeLine.Capacity)
                    {
                        Chart.SlopeLine.ChartData.RemoveRange(0, 2);
                    }
                    Chart.SlopeLine.ChartData.Append(startPoint.Category, startPoint.ValueY.Value);
                    Chart.SlopeLine.ChartData.Append(endPoint.Category, endPoint.ValueY.Value);
                }

                CalculationChanged?.Invoke(this, null);
            }
        }

        /// <summary>
        /// Switches the chart data and the slope line together between raw and calibrated values.
        /// </summary>
        public void ShowCalibratedData(bool calibrated)
        {
            if (Chart?.Data != null)
            {
                Chart.Data.ShowCalibratedPoints = calibrated;
            }
            if (Chart?.SlopeLine != null)
            {
                Chart.SlopeLine.ShowCalibratedPoints = calibrated;
            }
        }

        private void OnSaveDataTimer(object sender, EventArgs e)
        {
            SaveData();
        }

        /// <summary>
        /// Copies the unsaved slots of the ring buffer, from _lastSavedIndex up to the write
        /// position, and sends them in batches of at most MAX_BUFFER_LENGTH. When the two positions
        /// are equal, nothing is sent.
        /// </summary>
        private void SaveData()
        {
            lock (_dataAccess)
            {
                IList <ChartObject> list = new List<ChartObject>();
                // Write position behind the saved index means the writer wrapped. For example,
                // saved 99998 and write 2 gives slots 99998, 99999, 0 and 1.
                if (_bufferWritePos < _lastSavedIndex)
                {
                    bool exitLoop = false;
                    int index = _lastSavedIndex;
                    while (!exitLoop)
                    {
                        if (index >= MAX_BUFFER_LENGTH)
                        {
                            index = 0;
                        }
                        if (index == _bufferWritePos)
                        {
                            exitLoop = true;
                        }
                        else
                        {
                            list.Add(_buffer[index]);
                            if (list.Count >= MAX_BUFFER_LENGTH)
                            {
                                // SaveDataItems clears the list, so the loop continues with an
                                // empty batch.
                                SaveDataItems(list);
                            }
                        }
                        index++;
                    }
                }
                else
                {
                    for (var i = _lastSavedIndex; i < _bufferWritePos; i++)
                    {
                        list.Add(_buffer[i]);
                        if (list.Count >= MAX_BUFFER_LENGTH)
                        {
                            SaveDataItems(list);
                        }
                    }
                }
                _lastSavedIndex = _bufferWritePos;

                // Sends the final batch. The call is made even when the batch is empty.
                SaveDataItems(list);
            }
        }
        
        /// <summary>
        /// Stores the items under the current Measurement and clears the list, so the caller can
        /// reuse it for the next batch.
        /// </summary>
        private void SaveDataItems(IList<ChartObject> dataItems)
        {
            _service.SaveMeasurementData(Measurement, dataItems);
            dataItems.Clear();
        }

        private void OnDataCollectTimer(object sender, EventArgs e)
        {
            // Interval in ms from Frequency in seconds: a Frequency of 1 gives a sample every 1000
            // ms.
            _dataCollectTimer.Interval = TimeSpan.FromMilliseconds(Frequency * 1000);
            lock (_dataAccess)
            {
                // A tick with no sensor data available adds nothing. The timer keeps running.
                if (Chart.Data != null && Sensor.IsDataAvailable)
                {
                    var now = SteadyClock.Now;
                    var value = Sensor.GetLastValue(MAX_AVERAGE_PERIOD, Frequency); // Create average from Max available average period, as we might neither need nor want to filter data in the plot
                    double? calibratedValue = null;
                    // The calibrated value stays null for an uncalibrated sensor.
                    if (Sensor.IsCalibrated)
                    {
                        calibratedValue = _appInfrastructure.CalibrationsHelper.GetCalibratedValue(Sensor, value);
                    }
                    var tempValue = CollectTemperatureData();
                    var chartObject = new ChartObject
                    {
                        Sensor = Sensor,
                        Category = now,
                        ValueY = value,
                        ValueY2 = calibratedValue,
                        ValueY3 = tempValue
                    };
                    Chart.Data.AddData2(chartObject);
                    AddItemToBuffer(chartObject);
                    _sensorsData.Add(chartObject);
                }
            }
        }

        /// <summary>
        /// Reads the first temperature sensor among the experiment sensors. It returns null when
        /// there is none.
        /// </summary>
        private double? CollectTemperatureData()
        {
            foreach (var sensor in _appInfrastructure.DeviceManager.ExperimentSensors)
            {
                if (sensor.Type == SensorType.Temperature)
                {
                    return sensor.GetLastValue(MAX_AVERAGE_PERIOD, Frequency);
                }
            }
            return null;
        }

        /// <summary>
        /// Hands out the samples collected since the last call, moves them into the current
        /// Measurement's points for Calculate, and empties the pending list.
        /// </summary>
        public IList<ChartObject> GetLastSensorsData()
        {
            lock (_dataAccess)
            {
                var sensorsData = new List<ChartObject>(_sensorsData);
                Measurement.Points.AddRange(sensorsData);
                _sensorsData.Clear();
                return sensorsData;
            }
        }

        /// <summary>
        /// Reloads and merges the stored measurements, as Load does. With none stored, it returns
        /// the current Measurement's points, or null when no Measurement exists yet.
        /// </summary>
        public IList<ChartObject> GetLoadedPoints()
        {
            Measurements = _service.Load(Chamber, _appInfrastructure.DeviceManager.ExperimentSensors, _appInfrastructure.CalibrationsHelper);
            if (Measurements != null)
            {
                if (Measurements.Count > 0)
                {
                    Measurement = new MeasurementData();
                    CalculateStart = Measurement.Start = Measurements[0].Start;
                    CalculateEnd = Measurement.End = Measurements[Measurements.Count - 1].End;

                    foreach (var measurement in Measurements)
                    {
                        Measurement.Points.AddRange(measurement.Points);
                    }
                }
            }
            return Measurement?.Points;
        }

        public event ChamberMeasuredEventHandler ChamberMeasured;
        public event EventHandler CalculationChanged;
        public IList<ChamberViewModel> ChamberList { get; set; }

        public void Export()
        {
            ExportHelper.ShowExportDialog(new ExportModel(_service, ChamberSettingsList, _appInfrastructure));
        }

        /// <summary>
        /// Each end of the window changes only when the chart data has a date for it.
        /// </summary>
        private void FixStartEndTimes()
        {
            if (Chart?.Data != null)
            {
                var startDate = Chart.Data.FirstDate;
                var endDate = Chart.Data.LastDate;
                if (startDate != null)
                {
                    CalculateStart = (DateTime) startDate;
                    Chart.CalculationStart = CalculateStart;
                }
                if (endDate != null)
                {
                    CalculateEnd = (DateTime) endDate;
                    Chart.CalculationEnd = CalculateEnd;
                }
            }
        }

        /// <summary>
        /// Writes at the current slot and advances with wrap-around. From 99999 the position goes
        /// to 100000 % 100000 = 0, overwriting the oldest slot.
        /// </summary>
        private void AddItemToBuffer(ChartObject chartObject)
        {
            _buffer[_bufferWritePos] = chartObject;
            _bufferWritePos++;
            _bufferWritePos %= _buffer.Length;
            _bufferSize = _bufferSize < _buffer.Length ? ++_bufferSize : _buffer.Length;
        }
        
        #region Getters/Setters

        public bool IsMeasuring
        {
            get
            {
                return _isMeasuring;
            }
            // The state message is sent only on an actual change.
            set
            {
                if (value != IsMeasuring)
                {
                    _isMeasuring = value;
                    _appInfrastructure.Messenger.Send(new MsgMeasuringStateChanged(_isMeasuring));
                }
            }
        }

        private DateTime FirstMeasurementStartDate { get; set; }
        private DateTime ActualMeasurementStartDate { get; set; }
        public DateTime CalculateStart { get; set; }
        public DateTime CalculateEnd { get; set; }
        public DateTime MeasureStart { get; set; }
        public DateTime MeasureEnd { get; set; }
        public Models.Calculation Calculation { get; set; }
        public ISensor Sensor { get; set; }
        public double Frequency { get; set; }

        private MeasurementData Measurement
        {
            get
            {
                return _measurement;
            }
            set
            {
                _measurement = value;
            }
        }
        #endregion
    }
}
