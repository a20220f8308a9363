using System;
using System.Collections.Generic;
using System.IO;
using Suite.ServiceAgent;
using System.Linq;
using log4net;
using System.Data.SQLite;
using System.Reflection;
using Suite.Utilities;
using System.Diagnostics;

namespace Suite.Device.FieldMultimeter.Plugins.Export
{
    internal class Model : IModel
    {
        private static readonly string VECTOR_LOCATOR = "dev1@nortekVector";
        private static readonly string FOM_1_LOCATOR = "p1_1@firestingII";
        private static readonly string FOM_2_LOCATOR = "p1_2@firestingII";
        private static readonly int EXPECTED_DATA_VERSION = 0;
        private static readonly int EXPECTED_TIME_TYPE = 0;
        private static readonly int EXPECTED_SAMPLE_TYPE = 1;
        /// <summary>
        /// The pattern has up to 339 optional decimals, so the full precision of the double is
        /// written. Trailing zeros are dropped, and row 0 prints as "0".
        /// </summary>
        private static readonly string ELAPSED_TIME_FORMAT = "0." + new string('#', 339);
        private static readonly string VECTOR_VALUE_FORMAT = "0.00";
        private static readonly string SIGNAL_VALUE_FORMAT = "0.000";
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private string experimentDbPath_;
        private string experimentDBConnectionString_;

        #region Constructors
        public Model(string experimentDbPath, string experimentDBConnectionString)
        {
            experimentDbPath_ = experimentDbPath;
            experimentDBConnectionString_ = experimentDBConnectionString;
        }
        #endregion

        #region IModel interface

        /// <summary>
        /// Determines if the model has data.
        /// </summary>
        /// <returns>True if the model has EC data; otherwise, false.</returns>
        public bool HasData()
        {
            using (var db = new ExperimentDB(experimentDBConnectionString_))
            {
                // does the experiment have the vector Daq?
                return db.Daqs.Any(daq_ => daq_.Locator == VECTOR_LOCATOR);
            }
        }

        /// <summary>
        /// Queries sensors to export.
        /// </summary>
        /// <returns>Sensors to export or null if unable to read sensors.</returns>
        public IEnumerable<Sensor> QuerySensors()
        {
            var sensors = new List<Sensor>();
            using (var db = new ExperimentDB(experimentDBConnectionString_))
            {
                var session = GetExportedSession(db);
                if (session == null)
                {
                    return null;
                }

                var query = db.Sensors.Join(db.Daqs, sensor => sensor.DaqId, daq => daq.Id,
                    (sensor, daq) => new { sensor = sensor, daq = daq })
                    .Join(db.LoggerSensors, h__TransparentIdentifier0 => new {
                        SensorId = h__TransparentIdentifier0.sensor.Id,
                        LoggerId = session.Id
                    },
                        loggerSensor => new { loggerSensor.SensorId, loggerSensor.LoggerId },
                        (h__TransparentIdentifier0, loggerSensor) => h__TransparentIdentifier0.sensor);
                var sensors_ = query.ToList();
                using (SQLiteConnection connection = new SQLiteConnection("URI=file:" + experimentDbPath_))
                {
                    connection.Open();
                    // The export data is read only to confirm that the database has a vector DAQ,
                    // sensor, session and rate. If any is missing, no sensors are offered.
                    var exportData = ReadExportData(connection);
                    if (exportData == null)
                    {
                        return null;
                    }

                    foreach (var sensor in sensors_)
                    {
                        sensors.Add(sensor);
                    }
                }
            }

            return sensors;
        }

        /// <summary>
        /// Queries the sensors whose stored data can be exported beside the vector data.
        /// </summary>
        /// <returns>Sensors to export or null if unable to read sensors.</returns>
        public IEnumerable<Sensor> QueryExportableSensors(bool exportRawData = false)
        {
            var sensors = QuerySensors();
            if (sensors == null)
            {
                return null;
            }

            using (SQLiteConnection connection = new SQLiteConnection("URI=file:" + experimentDbPath_))
            {
                connection.Open();
                var exportData = ReadExportData(connection);
                return sensors.Where(sensor => exportRawData
                    ? InternalHasRawSensorData(connection, exportData, sensor)
                    : InternalHasSensorData(connection, exportData, sensor)).ToList();
            }
        }

