/*
 * Builds one MeasureViewModel per measure model and computes axis ranges for two overview charts,
 * each plotting a result against motor depth. Load runs whenever the model raises
 * OverviewsChanged. It fills the list, computes ranges from the raw results, then calls
 * UpdateData. UpdateData pushes ShowCalibratedData into every child and recomputes the ranges from
 * the children's rounded numbers, replacing the first ranges. SteadyStateTitle looks up the sensor
 * among the current devices to append its unit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Suite.Device.Interfaces;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.ViewModels;
using Suite.Module.SlopeExperiment.Models;
using Suite.Module.SlopeExperiment.Views;
using Telerik.Windows.Data;

namespace Suite.Module.SlopeExperiment.ViewModels
{
    /// <summary>
    ///     Represents a View Model for <see cref="Views.OverviewView"/>.
    /// </summary>
    public class OverviewViewModel : ViewModelBase
    {
        private readonly IOverviewModel _model;
        private bool _showCalibratedData;
        private readonly IAppInfrastructure _appInfrastructure;
        /// <summary>
        /// Passes straight through to the model. SteadyStateTitle uses it to find the sensor.
        /// </summary>
        public long SensorId
        {
            get => _model.SensorId;
            set => _model.SensorId = value;
        }

        /// <summary>
        ///     Whether to show the calibrated data or the raw data.
        /// </summary>
        public bool ShowCalibratedData
        {
            // Raises no notification of its own. UpdateData re-notifies the list and the title
            // that depends on this flag.
            get { return _showCalibratedData; }
            set
            {
                _showCalibratedData = value;
                UpdateData();
            }
        }

        /// <summary>
        ///     Measurement view models.
        /// </summary>
        public RadObservableCollection<MeasureViewModel> MeasureViewModels { get; set; }

        /// <summary>
        /// The slope chart bounds. Load and UpdateData set all eight min/max values from
        /// RecalculateMinMax, and each setter raises its own notification.
        /// </summary>
        private double _slopeMinYValue;
        public double SlopeMinYValue
        {
            get { return _slopeMinYValue; }
            set
            {
                _slopeMinYValue = value;
                OnPropertyChanged(() => SlopeMinYValue);
            }
        }

        private double _slopeMinXValue;
        public double SlopeMinXValue
        {
            get { return _slopeMinXValue; }
            set
            {
                _slopeMinXValue = value;
                OnPropertyChanged(() => SlopeMinXValue);
            }
        }

        private double _slopeMaxYValue;
        public double SlopeMaxYValue
        {
            get { return _slopeMaxYValue; }
            set
            {
                _slopeMaxYValue = value;
                OnPropertyChanged(() => SlopeMaxYValue);
            }
        }

        private double _slopeMaxXValue;
        public double SlopeMaxXValue
        {
            get { return _slopeMaxXValue; }
            set
            {
                _slopeMaxXValue = value;
                OnPropertyChanged(() => SlopeMaxXValue);
            }
        }

        private double _steadyStateMinYValue;
        public double SteadyStateMinYValue
        {
            get { return _steadyStateMinYValue; }
            set
            {
                _steadyStateMinYValue = value;
                OnPropertyChanged(() => SteadyStateMinYValue);
            }
        }

        private double _steadyStateMinXValue;
        public double SteadyStateMinXValue
        {
            get { return _steadyStateMinXValue; }
            set
            {
                _steadyStateMinXValue = value;
                OnPropertyChanged(() => SteadyStateMinXValue);
            }
        }

        private double _steadyStateMaxYValue;
        public double SteadyStateMaxYValue
        {
            get { return _steadyStateMaxYValue; }
            set
            {
                _steadyStateMaxYValue = value;
                OnPropertyChanged(() => SteadyStateMaxYValue);
            }
        }

        private double _steadyStateMaxXValue;
        public double SteadyStateMaxXValue
        {
            get { return _steadyStateMaxXValue; }
            set
            {
                _steadyStateMaxXValue = value;
                OnPropertyChanged(() => SteadyStateMaxXValue);
            }
        }

        /// <summary>
        /// Boxes the int and unboxes it as T before casting to Enum. This works only when T is an
        /// enum whose underlying type is int; any other T throws InvalidCastException.
        /// </summary>
        public static string GetEnumDescription<T>(int value)
        {
            return GetEnumDescription((Enum)(object)(T)(object)value);
        }

        public static string GetEnumDescription(Enum value)
        {
            // Looks up the enum field by its name. A value with no named member gives a number or
            // a combined list from ToString, GetField then returns null, and this line throws.
            var attributes = value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false) as DescriptionAttribute[];
            if (attributes != null && attributes.Any())
            {
                return attributes.First().Description;
            }

            return value.ToString();
        }

        /// <summary>
        /// The first sensor in any current device whose Id matches wins. With no match the title is
        /// plain "Steady State". Otherwise the unit comes from Unit when calibrated and RawUnit
        /// when raw, so a unit described as U gives "Steady State (U)".
        /// </summary>
        public string SteadyStateTitle
        {
            get {
                var title = "Steady State";
                long? sensorId = _model?.SensorId;
                IEnumerable<IDAQDevice> currentDevices = _appInfrastructure.DeviceManager.CurrentDevices;
                ISensor sen = null;
                string measurementUnit;
                foreach (var device in currentDevices)
                {
                    var match = device.Sensors.FirstOrDefault(s => s.Id == sensorId);
                    if (match != null)
                    {
                        sen = match;
                        break;
                    }
                }
                if (sen == null)
                {
                    return title;
                }
                measurementUnit = ShowCalibratedData ? GetEnumDescription(sen.Unit) : GetEnumDescription(sen.RawUnit);
                return string.Format("{0} ({1})", title, measurementUnit);
            }
        }

        /// <summary>
        ///     Creates a new instance of <see cref="OverviewViewModel"/>.
        /// </summary>
        /// <param name="model"></param>
        public OverviewViewModel(IAppInfrastructure appInfrastructure,IOverviewModel model)
        {
            _appInfrastructure = appInfrastructure;
                _model = model;
            MeasureViewModels = new RadObservableCollection<MeasureViewModel>();
            // After this subscription, each OverviewsChanged event rebuilds the list through Load.
            _model.OverviewsChanged += ModelOnOverviewsChanged;
        }

        /// <summary>
        ///     Loads the data for the view.
        /// </summary>
        public void Load()
        {
            // Each load replaces every child view model with a new one built from the model's
            // current list.
            MeasureViewModels.Clear();
            var slopes = new double[_model.MeasureModels.Count];
            var steadyStates = new double[_model.MeasureModels.Count];
            var zDepths = new double[_model.MeasureModels.Count];
            for (var i = 0; i < _model.MeasureModels.Count; i++)
            {
                MeasureViewModels.Add(new MeasureViewModel(_model.MeasureModels[i]));
                slopes[i] = _model.MeasureModels[i].Calculation.Slope;
                steadyStates[i] = _model.MeasureModels[i].Calculation.SteadyState;
                zDepths[i] = _model.MeasureModels[i].MotorZdepth;
            }
            // Slopes go in as x and depths as y, so slope is the horizontal axis. Index order is
            // [minX, maxX, minY, maxY].
            double[] slopeMinMaxValues = RecalculateMinMax(slopes, zDepths);
            SlopeMinXValue = slopeMinMaxValues[0];
            SlopeMaxXValue = slopeMinMaxValues[1];
            SlopeMinYValue = slopeMinMaxValues[2];
            SlopeMaxYValue = slopeMinMaxValues[3];
            double[] steadyStateMinMaxValues = RecalculateMinMax(steadyStates, zDepths);
            SteadyStateMinXValue = steadyStateMinMaxValues[0];
            SteadyStateMaxXValue = steadyStateMinMaxValues[1];
            SteadyStateMinYValue = steadyStateMinMaxValues[2];
            SteadyStateMaxYValue = steadyStateMinMaxValues[3];
            OnPropertyChanged(()=>MeasureViewModels);
            UpdateData();
        }

        /// <summary>
        /// Only asks the model to load. The list is rebuilt when the model raises OverviewsChanged.
        /// </summary>
        public void Load(long experimentId, long sensorId)
        {
            _model.Load(experimentId,sensorId);
        }

        private void ModelOnOverviewsChanged(object sender, EventArgs eventArgs)
        {
            Load();
        }

        /// <summary>
        /// Setting ShowCalibratedData on a child also changes that child's axis title. The numbers
        /// gathered here are parsed from three-decimal text, so the ranges match the values the
        /// charts show.
        /// </summary>
        private void UpdateData()
        {
            if (MeasureViewModels != null)
            {
                var slopes = new double[MeasureViewModels.Count];
                var steadyStates = new double[MeasureViewModels.Count];
                var zDepths = new double[MeasureViewModels.Count];
                for (var i = 0; i < MeasureViewModels.Count; i++)
                {
                    MeasureViewModels[i].ShowCalibratedData = ShowCalibratedData;
                    slopes[i] = MeasureViewModels[i].SlopeNumber;
                    steadyStates[i] = MeasureViewModels[i].SteadyStateNumber;
                    zDepths[i] = MeasureViewModels[i].Depth;
                }
                double[] slopeMinMaxValues = RecalculateMinMax(slopes, zDepths);
                SlopeMinXValue = slopeMinMaxValues[0];
                SlopeMaxXValue = slopeMinMaxValues[1];
                SlopeMinYValue = slopeMinMaxValues[2];
                SlopeMaxYValue = slopeMinMaxValues[3];
                double[] steadyStateMinMaxValues = RecalculateMinMax(steadyStates, zDepths);
                SteadyStateMinXValue = steadyStateMinMaxValues[0];
                SteadyStateMaxXValue = steadyStateMinMaxValues[1];
                SteadyStateMinYValue = steadyStateMinMaxValues[2];
                SteadyStateMaxYValue = steadyStateMinMaxValues[3];

                OnPropertyChanged(() => MeasureViewModels);
                OnPropertyChanged(() => MeasureViewModels);
                OnPropertyChanged(()=>SteadyStateTitle);
            }
        }

        /// <summary>
        /// Returns [minX, maxX, minY, maxY] and reads y[i] for every index of x, so y must be at
        /// least as long as x. Slopes 0.2 and 0.4 with depths 100 and 200 give Y padding of 10, so
        /// Y spans 90 to 210, and X padding of 0.01, so X spans 0.19 to 0.41. Empty input leaves
        /// every bound at 0, which then widens to -1 to 1 on both axes.
        /// </summary>
        private double[] RecalculateMinMax(double[] x, double[] y)
        {
            double minY = 0;
            double maxY = 0;
            double minX = 0;
            double maxX = 0;
            int iterationCounter = 0;
            for (int i = 0; i < x.Length; i++)
            {
                // Seeds the extremes from the first element, so the zero starting values do not
                // count as data.
                if (iterationCounter == 0)
                {
                    minY = maxY = y[i];
                    minX = maxX = x[i];
                    iterationCounter++;
                }
                double yi = y[i];
                double xi = x[i];
                if (yi < minY)
                {
                    minY = yi;
                }
                if (yi > maxY)
                {
                    maxY = yi;
                }
                if (xi < minX)
                {
                    minX = xi;
                }
                if (xi > maxX)
                {
                    maxX = xi;
                }
            }
            // Y is padded by 10% of its span and then floored and ceiled to whole numbers. X is
            // padded by 5% and rounded to four decimals.
            var yDiffPercent = Math.Abs(maxY-minY)*0.1;
            minY = Math.Floor(minY-yDiffPercent);
            maxY = Math.Ceiling(maxY+yDiffPercent);
 
            var xDiffPercent = Math.Abs(maxX - minX)*0.05;
            minX = Math.Round(minX - xDiffPercent, 4);
            maxX = Math.Round(maxX + xDiffPercent, 4);

            // A zero span, such as from a single point or all equal values, is widened by 1 on
            // each side so the axis is never empty. A single x of 0.5 gives -0.5 to 1.5.
            if (minY.Equals(maxY))
            {
                minY = minY - 1;
                maxY = maxY + 1;
            }
            if (minX.Equals(maxX))
            {
                minX = minX - 1;
                maxX = maxX + 1;
            }
            return new double[] { minX, maxX, minY, maxY };
        }
    }
}
