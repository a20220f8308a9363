using Suite.Device.Interfaces;

namespace Suite.Module.Instruments.Models
{
    /// <summary>
    /// One row of the instruments list: a sensor of a device, and whether the experiment records
    /// it. In replay the row shows a sensor of a stored experiment.
    /// </summary>
    public class Instrument
    {
        public Instrument(IDAQDevice device, ISensor sensor) : this(device, sensor, false)
        {
        }

        public Instrument(IDAQDevice device, ISensor sensor, bool replay)
        {
            Device = device;
            Sensor = sensor;
            IsReplay = replay;
        }

        public IDAQDevice Device { get; }

        public ISensor Sensor { get; }

        public bool IsConnected { get; set; }

        public bool IsReplay { get; }
    }
}
