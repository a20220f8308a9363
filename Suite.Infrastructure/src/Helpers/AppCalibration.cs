using Suite.Device;
using Suite.Device.Interfaces;
using System.Collections.Generic;

namespace Suite.Infrastructure.Helpers
{
    /// <summary>
    /// Represents an application calibration class
    /// </summary>
    public class AppCalibration
    {
        /// <summary>
        /// Gets sensor
        /// </summary>
        public ISensor Sensor { get; private set; }

        /// <summary>
        /// Gets calibrations
        /// </summary>
        public IList<ICalibration> Calibrations { get; private set; }

        /// <summary>
        /// Gets or sets selected calibration
        /// </summary>
        public ICalibration SelectedCalibration { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public AppCalibration(ISensor sensor)
        {
            // The sensor is fixed at construction; only SelectedCalibration can be reassigned
            // later.
            Sensor = sensor;
            // Starts empty; the list can be filled in place but cannot be replaced from outside.
            // SelectedCalibration starts null, and nothing here keeps it inside this list.
            Calibrations = new List<ICalibration>();
        }
    }
}
