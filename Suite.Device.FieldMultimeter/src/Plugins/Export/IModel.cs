using System.Collections.Generic;
using Suite.Device.Enums;
using Suite.Device.Events;
using Suite.Foundation;
using Suite.ServiceAgent;
using log4net;
using Suite.Utilities;

namespace Suite.Device.FieldMultimeter.Plugins.Export
{
    internal interface IModel
    {
        /// <summary>
        /// Determines whether this instance has data.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance has data; otherwise, <see langword="false" />.
        /// </returns>
        bool HasData();

        /// <summary>
        /// Queries the exportable sensors.
        /// </summary>
        /// <param name="exportRawData">if set to <see langword="true" /> [export raw data].</param>
        IEnumerable<Suite.ServiceAgent.Sensor> QueryExportableSensors(bool exportRawData = false);

        /// <summary>
        /// Returns all sensors, exportable or not.
        /// </summary>
        IEnumerable<Suite.ServiceAgent.Sensor> QuerySensors();

        /// <summary>
        /// Cancellation is read through the shared wrapper, so it can be set from another caller
        /// while an export runs.
        /// </summary>
        ExportResult Export(string outputPath, IEnumerable<Suite.ServiceAgent.Sensor> sensors, ValueWrapper<bool> isCancelled,
            IProgressReporter progressReporter);

        /// <summary>
        /// Export variant that writes uncalibrated raw values.
        /// </summary>
        ExportResult ExportRaw(string outputPath, IEnumerable<Suite.ServiceAgent.Sensor> sensors, ValueWrapper<bool> isCancelled,
            IProgressReporter progressReporter);
    }
}
