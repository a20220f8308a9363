/*
 * Collects sensor readings on a timer into a buffer that the chart side drains, and keeps the
 * experiment's comment list in step with a service. Start gathers the sensors of every experiment
 * DAQ device, clears the buffer and starts a timer. The timer handler turns each sensor that has
 * data into a ChartObject entry. GetLastSensorsData hands over and empties that buffer. Start, the
 * timer handler and the drain share one lock object, because the timer fires on a pool thread.
 * LoadComments refills Comments and raises CommentsChanged, and it runs again whenever a
 * MsgCommentsChanged message arrives.
 */
using log4net;
using Suite.Device.Interfaces;
using Suite.Foundation;
using Suite.Foundation.Converters;
using Suite.Infrastructure;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.Messages;
using Suite.Module.Common.Models;
using Suite.Module.LiveData.Services;
using Suite.ServiceAgent;
using Suite.Utilities;
using Suite.Utilities.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Timers;
using Comment = Suite.Module.Common.Models.Comment;

namespace Suite.Module.LiveData.Models
{
    public class LiveDataModel : ILiveDataModel
    {
        #region Private Members

        /// <summary>
        /// Used as a period in seconds, not a rate: Start multiplies it by 1000 to get the timer
        /// interval in milliseconds, and it is also passed to each sensor's GetLastValue.
        /// </summary>
        private double _frequency;
        private readonly IAppInfrastructure _appInfrastructure;
        private readonly ILiveDataService _service;
        /// <summary>
        /// Samples not yet handed out; the timer handler adds to it and GetLastSensorsData empties
        /// it, both under dataAccess.
        /// </summary>
        private IList<ChartObject> _sensorsData;
        private Timer _dataCollectTimer;
        /// <summary>
        /// Time the last collection pass finished; a sensor is sampled only once the clock has
        /// moved past it. It starts at DateTime.MinValue, so the first pass takes every sensor that
        /// has data.
        /// </summary>
        private DateTime _lastDataCollected;
        /// <summary>
        /// Default period of one second, giving a timer interval of 1 × 1000 = 1000 ms; also the
        /// first argument of every GetLastValue call.
        /// </summary>
        private const Double MaxPeriod = 1;

        #endregion

        #region Public Members

        public IEnumerable<ISensor> Sensors { get; set; }

        public double Frequency
        {
            get { return _frequency; }
            set { _frequency = value; }
        }

        public IList<Comment> Comments { get; set; }

        public event EventHandler CreateSeriesChanged;

        public event EventHandler CommentsChanged;

        #endregion

        #region Construction

        public LiveDataModel(IAppInfrastructure appInfrastructure, ILiveDataService service)
        {
            Log.Info("LiveData module initializing.");

            // Get the parameters passed from container.
            _appInfrastructure = appInfrastructure;
            _service = service;
            this.Frequency = MaxPeriod;
            _sensorsData = new List<ChartObject>();
            this.Comments = new List<Comment>();
            // Every MsgCommentsChanged message sent through the messenger reloads the comment
            // list.
            _appInfrastructure.Messenger.Register<MsgCommentsChanged>(this, e => LoadComments());
        }
        #endregion
        /// <summary>
        /// Guards Sensors and _sensorsData between callers and the timer's Elapsed handler, which
        /// runs on a thread-pool thread.
        /// </summary>
        private object dataAccess = new object();
        #region Public Methods

