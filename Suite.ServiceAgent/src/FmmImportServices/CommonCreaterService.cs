/*
 * Writes import records into an SQLite database file, one row per call: experiments, devices,
 * motors, DAQ entries, sensors, calibrations and their data points, sensor data blobs, and the
 * link rows that join them. Each method builds a connection from the database path, runs a
 * parameterized INSERT, and in most cases reads back the new row id with last_insert_rowid. The
 * caller passes those ids into later link calls such as CreateExperimentDevice or
 * CreateSensorCalibration. No state is shared between calls and no transaction spans them, so each
 * step commits on its own, and a failure part way through a sequence leaves the earlier rows in
 * place.
 */
using System;
using System.Text;

using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using Suite.Foundation.Converters;
using Suite.Foundation;

namespace Suite.ServiceAgent.FmmImportServices
{
    /// <summary>
    /// All members are static and keep no fields; the only input they share is the databasePath
    /// each caller passes in.
    /// </summary>
    public static class CommonCreaterService
    {
        //---------------------------------------------------------------------
        // Create Experiment
        //---------------------------------------------------------------------
        public static long CreateExperiment(string databasePath, string experimentType, string name, DateTime timeCreated)
        {
            // Returns the new Experiment row id. A null experimentType or name is stored as an
            // empty string, so for name null the Description column gets '' rather than NULL.
            long lastID;

            // Every method rebuilds this same connection string from databasePath; Version=3
            // selects the SQLite 3 file format, and there is no pooled or shared connection in
            // this class.
            string cs = "Data Source=" + databasePath + ";Version=3;";
            using (SQLiteConnection con = new SQLiteConnection(cs))
            {
                con.Open();

                using (var cmd = new SQLiteCommand("INSERT INTO Experiment (ExpType, Description, TimeCreated) VALUES (@expType, @description, @timeCreated)", con))
                {
                    cmd.Parameters.AddWithValue("@expType", experimentType ?? string.Empty);
                    cmd.Parameters.AddWithValue("@description", name ?? string.Empty);
                    // The DateTime is stored as whatever UnixTimeConverter.ToDBTime returns, the
                    // same conversion applied to every DateTime these services write.
                    cmd.Parameters.AddWithValue("@timeCreated", UnixTimeConverter.ToDBTime(timeCreated));
                    cmd.ExecuteNonQuery();

                    // last_insert_rowid is tracked per connection, so it must run on this same
                    // connection right after the insert; reusing the command with new text keeps
                    // it bound to con.
                    cmd.CommandText = "select last_insert_rowid()";
                    // SQLite hands back the id as a 64-bit integer, which this cast unboxes to
                    // long.
                    lastID = (long)cmd.ExecuteScalar();
                }

                con.Close();
            }

            return lastID;
        }

        //---------------------------------------------------------------------
        // Create Device
        //---------------------------------------------------------------------
        public static long CreateDevice(string databasePath, string name, string deviceType, string serialNumber)
        {
            // Returns the new Device row id; name, type and serial number each fall back to an
            // empty string when null.
            long lastID;

            string cs = "Data Source=" + databasePath + ";Version=3;";
            using (SQLiteConnection con = new SQLiteConnection(cs))
            {
                con.Open();

                using (var cmd = new SQLiteCommand("INSERT INTO Device (Name, Type, SerialNumber) VALUES (@name, @type, @serialNumber)", con))
                {
                    cmd.Parameters.AddWithValue("@name", name ?? string.Empty);
                    cmd.Parameters.AddWithValue("@type", deviceType ?? string.Empty);
                    cmd.Parameters.AddWithValue("@serialNumber", serialNumber ?? string.Empty);
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "select last_insert_rowid()";
                    lastID = (long)cmd.ExecuteScalar();
                }

                con.Close();
            }

            return lastID;
        }

        public static long CreateMotor(string databasePath, string axis, int velocity, int acceleration, string mode)
        {
            // Inserts into the Motors table and returns the new row id; velocity and acceleration
            // are written as given, with no range check, and a null axis or mode becomes an empty
            // string.
            long lastID;

            string cs = "Data Source=" + databasePath + ";Version=3;";
            using (SQLiteConnection con = new SQLiteConnection(cs))
            {
                con.Open();

                // The table name here is Motors, plural.
                using (var cmd = new SQLiteCommand("INSERT INTO Motors (Axis, Velocity, Acceleration, Mode) VALUES (@axis, @velocity, @acceleration, @mode)", con))
                {
                    cmd.Parameters.AddWithValue("@axis", axis ?? string.Empty);
                    cmd.Parameters.AddWithValue("@velocity", velocity);
                    cmd.Parameters.AddWithValue("@acceleration", acceleration);
                    cmd.Parameters.AddWithValue("@mode", mode ?? string.Empty);
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "select last_insert_rowid()";
                    lastID = (long)cmd.ExecuteScalar();
                }

                con.Close();
            }

            return lastID;
        }

