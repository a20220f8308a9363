/*
 * Holds one sensor's series for a profile chart: the plotted points, the profiles it belongs to,
 * display settings, and the raw and calibrated values whose averages it computes. LineData, Label,
 * Color and IsEnabled raise PropertyChanged through the base class. IsVisible raises only
 * CheckboxChanged, and the value lists and Profiles notify nobody when they are replaced.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;
using Suite.Device.Interfaces;
using Suite.Infrastructure.Helpers;
using Suite.Infrastructure.ViewModels;
using Suite.Module.Profiling.ViewModels;

namespace Suite.Module.Profiling.Models
{
    public class SensorChartSeries : ViewModelBase
    {
        private ObservableCollection<ProfileData> _lineData;

        private bool _isVisible;
        private Brush _color;
        private string _label;
        private bool _isEnabled;

        /// <summary>
        /// The collections start empty so callers can add values at once; Sensor stays null until
        /// it is assigned.
        /// </summary>
        public SensorChartSeries()
        {
            _lineData = new ObservableCollection<ProfileData>();
            DataCalibratedList = new List<double>();
            DataUnCalibratedList = new List<double>();
            Profiles = new ObservableCollection<SingleProfile>();
        }

        /// <summary>
        /// Sums the values and divides by the count: for 2, 4 and 9 it returns 15 / 3 = 5. An empty
        /// list gives 0 / 0, which is NaN for doubles rather than an exception.
        /// </summary>
        public double GetAverageCalibrated()
        {
            double sum = 0;
            foreach (var d in DataCalibratedList)
            {
                sum += d;
            }

            return sum / DataCalibratedList.Count;
        }

        /// <summary>
        /// Same computation over the raw values; an empty list likewise gives NaN.
        /// </summary>
        public double GetAverageUnCalibrated()
        {
            double sum = 0;
            foreach (var d in DataUnCalibratedList)
            {
                sum += d;
            }

            return sum / DataUnCalibratedList.Count;
        }

        public ObservableCollection<ProfileData> LineData
        {
            get { return _lineData; }
            set
            {
                _lineData = value;
                OnPropertyChanged(() => LineData);
            }
        }

        public string SensorUnit
        {
            // Computed from Sensor on every read, with no change notification.
            get { return SensorsHelper.GetSensorUnits(Sensor); }
        }

        public string Label
        {
            get { return _label; }
            set
            {
                _label = value;
                OnPropertyChanged(() => Label);
            }
        }

        public ObservableCollection<SingleProfile> Profiles { get; set; }

        public Brush Color
        {
            get { return _color; }
            set
            {
                _color = value;
                OnPropertyChanged(() => Color);
            }
        }

        public event System.EventHandler CheckboxChanged;
        /// <summary>
        /// Every set fires CheckboxChanged with null arguments, even when the value does not
        /// change.
        /// </summary>
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                _isVisible = value;
                if (CheckboxChanged != null)
                {
                    CheckboxChanged(this, null);
                }
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                OnPropertyChanged(() => IsEnabled);
            }
        }

        public string SensorName
        {
            // Reads and writes Sensor.Name directly, so it throws NullReferenceException while
            // Sensor is null.
            get { return Sensor.Name; }
            set { Sensor.Name = value; }
        }

        public ISensor Sensor { get; set; }
        public List<double> DataCalibratedList { get; set; }
        public List<double> DataUnCalibratedList { get; set; }
    }
}