        public void Start()
        {
            try
            {
                lock (dataAccess)
                {
                    // Flattens the sensors of all experiment DAQ devices into one list; ToList
                    // fixes the set so that later passes do not query the devices again.
                    Sensors = _appInfrastructure.DeviceManager.ExperimentDaqDevices.SelectMany(appDAQDevice => appDAQDevice.Sensors).ToList();
                    _sensorsData.Clear();

                    // Frequency is read only here, so a new value takes effect on the next Start;
                    // the timer repeats by default until Disconnect stops it.
                    this._dataCollectTimer = new Timer { Interval = Frequency * 1000 };
                    this._dataCollectTimer.Elapsed += OnDataCollectDataCollectTimer;
                    this._dataCollectTimer.Start();
                    if (CreateSeriesChanged != null)
                    {
                        // Listeners receive null event args.
                        CreateSeriesChanged(this, null);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warn("Failed to start livedata module", ex);
            }
        }

        public void Disconnect()
        {
            this._dataCollectTimer.Elapsed -= OnDataCollectDataCollectTimer;
            this._dataCollectTimer.Stop();
            // Unread samples are dropped, and with Sensors null CheckSensorsCalibrated reports
            // false until the next Start.
            _sensorsData.Clear();
            Sensors = null;
        }

        private void OnDataCollectDataCollectTimer(object sender, EventArgs e)
        {
            try
            {
                lock (dataAccess)
                {
                    // A last value of zero from every sensor is taken to mean no sensors are set
                    // up yet, so the device list is read again. All is true on an empty list, so
                    // with no sensors the list is re-read on every tick.
                    if (Sensors.All(s => Math.Abs(s.GetLastValue(MaxPeriod, Frequency)) == 0))
                    {
                        // если нет определенных датчиков - определим
                       Sensors = _appInfrastructure.DeviceManager.ExperimentDaqDevices.SelectMany(appDAQDevice => appDAQDevice.Sensors).ToList();
                    }

                    foreach (var sensor in Sensors)
                    {
                        // Each sample is stamped with its own clock reading, which becomes the
                        // chart category.
                        var time = SteadyClock.Now;
                        // Only sensors reporting data are sampled, and only once the clock is past
                        // the end of the previous pass.
                        if (sensor.IsDataAvailable && time > _lastDataCollected)
                        {
                            double valueY = sensor.GetLastValue(MaxPeriod, Frequency);
                            double? valueY2 = null;
                            // если калибровка линейная - сразу пересчитаем. в противном случае - калибровку проведем при обработке графика
                            if (sensor.CalibrationType != Suite.Foundation.CalibrationType.Piecewise)
                            {
                                if (sensor.IsCalibrated)
                                {
                                    // The calibrated value goes to ValueY2 while ValueY keeps the
                                    // raw reading; an uncalibrated sensor leaves ValueY2 null.
                                    valueY2 = _appInfrastructure.CalibrationsHelper.GetCalibratedValue(sensor, valueY);
                                }
                            }
                            else
                            {
                                // Piecewise sensors carry the raw reading in both ValueY and
                                // ValueY2.
                                valueY2 = valueY;
                            }

                            var sensorData = new ChartObject
                            {
                                Sensor = sensor,
                                Category = time,
                                ValueY = valueY,
                                ValueY2 = valueY2
                            };
                           
                            _sensorsData.Add(sensorData);
                        }
                       
                    }

                    // Set after the loop, so the next tick samples only once the clock has
                    // advanced past this pass.
                    _lastDataCollected = SteadyClock.Now;
                }
                
             }
            catch (Exception ex)
            {
                // Any exception ends this tick after logging; samples already added stay in the
                // buffer and the timer keeps firing.
                Log.Warn("Failed to collect sensors data", ex);
            }
        }

        public IList<ChartObject> GetLastSensorsData()
        {
            try
            {
                lock (dataAccess)
                {
                    // Copy-and-clear under the lock drains the buffer: each sample is returned
                    // once, and the next call sees only samples collected since. An empty buffer
                    // yields an empty list.
                    var result = new List<ChartObject>(_sensorsData);
                    _sensorsData.Clear();
                    return result;
                }
                
            }
            catch (Exception ex)
            {
                Log.Warn("Failed to get last sensors data", ex);
            }
            // Reached only after a logged exception, so callers can get null as well as an empty
            // list.
            return null;
        }

        public bool CheckSensorsCalibrated()
        {
            try
            {
                // Returns false when Sensors is null (before Start or after Disconnect), empty, or
                // has no calibrated sensor; true as soon as one sensor is calibrated.
                if (Sensors!=null)
                {
                    if (Sensors.Any(sensor => sensor.IsCalibrated))
                        return true;
                }
            }
            catch (Exception ex)
            {
                Log.Warn("Failed to check is sensors calibrated", ex);
            }
            return false;
        }

        public void LoadComments()
        {
            try
            {
                // Cleared first, so if the service call fails the list is left empty or partly
                // filled and CommentsChanged is not raised.
                Comments.Clear();

                var comments = _service.GetComments(_appInfrastructure.ExperimentSettings.ExperimentId);
                if (comments != null)
                {
                    foreach (var comment in comments)
                    {
                        // Each service comment becomes a display Comment: its time goes through
                        // UnixTimeConverter.FromDBTime, and its enum value is replaced by the
                        // enum's description text.
                        var commentInfo = new Comment
                        {
                            Time = UnixTimeConverter.FromDBTime(comment.TimeUpdated),
                            Text = comment.Text,
                            CommentType = EnumHelper<Suite.Infrastructure.Enums.CommentType>.GetEnumDescription(comment.CommentType)
                        };
                        Comments.Add(commentInfo);
                    }
                }

                // Raised even when the service returned null, so listeners still see the cleared
                // list.
                if (CommentsChanged != null)
                {
                    CommentsChanged(this, null);
                }
            }
            catch (Exception e)
            {
                Log.Warn("Failed to load comments", e);
            }
        }

        #endregion

        #region Private Methods

        private IList<ChartObject> AllData { get; set; }

        #endregion

        /// <summary>
        /// One logger for the class, named after the declaring type.
        /// </summary>
        private static readonly 
            ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
