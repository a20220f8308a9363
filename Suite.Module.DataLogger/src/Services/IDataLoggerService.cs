/*
 * Contract for storing logger data. It creates loggers and their sensors, saves chart points with
 * a motor position, and reads data back as chart objects, as LoggerData enumerations or as a raw
 * SQLite reader. It also walks the device, DAQ and sensor structure of a logger and reports data
 * amounts and session metrics.
 */
namespace Suite.Module.DataLogger.Services
{
    using System;
    using System.Collections.Generic;
    using System.Data.SQLite;
    using Suite.Device.Interfaces;
    using Suite.Infrastructure;
    using Suite.Infrastructure.Interfaces;
    using Suite.ServiceAgent;

    public interface IDataLoggerService
    {
        void SaveData(long loggerId, IList<ChartObject> dataItems, long motorPosition);

        /// <summary>
        /// Returns the new logger id as a long, and the other methods here take that id.
        /// </summary>
        long CreateLogger(int loggerExperimentNumber, long experimentId);

        List<ChartObject> LoadAllChartObject(long loggerId, IAppInfrastructure appInfrastructure, long lower);

        /// <summary>
        /// Returns the data along with a disposable resource through the ref argument, and the
        /// export flag is the only parameter that the reader variant lacks.
        /// </summary>
        IEnumerable<LoggerData> LoadAllLoggerData(long loggerId, long sensorId, DateTime startTime, long windowLength,
            long lower, ref IDisposable dbResource, bool export);

        IEnumerable<LoggerData> LoadLoggerDataForDevice(long deviceId, long loggerId, long sensorId,
            long lower, ref IDisposable dbResource);

        /// <summary>
        /// Uses the same filter as LoadAllLoggerData but returns the reader itself, which the
        /// caller must read and then dispose.
        /// </summary>
        SQLiteDataReader LoadAllLoggerDataReader(long loggerId, long sensorId, DateTime startTime, long windowLength,
            long lower);

        IList<Device> GetLoggerDevices(long loggerId);

        /// <summary>
        /// DAQs are looked up per logger and device, and export sensors per logger and DAQ, so the
        /// ids come from the calls above each one.
        /// </summary>
        IList<Daq> GetLoggerDaqs(long loggerId, long deviceId);

        IList<Sensor> GetLoggerSensors(long loggerId);

        IList<Sensor> GetLoggerExportSensors(long loggerId, long daqId);

        void CreateLoggerSensors(long loggerId, IEnumerable<ISensor> sensors);

        long GetAmountOfLoggerData(long loggerId);

        SessionMetrics MeasureSession(long loggerId);

        Tuple<DateTime, DateTime> GetBinaryDataAmount();
    }
}
