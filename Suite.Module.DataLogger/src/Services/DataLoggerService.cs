using System;
using System.Collections.Generic;
using System.Data.Entity.Core;
using System.Linq;
using Suite.Device.Firesting;
using Suite.Device.Interfaces;
using Suite.Device.BriteZa;
using Suite.Infrastructure;
using Suite.Module.Common.Services;
using Suite.Foundation;
using Suite.Foundation.Converters;
using Suite.Infrastructure.Interfaces;
using Suite.ServiceAgent;
using Suite.Utilities;
using System.Data.SQLite;
using System.Text;
using System.Data;

namespace Suite.Module.DataLogger.Services
{
    public class DataLoggerService : IDataLoggerService
    {
        #region Properties
        private const double LONG_DIVISION_CONST = 4.0;
        private const int SAMPLEDATA_BLOB_BLOCKSIZE = 2048;
        private const int LOGGERDATA_AMOUNT = 100000;

        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        #region IDataLoggerService Members
        /// <summary>
        /// Save given IList<ChartObject> by inserting records to database.
        /// </summary>
        /// <param name="loggerId">Id of logger on which data is stored.</param>
        /// <param name="dataItems">A generic list of ChartObjects.</param>
        /// <param name="motorPosition">Current motor position</param>
        public void SaveData(long loggerId, IList<ChartObject> dataItems, long motorPosition)
        {
            try
            {
                if ((dataItems != null) && dataItems.Count > 0)
                {
                    using (var db = new ExperimentDB(SuiteConnection.ConnectionString))
                    {
                        int count = 0;

                        // add data in a batch - save to database only after a certain amount of writes
                        foreach (var dataItem in dataItems)
                        {
                            // Time is stored as the DB time form of the chart category, so readers
                            // must use FromDBTime to get it back.
                            var loggerData = new LoggerData { LoggerId = loggerId, SensorId = dataItem.Sensor.Id, Time = UnixTimeConverter.ToDBTime(dataItem.Category), CalibrationId = dataItem.CalibrationId };

                            if (dataItem.ValueY != null) // Main value may not be null
                            {
                                if (dataItem.ValueY2 != null)// Second value can be null, some sensor does not have a calibrated value
                                {
                                    // Firesting V2 sensors keep the value without a float cast;
                                    // all other sensors are narrowed to float before storing.
                                    if (dataItem.Sensor.GetType() == typeof (SwFirestingSensorV2) || dataItem.Sensor.GetType() == typeof (FirestingV2TemperatureSensor))
                                    {
                                        loggerData.CalibratedSensorSignal = dataItem.ValueY2;
                                    }
                                    else
                                    {
                                        loggerData.CalibratedSensorSignal = (float) dataItem.ValueY2;
                                    }
                                }

                                if (dataItem.Sensor.GetType() == typeof(SwFirestingSensorV2) || dataItem.Sensor.GetType() == typeof(FirestingV2TemperatureSensor))
                                {
                                    loggerData.SensorSignal = dataItem.ValueY;
                                }
                                else
                                {
                                    loggerData.SensorSignal = (float)dataItem.ValueY;
                                }
                            }
                            else // Note that main value is null, works as a flag for alarm!
                            {
                                // A null main value is stored as an empty row, which later reads
                                // treat as an alarm marker.
                                loggerData.IsEmpty = true;
                            }
                            loggerData.MotorPositionZ = motorPosition;
                            db.LoggerDatas.Add(loggerData);

                            count++;

                            // Changes are flushed every LOGGERDATA_AMOUNT items so the tracked
                            // change set stays bounded; the final SaveChanges stores the
                            // remainder.
                            if (count >= LOGGERDATA_AMOUNT)
                            {
                                db.SaveChanges();
                                count = 0;
                            }
                        }
                        db.SaveChanges();
                    }
                }
            }
            catch (EntityException entityException)
            {
                Log.Error("A critical error ocurred! Are you saving database file in a cloud service?");
                Log.Error(entityException.Message, entityException);
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so the caller is not told that some or all rows
                // were not saved.
                Log.Warn(ex.Message, ex);
            }
        }
        /// <summary>
        /// Creates a logger, inserts LoggerRecord
        /// </summary>
        public long CreateLogger(int loggerExperimentNumber, long experimentId)
        {
            long id;
            using (var db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                var logger = new Logger
                {
                    ExperimentId = experimentId,
                    CreatedDate = UnixTimeConverter.ToDBTime(SteadyClock.Now),
                    Name = "Logger " + loggerExperimentNumber
                };
                db.Loggers.Add(logger);
                db.SaveChanges();
                // The Id is only filled in after SaveChanges, so it must be read after saving.
                id = logger.Id;
            }
            return id;
        }
        /// <summary>
        /// Load all charobjects belonging to a logger.
        /// </summary>
        /// <param name="loggerId">Id of logger</param>
        /// <param name="appInfrastructure">AppInfrastructure, used to extract sensors that are used in the logger</param>
        /// <returns>A generic list of Chartobjects</returns>
        public List<ChartObject> LoadAllChartObject(long loggerId, IAppInfrastructure appInfrastructure, long lower)
        {
            List<ChartObject> chartobjects = new List<ChartObject>();

            try
            {
                using (var db = new ExperimentDB(SuiteConnection.ConnectionString))
                {
                    db.Configuration.AutoDetectChangesEnabled = false;

                    // One page of rows with Id greater than lower, up to LOGGERDATA_AMOUNT; the
                    // last Id returned is the lower for the next page.
                    foreach (var ld in db.LoggerDatas.AsNoTracking().Where(ld => ld.LoggerId == loggerId && ld.Id > lower).Take(LOGGERDATA_AMOUNT))
                    {
                        ISensor sensor = null;
                        // Every device sensor is scanned for every row; if Ids repeat, the last
                        // match wins.
                        foreach (var daq in appInfrastructure.DeviceManager.ExperimentDaqDevices)
                        {
                            foreach (ISensor s in daq.Sensors)
                            {
                                if (s.Id == ld.SensorId)
                                {
                                    sensor = s;
                                }
                            }
                        }

                        // A missing sensor is only logged, and the ChartObject is still added with
                        // a null Sensor.
                        if (sensor == null)
                        {
                            Log.Error("There was an error loading the logger data, could not find the sensor");
                        }

                        chartobjects.Add(new ChartObject
                        {
                            Id = (int)ld.Id,
                            Sensor = sensor,
                            Category = UnixTimeConverter.FromDBTime(ld.Time),
                            ValueY = ld.SensorSignal,
                            ValueY2 = ld.CalibratedSensorSignal
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warn(ex.Message, ex);
            }
            return chartobjects;
        }

        /// <summary>
        /// Gets the number of loggerdata records connected to a logger.
        /// </summary>
        public long GetAmountOfLoggerData(long loggerId)
        {
            using (var db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                db.Configuration.AutoDetectChangesEnabled = false;

                return db.LoggerDatas.AsNoTracking().Count(ld => ld.LoggerId == loggerId);
            }
        }

        /// <summary>
        /// Checks if the specified sensor uses SQLite BLOBs for logger data
        /// </summary>
        /// <param name="db">Entity Framework context</param>
        /// <param name="loggerId">Logger id</param>
        /// <param name="sensorId">Sensor id</param>
        private bool HasBinarySensorData(ExperimentDB db, long loggerId, long sensorId)
        {
            return db.SensorDatas.Any(d => d.LoggerId == loggerId && d.SensorId == sensorId);
        }

        /// <summary>
        /// Load all LoggerData records for a given sensor.
        /// </summary>
        /// <param name="loggerId">Id of logger</param>
        /// <param name="sensorId">Id of sensor</param>
        public IEnumerable<LoggerData> LoadAllLoggerData(long loggerId, long sensorId, DateTime startTime, long windowLength, long lower, ref IDisposable dbResource, bool export)
        {
            using (var db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                // Sensors with SensorData rows are stored as BLOB blocks; all others fall back to
                // one LoggerData row per sample.
                if (HasBinarySensorData(db, loggerId, sensorId))
                {
                    return LoadAllLoggerDataBinary(loggerId, sensorId, startTime, windowLength, lower);
                }

                // The legacy query builds its own context and hands it out through dbResource; the
                // caller must dispose it after enumerating, because the context opened here is
                // disposed on return.
                return LoadAllLoggerDataLegacy(loggerId, sensorId, lower, ref dbResource, export, windowLength, startTime);
            }
        }

        /// <summary>
        /// One part of a sensor's readings in the logger for the export of its device: the rows
        /// after the id lower, as LoadAllLoggerData reads them for an export.
        /// </summary>
        public IEnumerable<LoggerData> LoadLoggerDataForDevice(long deviceId, long loggerId, long sensorId, long lower, ref IDisposable dbResource)
        {
            return LoadAllLoggerData(loggerId, sensorId, DateTime.Now, -1, lower, ref dbResource, true);
        }

        /// <summary>
        /// Turns a reader value into a nullable struct, mapping DBNull to null instead of letting
        /// the cast throw.
        /// </summary>
        private T? CastDbNullable<T>(object value) where T: struct
        {
            T? result = null;
            if (!(value is DBNull))
            {
                result = (T)Convert.ChangeType(value, typeof(T));
            }
            return result;
        }

        public Tuple<DateTime, DateTime> GetBinaryDataAmount()
        {
            using (var connection = new SQLiteConnection("URI=file:" + SuiteConnection.CurrentDbPath))
            {
                connection.Open();

                // Stays null when SensorData has no rows, so callers must handle a null result.
                Tuple<DateTime, DateTime> result = null;

                long length = 0;

                using (var cmd = new SQLiteCommand(connection))
                {
                    // NOTE: Length counts bytes, but .NET byte arrays are divided by 4 to convert to a float array
                    // Length for LoggerData has been adjusted to match
                    cmd.CommandText = "SELECT length(DataRaw), length(DataCalibrated) FROM SensorData ORDER BY ROWID ASC LIMIT 1";
                    var readResult = cmd.ExecuteReader();

                    if (readResult.Read())
                    {
                        var lengthRaw = CastDbNullable<long>(readResult.GetValue(0));
                        var lengthCalibrated = CastDbNullable<long>(readResult.GetValue(1));

                        // length is set when the first row has raw or calibrated data; if both
                        // are missing, length stays 0 and the end time equals the start time.
                        if (lengthRaw.HasValue || lengthCalibrated.HasValue)
                        {
                            // The raw length takes priority; the calibrated length is used only
                            // when the raw blob is NULL.
                            length = lengthRaw ?? lengthCalibrated.Value;
                        }
                    }
                }

                using (var cmd = new SQLiteCommand(connection))
                {
                    cmd.CommandText = "SELECT SampleRate, TimeBase from SensorData ORDER BY ROWID ASC LIMIT 1";
                    using (SQLiteDataReader dr = cmd.ExecuteReader())
                    {
                        int sampleRateOrdinal = dr.GetOrdinal("SampleRate");
                        int timeBaseOrdinal = dr.GetOrdinal("TimeBase");

                        if (dr.Read())
                        {
                            // NOTE: There is assumed to be 1 or more chunks per session, but those are not queried for when loading an older file
                            // There are also currently (this might change) sessions with zero chunks. We get away with this because active
                            // sessions can't be measured and inactive sessions can't really be loaded in any meaningful way (no records)
                            // for the legacy format. Ways of fixing this include separate queries for the chunk count of the selected logger
                            DateTime startTime = UnixTimeConverter.FromDBTime(dr.GetInt64(timeBaseOrdinal));
                            int sampleRate = dr.GetInt32(sampleRateOrdinal);
                            // length is in bytes, so dividing by LONG_DIVISION_CONST (4) and
                            // by the sample rate gives the seconds. Example: 8000 bytes
                            // at 100 Hz gives 8000 / 4 / 100 = 20 s after the start.
                            DateTime endTime = startTime.AddSeconds((double)length / LONG_DIVISION_CONST * (1.0 / sampleRate));

                            result = Tuple.Create(startTime, endTime);
                        }
                    }
                }

                return result;
            }
        }

        public SQLiteDataReader LoadAllLoggerDataReader(long loggerId, long sensorId, DateTime startTime, long windowLength, long lower)
        {
            // Create a new dedicated connection, so that the data reader below doesn't interfere with data logging
            SQLiteConnection connection = new SQLiteConnection("URI=file:" + SuiteConnection.CurrentDbPath);
            connection.Open();

            // The best query we can construct creates an executable sql statement. Parameters are bound prior to execution
            SQLiteCommand cmd = new SQLiteCommand(@"
        SELECT Id, Time, SensorSignal, CalibratedSensorSignal
        FROM   LoggerData
        WHERE  LoggerId=@L AND SensorId=@S AND Id > @Lower
        ORDER BY Id
        LIMIT  @Take;", connection);

            cmd.Parameters.AddWithValue("@L", loggerId);
            cmd.Parameters.AddWithValue("@S", sensorId);
            cmd.Parameters.AddWithValue("@Lower", lower);
            // windowLength is the page size and lower is the last Id already read, so paging
            // continues by passing the last Id returned.
            cmd.Parameters.AddWithValue("@Take", windowLength);

            // CloseConnection ties the dedicated connection to the reader, so the caller must
            // dispose the reader to release it; SequentialAccess requires reading the columns in
            // order.
            return cmd.ExecuteReader(CommandBehavior.CloseConnection | CommandBehavior.SequentialAccess);
        }

        public SessionMetrics MeasureSession(long loggerId)
        {
            SessionMetrics metrics = new SessionMetrics();
            metrics.SensorFrequencies = new List<SessionSensorFrequencies>();
            DateTime startTime = DateTime.MaxValue;
            DateTime endTime = DateTime.MinValue;

            using (var connection = new SQLiteConnection("URI=file:" + SuiteConnection.CurrentDbPath))
            {
                connection.Open();

                using (var cmdSensorDevices = connection.CreateCommand())
                {
                    cmdSensorDevices.CommandText = @"SELECT Sensor.Id, CalibrationType FROM Sensor, LoggerSensor WHERE Sensor.Id = LoggerSensor.SensorId AND LoggerSensor.LoggerId = @loggerId";
                    cmdSensorDevices.Parameters.AddWithValue("@loggerId", loggerId);

                    var sensorDevicesReader = cmdSensorDevices.ExecuteReader();

                    while (sensorDevicesReader.Read())
                    {
                        // Set the sensor id for the metrics we are going to compile
                        int sensorId = sensorDevicesReader.GetInt32(0);

                        // Set if we are going to use calibration or raw (default is raw)
                        bool useCalibration = CalibrationTypeConverter.Convert(sensorDevicesReader.GetInt32(1)) == CalibrationType.Linear;

                        bool foundRate = false;

                        using (var cmdSensorData = connection.CreateCommand())
                        {
                            string table = useCalibration ? "DataCalibrated" : "DataRaw";
                            cmdSensorData.CommandText = @"SELECT SampleRate, TimeBase, Length(" + table + ") AS DataLength FROM SensorData WHERE LoggerId = @loggerId AND SensorId = @sensorId";
                            cmdSensorData.Parameters.AddWithValue("@loggerId", loggerId);
                            cmdSensorData.Parameters.AddWithValue("@sensorId", sensorId);

                            bool startTimeComparison = true;

                            var sensorDataReader = cmdSensorData.ExecuteReader();

                            while (sensorDataReader.Read())
                            {
                                try
                                {
                                    // NOTE: The blocks are saved as a byte array, but the data is a float array, therefor we need to do an int divison (by sizeof(float))
                                    int sensorLength = sensorDataReader.GetInt32(2) / 4;
                                    metrics.Length += sensorLength;

                                    // Only the first block of each sensor sets the rate and
                                    // start/end time; later blocks only add to Length.
                                    if (startTimeComparison)
                                    {
                                        // Calculate the start time and the end time based on the block(s)
                                        int sensorFrequency = sensorDataReader.GetInt32(0);
                                        DateTime blockStartTime = UnixTimeConverter.FromDBTime(sensorDataReader.GetInt64(1));
                                        if (blockStartTime < startTime)
                                        {
                                            startTime = blockStartTime;
                                        }

                                        // End of the block is its start plus samples divided by
                                        // rate. Example: 512 samples at 256 Hz end 2 s after the
                                        // time base.
                                        DateTime blockEndTime = blockStartTime.AddSeconds((1.0 / sensorFrequency) * sensorLength);
                                        if (blockEndTime > endTime)
                                        {
                                            endTime = blockEndTime;
                                        }

                                        // Add sample rates, as average is calculated afterwards
                                        metrics.Rate += sensorFrequency;

                                        metrics.SensorFrequencies.Add(new SessionSensorFrequencies()
                                        {
                                            LoggerId = loggerId,
                                            SensorId = sensorId,
                                            SensorFrequency = sensorFrequency,
                                            SensorLength = sensorLength
                                        });

                                        startTimeComparison = false;
                                        foundRate = true;
                                    }
                                }
                                catch (InvalidCastException)
                                {
                                    // NOTE: Some sensors don't have calibrated values, when this is the case length becomes 0 and therefor we instead
                                    // query the time stamps and compute time from the average of the time difference between samples.
                                }
                            }

                            // A sensor with BLOB data skips the per-row fallback below.
                            if (foundRate)
                            {
                                continue;
                            }

                            cmdSensorData.Reset();
                            // Fallback for sensors without usable BLOB data: the first up to ten
                            // timestamps give an estimate of the rate.
                            cmdSensorData.CommandText = @"SELECT Time FROM LoggerData WHERE LoggerId = @loggerId AND SensorId = @sensorId LIMIT 10";

                            var dataReader = cmdSensorData.ExecuteReader();

                            int n = 0;
                            DateTime start = new DateTime();
                            DateTime end = new DateTime();

                            while (dataReader.Read())
                            {
                                DateTime current = UnixTimeConverter.FromDBTime(dataReader.GetInt64(0));
                                if (n == 0)
                                {
                                    start = current;
                                }
                                else
                                {
                                    end = current;
                                }
                                n++;
                            }
                            if (n >= 2)
                            {
                                // Samples counted over the span between the first and last
                                // timestamp. Example: 10 samples spread over 4.5 s give (int)2.2 =
                                // 2 per second.
                                int loggerRate = (int)(n / (end - start).TotalSeconds);
                                // Truncation can give 0 for slow sensors, which would make the 1.0
                                // / loggerRate below infinite; the rate is held at 1 or more.
                                loggerRate = Math.Max(loggerRate, 1); // make sure the logger rate is greater than zero

                                cmdSensorData.Reset();
                                // Count(SensorSignal) skips NULL signals, so rows stored as empty
                                // alarm markers are not counted in the length.
                                cmdSensorData.CommandText = @"SELECT Count(SensorSignal) FROM LoggerData WHERE LoggerId = @loggerId AND SensorId = @sensorId";
                                // Reset clears the parameter bindings, so both parameters are
                                // added again before this query runs.
                                cmdSensorData.Parameters.AddWithValue("@loggerId", loggerId);
                                cmdSensorData.Parameters.AddWithValue("@sensorId", sensorId);
                                long loggerDataLength = (long)cmdSensorData.ExecuteScalar();
                                metrics.Rate += loggerRate;
                                metrics.Length += loggerDataLength;

                                metrics.SensorFrequencies.Add(new SessionSensorFrequencies()
                                {
                                    LoggerId = loggerId,
                                    SensorId = sensorId,
                                    SensorFrequency = loggerRate,
                                    SensorLength = loggerDataLength
                                });

                                // Estimated end of the log: first timestamp plus row count divided
                                // by the estimated rate. Example: 600 rows at 2 per second end 300
                                // s after start.
                                DateTime calculatedLoggerDuration = start.AddSeconds((1.0 / loggerRate) * loggerDataLength);
                                // NOTE: We only use the times for determining the log start and end, since a logger can start some time after
                                // experiment has started. Similarly a logger can finish before the experiment does
                                if (start < startTime)
                                {
                                    startTime = start;
                                }

                                if (calculatedLoggerDuration > endTime)
                                {
                                    endTime = calculatedLoggerDuration;
                                }
                            }
                        }
                    }
                }
            }
            // With no sensors or no data, StartTime stays DateTime.MaxValue and EndTime stays
            // DateTime.MinValue.
            metrics.StartTime = startTime;
            metrics.EndTime = endTime;

            return metrics;
        }

        public List<SessionMetrics> MeasureSessionSensors(long loggerId)
        {
            // SessionMetrics is a struct, so each Add stores a copy of metrics as it is then: Length
            // keeps adding up over the sensors, and the start and end times set at the end reach
            // no entry.
            SessionMetrics metrics = new SessionMetrics { };
            List<SessionMetrics> sensorMetrics = new List<SessionMetrics>();
            DateTime startTime = DateTime.MaxValue;
            DateTime endTime = DateTime.MinValue;

            using (var connection = new SQLiteConnection("URI=file:" + SuiteConnection.CurrentDbPath))
            {
                connection.Open();

                using (var cmdSensorDevices = connection.CreateCommand())
                {
                    cmdSensorDevices.CommandText = @"SELECT Sensor.Id, CalibrationType FROM Sensor, LoggerSensor WHERE Sensor.Id = LoggerSensor.SensorId AND LoggerSensor.LoggerId = @loggerId";
                    cmdSensorDevices.Parameters.AddWithValue("@loggerId", loggerId);

                    var sensorDevicesReader = cmdSensorDevices.ExecuteReader();

                    while (sensorDevicesReader.Read())
                    {
                        // Set the sensor id for the metrics we are going to compile
                        int sensorId = sensorDevicesReader.GetInt32(0);

                        // Set if we are going to use calibration or raw (default is raw)
                        bool useCalibration = CalibrationTypeConverter.Convert(sensorDevicesReader.GetInt32(1)) == CalibrationType.Linear;

                        bool foundRate = false;

                        using (var cmdSensorData = connection.CreateCommand())
                        {
                            string table = useCalibration ? "DataCalibrated" : "DataRaw";
                            cmdSensorData.CommandText = @"SELECT SampleRate, TimeBase, Length(" + table + ") AS DataLength FROM SensorData WHERE LoggerId = @loggerId AND SensorId = @sensorId";
                            cmdSensorData.Parameters.AddWithValue("@loggerId", loggerId);
                            cmdSensorData.Parameters.AddWithValue("@sensorId", sensorId);

                            bool startTimeComparison = true;

                            var sensorDataReader = cmdSensorData.ExecuteReader();

                            while (sensorDataReader.Read())
                            {
                                try
                                {
                                    // NOTE: The blocks are saved as a byte array, but the data is a float array, therefor we need to do an int divison (by sizeof(float))
                                    int sensorLength = sensorDataReader.GetInt32(2) / 4;
                                    metrics.Length += sensorLength;

                                    if (startTimeComparison)
                                    {
                                        // Calculate the start time and the end time based on the block(s)
                                        int sensorFrequency = sensorDataReader.GetInt32(0);
                                        DateTime blockStartTime = UnixTimeConverter.FromDBTime(sensorDataReader.GetInt64(1));
                                        if (blockStartTime < startTime)
                                        {
                                            startTime = blockStartTime;
                                        }

                                        DateTime blockEndTime = blockStartTime.AddSeconds((1.0 / sensorFrequency) * sensorLength);
                                        if (blockEndTime > endTime)
                                        {
                                            endTime = blockEndTime;
                                        }

                                        // Rate holds this sensor's rate.
                                        metrics.Rate = sensorFrequency;

                                        sensorMetrics.Add(metrics);

                                        startTimeComparison = false;
                                        foundRate = true;
                                    }
                                }
                                catch (InvalidCastException)
                                {
                                    // NOTE: Some sensors don't have calibrated values, when this is the case length becomes 0 and therefor we instead
                                    // query the time stamps and compute time from the average of the time difference between samples.
                                }
                            }

                            if (foundRate)
                            {
                                continue;
                            }

                            cmdSensorData.Reset();
                            cmdSensorData.CommandText = @"SELECT Time FROM LoggerData WHERE LoggerId = @loggerId AND SensorId = @sensorId LIMIT 10";

                            var dataReader = cmdSensorData.ExecuteReader();

                            int n = 0;
                            DateTime start = new DateTime();
                            DateTime end = new DateTime();

                            while (dataReader.Read())
                            {
                                DateTime current = UnixTimeConverter.FromDBTime(dataReader.GetInt64(0));
                                if (n == 0)
                                {
                                    start = current;
                                }
                                else
                                {
                                    end = current;
                                }
                                n++;
                            }
                            if (n >= 2)
                            {
                                int loggerRate = (int)(n / (end - start).TotalSeconds);
                                loggerRate = Math.Max(loggerRate, 1); // make sure the logger rate is greater than zero

                                cmdSensorData.Reset();
                                cmdSensorData.CommandText = @"SELECT Count(SensorSignal) FROM LoggerData WHERE LoggerId = @loggerId AND SensorId = @sensorId";
                                cmdSensorData.Parameters.AddWithValue("@loggerId", loggerId);
                                cmdSensorData.Parameters.AddWithValue("@sensorId", sensorId);
                                long loggerDataLength = (long)cmdSensorData.ExecuteScalar();
                                metrics.Rate = loggerRate;
                                // The copy is added before this sensor's length is counted.
                                sensorMetrics.Add(metrics);

                                metrics.Length += loggerDataLength;

                                DateTime calculatedLoggerDuration = start.AddSeconds((1.0 / loggerRate) * loggerDataLength);
                                // NOTE: We only use the times for determining the log start and end, since a logger can start some time after
                                // experiment has started. Similarly a logger can finish before the experiment does
                                if (start < startTime)
                                {
                                    startTime = start;
                                }

                                if (calculatedLoggerDuration > endTime)
                                {
                                    endTime = calculatedLoggerDuration;
                                }
                            }
                        }
                    }
                }
            }
            metrics.StartTime = startTime;
            metrics.EndTime = endTime;

            return sensorMetrics;
        }
        #endregion

        private IEnumerable<LoggerData> LoadAllLoggerDataBinary(long loggerId, long sensorId, DateTime startTime, long windowLength, long lower)
        {
            List<LoggerData> result = new List<LoggerData>();

            using (var connection = new SQLiteConnection("URI=file:" + SuiteConnection.CurrentDbPath))
            {
                connection.Open();
                using (var cmd = new SQLiteCommand(connection))
                {
                    cmd.CommandText = "SELECT SampleRate, TimeBase, DataRaw, DataCalibrated FROM SensorData WHERE LoggerId = @loggerId AND SensorId = @sensorId ORDER BY ROWID ASC";
                    cmd.Parameters.AddWithValue("@sensorId", sensorId);
                    cmd.Parameters.AddWithValue("@loggerId", loggerId);
                    using (var reader = cmd.ExecuteReader())
                    {
                        // SensorData rows for this logger and sensor are read in order as
                        // consecutive blocks; with no row the result is empty.
                        if (!reader.Read())
                        {
                            return result;
                        }
                        var sampleRate = reader.GetInt32(reader.GetOrdinal("SampleRate"));
                        var timeBase = UnixTimeConverter.FromDBTime(reader.GetInt64(reader.GetOrdinal("TimeBase")));
                        // A requested start before the block's time base is clamped to it so
                        // secondsIntoFile never goes negative.
                        if (startTime < timeBase)
                        {
                            startTime = timeBase;
                        }

                        double sampleTime = 1.0 / sampleRate;
                        var secondsIntoFile = (startTime - timeBase).TotalSeconds;
                        int totalSamplesRead = (int)windowLength;
                        // Byte offset of the first sample to read: whole samples skipped for
                        // startTime past the time base plus the paging offset, times four bytes
                        // per float. Example: 2.5 s into a 10 Hz block with lower = 3 gives (25 +
                        // 3) * 4 = 112.
                        long offset = ((int)(secondsIntoFile * sampleRate + lower)) * sizeof(float);// bytes per float
                        int totalBytesRead = totalSamplesRead * sizeof(float);

                        int blockSamplesRead = 0;
                        // Blob block size is 2048 bytes, so 2048 / 4 floats, a single block can therefore hold en maximum of 512 samples
                        byte[] readBufferRaw = new byte[SAMPLEDATA_BLOB_BLOCKSIZE];
                        byte[] readBufferCalibrated = new byte[SAMPLEDATA_BLOB_BLOCKSIZE];

                        // NOTE: For legacy export reasons (or malformed data) we cannot assume that either raw or calibrated data is present,
                        //  if both fail to load we return an empty result (which is valid, since IEnumerable has no notion of more data)
                        bool rawAvailable = !reader.IsDBNull(reader.GetOrdinal("DataRaw"));
                        bool calibratedAvailable = !reader.IsDBNull(reader.GetOrdinal("DataCalibrated"));
                        int rawOrdinal = reader.GetOrdinal("DataRaw");
                        int calOrdinal = reader.GetOrdinal("DataCalibrated");

                        // Byte position inside the blob for the next GetBytes call; it moves
                        // forward by whole floats only.
                        long blockByteOffset = offset;

                        while (blockSamplesRead < totalSamplesRead)
                        {
                            // Bytes still wanted, capped at one buffer. Example: windowLength 1000
                            // with 900 samples read gives min(4000 - 3600, 2048) = 400 bytes.
                            int blockBytesRead = (int)Math.Min(totalBytesRead - blockSamplesRead * sizeof(float), SAMPLEDATA_BLOB_BLOCKSIZE);
                            long bytesReadRaw = 0;
                            long bytesReadCalibrated = 0;
                            
                            if (rawAvailable)
                            {
                                bytesReadRaw = reader.GetBytes(rawOrdinal, blockByteOffset, readBufferRaw, 0, blockBytesRead);
                            }

                            if (calibratedAvailable)
                            {
                                bytesReadCalibrated = reader.GetBytes(calOrdinal, blockByteOffset, readBufferCalibrated, 0, blockBytesRead);
                            }

                            // Both columns returning no bytes moves on to the next block row, and
                            // the loop ends after the last one, so a window longer than the stored
                            // data yields fewer than windowLength items instead of looping forever.
                            if (bytesReadRaw == 0 && bytesReadCalibrated == 0) // no more data
                            {
                                long blockLength = Math.Max(rawAvailable ? reader.GetBytes(rawOrdinal, 0, null, 0, 0) : 0, calibratedAvailable ? reader.GetBytes(calOrdinal, 0, null, 0, 0) : 0);
                                if (reader.Read())
                                {
                                    blockByteOffset -= blockLength;
                                    rawAvailable = !reader.IsDBNull(rawOrdinal);
                                    calibratedAvailable = !reader.IsDBNull(calOrdinal);
                                    continue;
                                }
                                // NOTE: Haven't tested this, but it's the only indicator we have that the database file
                                // is malformed (or we have reached the end). Something that could cause this would be that the buffer
                                // offset in SQLite would be completely off. Looking at the SQLite source it consults the database file with an offset,
                                // and so we should get zeroes instead of incorrect sampling rate errors
                                break;
                            }

                            // Raw and calibrated blobs are read from the same offset, so the block
                            // advances by the longer of the two reads; a column that returned
                            // fewer bytes leaves older buffer contents in its tail for this block.
                            int longestBytesRead = (int)Math.Max(bytesReadRaw, bytesReadCalibrated);
                            // Align to float boundary
                            longestBytesRead -= (longestBytesRead % sizeof(float));
                            int blockSamplesAvailable = longestBytesRead / sizeof(float);

                            for (int i = 0; i < blockSamplesAvailable && blockSamplesRead < totalSamplesRead; blockSamplesRead++, i++)
                            {
                                float? raw = rawAvailable ? (float?)BitConverter.ToSingle(readBufferRaw, i * sizeof(float)) : null;
                                float? calibrated = calibratedAvailable ? (float?)BitConverter.ToSingle(readBufferCalibrated, i * sizeof(float)) : null;
                                // Sample time counts from startTime (clamped to the time base),
                                // not from the time base itself, plus the paging offset lower.
                                var time = startTime.AddSeconds((blockSamplesRead + lower) * sampleTime);

                                result.Add(new LoggerData()
                                {
                                    Id = blockSamplesRead + lower + 1, // LoggerData.Id starts at 1, not 0
                                    LoggerId = loggerId,
                                    SensorId = sensorId,
                                    SensorSignal = raw,
                                    CalibratedSensorSignal = calibrated,
                                    Time = UnixTimeConverter.ToDBTime(time),
                                });
                            }

                            blockByteOffset += longestBytesRead;
                        }

                        return result;
                    }
                }
            }
        }

        private IQueryable<LoggerData> LoadAllLoggerDataLegacy(long loggerId, long sensorId, long lower, ref IDisposable dbResource, bool export, long windowLength, DateTime startTime)
        {
            try
            {
                var db = new ExperimentDB(SuiteConnection.ConnectionString);

                db.Configuration.AutoDetectChangesEnabled = false;
                db.Configuration.ValidateOnSaveEnabled = false;

                // Ownership of this context passes to the caller through dbResource, since the
                // returned IQueryable needs it to stay open until enumerated.
                dbResource = db;

                // Export pages by Id only and ignores startTime and windowLength, taking up to
                // LOGGERDATA_AMOUNT rows ordered by time.
                if (export)
                {
                    return
                        db.LoggerDatas.AsNoTracking().Where(
                            ld =>
                                ld.LoggerId == loggerId && ld.SensorId == sensorId && ld.Id > lower).OrderBy(ld => ld.Time).Take(LOGGERDATA_AMOUNT);
                }


                // Only rows strictly after startTime are returned; a row exactly at startTime is
                // skipped.
                var timestamp = UnixTimeConverter.ToDBTime(startTime);

                // Boom! Stuff getting complicated!
                var result = db.LoggerDatas.AsNoTracking().Where(
                    ld =>
                        ld.LoggerId == loggerId && ld.Time > timestamp && ld.SensorId == sensorId && ld.Id > lower)
                    .Take((int)windowLength);

                // Fetch it here to dispose the DB
                result.ToList();

                return result;
            }
            catch (Exception ex)
            {
                Log.Warn(ex.Message, ex);
            }
            // On any failure null is returned instead of an empty sequence, and dbResource may
            // already hold the context.
            return null;
        }

        public IList<Suite.ServiceAgent.Device> GetLoggerDevices(long loggerId)
        {
            var devices = new List<Suite.ServiceAgent.Device>();
            using (var db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                foreach (long deviceId in (from s in db.Sensors
                                          join ls in db.LoggerSensors on s.Id equals ls.SensorId
                                          where ls.LoggerId == loggerId
                                          select s.DeviceId).Distinct())
                {
                    // A deviceId with no matching Device row is treated as a broken file and
                    // throws instead of being skipped.
                    Suite.ServiceAgent.Device device = db.Devices.Where(d => d.Id == deviceId).FirstOrDefault();
                    if (device == null)
                    {
                        Log.Error(String.Format("Invalid database file: Device record with Id = {0} is missing", deviceId));
                        throw new Exception("Missing device record");
                    }
                    devices.Add(device);
                }
            }
            return devices;
        }

        public IList<Daq> GetLoggerDaqs(long loggerId, long deviceId)
        {
            var daqs = new List<Daq>();
            using (var db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                foreach (long daqId in (from s in db.Sensors
                                        join ls in db.LoggerSensors on s.Id equals ls.SensorId
                                        where ls.LoggerId == loggerId && s.DeviceId == deviceId
                                        select s.DaqId).Distinct())
                {
                    // The same missing-record rule applies to acquisition units; the message uses
                    // the device wording.
                    Daq daq = db.Daqs.Where(d => d.Id == daqId).FirstOrDefault();
                    if (daq == null)
                    {
                        Log.Error(String.Format("Invalid database file: Device record with Id = {0} is missing", daqId));
                        throw new Exception("Missing device record");
                    }
                    daqs.Add(daq);
                }
            }
            return daqs;
        }

        public IList<Sensor> GetLoggerExportSensors(long loggerId, long daqId)
        {
            List<Sensor> sensors = null;
            // retrieve all chart objects (sensors in columns) in logger
            using (var db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                sensors = (from s in db.Sensors
                           join ls in db.LoggerSensors on s.Id equals ls.SensorId
                           where s.DaqId == daqId && ls.LoggerId == loggerId
                           orderby s.DeviceId
                           select s).ToList();
            }
            return sensors;
        }

        public IList<Sensor> GetLoggerSensors(long loggerId)
        {
            List<Sensor> sensors = null;
            // retrieve all chart objects (sensors in columns) in logger
            using (var db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                sensors = (from s in db.Sensors
                           join ls in db.LoggerSensors on s.Id equals ls.SensorId
                           where ls.LoggerId == loggerId
                           orderby s.DeviceId
                           select s).ToList();
            }
            return sensors;
        }

        public void CreateLoggerSensors(long loggerId, IEnumerable<ISensor> sensors)
        {
            // Create a LoggerSensor linking record for all sensors that were present during the logging

            using (var db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                foreach (ISensor sensor in sensors)
                {
                    // SaveChanges runs once per sensor, so if one insert fails the links saved
                    // before it stay in place.
                    LoggerSensor ls = new LoggerSensor { LoggerId = loggerId, SensorId = sensor.Id };
                    db.LoggerSensors.Add(ls);
                    db.SaveChanges();
                }
            }
        }
    }
}
