namespace Suite.Module.SlopeExperiment.Models
{
    using System;
    using Device.Interfaces;

    /// <summary>
    /// Sampling settings of a run: samples per second, the milliseconds recorded before and after
    /// the light switch, and the slope interval (milliseconds after the switch) that a new
    /// measurement is fitted over.
    /// </summary>
    public class SettingsModel : ISettingsModel
    {
        private ISensor _sensor;

        public int Samples { get; set; } = 50;

        public int BeforeSwitch { get; set; } = 2000;

        public int AfterSwitch { get; set; } = 2000;

        public int IntervalStart { get; set; } = 200;

        public int IntervalEnd { get; set; } = 1000;

        public int MinSampling { get; set; } = 1;

        public int MaxSampling { get; set; } = 100;

        public ISensor Sensor
        {
            get { return _sensor; }
            set
            {
                _sensor = value;
                SensorSelected?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler SensorSelected;
    }
}
