using System;
using Suite.Device.BriteZa.BriteZaDevice;
using Suite.Infrastructure.ViewModels;
using Suite.Module.SlopeExperiment.Models;

namespace Suite.Module.SlopeExperiment.ViewModels
{
    /// <summary>
    ///     Represents a View Model for <see cref="Views.SettingsView"/> usercontrol.
    /// </summary>
    public class SettingsViewModel : ViewModelBase
    {
        private readonly ISettingsModel _model;

        public bool SlopeSamplesChangeIsEnabled
        {
            get
            {
                // The exact type is compared, so subclasses of SwBriteZaMmmSensor are not treated
                // as BriteZa sensors here.
                if (_model.Sensor.GetType() == typeof(SwBriteZaMmmSensor))
                {
                    return false;
                }
                return true;
            }
        }

        public string SlopeSamplesChangeTooltip
        {
            get
            {
                if (_model.Sensor.GetType() == typeof(SwBriteZaMmmSensor))
                {
                    // Explains why the sample count field is disabled; the empty string for other
                    // sensors means no tooltip text.
                    return "Not available on BriteZa devices";
                }
                return "";
            }
        }

        /// <summary>
        ///     Slope analisys samples to use for calculations.
        /// </summary>
        public int Samples
        {
            get { return _model.Samples; }
            set
            {
                _model.Samples = value;
                OnPropertyChanged(() => Samples);
            }
        }

        /// <summary>
        ///     Minimum amount of sampling measures.
        /// </summary>
        public int MinSampling
        {
            get { return _model.MinSampling; }
            set
            {
                _model.MinSampling = value;
                OnPropertyChanged(() => MinSampling);
            }
        }

        /// <summary>
        ///     Maximum amount of sampling measures.
        /// </summary>
        public int MaxSampling
        {
            get { return _model.MaxSampling; }
            set
            {
                _model.MaxSampling = value;
                OnPropertyChanged(() => MaxSampling);
            }
        }

        /// <summary>
        ///     Time of sampling data, that is inserted before LED switch in seconds.
        /// </summary>
        public double BeforeSwitch
        {
            // The model keeps times in whole milliseconds and the view shows seconds to two
            // decimals, e.g. 2500 ms reads as 2.5.
            get { return Math.Round(_model.BeforeSwitch / 1000d, 2); }
            set
            {
                // The cast truncates rather than rounds, so anything finer than a millisecond is
                // dropped, e.g. 1.2345 s is stored as 1234 ms.
                _model.BeforeSwitch = (int)(value * 1000);
                OnPropertyChanged(() => BeforeSwitch);
            }
        }

        /// <summary>
        ///     Time of sampling data, that is inserted after LED switch in seconds.
        /// </summary>
        public double AfterSwitch
        {
            get { return Math.Round(_model.AfterSwitch / 1000d, 2); }
            set
            {
                _model.AfterSwitch = (int)(value * 1000);
                OnPropertyChanged(() => AfterSwitch);
            }
        }

        /// <summary>
        ///     Start interval in seconds.
        /// </summary>
        public double IntervalStart
        {
            get { return Math.Round(_model.IntervalStart / 1000d, 2); }
            set
            {
                _model.IntervalStart = (int)(value * 1000);
                OnPropertyChanged(() => IntervalStart);
            }
        }

        /// <summary>
        ///     End interval in seconds.
        /// </summary>
        public double IntervalEnd
        {
            get { return Math.Round(_model.IntervalEnd / 1000d, 2); }
            set
            {
                _model.IntervalEnd = (int)(value * 1000);
                OnPropertyChanged(() => IntervalEnd);
            }
        }

        /// <summary>
        ///     Creates a new instance of <see cref="SettingsViewModel"/>.
        /// </summary>
        /// <param name="model"><see cref="ISettingsModel"/> implementation.</param>
        public SettingsViewModel(ISettingsModel model)
        {
            _model = model;
        }
    }
}
