/*
 * Runs an automated depth-profiling measurement on a background task and records it through
 * IProfilingService. StartProfiling registers a new profile experiment, swaps the chart series and
 * launches Run, which loops over cycles, X/Y grid positions and depths using Move, Wait and Read.
 * MeasureProfile turns each batch of readings into points appended to DataSeries and saves each
 * profile when it ends. Pause, Resume and StopProfiling reach the worker only through the shared
 * _running event and the volatile _stop flag, which every blocking helper checks. Events and
 * status text go back to the caller through the context captured at start, via Post.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.Messages;
using Suite.Module.Motors.Models;
using Suite.Module.Profiling.Interfaces;
using Suite.Module.Profiling.Services;
using Suite.Module.Profiling.ViewModels;

namespace Suite.Module.Profiling.Models
{
    /// <summary>
    /// The profiling run: for each cycle and each X/Y grid position the Z motor goes from the
    /// safe position through the depths Start..End by StepSize; at each depth, Replicates times,
    /// the run waits and then measures every selected sensor over the measure period. Each profile
    /// is stored when it is complete; between profiles the Z motor returns to safe and the run
    /// waits DelayBetween seconds. Pause holds the run at the next step, stop ends it there.
    /// </summary>
    public class ProfilingModel : IProfilingModel
    {
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Readings per second taken over a measure period for the mean and standard deviation.
        /// </summary>
        private const int ReadingsPerSecond = 10;

        private readonly IAppInfrastructure _appInfrastructure;
        private readonly IProfilingService _service;
        /// <summary>
        /// Starts set, so a run proceeds. Pause resets it, and Move and Wait block on it, so a
        /// paused run halts before its next motion or wait rather than in the middle of one.
        /// </summary>
        private readonly ManualResetEventSlim _running = new ManualResetEventSlim(true);
        /// <summary>
        /// Volatile so the worker sees a stop set from the UI thread. The loops and waits test it,
        /// and the run ends at its next check.
        /// </summary>
        private volatile bool _stop;
        /// <summary>
        /// Captured in StartProfiling. When it is null, Post runs handlers directly on the worker
        /// thread.
        /// </summary>
        private SynchronizationContext _context;

        public ProfilingModel(IAppInfrastructure appInfrastructure, IProfilingService service)
        {
            _appInfrastructure = appInfrastructure;
            _service = service;
            DataSeries = new ObservableCollection<SensorChartSeries>();
            OldDataSeries = new ObservableCollection<SensorChartSeries>();
            SelectedSensors = new List<ISensor>();
        }

        public event EventHandler ProfilingEnded;
        public event EventHandler SensorLinePointsChanged;
        public event EventHandler StatusMessageChanged;
        public event EventHandler ProfilingPropertyChanged;

        public bool ShowCalibratedData { get; set; }
        public MotorSettingsViewModel MotorSettings { get; set; }
        public ObservableCollection<SensorChartSeries> DataSeries { get; set; }
        public ObservableCollection<SensorChartSeries> OldDataSeries { get; set; }
        public bool IsProfilingPaused { get; set; }
        public IList<ISensor> SelectedSensors { get; set; }
        public string StatusMessage { get; set; }
        public long ProfileExperimentId { get; set; }
        public int Start { get; set; }
        public int End { get; set; }
        public int StepSize { get; set; }
        public int NumberOfCycles { get; set; }
        public double DelayBetween { get; set; }
        public double WaitBeforeMeasures { get; set; }
        public double MeasurePeriods { get; set; }
        public int Safe { get; set; }
        public int RemainingCycles { get; set; }
        public int Replicates { get; set; }
        public int SensorAngle { get; set; }
        public bool IsNewRecorder { get; set; }
        public long ProfileNumber { get; set; }
        public bool ShowAllProfiles { get; set; }

        public List<MotorModel> ProfileMotors
        {
            // Never returns null; with no settings the caller gets a fresh empty list. The setter
            // discards values because the list belongs to MotorSettings.
            get { return MotorSettings?.ProfileMotors ?? new List<MotorModel>(); }
            set { }
        }

        /// <summary>
        /// Starts the run on a worker thread; its events come back on the caller's
        /// synchronization context.
        /// </summary>
        public void StartProfiling()
        {
            _stop = false;
            _running.Set();
            // Must be read on the caller's thread before Task.Run, because the pool thread that
            // runs Run has no context of its own.
            _context = SynchronizationContext.Current;
            var experimentId = _appInfrastructure.ExperimentSettings.ExperimentId;
            // The number is one more than the stored entries with this experiment id, so two
            // existing entries give 3.
            var number = _service.GetProfilesFromAllExperiments().Count(p => p.ExperimentId == experimentId) + 1;
            ProfileExperimentId = _service.SaveProfileExperiment(experimentId, number);
            // The previous run's series is kept in OldDataSeries. The new series follow
            // SelectedSensors order, which is also the column order of each reading in Read.
            OldDataSeries = DataSeries;
            DataSeries = new ObservableCollection<SensorChartSeries>(SelectedSensors.Select(s => new SensorChartSeries { Sensor = s, IsEnabled = true }));
            RemainingCycles = NumberOfCycles;
            // Not awaited. Exceptions inside Run are caught there and reported as status.
            Task.Run(() => Run());
        }

        private void Run()
        {
            try
            {
                // Z is always resolved, to its motorised motor if there is one and otherwise to
                // the hand-moved one. X and Y are null when their axis is set to none, and Grid
                // and Move treat a null motor as staying put.
                var z = Motor(MotorAxis.Z, true);
                var x = MotorSettings != null && !MotorSettings.MoveXNone ? Motor(MotorAxis.X, MotorSettings.MoveXMotor) : null;
                var y = MotorSettings != null && !MotorSettings.MoveYNone ? Motor(MotorAxis.Y, MotorSettings.MoveYMotor) : null;
                // Cycles are numbered from 1, and the number is stored in every point.
                for (var cycle = 1; cycle <= NumberOfCycles && !_stop; cycle++)
                {
                    foreach (var xPosition in Grid(x, MotorSettings?.StartX ?? 0, MotorSettings?.EndX ?? 0, MotorSettings?.StepSizeX ?? 0))
                    {
                        foreach (var yPosition in Grid(y, MotorSettings?.StartY ?? 0, MotorSettings?.EndY ?? 0, MotorSettings?.StepSizeY ?? 0))
                        {
                            if (_stop)
                                break;
                            // Z goes to Safe before X or Y moves and again after each profile, so
                            // lateral moves always happen with Z at the safe position.
                            Move(z, Safe, false);
                            Move(x, xPosition, false);
                            Move(y, yPosition, false);
                            MeasureProfile(z, cycle, xPosition, yPosition);
                            Move(z, Safe, false);
                            Wait(DelayBetween);
                        }
                    }
                    // Also decremented for a cycle cut short by a stop, just before the outer loop
                    // exits.
                    RemainingCycles--;
                    Post(() => ProfilingPropertyChanged?.Invoke(this, EventArgs.Empty));
                }
            }
            catch (Exception e)
            {
                // Any failure ends the whole run. It is logged and its message is shown as status.
                Log.Error("Profiling failed", e);
                SetStatus(e.Message);
            }
            // A stopped run raises no ProfilingEnded.
            if (!_stop)
            {
                SetStatus("Profiling finished");
                Post(() => ProfilingEnded?.Invoke(this, EventArgs.Empty));
            }
        }

        private void MeasureProfile(MotorModel z, int cycle, int xPosition, int yPosition)
        {
            // The profile row is created before measuring, so a stopped profile still exists with
            // the points taken so far. The counter is pre-incremented and StartProfiling does not
            // reset it, so names continue from earlier runs.
            var profile = _service.SaveProfile(ProfileExperimentId, "Profile " + ++ProfileNumber);
            // This is the index where this profile's points begin. Every series gains exactly one
            // point per replicate, so the count of series 0 holds for all of them.
            var first = DataSeries.Count > 0 ? DataSeries[0].LineData.Count : 0;
            // Depths run from Start by StepSize up to End inclusive. Start 0, End 1000, StepSize
            // 250 gives 0, 250, 500, 750, 1000. When Start is greater than End, no depth is
            // measured and an empty profile is saved.
            for (var depth = Start; depth <= End && !_stop; depth += StepSize)
            {
                SetStatus(string.Format(CultureInfo.InvariantCulture, "{0}, depth {1} µm", profile.Name, depth));
                Move(z, depth, true);
                for (var replicate = 0; replicate < Replicates && !_stop; replicate++)
                {
                    Wait(WaitBeforeMeasures);
                    var readings = Read();
                    // All sensors of one replicate share this timestamp.
                    var time = DateTime.Now.ToString(CultureInfo.InvariantCulture);
                    for (var i = 0; i < DataSeries.Count; i++)
                    {
                        var sensor = DataSeries[i].Sensor;
                        // Column i of every reading belongs to DataSeries[i], because Read builds
                        // each row from DataSeries in the same order.
                        var values = readings.Select(r => r[i]).ToList();
                        // There is always at least one value, because Read takes at least one
                        // reading.
                        var mean = values.Average();
                        DataSeries[i].LineData.Add(new ProfileData
                        {
                            MotorDepth = depth,
                            MotorXPosition = xPosition,
                            MotorYPosition = yPosition,
                            XUnCalibrated = mean,
                            XCalibrated = _appInfrastructure.CalibrationsHelper.GetCalibratedValue(sensor, mean),
                            StandardDeviation = Cyveto.Science.Science.StandardDeviation(values),
                            Cycle = cycle,
                            Time = time
                        });
                    }
                    // One chart notification per replicate, sent after every sensor has its new
                    // point.
                    Post(() => SensorLinePointsChanged?.Invoke(this, EventArgs.Empty));
                }
            }
            // Runs once, after the last depth or after a stop has cut the loop short.
            _service.SaveProfileMeasurementData(profile.Id, DataSeries, first);
        }

        /// <summary>
        /// Readings of every sensor spread over the measure period.
        /// </summary>
        private List<double[]> Read()
        {
            // Count is the measure period times 10, rounded, with a minimum of 1. 2.5 s gives 25
            // readings, and 0 s still gives 1.
            var count = Math.Max(1, (int)Math.Round(MeasurePeriods * ReadingsPerSecond));
            var readings = new List<double[]>();
            for (var i = 0; i < count; i++)
            {
                // Each reading waits 0.1 s first, so the readings span about the measure period,
                // and pause and stop take effect between readings.
                Wait(1d / ReadingsPerSecond);
                readings.Add(DataSeries.Select(s => s.Sensor.GetLastValue(1d / ReadingsPerSecond, 1d / ReadingsPerSecond)).ToArray());
            }
            return readings;
        }

        /// <summary>
        /// The motor of an axis: the motorised one when asked for, else the one moved by hand.
        /// </summary>
        private MotorModel Motor(MotorAxis axis, bool motorised)
        {
            // GetMotor only returns motors not in manual mode. With none, or when motorised is
            // false, the first motor of the axis in ProfileMotors is used, whatever its mode. The
            // result is null when the axis has no motor.
            return (motorised ? MotorSettings?.GetMotor(axis) : null)
                   ?? ProfileMotors.FirstOrDefault(m => m.Axis == axis);
        }

        private static IEnumerable<int> Grid(MotorModel motor, int start, int end, int step)
        {
            if (motor == null || step <= 0)
            {
                // A missing motor or a step of zero or less gives one position: the motor's
                // current one, or 0 without a motor. The grid loops in Run therefore still run
                // once.
                yield return motor?.Position ?? 0;
                yield break;
            }
            // Runs from start to end inclusive, so 0, 100, step 100 gives 0 and 100. When start is
            // greater than end, nothing is yielded and Run measures no profile for this cycle.
            for (var position = start; position <= end; position += step)
                yield return position;
        }

        /// <summary>
        /// Moves a motor and waits until it has stopped at the target. A motor already there is
        /// not moved: the MC 232 driver would stay moving until its next status poll and refuse
        /// the move after this one.
        /// </summary>
        private void Move(MotorModel motor, int target, bool withAngle)
        {
            if (motor == null || _stop)
                return;
            // Blocks here while paused. StopProfiling sets the event, so a stopped run passes
            // straight through.
            _running.Wait();
            // This is the position the motor should report once it arrives. With an angle the
            // depth is first converted, so the comparison uses the converted distance.
            var expected = withAngle ? Utilities.MotorCalculator.CalculateDistanceUsingSensorAngle(target, SensorAngle) : target;
            if (motor.Position == expected)
                return;
            var stopped = new ManualResetEventSlim(false);
            EventHandler onStopped = (sender, e) => stopped.Set();
            // The handler is attached before the move is issued, so a MotionStopped raised
            // straight away is not missed.
            motor.MotorDevice.MotionStopped += onStopped;
            try
            {
                if (withAngle && SensorAngle != 0)
                    motor.GoToDepthWithAngle(target, SensorAngle, true);
                else
                    motor.GoToDepth(target, true);
                // Polls every 50 ms until the motor reports the target, MotionStopped fires, or
                // the run is stopped. Wait returns true once the event is set.
                while (!_stop && motor.Position != expected && !stopped.Wait(50))
                {
                }
            }
            finally
            {
                // Detached on every path, including exceptions, so handlers do not pile up on the
                // device across moves.
                motor.MotorDevice.MotionStopped -= onStopped;
            }
        }

        private void Wait(double seconds)
        {
            // The pause is honoured before timing starts, so paused time does not count toward the
            // delay.
            _running.Wait();
            // Sleeps in slices of at most 50 ms so a stop is seen quickly. Zero or negative
            // seconds return right after the pause check.
            var until = DateTime.UtcNow.AddSeconds(seconds);
            while (!_stop && DateTime.UtcNow < until)
                Thread.Sleep(TimeSpan.FromMilliseconds(Math.Min(50, Math.Max(0, (until - DateTime.UtcNow).TotalMilliseconds))));
        }

        public void StopProfiling(bool hasUserStoppedProfiling)
        {
            _stop = true;
            // Releases a paused worker so it can see _stop and exit instead of staying blocked in
            // Move or Wait.
            _running.Set();
            if (hasUserStoppedProfiling)
                SetStatus("Profiling stopped");
        }

        public void Resume()
        {
            _running.Set();
        }

        public void Pause()
        {
            // Takes effect at the next Move or Wait. A motor already moving keeps going.
            _running.Reset();
        }

        public void AddComment(DateTime time, string comment)
        {
            _appInfrastructure.Messenger.Send(new MsgAddComment(time, comment, CommentType.Profiling, ProfileExperimentId));
        }

        public void Disconnect()
        {
            // Same as a stop but without the stopped status message.
            StopProfiling(false);
        }

        public string GetProfileExperimentName(long profileExperimentId)
        {
            return _service.GetProfileExperimentName(profileExperimentId);
        }

        public void ReturnMotorsToSafe()
        {
            // Only the Z motor is sent to Safe.
            Motor(MotorAxis.Z, true)?.GoToDepth(Safe, true);
        }

        public int GetMotorPosition(MotorAxis axis)
        {
            return Motor(axis, true)?.Position ?? 0;
        }

        public void AbortMotorMotion()
        {
            foreach (var motor in ProfileMotors)
                motor.Abort();
        }

        private void SetStatus(string message)
        {
            Post(() =>
            {
                StatusMessage = message;
                // The sender passed to handlers is the message string, not the model.
                StatusMessageChanged?.Invoke(message, EventArgs.Empty);
            });
        }

        private void Post(Action action)
        {
            // With no context the action runs synchronously on the worker. Otherwise it is queued,
            // so a handler reads properties as they are when it runs, not when it was posted.
            if (_context == null)
                action();
            else
                _context.Post(_ => action(), null);
        }
    }
}