        //---------------------------------------------------------------------
        // Create ExperimentDevice
        //---------------------------------------------------------------------
        public static void CreateExperimentDevice(string databasePath, long experimentId, long deviceId)
        {
            // Writes a link row joining an experiment and a device by id, such as the ids returned
            // by CreateExperiment and CreateDevice. It returns nothing, so the link row's own id
            // is not read back, and the ids are inserted as given without being looked up.
            string cs = "Data Source=" + databasePath + ";Version=3;";
            using (SQLiteConnection con = new SQLiteConnection(cs))
            {
                con.Open();

                using (var cmd = new SQLiteCommand("INSERT INTO ExperimentDevice (ExperimentId, DeviceId) VALUES (@experimentId, @deviceId)", con))
                {
                    cmd.Parameters.AddWithValue("@experimentId", experimentId);
                    cmd.Parameters.AddWithValue("@deviceId", deviceId);
                    cmd.ExecuteNonQuery();
                }

                con.Close();
            }
        }

        public static void CreateExperimentMotor(string databasePath, long experimentId, long motorId)
        {
            // Same pattern as CreateExperimentDevice, linking an experiment to a motor row such as
            // one returned by CreateMotor; no id is read back.
            string cs = "Data Source=" + databasePath + ";Version=3;";
            using (SQLiteConnection con = new SQLiteConnection(cs))
            {
                con.Open();

                using (var cmd = new SQLiteCommand("INSERT INTO ExperimentMotor (ExperimentId, MotorId) VALUES (@experimentId, @motorId)", con))
                {
                    cmd.Parameters.AddWithValue("@experimentId", experimentId);
                    cmd.Parameters.AddWithValue("@motorId", motorId);
                    cmd.ExecuteNonQuery();
                }

                con.Close();
            }
        }

        //---------------------------------------------------------------------
        // Create Daq
        //---------------------------------------------------------------------
        public static void CreateDaq(string databasePath, string id, string deviceId, string locator)
        {
            // Unlike the id-returning methods, the Daq row's id is supplied by the caller as the
            // string id and not read back, so the method returns nothing.
            string cs = "Data Source=" + databasePath + ";Version=3;";
            using (SQLiteConnection con = new SQLiteConnection(cs))
            {
                con.Open();

                // Only locator is defaulted to an empty string; id and deviceId reach their
                // parameters unchanged.
                if (locator == null)
                    locator = string.Empty;


                // The parameters below are added in a different order from the column list;
                // binding is by name, so that order has no effect.
                using (var cmd = new SQLiteCommand("INSERT INTO Daq (DeviceId, Id, Locator) VALUES (@deviceId, @id, @locator)", con))
                {
                    cmd.Parameters.AddWithValue("@deviceId", deviceId);
                    cmd.Parameters.AddWithValue("@id", id);
                    cmd.Parameters.AddWithValue("@locator", locator);
                    cmd.ExecuteNonQuery();
                }

                con.Close();
            }
        }

        //---------------------------------------------------------------------
        // Create Sensor
        //---------------------------------------------------------------------
        public static long CreateSensor(string databasePath, long deviceId, int channelNumber, int sensorNumber, string name, string unit, string type, string range, string comment, string daqId, string rawUnit, string typeId, CalibrationType calibrationType)
        {
            // Returns the new Sensor row id. Every string argument falls back to an empty string
            // when null, and calibrationType is turned into its stored value by
            // CalibrationTypeConverter.Convert.
            long lastID;
            string cs = "Data Source=" + databasePath + ";Version=3;";
            using (SQLiteConnection con = new SQLiteConnection(cs))
            {
                con.Open();

                // Each @name in the VALUES list needs a matching AddWithValue call below;
                // parameters are bound by name, not by position.
                using (var cmd = new SQLiteCommand("INSERT INTO Sensor (DeviceId, ChannelNr, SensorNr, Name, Unit, Type, Range, Comment, DaqId, RawUnit, TypeId, CalibrationType) VALUES (@deviceId, @channelNr, @sensorNr, @name, @unit, @type, @range, @comment, @daqId, @rawUnit, @typeId, @calibrationType)", con))
                {
                    cmd.Parameters.AddWithValue("@deviceId", deviceId);
                    cmd.Parameters.AddWithValue("@channelNr", channelNumber);
                    cmd.Parameters.AddWithValue("@sensorNr", sensorNumber);
                    cmd.Parameters.AddWithValue("@name", name ?? string.Empty);
                    cmd.Parameters.AddWithValue("@unit", unit ?? string.Empty);
                    cmd.Parameters.AddWithValue("@type", type ?? string.Empty);
                    cmd.Parameters.AddWithValue("@range", range ?? string.Empty);
                    cmd.Parameters.AddWithValue("@comment", comment ?? string.Empty);
                    cmd.Parameters.AddWithValue("@daqId", daqId ?? string.Empty);
                    cmd.Parameters.AddWithValue("@rawUnit", rawUnit ?? string.Empty);
                    cmd.Parameters.AddWithValue("@typeId", typeId ?? string.Empty);
                    cmd.Parameters.AddWithValue("@calibrationType", CalibrationTypeConverter.Convert(calibrationType));
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "select last_insert_rowid()";
                    lastID = (long)cmd.ExecuteScalar();
                }

                con.Close();
            }

            return lastID;
        }

