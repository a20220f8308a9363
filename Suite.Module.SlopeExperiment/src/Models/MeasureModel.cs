/*
 * Runs and evaluates one light-switch measurement of a sensor. Measure starts Run on a worker
 * thread, which samples the sensor and a light sensor for BeforeSwitch ms, raises TurnLightOff,
 * and waits for the light to fall below half its earlier level. It then samples AfterSwitch ms
 * more. Finish is posted back to the caller's context and always runs; it trims and shifts the
 * samples, resets the calculation and fits it. The raw points in SensorSignalPointsUncalibrated
 * are the source for everything else: ShowPoints derives the shown points, Caluclate fits them
 * into Calculation, and CreateLine and CreateSteadyStateLine draw from Calculation, so they must
 * run in that order. SaveResults, UpdateResults and CloneResults store Calculation through the
 * service.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Cyveto.Science;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.Messages;
using Suite.Infrastructure.Services;
using Suite.Module.Export.Views;
using Suite.Module.SlopeExperiment.Services;
using Suite.ServiceAgent;

namespace Suite.Module.SlopeExperiment.Models
{
    /// <summary>
    /// One light-switch measurement of a sensor: the sensor and the light signal are sampled
    /// before and after the light is switched off, times in milliseconds from the switch. The
    /// slope is fitted over [Start, End] and the steady state over [SteadyStateStart,
    /// SteadyStateEnd] of the points shown (calibrated or raw).
    /// </summary>
    public class MeasureModel : IMeasureModel
    {
        /// <summary>
        /// How long the light may take to go off after it was asked for, in milliseconds.
        /// </summary>
        private const int LightOffWait = 30000;

        private readonly IAppInfrastructure _appInfrastructure;
        private readonly ISlopeExperimentService _service;
        private readonly ISettingsModel _settings;
        /// <summary>
        /// Chooses whether ShowPoints calibrates the shown points. The raw points are never changed
        /// by it.
        /// </summary>
        private bool _showCalibratedData;
        /// <summary>
        /// Set by Run or LoadMeasurement. It may be null after loading if the stored light sensor
        /// is not among the experiment sensors; Calibrated then leaves the light values raw.
        /// </summary>
        private ISensor _lightSensor;

        public MeasureModel(IAppInfrastructure appInfrastructure, ISlopeExperimentService service, ISettingsModel settings)
        {
            _appInfrastructure = appInfrastructure;
            _service = service;
            _settings = settings;
            Calculation = new SlopeCalculation();
            SensorSignalPointsUncalibrated = new List<SlopeData>();
            SensorSignalPoints = new List<SlopeData>();
            LinePoints = new List<Point>();
            SteadyStatePoints = new List<Point>();
        }

        public string Name { get; set; }

        public ISensor Sensor { get; set; }

        public SlopeCalculation Calculation { get; set; }

        public bool IsMeasured { get; set; }

        public int MotorZdepth { get; set; }

        public IList<SlopeData> SensorSignalPointsUncalibrated { get; set; }

        public IList<SlopeData> SensorSignalPoints { get; set; }

        public IList<Point> LinePoints { get; set; }

        public IList<Point> SteadyStatePoints { get; set; }

        public bool ShowCalibratedData
        {
            get { return _showCalibratedData; }
            set
            {
                _showCalibratedData = value;
                // With no data only the flag is stored, and it takes effect at the next
                // ShowPoints.
                if (SensorSignalPointsUncalibrated.Count > 0)
                {
                    // The order matters: Fit reads the shown points, and the lines read the fitted
                    // Slope, Intercept and SteadyState.
                    ShowPoints();
                    Caluclate();
                    CreateLine();
                    CreateSteadyStateLine();
                }
            }
        }

        public bool IsMeasuring { get; set; }

        public int Samples => _settings.Samples;

        public event EventHandler TurnLightOff;
        public event EventHandler TurnedLightOff;
        public event EventHandler LightOffTimeout;
        public event EventHandler Measuring;
        public event EventHandler PointsChanged;
        public event EventHandler SensorLinePointsChanged;
        public event EventHandler SteadyStateLinePointsChanged;
        public event EventHandler CalculationResultsChanged;

        /// <summary>
        /// Raised after a calculation was stored, so that the overview can reload.
        /// </summary>
        public event EventHandler Saved;

        /// <summary>
        /// Starts the run on a worker thread; its events come back on the caller's
        /// synchronization context (the dispatcher when started from a view).
        /// </summary>
        public void Measure()
        {
            // A call made while a run is active is ignored. Only Finish clears IsMeasuring again.
            if (IsMeasuring)
                return;
            IsMeasuring = true;
            // Captured on the calling thread. When it is null, Post runs the events and Finish
            // directly on the worker thread.
            var context = SynchronizationContext.Current;
            Task.Run(() => Run(context));
        }

        private void Run(SynchronizationContext context)
        {
            var points = new List<SlopeData>();
            double switchTime = double.NaN;
            try
            {
                // Ordering on a bool puts true first, so a light sensor on the same DAQ as Sensor
                // is preferred over any other light sensor.
                _lightSensor = _appInfrastructure.DeviceManager.ExperimentSensors
                    .Where(s => s.Type == SensorType.Light)
                    .OrderByDescending(s => s.DaqId == Sensor.DaqId)
                    .FirstOrDefault();
                // A missing light sensor is reported as LightOffTimeout. The finally block still
                // posts Finish with a NaN switch time, which resets IsMeasuring.
                if (_lightSensor == null)
                {
                    Raise(context, LightOffTimeout);
                    return;
                }
                // Milliseconds between samples; for example, Samples = 10 gives 100 ms.
                var interval = 1000d / _settings.Samples;
                var clock = Stopwatch.StartNew();
                Raise(context, Measuring);
                SampleUntil(points, clock, interval, _settings.BeforeSwitch);

                // The reference is the mean calibrated light over the pre-switch samples;
                // SampleUntil always adds at least one, so Average never sees an empty list. If
                // the mean is 800, the switch is the first sample below 400.
                var lightOn = points.Average(p => LightValue(p.LightSignal));
                Raise(context, TurnLightOff);
                // The timeout is measured from the moment the light-off request was raised, not
                // from the start of the run.
                var asked = clock.Elapsed.TotalMilliseconds;
                while (double.IsNaN(switchTime))
                {
                    // An until of 0 takes exactly one sample per pass, so each new point is
                    // checked as it arrives.
                    var point = SampleUntil(points, clock, interval, 0);
                    if (LightValue(point.LightSignal) < lightOn / 2)
                        switchTime = point.Time;
                    else if (point.Time - asked > LightOffWait)
                    {
                        Raise(context, LightOffTimeout);
                        return;
                    }
                }
                Raise(context, TurnedLightOff);
                Raise(context, Measuring);
                SampleUntil(points, clock, interval, switchTime + _settings.AfterSwitch);
                // Falls back to 0 when there are no motor devices or no Z-axis motor.
                MotorZdepth = _appInfrastructure.DeviceManager.MotorDevices?
                    .FirstOrDefault(m => m.Axis == MotorAxis.Z)?.Position ?? 0;
            }
            finally
            {
                // Runs on the context even after an early return or an exception, so IsMeasuring
                // is always reset.
                Post(context, () => Finish(points, switchTime));
            }
        }

        /// <summary>
        /// Samples both signals every interval until the given time (at least once); returns the
        /// last point.
        /// </summary>
        private SlopeData SampleUntil(IList<SlopeData> points, Stopwatch clock, double interval, double until)
        {
            SlopeData point = null;
            // The interval converted to seconds (100 ms gives 0.1) and passed as both GetLastValue
            // arguments.
            var period = interval / 1000d;
            do
            {
                // The wait counts from the previous sample's time, and the first sample is taken
                // at once. When a read runs late, the wait is zero or negative and the next sample
                // follows immediately; missed time is not made up.
                var wait = points.Count == 0 ? 0 : points[points.Count - 1].Time + interval - clock.Elapsed.TotalMilliseconds;
                if (wait > 0)
                    Thread.Sleep(TimeSpan.FromMilliseconds(wait));
                point = new SlopeData
                {
                    Time = clock.Elapsed.TotalMilliseconds,
                    SensorSignal = Sensor.GetLastValue(period, period),
                    LightSignal = _lightSensor.GetLastValue(period, period)
                };
                points.Add(point);
            } while (point.Time < until);
            return point;
        }

        private double LightValue(double signal)
        {
            // Used only for detecting the switch, and always calibrated whatever
            // ShowCalibratedData says.
            return _appInfrastructure.CalibrationsHelper.GetCalibratedValue(_lightSensor, signal);
        }

        /// <summary>
        /// Keeps the points from BeforeSwitch before the switch to AfterSwitch after it, with
        /// times from the switch, and fits them over the intervals of the settings.
        /// </summary>
        private void Finish(List<SlopeData> points, double switchTime)
        {
            IsMeasuring = false;
            // NaN means no switch was found: no light sensor, a timeout, or an exception before
            // detection. The samples are dropped and IsMeasured is left as it was.
            if (double.IsNaN(switchTime))
                return;
            // With BeforeSwitch 5000, AfterSwitch 10000 and the switch at 5230 ms, samples from
            // 230 to 15230 ms are kept and shifted to -5000..10000.
            SensorSignalPointsUncalibrated = points
                .Where(p => p.Time >= switchTime - _settings.BeforeSwitch && p.Time <= switchTime + _settings.AfterSwitch)
                .Select(p => new SlopeData { Time = p.Time - switchTime, SensorSignal = p.SensorSignal, LightSignal = p.LightSignal })
                .ToList();
            // A new calculation drops the earlier results and sets SlopeId to 0, so the next save
            // stores a new slope. The steady state starts out as the whole pre-switch span.
            Calculation = new SlopeCalculation
            {
                Start = _settings.IntervalStart,
                End = _settings.IntervalEnd,
                SteadyStateStart = -_settings.BeforeSwitch,
                SteadyStateEnd = 0
            };
            IsMeasured = true;
            ShowPoints();
            Caluclate();
            CreateLine();
            CreateSteadyStateLine();
        }

        private void ShowPoints()
        {
            // Rebuilt from the raw points on every call, so toggling calibration never compounds.
            SensorSignalPoints = SensorSignalPointsUncalibrated.Select(p => new SlopeData
            {
                Id = p.Id,
                SlopeId = p.SlopeId,
                Time = p.Time,
                SensorSignal = _showCalibratedData ? Calibrated(Sensor, p.SensorSignal) : p.SensorSignal,
                LightSignal = _showCalibratedData ? Calibrated(_lightSensor, p.LightSignal) : p.LightSignal
            }).ToList();
            PointsChanged?.Invoke(this, EventArgs.Empty);
        }

        private double Calibrated(ISensor sensor, double value)
        {
            return sensor == null ? value : _appInfrastructure.CalibrationsHelper.GetCalibratedValue(sensor, value);
        }

        public void LoadMeasurement(long slopeCalculationId)
        {
            // The stored intervals and results are shown as they are: no refit happens here, only
            // the lines are drawn from them.
            Calculation = _service.LoadCalculations(slopeCalculationId);
            Name = Calculation.Comment;
            var slope = _service.LoadSlope(Calculation.SlopeId);
            _lightSensor = _appInfrastructure.DeviceManager.ExperimentSensors.FirstOrDefault(s => s.Id == slope.LightSensorId);
            // Sorted by time because Fit's index search relies on ascending times.
            SensorSignalPointsUncalibrated = _service.LoadCalculationData(Calculation.SlopeId).OrderBy(p => p.Time).ToList();
            MotorZdepth = _service.LoadMotorZDepth(Calculation.SlopeId);
            IsMeasured = true;
            ShowPoints();
            CalculationResultsChanged?.Invoke(this, EventArgs.Empty);
            CreateLine();
            CreateSteadyStateLine();
        }

        public void Caluclate()
        {
            double rSquare, intercept, slope, stDev;
            Fit(Calculation.Start, Calculation.End, out rSquare, out intercept, out slope, out stDev);
            Calculation.Slope = slope;
            Calculation.Intercept = intercept;
            Calculation.RSquare = rSquare;
            Calculation.StDev = stDev;
            CalculateSteadyState();
        }

        public void CalculateSteadyState()
        {
            double rSquare, intercept, slope, stDev;
            var values = Fit(Calculation.SteadyStateStart, Calculation.SteadyStateEnd, out rSquare, out intercept, out slope, out stDev);
            // NaN when no point lies in the steady-state window.
            Calculation.SteadyState = values.Count > 0 ? values.Average() : double.NaN;
            Calculation.SteadyStateSlope = slope;
            Calculation.SteadyStateRSquare = rSquare;
            // The spread of the window's values about their mean, unlike Fit's stDev, which is
            // taken about the fitted line.
            Calculation.SteadyStateStDev = Science.StandardDeviation(values);
            CalculationResultsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Fits a line to the shown points from start to end (ms); stDev is the standard
        /// deviation of the points about the line. Returns the signal values in the window.
        /// </summary>
        private List<double> Fit(double start, double end, out double rSquare, out double intercept, out double slope, out double stDev)
        {
            var x = SensorSignalPoints.Select(p => p.Time).ToArray();
            var y = SensorSignalPoints.Select(p => p.SensorSignal).ToArray();
            // first is the first index with time >= start, and last is one past the last index
            // with time <= end. Times -200,-100,0,100,200 with a window of -100..100 give first 1
            // and last 4, which is three points. No time <= end gives last 0, so the window is
            // empty.
            var first = Array.FindIndex(x, t => t >= start);
            var last = Array.FindLastIndex(x, t => t <= end) + 1;
            if (first < 0 || last <= first)
            {
                rSquare = intercept = slope = stDev = double.NaN;
                return new List<double>();
            }
            Science.LinearRegression(x, y, first, last, out rSquare, out intercept, out slope);
            // Copied to locals because a lambda cannot capture out parameters.
            var line = slope;
            var offset = intercept;
            stDev = Science.StandardDeviation(Enumerable.Range(first, last - first)
                .Select(i => y[i] - Science.CalculateSlopePoint(x[i], line, offset)).ToList());
            return y.Skip(first).Take(last - first).ToList();
        }

        public void CreateLine()
        {
            // With no fit, Slope and Intercept are NaN and so are both Y values.
            LinePoints = new List<Point>
            {
                new Point { X = Calculation.Start, Y = Science.CalculateSlopePoint(Calculation.Start, Calculation.Slope, Calculation.Intercept) },
                new Point { X = Calculation.End, Y = Science.CalculateSlopePoint(Calculation.End, Calculation.Slope, Calculation.Intercept) }
            };
            SensorLinePointsChanged?.Invoke(this, EventArgs.Empty);
        }

        public void CreateSteadyStateLine()
        {
            SteadyStatePoints = new List<Point>
            {
                new Point { X = Calculation.SteadyStateStart, Y = Calculation.SteadyState },
                new Point { X = Calculation.SteadyStateEnd, Y = Calculation.SteadyState }
            };
            SteadyStateLinePointsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Stores the slope with its samples and the motor positions the first time, then the
        /// calculation as "Slope n", n counting the sensor's slopes in the experiment.
        /// </summary>
        public void SaveResults()
        {
            // SlopeId is 0 after Finish or Clear, so the slope, its raw samples and the motor
            // positions are stored only on the first save.
            if (Calculation.SlopeId == 0)
            {
                var experimentId = _appInfrastructure.ExperimentSettings.ExperimentId;
                // Counts the distinct slopes already stored for this sensor; two earlier slopes
                // give the comment "3".
                var number = _service.GetOverviewData(experimentId, Sensor.Id).Select(o => o.SlopeId).Distinct().Count() + 1;
                var motorPositionId = new InfrastructureService().SaveMotorPositions(
                    _appInfrastructure.DeviceManager.MotorDevices ?? Enumerable.Empty<Device.Motor.Interface.IMotorDevice>());
                // A light sensor id of 0 is stored when there was no light sensor.
                Calculation.SlopeId = _service.SaveSlope(experimentId, Sensor.Id, _lightSensor?.Id ?? 0, motorPositionId);
                // The raw points are stored, so calibration is applied only when they are shown.
                _service.SaveSlopeData(Calculation.SlopeId, SensorSignalPointsUncalibrated);
                Calculation.Comment = number.ToString();
            }
            // A later save with SlopeId set adds another calculation to the same slope under the
            // current Comment.
            _service.AddCalculation(Calculation);
            Name = Calculation.Comment;
            Saved?.Invoke(this, EventArgs.Empty);
        }

        public void UpdateResults()
        {
            _service.UpdateCalculation(Calculation);
            Saved?.Invoke(this, EventArgs.Empty);
        }

        public void CloneResults()
        {
            _service.CloneCalculation(Calculation, _appInfrastructure.AppMode, _appInfrastructure);
            Saved?.Invoke(this, EventArgs.Empty);
        }

        public void Clear()
        {
            SensorSignalPointsUncalibrated = new List<SlopeData>();
            Calculation = new SlopeCalculation();
            IsMeasured = false;
            ShowPoints();
            CalculationResultsChanged?.Invoke(this, EventArgs.Empty);
            CreateLine();
            CreateSteadyStateLine();
        }

        public void Export()
        {
            // Exports the current Calculation along with the Z depth of this measurement.
            ExportHelper.ShowExportDialog(new ExportModel(_service, new SlopeCalculationHelper(Calculation) { MotorZDepth = MotorZdepth }, _appInfrastructure));
        }

        public void AddComment(DateTime time, string comment)
        {
            _appInfrastructure.Messenger.Send(new MsgAddComment(time, comment, CommentType.PhotoCalculation, Calculation.Id));
        }

        private void Raise(SynchronizationContext context, EventHandler handler)
        {
            Post(context, () => handler?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// With no context the action runs inline on the calling thread.
        /// </summary>
        private static void Post(SynchronizationContext context, Action action)
        {
            if (context == null)
                action();
            else
                context.Post(_ => action(), null);
        }
    }
}
