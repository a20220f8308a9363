/*
 * Runs a sensor data logger. Once sensors are chosen, it samples each one on a timer and puts
 * every reading into two buffers. The logger service stores one buffer, and GetLastSensorsData
 * drains the other. Start, Pause and Stop move a recording between new, running and paused states,
 * wake or sleep the experiment's acquisition devices, and post comments and state messages through
 * the app messenger. The lock _dataAccess serializes the collect timer, the 5-second save timer,
 * buffer reads and gap insertion, because System.Timers callbacks run on pool threads. Stored runs
 * can also be read back for charting, export and metrics.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Timers;
using Suite.Device;
using Suite.Device.Enums;
using Suite.Device.Firesting;
using Suite.Device.Interfaces;
using Suite.Device.BriteZa.BriteZaDevice;
using Suite.Foundation;
using log4net.Appender;
using Suite.Foundation.Converters;
using Suite.Infrastructure;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.Messages;
using Suite.Module.DataLogger.Services;
using Suite.Module.Export.Views;
using Suite.Utilities;
using Telerik.Windows.Controls;
using System.Windows;


namespace Suite.Module.DataLogger.Models
{
    public class DataLoggerModel : IDataLoggerModel
    {
        private double _frequency;
        private Timer _dataCollectTimer;
        /// <summary>
        /// Exists only when the app mode is Started at construction time. Each 5000 ms tick flushes
        /// _persistentSensorsData to the service.
        /// </summary>
        private readonly Timer _saveDataTimer;
        /// <summary>
        /// Readings not yet taken by GetLastSensorsData. That call empties it, and so does
        /// StartRecording.
        /// </summary>
        private readonly IList<ChartObject> _sensorsData;
        /// <summary>
        /// Readings not yet saved. SaveDataItems empties it after each save.
        /// </summary>
        private readonly IList<ChartObject> _persistentSensorsData;
        private readonly IAppInfrastructure _appInfrastructure;
        private readonly IDataLoggerService _service;
        private System.Diagnostics.Stopwatch _stopWatch;
        /// <summary>
        /// Serves as the initial sample period in seconds and as the first argument to GetLastValue
        /// on every sample.
        /// </summary>
        private const double MAX_AVERAGE_PERIOD = 1.0; //interval mazimum 
        private readonly object _dataAccess = new object();
        /// <summary>
        /// Counts loggers created by this instance and numbers their names.
        /// </summary>
        private int _loggerExperimentNumber;
        private bool _isMeasuring;

        public DataLoggerModel(IAppInfrastructure appInfrastructure, IDataLoggerService service, 
            bool registerMessages = true)
        {
            Log.Info("DataLogger module initializing");
            _appInfrastructure = appInfrastructure;
            _service = service;
            _sensorsData = new List<ChartObject>();
            _persistentSensorsData = new List<ChartObject>();

            IsNewRecorder = true;
            IsRecording = false;
            IsMeasuring = false;
            // The setter broadcasts MsgChangeSamplingFrequency, but this model's own handler is
            // registered only further down, so this first value does not reach it.
            Frequency = MAX_AVERAGE_PERIOD;

            if (_appInfrastructure.AppMode == AppMode.Started)
            {
                _saveDataTimer = new Timer { Interval = 5000 };
                _saveDataTimer.Elapsed += OnSaveDataTimer;
            }

            _appInfrastructure.CloseExperiment += AppInfrastructureOnCloseExperiment;
            // Passing false skips only the delete-request handler. The sampling-frequency handler
            // below is registered in every case.
            if (registerMessages)
            {
                _appInfrastructure.Messenger.Register<MsgRequestProjectItemDelete>(this, OnRequestLoggerPorjectDelete);
            }
            _appInfrastructure.Messenger.Register<MsgChangeSamplingFrequency>(this, OnRequestSamplingFrquencyChange);
        }

        public bool IsMeasuring
        {
            get
            {
                return _isMeasuring;
            }
            set
            {
                // MsgMeasuringStateChanged is sent only on an actual change, so setting the same
                // value again sends nothing.
                if (value != IsMeasuring)
                {
                    _isMeasuring = value;
                    _appInfrastructure.Messenger.Send(new MsgMeasuringStateChanged(_isMeasuring));
                }
            }
        }



        /// <summary>
        /// Only the exact types FirestingDeviceV2 and BriteZaMmm are matched, not subclasses. On a
        /// BriteZaMmm only the first sensor of type Any receives the rate, and every sensor on it
        /// must be a SwBriteZaMmmSensor or the cast throws.
        /// </summary>
        private void OnRequestSamplingFrquencyChange(MsgChangeSamplingFrequency message)
        {
            // Devices of other exact types are left at their current rate.
            foreach (AppDaqDevice daq in _appInfrastructure.DeviceManager.ExperimentDaqDevices)
            {
                if (daq.Device.GetType() == typeof(FirestingDeviceV2))
                {
                    ((FirestingDeviceV2)daq.Device).ChangeSampling(message.Frequency);
                }
                else if (daq.Device.GetType() == typeof(BriteZaMmm))
                {
                    if (((BriteZaMmm)daq.Device).Sensors.Any(s => ((SwBriteZaMmmSensor)s).BriteZaCommonSensorType == BriteZaCommonSettingSensorType.optode))
                    {
                        ((SwBriteZaMmmSensor)((BriteZaMmm)daq.Device).Sensors.First(s => ((SwBriteZaMmmSensor)s).BriteZaCommonSensorType == BriteZaCommonSettingSensorType.optode)).ChangeSampling(message.Frequency);
                    }
                }
            }
        }

        private void OnRequestLoggerPorjectDelete(
            MsgRequestProjectItemDelete message)
        {
            if (message.ProjectItemType == ExperimentType.Logger)
            {
                // Refuses deletion only when the item has the current logger's name and
                // measurement is running. Any other logger item, or this one after Stop, may be
                // deleted.
                var answer = !(LoggerExperimentName == message.ProjectItemName && IsMeasuring);
                _appInfrastructure.Messenger.Send(new MsgRespondProjectItemDelete
                {
                    CanDeleteProjectItem = answer,
                    ExperimentId = message.ExperimentId,
                    ProjectItemId = message.ProjectItemId,
                    ProjectItemType = message.ProjectItemType,
                    ProjectItemName = message.ProjectItemName
                });
            }
        }

        private void OnDataCollectDataCollectTimer(object sender, EventArgs e)
        {
            // The first tick comes 1 ms after StartRecording. From then on, the period is reset on
            // every tick from Frequency, e.g. 0.5 gives 500 ms. A changed Frequency therefore
            // takes effect from the next tick.
            _dataCollectTimer.Interval = Frequency * 1000;

            lock (_dataAccess)
            {
                try
                {
                    foreach (ISensor sensor in Sensors)
                    {
                        if (sensor.IsDataAvailable)
                        {
                            var dt = SteadyClock.Now;
                            var rawValueY = sensor.GetLastValue(MAX_AVERAGE_PERIOD, Frequency);
                            // Stays NaN when the sensor needs a calibration but is not calibrated,
                            // so the point still carries its raw value.
                            double? valueY2 = double.NaN;
                            // If the calibration type is None, use the raw signal. Otherwise, obtain the calibrated signal
                            if (sensor.CalibrationType == CalibrationType.None)
                                valueY2 = rawValueY;
                            else if (sensor.IsCalibrated)
                                valueY2 = _appInfrastructure.CalibrationsHelper.GetCalibratedValue(sensor, rawValueY);

                            // Round both results to four decimals
                            try
                            {
                                rawValueY = Math.Round(rawValueY, 4);
                            }
                            catch (Exception)
                            {
                            }

                            try
                            {
                                // A null calibrated value is left null, and Math.Round returns NaN
                                // unchanged.
                                if (valueY2.HasValue)
                                    valueY2 = Math.Round(valueY2.Value, 4);
                            }
                            catch (Exception)
                            {
                            }

                            var chartObject = new ChartObject
                            {
                                Sensor = sensor,
                                Category = dt,
                                ValueY = rawValueY,
                                ValueY2 = valueY2
                            };
                            // CalibrationId keeps its default when no calibration is selected.
                            var sensorCalibration = _appInfrastructure.CalibrationsHelper.GetSelectedCalibration(sensor);
                            if (sensorCalibration != null)
                                chartObject.CalibrationId = (int)sensorCalibration.Id;

                            // The same object goes to both buffers: one is saved to the service,
                            // the other is read by GetLastSensorsData.
                            AddItemToBuffer(chartObject);
                            _sensorsData.Add(chartObject);
                        }
                    }
                }
                catch (ArgumentOutOfRangeException ex)
                {
                    // The catch ends the whole pass, so sensors after the one that threw get no
                    // point on this tick.
                    Log.Warn("DataLoggerModel, OnDataCollectDataCollectTimer() - ", ex);
                }
            }
        }

        private void AddItemToBuffer(ChartObject chartObject)
        {
            _persistentSensorsData.Add(chartObject);
        }

        private void OnSaveDataTimer(object sender, EventArgs e)
        {
            try
            {
                // If SaveData throws, the list is not cleared, so those points stay buffered and
                // are saved again on a later tick.
                ProcessSaveData();
            }
            catch (Exception ex)
            {
                Log.Warn("DataLoggerModel, OnSaveDataTimer() - ", ex);
            }
        }

        private void ProcessSaveData()
        {
            // Holding the lock across save and clear stops the collect timer from adding points
            // between SaveData and Clear, where they would be cleared unsaved.
            lock (_dataAccess)
            {
                _stopWatch = new System.Diagnostics.Stopwatch();
                _stopWatch.Restart();
                _stopWatch.Start();

                SaveDataItems(_persistentSensorsData);
            }
            _stopWatch.Stop();
        }

        private void SaveDataItems(IList<ChartObject> dataItems)
        {
            // Holds a Z-axis motor's position, or 0 when there is none. With several Z motors, the
            // last one in the list wins.
            long amountOfCictures = 0;
            foreach (var motor in _appInfrastructure.DeviceManager.MotorsHelper.Motors)
                if (motor.Axis == MotorAxis.Z)
                    amountOfCictures = motor.Position;

            _stopWatch.Restart(); 
            _service.SaveData(LoggerId, dataItems, amountOfCictures);
            // This clears the passed list itself, which is _persistentSensorsData.
            dataItems.Clear();
        }

        public IList<ChartObject> GetLastSensorsData()
        {
            lock (_dataAccess)
            {
                // Returns a snapshot and empties the buffer, so each point is handed out once: a
                // call gets only points collected since the previous call.
                var copyList = new List<ChartObject>(_sensorsData);
                _sensorsData.Clear();
                return copyList;
            }
        }

        public void Start()
        {
            // Device wakeup runs on a background thread. The caller blocks 1500 ms and then
            // carries on without joining that thread, so wakeup may still be running when
            // recording begins.
            var thread = new System.Threading.Thread(() =>
            {
                System.Threading.Thread.CurrentThread.IsBackground = true;
                WakeupLogger();
            });
            thread.Start();
            System.Threading.Thread.Sleep(1500);
            // A new recorder first requests the sensor selection and starts in StartRecording.
            // Otherwise the paused logger resumes with the same LoggerId.
            if (IsNewRecorder)
            {
                // Registered before the request is sent, so a reply delivered during Send is still
                // caught.
                _appInfrastructure.Messenger.Register<MsgSensorsSelected>(this, StartRecording);
                _appInfrastructure.Messenger.Send(new MsgRequestSensorsSelected());
            }
            else
            {
                // Null when no recording has started in this instance; then only the flags, the
                // event and the comment change.
                if (_dataCollectTimer != null)
                {
                    _dataCollectTimer.Interval = Frequency * 1000;
                    _dataCollectTimer.Start();
                }
                IsRecording = true;
                if (StatusChanged != null)
                    StatusChanged(this, null);
                _appInfrastructure.Messenger.Send(new MsgAddComment(SteadyClock.Now, "Resumed logging", CommentType.Logger, -1));
            }
        }

        private void StartRecording(MsgSensorsSelected msgSensors)
        {
            lock (_dataAccess)
            {
                // Unregistering first means one reply is handled per Start. After the alert
                // branch, selecting sensors again needs a new Start.
                _appInfrastructure.Messenger.Unregister<MsgSensorsSelected>(this);
                if (msgSensors.Sensors != null && msgSensors.Sensors.Count > 0)
                {
                    Sensors = msgSensors.Sensors;
                    _sensorsData.Clear();
                    IsRecording = true;
                    IsNewRecorder = false;
                    CanExport = false;
                    IsMeasuring = true;
                    // CreateItem must run after Sensors is set, because it registers those sensors
                    // under the new logger record.
                    LoggerId = CreateItem();
                    _stopWatch = new System.Diagnostics.Stopwatch();
                    // A 1 ms first interval makes the first sample almost immediate, and each tick
                    // then sets the real period.
                    _dataCollectTimer = new Timer { Interval = 1 };
                    _dataCollectTimer.Elapsed += OnDataCollectDataCollectTimer;

                    _dataCollectTimer.Start();
                    _saveDataTimer.Start();

                    if (CreateSeriesChanged != null)
                        CreateSeriesChanged(this, null);
                    if (StatusChanged != null)
                        StatusChanged(this, null);

                    AddSensorComment(Sensors);

                    _appInfrastructure.Messenger.Send(new MsgAddComment(SteadyClock.Now, "Started logging", CommentType.Logger, -1));
                }
                else
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = "Sensors are not selected.",
                        Header = "Sensors selection",
                        Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive),                        
                    });
            }
        }

        public void Stop()
        {
            if (_dataCollectTimer != null)
                _dataCollectTimer.Stop();
            if (_saveDataTimer != null)
                _saveDataTimer.Stop();
            // Saves the points buffered since the last save tick. It runs after both timers are
            // stopped, so the save timer's next tick does not follow it.
            ProcessSaveData();
            // With IsNewRecorder true again, the next Start creates a new logger item instead of
            // resuming.
            IsNewRecorder = true;
            IsRecording = false;
            CanExport = true;
            IsMeasuring = false;

            _appInfrastructure.Messenger.Send(new MsgAddComment(SteadyClock.Now, "Stopped logging", CommentType.Logger, -1));

            if (StatusChanged != null)
                StatusChanged(this, null);

            SleepLogger();
        }

        public void Pause()
        {
            if (_dataCollectTimer != null)
                _dataCollectTimer.Stop();

            // Null-valued points for every sensor mark the pause as a gap. The save timer keeps
            // running, so these points and earlier ones are still flushed.
            AddEmptyPoint();

            // IsNewRecorder stays false, so the next Start resumes this logger rather than
            // creating one.
            IsRecording = false;

            if (StatusChanged != null)
                StatusChanged(this, null);
            _appInfrastructure.Messenger.Send(new MsgAddComment(SteadyClock.Now, "Paused logging", CommentType.Logger, -1));

            SleepLogger();
        }

        public IEnumerable<ISensor> Sensors { get; private set; }

        public event EventHandler CreateSeriesChanged;
        public event EventHandler StatusChanged;
        public bool IsNewRecorder { get; set; }
        private long LoggerId { get; set; }
        public bool IsRecording { get; set; }

        /// <summary>
        /// Used as the sample period in seconds, since the collect timer interval is Frequency ×
        /// 1000 ms. Every set broadcasts MsgChangeSamplingFrequency, which this model also handles
        /// to reconfigure devices.
        /// </summary>
        public double Frequency
        {
            get { return _frequency; }
            set
            {
                _frequency = value;
                _appInfrastructure.Messenger.Send(new MsgChangeSamplingFrequency(_frequency));
            }
        }

        public bool CanExport { get; set; }
        public string LoggerExperimentName { get; set; }

        public void AddSensorComment(IEnumerable<ISensor> sensors)
        {
            foreach (var sensor in sensors)
            {
                // Only voltage-type BriteZa sensors get a settings comment.
                if (sensor.GetType() == typeof(SwBriteZaMmmSensor) && ((SwBriteZaMmmSensor)sensor).BriteZaCommonSensorType == BriteZaCommonSettingSensorType.analogin)
                {

                    var briteZaSensor = (SwBriteZaMmmSensor)sensor;
                    var preamp = (int)briteZaSensor.PreAmp;
                    var prea = "None";
                    // Values below 1 print as None. Others use the enum member's Description,
                    // giving e.g. "S1: PreAmp: <description>, Polarisation: <value>" for a sensor
                    // named S1.
                    if (preamp >= 1)
                    {
                        prea = GetEnumDescription<BritezaPreAmpRange>(preamp);
                    }
                    var comment = string.Format("{0}: PreAmp: {1}, Polarisation: {2}", briteZaSensor.Name, prea, briteZaSensor.Polarisation);
                    _appInfrastructure.Messenger.Send(new MsgAddComment(SteadyClock.Now, comment, CommentType.Logger, -1));
                }
            }
        }


        public static string GetEnumDescription<T>(int value)
        {
            // The int is boxed and then unboxed as T, which succeeds only when T is an enum with
            // an int underlying type. Any other T raises InvalidCastException.
            return GetEnumDescription((Enum)(object)(T)(object)value);
        }

        public static string GetEnumDescription(Enum value)
        {
            // The field is found by the member's name, so value must be one defined member. An
            // undefined number or a flags combination has no such field.
            var attributes =
            (DescriptionAttribute[])
            value.GetType().GetField(value.ToString()).
            GetCustomAttributes(typeof(DescriptionAttribute), false);

            // With no DescriptionAttribute, the member name is returned.
            return (attributes != null && attributes.Any()) ? attributes.First().Description : value.ToString();
        }
            
        public void SleepLogger()
        {
            
            // Mirrors WakeupLogger: a Firesting device sleeps as a whole, and a BriteZa device
            // sleeps only through its first optode sensor.
            foreach (AppDaqDevice daq in _appInfrastructure.DeviceManager.ExperimentDaqDevices)
            {
                if (daq.Device.GetType() == typeof(FirestingDeviceV2))
                {
                    ((FirestingDeviceV2)daq.Device).Sleep();
                }
                else if (daq.Device.GetType() == typeof(BriteZaMmm))
                {
                    if (((BriteZaMmm)daq.Device).Sensors.Any(s => ((SwBriteZaMmmSensor)s).BriteZaCommonSensorType == BriteZaCommonSettingSensorType.optode))
                    {
                        ISensor item = ((BriteZaMmm)daq.Device).Sensors.First(s => ((SwBriteZaMmmSensor)s).BriteZaCommonSensorType == BriteZaCommonSettingSensorType.optode);
                        if (item != null)
                        {
                            ((SwBriteZaMmmSensor)item).Sleep();
                        }
                    }
                }
            }
        }

        public void WakeupLogger()
        {
            foreach (AppDaqDevice daq in _appInfrastructure.DeviceManager.ExperimentDaqDevices)
            {
                if (daq.Device.GetType() == typeof(FirestingDeviceV2))
                {
                    Log.Info("Waking up Logger on: " + daq.Device.DeviceDescription);
                    ((FirestingDeviceV2)daq.Device).Wakeup(Frequency);
                }
                else if (daq.Device.GetType() == typeof(BriteZaMmm))
                {
                    Log.Info("Waking up Logger on: sn: " + daq.Device.SerialNumber);
                    if (((BriteZaMmm)daq.Device).Sensors.Any(s => ((SwBriteZaMmmSensor)s).BriteZaCommonSensorType == BriteZaCommonSettingSensorType.optode))
                    {
                        ((SwBriteZaMmmSensor)((BriteZaMmm)daq.Device).Sensors.First(s => ((SwBriteZaMmmSensor)s).BriteZaCommonSensorType == BriteZaCommonSettingSensorType.optode)).Wakeup(Frequency);
                    }
                }
            }
        }

        private void AddEmptyPoint()
        {
            lock (_dataAccess)
            {
                foreach (ISensor sensor in Sensors)
                {
                    var chartObject = new ChartObject
                    {
                        Sensor = sensor,
                        Category = SteadyClock.Now,
                        ValueY = null,
                        ValueY2 = null
                    };
                    AddItemToBuffer(chartObject);
                    _sensorsData.Add(chartObject);
                }
            }
        }

        /// <summary>
        /// Numbering is per model instance, e.g. the second recording is named "Logger 2".
        /// OnRequestLoggerPorjectDelete compares LoggerExperimentName against delete requests.
        /// </summary>
        private long CreateItem()
        {
            _loggerExperimentNumber += 1;
            LoggerExperimentName = "Logger " + _loggerExperimentNumber;
            LoggerId = _service.CreateLogger(_loggerExperimentNumber, _appInfrastructure.ExperimentSettings.ExperimentId);
            _service.CreateLoggerSensors(LoggerId, Sensors);

            _appInfrastructure.Messenger.Send(new MsgProjectItemAdded
            {
                ExperimentId = _appInfrastructure.ExperimentSettings.ExperimentId
            });
            // Broadcasts the new logger id as the sub-experiment id.
            _appInfrastructure.Messenger.Send(new MsgSubExperimentIdChanged { NewSubExperimentId = LoggerId });

            return LoggerId;
        }

        public List<ChartObject> Load(long loggerId, long sensorId, DateTime startTime, long windowLength, long lower, ref IDisposable dbResource)
        {
            List<ChartObject> chartObjects = new List<ChartObject>();
            // The reader is handed out through dbResource so the caller disposes it. The returned
            // list is fully read before return.
            var result = _service.LoadAllLoggerDataReader(loggerId, sensorId, startTime, windowLength, lower);
            dbResource = result;

            ISensor currentSensor = null;

            // Looks for the live sensor with this id across all experiment devices. If none
            // matches, every returned point has a null Sensor.
            foreach (AppDaqDevice daqDevice in _appInfrastructure.DeviceManager.ExperimentDaqDevices)
            {
                foreach (ISensor sensor in daqDevice.Sensors)
                {
                    if (sensor.Id == sensorId)
                    {
                        currentSensor = sensor;
                        break;
                    }
                }
                if (currentSensor != null)
                    break;
            }

            while (result.Read())
            {
                // Column 0 is the row id, 1 the database time, 2 the raw value and 3 the
                // calibrated value. Database nulls stay null, which keeps pause gaps intact.
                var id = result.GetInt64(0);
                var category = result.GetInt64(1);
                double? valueY = null;
                if (!result.IsDBNull(2))
                    valueY = result.GetDouble(2);
                double? valueY2 = null;
                if (!result.IsDBNull(3))
                    valueY2 = result.GetDouble(3);
                chartObjects.Add(new ChartObject
                {
                    Id = (int)id,
                    Sensor = currentSensor,
                    Category = UnixTimeConverter.FromDBTime(category),
                    ValueY = valueY,
                    ValueY2 = valueY2
                });
            }
            return chartObjects;
        }

        /// <summary>
        /// Sets only the id and sensors of a stored run, with no timers or devices, so Export and
        /// Load can work on it.
        /// </summary>
        public void InitOnLoad(long loggerId, IEnumerable<ISensor> sensors)
        {
            LoggerId = loggerId;
            Sensors = sensors;
        }

        public void Export()
        {
            ExportHelper.ShowExportDialog(new ExportModel(LoggerId, _service, _appInfrastructure));
        }

        public void Disconnect()
        {
            // Stops the timers without the final save that Stop performs, so buffered points are
            // not written here.
            if (_dataCollectTimer != null)
                _dataCollectTimer.Stop();
            if (_saveDataTimer != null)
                _saveDataTimer.Stop();
        }

        public void AddComment(DateTime time, string comment)
        {
            _appInfrastructure.Messenger.Send(new MsgAddComment(time, comment, CommentType.Logger, -1));
        }

        private void AppInfrastructureOnCloseExperiment(object sender, EventArgs eventArgs)
        {
            // Unsubscribes first, so this runs once per model. Stop runs in every app mode except
            // Loaded.
            _appInfrastructure.CloseExperiment -= AppInfrastructureOnCloseExperiment;
            if (_appInfrastructure.AppMode != AppMode.Loaded)
                Stop();
        }

        public long GetAmountOfLoggerData(long loggerId)
        {
            return _service.GetAmountOfLoggerData(loggerId);
        }

        public IList<Suite.ServiceAgent.Sensor> GetLoggerSensors(long loggerId)
        {
            return _service.GetLoggerSensors(loggerId);
        }

        public Tuple<DateTime, DateTime> GetBinaryDataAmount()
        {
            return _service.GetBinaryDataAmount();
        }

        public SessionMetrics MeasureSession(long loggerId)
        {
            return _service.MeasureSession(loggerId);
        }

        /// <summary>
        /// A single log4net logger named after this class.
        /// </summary>
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger
           (System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
