/*
 * Contract for the logger model that controls recording and serves recorded data. It lists the
 * sensors and holds the frequency and the recording flags. It starts, pauses and stops recording,
 * loads windows of chart points, adds comments, exports and disconnects. It also reports how much
 * data has been stored and gives session metrics.
 */
namespace Suite.Module.DataLogger.Models
{
    using System;
    using System.Collections.Generic;
    using System.Data.SQLite;
    using Suite.Device.Interfaces;
    using Suite.Module.DataLogger.Services;

    public interface IDataLoggerModel
    {
        IEnumerable<ISensor> Sensors { get; }

        double Frequency { get; set; }

        bool CanExport { get; set; }

        bool IsRecording { get; set; }

        bool IsNewRecorder { get; set; }

        string LoggerExperimentName { get; set; }

        void Start();

        void Stop();

        void Pause();

        /// <summary>
        /// Loads the window for one logger and sensor that begins at startTime. Through the ref
        /// argument a disposable database resource is handed back to the caller alongside the list.
        /// </summary>
        List<Infrastructure.ChartObject> Load(long loggerId, long sensorId, DateTime startTime, long windowLength, long lower, ref IDisposable dbResource);

        event EventHandler StatusChanged;

        void InitOnLoad(long loggerId, IEnumerable<ISensor> sensors);

        IList<Infrastructure.ChartObject> GetLastSensorsData();
        event EventHandler CreateSeriesChanged;
        void Export();

        void Disconnect();

        void AddComment(DateTime time, string comment);

        IList<Suite.ServiceAgent.Sensor> GetLoggerSensors(long loggerId);

        /// <summary>
        /// Returns a pair of timestamps rather than a count.
        /// </summary>
        Tuple<DateTime, DateTime> GetBinaryDataAmount();

        long GetAmountOfLoggerData(long loggerId);

        SessionMetrics MeasureSession(long loggerId);
    }
}