        public static long CreateDeviceSensor(string databasePath, long experimentId, long deviceId, long sensorId)
        {
            // Adds a DeviceSensor link that ties a sensor to both a device and an experiment. Like
            // CreateSensorCalibration, it returns the link row's own id.
            long lastID;
            string cs = "Data Source=" + databasePath + ";Version=3;";
            using (SQLiteConnection con = new SQLiteConnection(cs))
            {
                con.Open();

                using (var cmd = new SQLiteCommand("INSERT INTO DeviceSensor (ExperimentId, DeviceId, SensorId) VALUES (@experimentId, @deviceId, @sensorId)", con))
                {
                    cmd.Parameters.AddWithValue("@experimentId", experimentId);
                    cmd.Parameters.AddWithValue("@deviceId", deviceId);
                    cmd.Parameters.AddWithValue("@sensorId", sensorId);
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "select last_insert_rowid()";
                    lastID = (long)cmd.ExecuteScalar();
                }

                con.Close();
            }

            return lastID;
        }

        //---------------------------------------------------------------------
        // Create Calibration
        //---------------------------------------------------------------------
        public static long CreateCalibration(string databasePath, long experimentId, long sensorId, double slope, double intercept, double r2, long commentId, DateTime timecreated, string unit)
        {
            // Stores one calibration fit for a sensor within an experiment. Slope, intercept and
            // r2 are written as given, and commentId is a plain id with no lookup. The returned
            // row id is the calibrationId that CreateCalibrationData and CreateSensorCalibration
            // take.
            long lastID;
            string cs = "Data Source=" + databasePath + ";Version=3;";
            using (SQLiteConnection con = new SQLiteConnection(cs))
            {
                con.Open();

                using (var cmd = new SQLiteCommand("INSERT INTO Calibration (ExperimentId, SensorId, Slope, Intercept, R2, CommentId, TimeCreated, Unit) VALUES (@experimentId, @sensorId, @slope, @intercept, @r2, @commentId, @timeCreated, @unit)", con))
                {
                    cmd.Parameters.AddWithValue("@experimentId", experimentId);
                    cmd.Parameters.AddWithValue("@sensorId", sensorId);
                    cmd.Parameters.AddWithValue("@slope", slope);
                    cmd.Parameters.AddWithValue("@intercept", intercept);
                    cmd.Parameters.AddWithValue("@r2", r2);
                    cmd.Parameters.AddWithValue("@commentId", commentId);
                    cmd.Parameters.AddWithValue("@timeCreated", UnixTimeConverter.ToDBTime(timecreated));
                    cmd.Parameters.AddWithValue("@unit", unit ?? string.Empty);
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "select last_insert_rowid()";
                    lastID = (long)cmd.ExecuteScalar();
                }

                con.Close();
            }

            return lastID;
        }
        //---------------------------------------------------------------------
        // Create CalibrationData
        //---------------------------------------------------------------------
        public static long CreateCalibrationData(string databasePath, long calibrationId, DateTime time, double concentration, double signal)
        {
            // Adds one point (time, concentration, signal) under a calibration and returns its row
            // id. A fit with five points takes five calls, each opening its own connection.
            long lastID;
            string cs = "Data Source=" + databasePath + ";Version=3;";
            using (SQLiteConnection con = new SQLiteConnection(cs))
            {
                con.Open();

                using (var cmd = new SQLiteCommand("INSERT INTO CalibrationData (CalibrationId, Time, Concentration, Signal) VALUES (@calibrationId, @time, @concentration, @signal)", con))
                {
                    cmd.Parameters.AddWithValue("@calibrationId", calibrationId);
                    cmd.Parameters.AddWithValue("@time", UnixTimeConverter.ToDBTime(time));
                    cmd.Parameters.AddWithValue("@concentration", concentration);
                    cmd.Parameters.AddWithValue("@signal", signal);
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "select last_insert_rowid()";
                    lastID = (long)cmd.ExecuteScalar();
                }

                con.Close();
            }

            return lastID;
        }