        /// <summary>
        /// Exports EC data.
        /// </summary>
        /// <param name="outputPath">Output path to write exported data.</param>
        /// <param name="sensors"> Sensors to export.</param>
        /// <param name="isCancelled">Set to true to cancel export.</param>
        /// <param name="progressReporter">Reports progress as percentage.</param>
        /// <returns>Result.</returns>
        public ExportResult Export(
            string outputPath, 
            IEnumerable<Sensor> sensors, 
            ValueWrapper<bool> isCancelled,
            IProgressReporter progressReporter)
        {
            using (SQLiteConnection connection = new SQLiteConnection("URI=file:" + experimentDbPath_))
            {
                connection.Open();

                try
                {
                    var success = InternalExport(
                    connection,
                    outputPath,
                    sensors,
                    isCancelled,
                    progressReporter);
                    // A false result covers both cancellation and missing vector data. All of
                    // these map to the same generic error.
                    return success ? new ExportResult() : new ExportResult("Unknown error");
                }
                catch (IOException ex)
                {
                    Log.Error("I/O caught error while exporting EC data", ex);
                    return new ExportResult("Unable to write exported data");
                }
            }
        }

        /// <summary>
        /// Exports EC data.
        /// </summary>
        /// <param name="outputPath">Output path to write exported data.</param>
        /// <param name="sensors"> Sensors to export.</param>
        /// <param name="isCancelled">Set to true to cancel export.</param>
        /// <param name="progressReporter">Reports progress as percentage.</param>
        /// <returns>Result.</returns>
        public ExportResult ExportRaw(
            string outputPath,
            IEnumerable<Sensor> sensors,
            ValueWrapper<bool> isCancelled,
            IProgressReporter progressReporter)
        {
            using (SQLiteConnection connection = new SQLiteConnection("URI=file:" + experimentDbPath_))
            {
                connection.Open();

                try
                {
                    var success = InternalRawExport(
                    connection,
                    outputPath,
                    sensors,
                    isCancelled,
                    progressReporter);
                    return success ? new ExportResult() : new ExportResult("Unknown error");
                }
                catch (IOException ex)
                {
                    Log.Error("I/O caught error while exporting EC data", ex);
                    return new ExportResult("Unable to write exported data");
                }
            }
        }

        #endregion

        #region Implementation

        private static bool InternalHasSensorData(
            SQLiteConnection connection,
            ExportData exportData,
            Sensor sensor)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "SELECT " +
                    "TimeType, SampleType, SampleRate, DataVersion, Length(DataCalibrated) AS Length " +
                    "FROM SensorData " +
                    "WHERE LoggerId = @sessionId AND SensorId = @sensorId";
                command.Parameters.AddWithValue("@sessionId", exportData.SessionId);
                command.Parameters.AddWithValue("@sensorId", sensor.Id);
                var reader = command.ExecuteReader();

                // When no SensorData row exists, this falls through and returns true. Only a row
                // that is present and does not match is rejected.
                if (reader.Read())
                {
                    var dataVersion = reader.ReadField<Int64>("DataVersion");
                    if (dataVersion != EXPECTED_DATA_VERSION)
                    {
                        return false;
                    }

                    var timeType = reader.ReadField<Int64>("TimeType");
                    if (timeType != EXPECTED_TIME_TYPE)
                    {
                        return false;
                    }

                    var sampleType = reader.ReadField<Int64>("SampleType");
                    if (sampleType != EXPECTED_SAMPLE_TYPE)
                    {
                        return false;
                    }

                    var sampleRate = reader.ReadField<Int64>("SampleRate");
                    // Sensors whose rate does not divide the vector rate are rejected here. This
                    // matches the assertion made during export.
                    if (exportData.VectorSampleRate % sampleRate != 0)
                    {
                        return false;
                    }

                    // A NULL blob length means no calibrated data has been stored for this sensor
                    // in the session.
                    var fieldOrdinal = reader.GetOrdinal("Length");
                    if (reader.IsDBNull(fieldOrdinal))
                    {
                        return false;
                    }
                }
            }

            return true;
        }
        private static bool InternalHasRawSensorData(
            SQLiteConnection connection,
            ExportData exportData,
            Sensor sensor)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "SELECT " +
                    "TimeType, SampleType, SampleRate, DataVersion, Length(DataRaw) AS Length " +
                    "FROM SensorData " +
                    "WHERE LoggerId = @sessionId AND SensorId = @sensorId";
                command.Parameters.AddWithValue("@sessionId", exportData.SessionId);
                command.Parameters.AddWithValue("@sensorId", sensor.Id);
                var reader = command.ExecuteReader();

                if (reader.Read())
                {
                    var dataVersion = reader.ReadField<Int64>("DataVersion");
                    if (dataVersion != EXPECTED_DATA_VERSION)
                    {
                        return false;
                    }

                    var timeType = reader.ReadField<Int64>("TimeType");
                    if (timeType != EXPECTED_TIME_TYPE)
                    {
                        return false;
                    }

                    var sampleType = reader.ReadField<Int64>("SampleType");
                    if (sampleType != EXPECTED_SAMPLE_TYPE)
                    {
                        return false;
                    }

                    var sampleRate = reader.ReadField<Int64>("SampleRate");
                    if (exportData.VectorSampleRate % sampleRate != 0)
                    {
                        return false;
                    }

                    var fieldOrdinal = reader.GetOrdinal("Length");
                    // This check is the same as the calibrated one, but it tests the raw blob
                    // instead.
                    if (reader.IsDBNull(fieldOrdinal))
                    {
                        return false;
                    }
                }
            }

            return true;
        }
        private static long GetDataLength(SQLiteConnection connection, ExportData exportData, Sensor sensor)
        {
            long dataLength = 0;
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "SELECT Length(DataCalibrated) AS Length " +
                    "FROM SensorData " +
                    "WHERE LoggerId = @sessionId AND SensorId = @sensorId";
                command.Parameters.AddWithValue("@sessionId", exportData.SessionId);
                command.Parameters.AddWithValue("@sensorId", sensor.Id);
                var reader = command.ExecuteReader();

                var localDataLength = 0L;
                // Blob lengths are summed across every matching row. A sensor with no rows adds 0.
                while (reader.Read())
                {
                    var length = reader.ReadField<Int64>("Length");
                    localDataLength += length;
                }
                dataLength = localDataLength;
            }

            return dataLength;
        }
        private static long GetRawDataLength(SQLiteConnection connection, ExportData exportData, Sensor sensor)
        {
            long dataLength = 0;
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "SELECT Length(DataRaw) AS Length " +
                    "FROM SensorData " +
                    "WHERE LoggerId = @sessionId AND SensorId = @sensorId";
                command.Parameters.AddWithValue("@sessionId", exportData.SessionId);
                command.Parameters.AddWithValue("@sensorId", sensor.Id);
                var reader = command.ExecuteReader();

                var localDataLength = 0L;
                while (reader.Read())
                {
                    var length = reader.ReadField<Int64>("Length");
                    localDataLength += length;
                }
                dataLength = localDataLength;
            }

            return dataLength;
        }

        private static long? ReadVectorDaq(SQLiteConnection connection)
        {
            long? daqId = null;

            using (var command = connection.CreateCommand())
            {
                command.CommandText = "SELECT Id FROM Daq WHERE Locator = @locator";
                command.Parameters.AddWithValue("@locator", VECTOR_LOCATOR);
                // ExecuteScalar returns null when no DAQ matches, which gives a null result.
                daqId = (long?)command.ExecuteScalar();
            }

            return daqId;
        }

        private static long? ReadVectorSensorByIdx(SQLiteConnection connection, int idx)
        {
            long? sensorId = null;

            using (var command = connection.CreateCommand())
            {
                command.CommandText = "SELECT Sensor.Id FROM Sensor, Daq WHERE Sensor.DaqId = Daq.Id AND Daq.Locator = @locator ORDER BY Sensor.Id";
                command.Parameters.AddWithValue("@locator", VECTOR_LOCATOR);

                SQLiteDataReader reader = command.ExecuteReader();

                // The reader is stepped idx + 1 times, so idx is a zero-based position among the
                // vector DAQ's sensors, ordered by Id. It returns null if there are fewer sensors
                // than that.
                for (int i = 0; i < idx + 1; i++)
                {
                    if (!reader.Read())
                    {
                        return null;
                    }
                }

                // The "Id" field is read from the result, and the query selects only Sensor.Id for
                // it.
                sensorId = reader.ReadField<Int64>("Id");
            }

            return sensorId;
        }

        private static long? ReadFOMSensor(SQLiteConnection connection, String _locator)
        {
            long? sensorId = null;

            using (var command = connection.CreateCommand())
            {
                command.CommandText = "SELECT Sensor.Id FROM Sensor, Daq WHERE Sensor.DaqId = Daq.Id AND Daq.Locator = @locator ORDER BY Sensor.Id";
                command.Parameters.AddWithValue("@locator", _locator);

                SQLiteDataReader reader = command.ExecuteReader();

                // Only the first sensor of the DAQ, the one with the lowest Id, is used.
                if (!reader.Read())
                {
                    return null;
                }

                sensorId = reader.ReadField<Int64>("Id");
            }

            return sensorId;
        }

        private static string GetFOMDaqLocator(int _locator)
        {
            // Any value other than 1 maps to the second locator.
            return _locator == 1 ? FOM_1_LOCATOR : FOM_2_LOCATOR;
        }

        private static long? ReadVectorSampleRate(SQLiteConnection connection, long sessionId, long sensorId)
        {
            long? sampleRate = null;

            using (var command = connection.CreateCommand())
            {
                command.CommandText = "SELECT SampleRate FROM SensorData WHERE LoggerId = @sessionId AND SensorId = @sensorId";
                command.Parameters.AddWithValue("@sessionId", sessionId);
                command.Parameters.AddWithValue("@sensorId", sensorId);

                var reader = command.ExecuteReader();

                if (reader.Read())
                {
                    sampleRate = reader.ReadField<Int64>("SampleRate");
                }
            }

            return sampleRate;
        }

        private static ExportData ReadExportData(SQLiteConnection connection)
        {
            var vectorDaq = ReadVectorDaq(connection);
            if (vectorDaq == null)
            {
                Log.Error("Unable to read vector daq");
                return null;
            }

            var vectorDaq_ = (long)vectorDaq;
            // The first vector sensor, in Id order, provides the reference sample rate for the
            // whole export.
            var vectorSensor = ReadVectorSensorByIdx(connection, 0);
            if (vectorSensor == null)
            {
                Log.Error("Unable to read vector sensor");
                return null;
            }

            var vectorSensor_ = (long)vectorSensor;

            var sessionId = GetExportedSessionId(connection);
            // -1 is the value GetExportedSessionId returns when the Logger table is empty.
            if (sessionId == -1)
            {
                Log.Error("Unable to read a session to export");
                return null;
            }


            long? vectorSampleRate = ReadVectorSampleRate(connection, sessionId, vectorSensor_);

            if (vectorSampleRate == null)
            {
                Log.Error("Unable to read vector sample rate");
                return null;
            }

            var vectorSampleRate_ = (long)vectorSampleRate;

            return new ExportData(vectorDaq_, vectorSampleRate_, sessionId);
        }

        private static bool InternalExport(
            SQLiteConnection connection,
            string outputPath,
            IEnumerable<Sensor> sensors,
            ValueWrapper<bool> isCancelled,
            IProgressReporter progressReporter)
        {
            var exportData = ReadExportData(connection);
            if (exportData == null)
            {
                Log.Error("Experiment does not appear to be an EC experiment");
                return false;
            }

            var vectorVxSensor = ReadVectorSensorByIdx(connection, 0);
            if (vectorVxSensor == null)
            {
                Log.Error("Unable to read vx sensor");
                return false;
            }

            var vectorVxSensor_ = (long)vectorVxSensor;

            var vectorVySensor = ReadVectorSensorByIdx(connection, 1);
            if (vectorVySensor == null)
            {
                Log.Error("Unable to read vy sensor");
                return false;
            }

            var vectorVySensor_ = (long)vectorVySensor;

            var vectorVzSensor = ReadVectorSensorByIdx(connection, 2);
            if (vectorVzSensor == null)
            {
                Log.Error("Unable to read vz sensor");
                return false;
            }

            var vectorVzSensor_ = (long)vectorVzSensor;

            var presSensor = ReadVectorSensorByIdx(connection, 3);
            if (presSensor == null)
            {
                Log.Error("Unable to read pressure sensor");
                return false;
            }

            var presSensor_ = (long)presSensor;

            // compute total
            var totalMeasurements = 0L;
            foreach (var sensor in sensors)
            {
                var dataLength = GetDataLength(connection, exportData, sensor);
                totalMeasurements += dataLength;
            }

            using (var command = connection.CreateCommand())
            {
                command.CommandText = "SELECT " +
                    "TimeType, SampleRate, SampleType, DataVersion, DataCalibrated " +
                    "FROM SensorData " +
                    "WHERE LoggerId = @loggerId AND SensorId = @sensorId";

                var measurementsSoFar = 0L;
                foreach (var sensor in sensors)
                {
                    // New readers are opened for every sensor file, so the velocity and pressure
                    // columns are read again from the start for each exported sensor.
                    var columns = new List<ColumnData>
                    {
                        new ColumnData("vx", 
                            new DataReader(connection, exportData.SessionId, vectorVxSensor_)),
                        new ColumnData("vy",
                            new DataReader(connection, exportData.SessionId, vectorVySensor_)),
                        new ColumnData("vz",
                            new DataReader(connection, exportData.SessionId, vectorVzSensor_)),
                        new ColumnData(sensor.Type, 
                            new DataReader(connection, exportData.SessionId, sensor.Id)),
                        new ColumnData("pres",
                            new DataReader(connection, exportData.SessionId, presSensor_))
                    };

                    // Progress is tracked by the sensor's own column, at index 3. If the column
                    // list is reordered, this index must be kept in step with it.
                    var signalColumnData = columns[3];

                    var outputLeaf = GetSensorOutputLeaf(sensor);

                    // There is one file per sensor, named after the sensor. Two sensors whose
                    // cleaned names match would write to the same file, and the later one replaces
                    // the earlier.
                    using (var output = new StreamWriter(Path.Combine(outputPath, outputLeaf)))
                    {
                        output.Write("hour");
                        foreach (var columnData in columns)
                        {
                            output.Write('\t');
                            output.Write(columnData.Name);
                        }

                        output.WriteLine();

                        int measurementIdx = 0;
                        int eofCount = 0;

                        // One row is written per vector sample period. The loop runs until every
                        // column has reached its end, so the final row repeats the last values of
                        // all columns.
                        while (eofCount < columns.Count)
                        {
                            if (isCancelled.Value)
                            {
                                Log.Info("Export was cancelled");
                                // Returning from inside the using block closes the writer. The
                                // partly written file stays on disk.
                                return false;
                            }

                            // Elapsed hours equal the row index divided by the vector rate and by
                            // 3600. For example, row 230400 at 64 Hz gives 230400 / 64 / 3600 = 1
                            // hour. The time axis always uses the vector rate, whatever the
                            // column's own rate is.
                            var elapsedTime = (1.0 / exportData.VectorSampleRate) * measurementIdx / 3600.0;
                            output.Write(elapsedTime.ToString(ELAPSED_TIME_FORMAT));
                            foreach (var columnData in columns)
                            {
                                output.Write('\t');

                                // Each column's rate must divide the vector rate evenly so that
                                // the hold factor below is a whole number. For example, a vector
                                // rate of 64 with a column rate of 16 gives a factor of 4.
                                Trace.Assert(exportData.VectorSampleRate % columnData.Reader.SampleRate == 0);

                                float value;
                                // This is the number of output rows each sample of this column is
                                // held for. At the vector's own rate it is 1, so every row reads a
                                // new sample. At a quarter of the rate a new sample is read on
                                // every fourth row and the last value repeats in between.
                                var resamplingEnabled = exportData.VectorSampleRate / columnData.Reader.SampleRate;
                                // A new sample is read only when the row counter for this column
                                // is a multiple of the hold factor. An exhausted reader is never
                                // advanced again, so its column keeps repeating LastValid until
                                // every column has finished.
                                if (!columnData.Reader.IsEof && (columnData.ResamplingIndex % resamplingEnabled) == 0)
                                {
                                    if (columnData.Reader.MoveNext())
                                    {
                                        value = columnData.Reader.Current;
                                        // NaN samples are written as the previous good value. This
                                        // keeps gaps out of the text file. If a column starts with
                                        // NaN, it prints whatever LastValid held initially.
                                        if (!float.IsNaN(value))
                                        {
                                            columnData.LastValid = value;
                                        }
                                        else
                                        {
                                            value = columnData.LastValid;
                                        }
                                    }
                                    else
                                    {
                                        Trace.Assert(columnData.Reader.IsEof);
                                        value = columnData.LastValid;
                                        // Each column adds to eofCount exactly once, the first
                                        // time MoveNext fails. After that IsEof stays true and
                                        // this branch is skipped. The loop therefore ends only
                                        // after the longest column runs out, and shorter columns
                                        // are padded with their last value.
                                        ++eofCount;
                                    }

                                    // Resetting the counter to zero, and then incrementing it
                                    // below, makes the next read happen after exactly the hold
                                    // factor number of rows.
                                    columnData.ResamplingIndex = 0;
                                }
                                else
                                {
                                    value = columnData.LastValid;
                                }

                                if (!columnData.Reader.IsEof)
                                {
                                    columnData.ResamplingIndex++;
                                }

                                output.Write(value.ToString(SIGNAL_VALUE_FORMAT));
                            }
                            output.WriteLine();
                            measurementIdx++;

                            // Progress is reported every 10000 rows. It is measured by how far the
                            // signal column's reader has got, relative to the summed lengths of
                            // all sensors' blobs. The two units can differ, so the percentage is
                            // only approximate.
                            if (measurementIdx % 10000 == 0 && totalMeasurements > 0)
                            {
                                // roughly progress for multiple EC channels export may in over 100% if each do have different data sizes
                                int percentage = (int)(((measurementsSoFar + signalColumnData.Reader.Position) * 100) /
                                    totalMeasurements);
                                progressReporter.Report(percentage);
                            }
                        }
                    }

                    // This adds the signal reader's final position so that the next sensor's file
                    // continues the progress total instead of restarting from zero.
                    measurementsSoFar += signalColumnData.Reader.Position;
                }
            }

            return true;
        }


        private static bool InternalRawExport(
            SQLiteConnection connection,
            string outputPath,
            IEnumerable<Sensor> sensors,
            ValueWrapper<bool> isCancelled,
            IProgressReporter progressReporter)
        {
            bool allChannels = true;
            var exportData = ReadExportData(connection);
            if (exportData == null)
            {
                Log.Error("Experiment does not appear to be an EC experiment");
                return false;
            }

            var vectorVxSensor = ReadVectorSensorByIdx(connection, 0);
            if (vectorVxSensor == null)
            {
                Log.Error("Unable to read vx sensor");
                return false;
            }

            var vectorVxSensor_ = (long)vectorVxSensor;

            var vectorVySensor = ReadVectorSensorByIdx(connection, 1);
            if (vectorVySensor == null)
            {
                Log.Error("Unable to read vy sensor");
                return false;
            }

            var vectorVySensor_ = (long)vectorVySensor;

            var vectorVzSensor = ReadVectorSensorByIdx(connection, 2);
            if (vectorVzSensor == null)
            {
                Log.Error("Unable to read vz sensor");
                return false;
            }

            var vectorVzSensor_ = (long)vectorVzSensor;

            var presSensor = ReadVectorSensorByIdx(connection, 3);
            if (presSensor == null)
            {
                Log.Error("Unable to read pressure sensor");
                return false;
            }

            var presSensor_ = (long)presSensor;

            var vectorTempSensor = ReadVectorSensorByIdx(connection, 4);
            if (vectorTempSensor == null)
            {
                Log.Error("Unable to read pressure sensor");
                return false;
            }

            var vectorTempSensor_ = (long)vectorTempSensor;

            // -1 marks a missing FOM sensor. When either sensor is missing, allChannels is false
            // and the FOM columns are left out.
            var FOM1Sensor_ = -1L;
            var FOM1Locator = GetFOMDaqLocator(1);

            if (FOM1Locator == "")
            {
                Log.Error("Unable to read FOM 1.1 daq locator");
                return false;
            }

            var FOM1Sensor = ReadFOMSensor(connection, FOM1Locator);
            if (FOM1Sensor == null)
            {
                Log.Error("Unable to read FOM 1.1 sensor");
                allChannels = false;
            }
            else
            {
                FOM1Sensor_ = (long)FOM1Sensor;
            }

            var FOM2Sensor_ = -1L;
            var FOM2Locator = GetFOMDaqLocator(2);
            if (FOM2Locator == "")
            {
                Log.Error("Unable to read FOM 1.2 daq locator");
                return false;
            }

            var FOM2Sensor = ReadFOMSensor(connection, FOM2Locator);
            if (FOM2Sensor == null)
            {
                Log.Error("Unable to read FOM 1.2 sensor");
                allChannels = false;
            }
            else
                FOM2Sensor_ = (long)FOM2Sensor;


            // compute total
            var totalMeasurements = 0L;
            foreach (var sensor in sensors)
            {
                var dataLength = GetRawDataLength(connection, exportData, sensor);
                totalMeasurements += dataLength;
            }

            using (var command = connection.CreateCommand())
            {
                command.CommandText = "SELECT " +
                    "TimeType, SampleRate, SampleType, DataVersion, DataRaw " +
                    "FROM SensorData " +
                    "WHERE LoggerId = @loggerId AND SensorId = @sensorId";

                var measurementsSoFar = 0L;
                List<ColumnData> columns;
                // Without both FOM sensors, the layout drops all four FOM columns. The remaining
                // columns keep the same order.
                if (allChannels)
                {
                    columns = new List<ColumnData>
                    {
                        new ColumnData("vx",
                            new DataReader(connection, exportData.SessionId, vectorVxSensor_, false)),
                        new ColumnData("vy",
                            new DataReader(connection, exportData.SessionId, vectorVySensor_, false)),
                        new ColumnData("vz",
                            new DataReader(connection, exportData.SessionId, vectorVzSensor_, false)),
                        new ColumnData("Channel_1",
                            new DataReader(connection, exportData.SessionId, sensors.ElementAt(0).Id, true)),
                        new ColumnData("pres",
                            new DataReader(connection, exportData.SessionId, presSensor_, false)),
                        new ColumnData("Channel_2",
                            new DataReader(connection, exportData.SessionId, sensors.ElementAt(0).Id+1, true)),
                        new ColumnData("Channel_3",
                            new DataReader(connection, exportData.SessionId, sensors.ElementAt(0).Id+2, true)),
                        new ColumnData("Channel_4",
                            new DataReader(connection, exportData.SessionId, sensors.ElementAt(0).Id+3, true)),
                        new ColumnData("FOM_1.1",
                            new DataReader(connection, exportData.SessionId, FOM1Sensor_, true)),
                        new ColumnData("FOM_1.1_Temperature",
                            new DataReader(connection, exportData.SessionId, FOM1Sensor_+1, false)),
                        new ColumnData("FOM_1.2",
                            new DataReader(connection, exportData.SessionId, FOM2Sensor_, true)),
                        new ColumnData("FOM_1.2_Temperature",
                            new DataReader(connection, exportData.SessionId, FOM2Sensor_+1, false)),
                        new ColumnData("Vector_Temperature",
                            new DataReader(connection, exportData.SessionId, vectorTempSensor_, false))
                    };
                }
                else
                {
                    columns = new List<ColumnData>
                    {
                        new ColumnData("vx",
                            new DataReader(connection, exportData.SessionId, vectorVxSensor_, false)),
                        new ColumnData("vy",
                            new DataReader(connection, exportData.SessionId, vectorVySensor_, false)),
                        new ColumnData("vz",
                            new DataReader(connection, exportData.SessionId, vectorVzSensor_, false)),
                        new ColumnData("Channel_1",
                            new DataReader(connection, exportData.SessionId, sensors.ElementAt(0).Id, true)),
                        new ColumnData("pres",
                            new DataReader(connection, exportData.SessionId, presSensor_, false)),
                        new ColumnData("Channel_2",
                            new DataReader(connection, exportData.SessionId, sensors.ElementAt(0).Id+1, true)),
                        new ColumnData("Channel_3",
                            new DataReader(connection, exportData.SessionId, sensors.ElementAt(0).Id+2, true)),
                        new ColumnData("Channel_4",
                            new DataReader(connection, exportData.SessionId, sensors.ElementAt(0).Id+3, true)),
                        new ColumnData("Vector_Temperature",
                            new DataReader(connection, exportData.SessionId, vectorTempSensor_, false))
                    };
                }
                

                // Index 3 is Channel_1 in both layouts, and progress is tracked from it.
                var signalColumnData = columns[3];

                // The raw export writes a single file named by the current UTC tick count, so
                // repeated exports do not overwrite each other.
                var outputLeaf = GetSensorOutputLeafRaw(sensors.ElementAt(0));

                using (var output = new StreamWriter(Path.Combine(outputPath, outputLeaf)))
                {
                    output.Write("hour");
                    foreach (var columnData in columns)
                    {
                        output.Write('\t');
                        output.Write(columnData.Name);
                    }

                    output.WriteLine();

                    int measurementIdx = 0;
                    int eofCount = 0;

                    while (eofCount < columns.Count)
                    {
                        if (isCancelled.Value)
                        {
                            Log.Info("Export was cancelled");
                            return false;
                        }

                        var elapsedTime = (1.0 / exportData.VectorSampleRate) * measurementIdx / 3600.0;
                        output.Write(elapsedTime.ToString(ELAPSED_TIME_FORMAT));
                        foreach (var columnData in columns)
                        {
                            output.Write('\t');

                            Trace.Assert(exportData.VectorSampleRate % columnData.Reader.SampleRate == 0);

                            float value;
                            var resamplingEnabled = exportData.VectorSampleRate / columnData.Reader.SampleRate;
                            if (!columnData.Reader.IsEof && (columnData.ResamplingIndex % resamplingEnabled) == 0)
                            {
                                if (columnData.Reader.MoveNext())
                                {
                                    value = columnData.Reader.Current;
                                    if (!float.IsNaN(value))
                                    {
                                        columnData.LastValid = value;
                                    }
                                    else
                                    {
                                        value = columnData.LastValid;
                                    }
                                }
                                else
                                {
                                    Trace.Assert(columnData.Reader.IsEof);
                                    value = columnData.LastValid;
                                    ++eofCount;
                                }

                                columnData.ResamplingIndex = 0;
                            }
                            else
                            {
                                value = columnData.LastValid;
                            }

                            if (!columnData.Reader.IsEof)
                            {
                                columnData.ResamplingIndex++;
                            }

                            output.Write(value.ToString(SIGNAL_VALUE_FORMAT));
                        }
                        output.WriteLine();
                        measurementIdx++;

                        if (measurementIdx % 10000 == 0 && totalMeasurements > 0)
                        {
                            // roughly progress for multiple EC channels export may in over 100% if each do have different data sizes
                            int percentage = (int)(((measurementsSoFar + signalColumnData.Reader.Position) * 100) /
                                totalMeasurements);
                            progressReporter.Report(percentage);
                        }
                    }
                }

                measurementsSoFar += signalColumnData.Reader.Position;
            }

            return true;
        }

        private static string GetSensorOutputLeaf(Sensor sensor

            )
        {
            // Remove invalid chars and convert spaces to underscores.
            return Helper.RemoveIllegalCharacters(sensor.Name)
                .Replace(' ', '_') + ".txt";
        }

        private static string GetSensorOutputLeafRaw(Sensor sensor

            )
        {
            return "Channels_raw_" + DateTime.UtcNow.Ticks.ToString() + ".txt";
        }

        /// <summary>
        /// This returns null when the database has no logger.
        /// </summary>
        private static Logger GetExportedSession(ExperimentDB db)
        {
            // This takes the first logger with no ordering. QuerySensors uses it to filter sensors
            // by the session.
            return db.Loggers.FirstOrDefault();
        }

        private static long GetExportedSessionId(SQLiteConnection connection)
        {
            var sessionId = -1L;

            using (var command = connection.CreateCommand())
            {
                // This takes the first Logger row returned, with no ordering. It matches
                // GetExportedSession only when there is a single logger.
                command.CommandText = "SELECT Id FROM Logger";
                var result = command.ExecuteScalar();
                if (result != null)
                {
                    sessionId = (long)result;
                }
            }

            return sessionId;
        }
        #endregion
    }
}