        //---------------------------------------------------------------------
        // Create SensorCalibration
        //---------------------------------------------------------------------
        public static long CreateSensorCalibration(string databasePath, long experimentId, long sensorId, long calibrationId)
        {
            // Links an experiment, a sensor and a calibration, and returns the id of the new
            // SensorCalibration row.
            long lastId;
            string cs = "Data Source=" + databasePath + ";Version=3;";
            using (SQLiteConnection con = new SQLiteConnection(cs))
            {
                con.Open();

                using (var cmd = new SQLiteCommand("INSERT INTO SensorCalibration (ExperimentId, SensorId, CalibrationId) VALUES (@experimentId, @sensorId, @calibrationId)", con))
                {
                    cmd.Parameters.AddWithValue("@experimentId", experimentId);
                    cmd.Parameters.AddWithValue("@sensorId", sensorId);
                    cmd.Parameters.AddWithValue("@calibrationId", calibrationId);
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "select last_insert_rowid()";
                    lastId = (long)cmd.ExecuteScalar();
                }

                con.Close();
            }

            return lastId;
        }

        //---------------------------------------------------------------------
        // Create SensorData
        //---------------------------------------------------------------------
        public static void CreateSensorData(string databasePath, long sensorId, long loggerId, int timeType, DateTime? timeBase, int? rate, int sampleType, byte[] rawData, byte[] calibratedData)
        {
            // These checks run before any connection is opened. A timeType of 0 requires both
            // timeBase and rate, and any other value requires both to be null. For example,
            // timeType 0 with rate null throws 'rate may not be null', while timeType 1 with both
            // null passes.
            if (timeType != 0 && timeBase != null)
                throw new ArgumentException("timeBase should be null");

            if (timeType != 0 && rate != null)
                throw new ArgumentException("rate should be null");

            // When timeType is 0 and both values are null, this check fires before the rate check,
            // so the message names timeBase.
            if (timeType == 0 && timeBase == null)
                throw new ArgumentException("timeBase may not be null");

            if (timeType == 0 && rate == null)
                throw new ArgumentException("rate may not be null");

            // At least one of the two blobs must be present; either one on its own is accepted.
            if (rawData == null && calibratedData == null)
                throw new ArgumentException("rawData and calibrated may not be null in combination (no data to write)");


            string cs = "Data Source=" + databasePath + ";Version=3;";
            using (SQLiteConnection con = new SQLiteConnection(cs))
            {
                con.Open();

                using (SQLiteCommand cmd = con.CreateCommand())
                {
                    // The command comes from con.CreateCommand, which ties it to this connection
                    // before the text is set.
                    cmd.CommandText = "INSERT INTO SensorData (SensorId, LoggerId, TimeType, TimeBase, SampleRate, SampleType, DataVersion, DataRaw, DataCalibrated) VALUES (@sensorId, @loggerId, @timeType, @timeBase, @sampleRate, @sampleType, @dataVersion, @dataRaw, @dataCalibrated)";

                    cmd.Parameters.AddWithValue("@sensorId", sensorId);
                    cmd.Parameters.AddWithValue("@loggerId", loggerId);
                    cmd.Parameters.AddWithValue("@timeType", timeType);
                   
                    // Reading .Value here relies on the checks above, which reject a null timeBase
                    // or rate when timeType is 0.
                    if(timeType == 0) // logger data
                    {
                        cmd.Parameters.AddWithValue("@timeBase", UnixTimeConverter.ToDBTime(timeBase.Value));
                        cmd.Parameters.AddWithValue("@sampleRate", rate.Value);
                    }
                    else // Profiling or other
                    {
                        // Any other timeType stores 0 in both columns instead of leaving them
                        // NULL.
                        cmd.Parameters.AddWithValue("@timeBase", 0);
                        cmd.Parameters.AddWithValue("@sampleRate", 0);
                    }

                    cmd.Parameters.AddWithValue("@sampleType", sampleType);
                    // DataVersion is always written as 0 by this method.
                    cmd.Parameters.AddWithValue("@dataVersion", 0);
                    // DbType.Binary makes both arrays bind as BLOB values.
                    cmd.Parameters.Add("@dataRaw", System.Data.DbType.Binary).Value = rawData;
                    cmd.Parameters.Add("@dataCalibrated", System.Data.DbType.Binary).Value = calibratedData;

                    // A failure here propagates to the caller; the using blocks still dispose the
                    // command and the connection.
                    cmd.ExecuteNonQuery();
                }

                con.Close();
            }
        }
    }
}
