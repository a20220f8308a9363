/*
 * Saves sensor calibrations into the open experiment file through the ExperimentDB context,
 * mirrors them into the common database through CommonDBEntities, and reads and rewrites recorded
 * sensor values. The public methods for N-point, BriteZa and nitrate calibrations all pass to
 * AddCalibrationRow or SaveCommonCalibration, which build the stored row through CalibrationRow so
 * both databases get the same columns. Two-point calibrations are built through FirestingRow
 * instead. Saves to the common database first resolve the device and sensor through
 * GetCommonSensorId, then update a matching stored calibration or add one. Recorded values are
 * read through LoadAllData and ReadBlocks and written back with raw SQLite commands on
 * SuiteConnection.CurrentDbPath, in one transaction per call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SQLite;
using System.Linq;
using Suite.Device;
using Suite.Device.Firesting;
using Suite.Device.Interfaces;
using Suite.Foundation.Converters;
using Suite.Infrastructure;
using Suite.Infrastructure.Enums;
using Suite.Module.Calibration.Models;
using Suite.ServiceAgent;
using Suite.Tools.TemperatureCompensationHelper;
using Suite.Utilities;
using Suite.Utilities.Progressdialog;

namespace Suite.Module.Calibration.Services
{
    /// <summary>
    /// Persists sensor calibrations to the experiment store and to a common database, and loads or
    /// recalibrates recorded data.
    /// </summary>
    public interface ICalibrationService
    {
        /// <summary>
        /// Stores an N-point calibration and its points in the experiment file; the calibration
        /// object is given its new Id, SensorId and CommentId.
        /// </summary>
        void AddCalibration(long experimentId, long sensorId, NPointCalibration calibration,
            List<CalibrationPoint> calibrationData);

        void AddCalibrationBriteZa(long experimentId, long sensorId, BriteZaCalibration calibration,
            List<CalibrationPoint> calibrationData);

        void UpdateCalibrationComment(long experimentId, ICalibration calibration);
        void AddLightCalibration(long experimentId, long sensorId, NPointCalibration calibration,
            List<CalibrationPoint> calibrationPoints);
        void SaveCalibrationToCommonDatabase(ISensor sensor, AppDaqDevice device, NPointCalibration calibration,
            List<CalibrationPoint> calibrationData);
        /// <summary>
        /// Adds a two-point calibration row under the calibration's own SensorId and ExperimentId,
        /// which the caller must set beforehand.
        /// </summary>
        void SaveFirestingCalibration(TwoPointCalibration calibration);
        void SaveBriteZaTwoPointCalibration(BriteZaTwoPointCalibration calibration,long sensorId);
        void SaveBriteZaTwoPointCalibrationToCommonDatabase(ISensor sensor, AppDaqDevice device,BriteZaTwoPointCalibration calibration);
        void SaveBriteZaCalibrationToCommonDatabase(ISensor sensor, AppDaqDevice device, BriteZaCalibration calibration,
            List<CalibrationPoint> calibrationData);

        void SaveFirestingCalibrationToCommonDatabase(ISensor sensor, AppDaqDevice device,
            TwoPointCalibration calibration);

        /// <summary>
        /// Gives null when no common comment has that id.
        /// </summary>
        string GetCommentFromCommonDatabase(int commentId);

        /// <summary>
        /// calibrated chooses which stored column fills each point's value.
        /// </summary>
        AllTimeStampedDataPoints LoadAllData(long sensorId,bool calibrated);

        void UpdateAllCalibratedData(long sensorId, AllTimeStampedDataPoints data);

        /// <summary>
        /// Same as the overload without a worker, but reports progress through the given
        /// BackgroundWorker.
        /// </summary>
        void UpdateAllCalibratedData(long sensorId, AllTimeStampedDataPoints data, BackgroundWorker bw);

        /// <summary>
        /// Recalibrates the stored data using the calibration with the given id rather than without
        /// one.
        /// </summary>
        void UpdateAllCalibratedData(long sensorId, AllTimeStampedDataPoints data,long calibrationId, BackgroundWorker bw);

        /// <summary>
        /// Size of the stored binary data for the sensor, in bytes; the samples overload gives the
        /// count.
        /// </summary>
        long GetBinaryDataAmountBytes(long sensorId);
        long GetBinaryDataAmountSamples(long sensorId);
        /// <summary>
        /// Reads binary logger data starting at lower; calibrated selects raw or calibrated values.
        /// </summary>
        SampleData LoadAllLoggerDataBinary(long sensorId, DateTime startTime, int lower,bool calibrated);
        /// <summary>
        /// The values are consumed in block order across all of the sensor's binary blocks, with no
        /// start time.
        /// </summary>
        void UpdateLoggerCal(long sensorId, List<double> cal);
        void SaveExpressionCalibration(ISensor sensor, ExpressionCalibrationS calibration);
        void SaveExpressionCalibrationToCommonDatabase(ISensor sensor, AppDaqDevice device, ExpressionCalibrationS calibration);
        void SaveNitrateCalibrationToCommonDatabase(ISensor sensor, AppDaqDevice device, BriteZaCalibration calibration,
            List<NitrateCalibrationPoint> calibrationData);
        /// <summary>
        /// The nitrate model is stored through the calibration's Calibration_type, replacing what
        /// it held.
        /// </summary>
        void AddCalibrationBriteZaNitrate(long experimentId, long sensorId, BriteZaCalibration calibration,
            List<NitrateCalibrationPoint> calibrationData, NitrateCalibrationType model);
    }

    /// <summary>
    /// Stores the calibrations in the experiment file (SuiteConnection.ConnectionString) and in the
    /// common database that all experiments of the machine share, where a sensor is known by its
    /// device's serial number, its channel, DAQ, type and unit. Recorded values are read from and
    /// written back to the experiment's logger, profiling and rate tables and its binary logger
    /// blocks (32-bit floats).
    /// </summary>
    public class CalibrationService : ICalibrationService
    {
        /// <summary>
        /// Samples of binary logger data handed out at a time.
        /// </summary>
        private const int BinaryPageSize = 65536;

        /// <summary>
        /// AddCalibration, AddCalibrationBriteZa and AddLightCalibration all pass straight to
        /// AddCalibrationRow; only a BriteZa calibration gets its sensor settings stored as well,
        /// by CalibrationRow.
        /// </summary>
        public void AddCalibration(long experimentId, long sensorId, NPointCalibration calibration, List<CalibrationPoint> calibrationData)
        {
            AddCalibrationRow(experimentId, sensorId, calibration, calibrationData);
        }

        public void AddCalibrationBriteZa(long experimentId, long sensorId, BriteZaCalibration calibration, List<CalibrationPoint> calibrationData)
        {
            AddCalibrationRow(experimentId, sensorId, calibration, calibrationData);
        }

        public void AddCalibrationBriteZaNitrate(long experimentId, long sensorId, BriteZaCalibration calibration, List<NitrateCalibrationPoint> calibrationData, NitrateCalibrationType model)
        {
            // Must run before AddCalibrationRow, because CalibrationRow copies Calibration_type
            // into the temp_comp_as column. The nitrate points are passed on as CalibrationPoint,
            // so only their Time, Concentration and Signal are stored.
            calibration.Calibration_type = (int)model;
            AddCalibrationRow(experimentId, sensorId, calibration, calibrationData);
        }

        public void AddLightCalibration(long experimentId, long sensorId, NPointCalibration calibration, List<CalibrationPoint> calibrationPoints)
        {
            AddCalibrationRow(experimentId, sensorId, calibration, calibrationPoints);
        }

        /// <summary>
        /// Writes the calibration's comment into the experiment's comment that the calibration
        /// refers to; a calibration without one gets it now.
        /// </summary>
        public void UpdateCalibrationComment(long experimentId, ICalibration calibration)
        {
            using (var db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                // A CommentId of 0, or one that no longer exists, falls to the branch that creates
                // a comment.
                var comment = db.Comments.FirstOrDefault(c => c.Id == calibration.CommentId);
                if (comment != null)
                {
                    // The calibration rows already point to this comment, so only its text and
                    // time change.
                    comment.Text = calibration.Comment;
                    comment.TimeUpdated = UnixTimeConverter.ToDBTime(SteadyClock.Now);
                    db.SaveChanges();
                    return;
                }
                // The new comment id is set on the calibration object and on every stored row with
                // the calibration's Id, in the table that its runtime type maps to.
                calibration.CommentId = AddComment(db, experimentId, calibration.Comment);
                var id = calibration.Id;
                // A BriteZaTwoPointCalibration is also a TwoPointCalibration
                // (SaveBriteZaTwoPointCalibration passes it as one), so this check sends it to
                // FirestingCalibrations. Anything that is neither two-point nor expression is
                // treated as an N-point calibration.
                if (calibration is TwoPointCalibration)
                    db.FirestingCalibrations.Where(c => c.Id == id).ToList().ForEach(c => c.CommentId = calibration.CommentId);
                else if (calibration is ExpressionCalibrationS)
                    db.ExpressionCalibrations.Where(c => c.Id == id).ToList().ForEach(c => c.CommentId = calibration.CommentId);
                else
                    db.Calibrations.Where(c => c.Id == id).ToList().ForEach(c => c.CommentId = calibration.CommentId);
                db.SaveChanges();
            }
        }

        public void SaveFirestingCalibration(TwoPointCalibration calibration)
        {
            using (var db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                // The comment is saved first so that its id exists; FirestingRow then copies the
                // calibration's CommentId into the row.
                calibration.CommentId = AddComment(db, calibration.ExperimentId, calibration.Comment);
                var row = FirestingRow(new FirestingCalibration(), calibration);
                db.FirestingCalibrations.Add(row);
                db.SaveChanges();
                // The Id is only known after SaveChanges assigns it. It is copied back so that
                // UpdateCalibrationComment can find the row later.
                calibration.Id = row.Id;
            }
        }

        public void SaveBriteZaTwoPointCalibration(BriteZaTwoPointCalibration calibration, long sensorId)
        {
            // Must come first, because FirestingRow takes the sensor from the calibration rather
            // than from a parameter.
            calibration.SensorId = sensorId;
            SaveFirestingCalibration(calibration);
        }

        public void SaveExpressionCalibration(ISensor sensor, ExpressionCalibrationS calibration)
        {
            using (var db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                calibration.CommentId = AddComment(db, calibration.ExperimentId, calibration.Comment);
                // Unlike the two-point path, the sensor comes from the sensor argument, and
                // SensorId is written back to the calibration after the insert.
                var row = new ExpressionCalibration
                {
                    SensorId = sensor.Id,
                    TimeCreated = UnixTimeConverter.ToDBTime(calibration.TimeCreated),
                    Expression = calibration.Expression,
                    CommentId = calibration.CommentId,
                    Unit = calibration.Unit.ToString()
                };
                db.ExpressionCalibrations.Add(row);
                db.SaveChanges();
                calibration.Id = row.Id;
                calibration.SensorId = sensor.Id;
            }
        }

        public void SaveCalibrationToCommonDatabase(ISensor sensor, AppDaqDevice device, NPointCalibration calibration, List<CalibrationPoint> calibrationData)
        {
            SaveCommonCalibration(sensor, device, calibration, calibrationData);
        }

        public void SaveBriteZaCalibrationToCommonDatabase(ISensor sensor, AppDaqDevice device, BriteZaCalibration calibration, List<CalibrationPoint> calibrationData)
        {
            SaveCommonCalibration(sensor, device, calibration, calibrationData);
        }

        /// <summary>
        /// The nitrate points reach SaveCommonCalibration as plain calibration points, so only
        /// their Time, Concentration and Signal are written.
        /// </summary>
        public void SaveNitrateCalibrationToCommonDatabase(ISensor sensor, AppDaqDevice device, BriteZaCalibration calibration, List<NitrateCalibrationPoint> calibrationData)
        {
            SaveCommonCalibration(sensor, device, calibration, calibrationData);
        }

        /// <summary>
        /// An optode's calibration goes with the optode: on a Firesting V2 it is filed under the
        /// serial number of the optode's EEPROM, which the calibration view looks it up by.
        /// </summary>
        public void SaveFirestingCalibrationToCommonDatabase(ISensor sensor, AppDaqDevice device, TwoPointCalibration calibration)
        {
            using (var db = new CommonDBEntities(SuiteConnection.CommonDbConnectionString))
            {
                // For any device that is not a FirestingDeviceV2 the cast gives null, and
                // GetCommonSensorId falls back to the device's own serial number.
                var sensorId = GetCommonSensorId(db, sensor, device, (device.Device as FirestingDeviceV2)?.EepromSerialNumber);
                var time = UnixTimeConverter.ToDBTime(calibration.TimeCreated);
                // A calibration is identified by its sensor and its creation time, so saving the
                // same calibration again overwrites its row instead of adding one.
                var stored = db.CommonFirestingCalibrations.FirstOrDefault(c => c.SensorId == sensorId && c.TimeCreated == time);
                // Runs before the row is copied and reuses the stored row's comment when there is
                // one, so rewriting a calibration does not leave a second comment.
                var commentId = SetCommonComment(db, stored?.CommentId, calibration);
                // CopyRow copies every FirestingCalibration property except Id, including the
                // experiment file's SensorId and CommentId. The next two lines must follow it to
                // put back the common database's ids.
                stored = CopyRow(FirestingRow(new FirestingCalibration(), calibration), stored ?? db.CommonFirestingCalibrations.Add(new CommonFirestingCalibration()));
                stored.SensorId = sensorId;
                stored.CommentId = commentId;
                db.SaveChanges();
            }
        }

        public void SaveBriteZaTwoPointCalibrationToCommonDatabase(ISensor sensor, AppDaqDevice device, BriteZaTwoPointCalibration calibration)
        {
            SaveFirestingCalibrationToCommonDatabase(sensor, device, calibration);
        }

        public void SaveExpressionCalibrationToCommonDatabase(ISensor sensor, AppDaqDevice device, ExpressionCalibrationS calibration)
        {
            using (var db = new CommonDBEntities(SuiteConnection.CommonDbConnectionString))
            {
                // No EEPROM serial is passed here, so expression calibrations are filed under the
                // device's serial number.
                var sensorId = GetCommonSensorId(db, sensor, device);
                var time = UnixTimeConverter.ToDBTime(calibration.TimeCreated);
                // The identity rule is the same as for two-point calibrations: sensor and creation
                // time. A new row is created with both keys already set, so only the changing
                // columns are assigned below.
                var stored = db.CommonExpressionCalibrations.FirstOrDefault(c => c.SensorId == sensorId && c.TimeCreated == time)
                             ?? db.CommonExpressionCalibrations.Add(new CommonExpressionCalibration { SensorId = sensorId, TimeCreated = time });
                stored.CommentId = SetCommonComment(db, stored.CommentId, calibration);
                stored.Expression = calibration.Expression;
                stored.Unit = calibration.Unit.ToString();
                db.SaveChanges();
            }
        }

        public string GetCommentFromCommonDatabase(int commentId)
        {
            using (var db = new CommonDBEntities(SuiteConnection.CommonDbConnectionString))
            {
                // Gives null when no comment matches.
                return db.CommonComments.Where(c => c.Id == commentId).Select(c => c.Text).FirstOrDefault();
            }
        }

        /// <summary>
        /// The sensor's values of the logger, profiling and rate experiments, raw or calibrated,
        /// in the order they were recorded. Photo experiments keep only one signal per sample,
        /// which has nothing to recalibrate from, so their series is empty.
        /// </summary>
        public AllTimeStampedDataPoints LoadAllData(long sensorId, bool calibrated)
        {
            using (var db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                // The rows are only read, so change tracking is turned off along with
                // AsNoTracking.
                db.Configuration.AutoDetectChangesEnabled = false;
                // Each series is read with ToList before the projection, so the choice between the
                // raw and the calibrated column is made in memory, and each is ordered by row Id.
                // Logger points also carry their CalibrationId. Profiling points without a
                // timestamp get 0. Rate data is found through a join on RateMeasurements, because
                // the sensor is stored on the measurement.
                return new AllTimeStampedDataPoints
                {
                    logger = db.LoggerDatas.AsNoTracking().Where(d => d.SensorId == sensorId).OrderBy(d => d.Id).ToList()
                        .Select(d => new TimeStampedDataPoints { id = d.Id, value = calibrated ? d.CalibratedSensorSignal : d.SensorSignal, timestamp = d.Time, calibrationId = d.CalibrationId }).ToList(),
                    profiling = db.ProfileMeasurementDatas.AsNoTracking().Where(d => d.SensorId == sensorId).OrderBy(d => d.Id).ToList()
                        .Select(d => new TimeStampedDataPoints { id = d.Id, value = calibrated ? d.DataCalibrated : d.DataUncalibrated, timestamp = d.Timestamp ?? 0 }).ToList(),
                    rate = (from d in db.RateMeasurementDatas.AsNoTracking()
                            join m in db.RateMeasurements on d.MeasurementId equals m.Id
                            where m.SensorId == sensorId
                            orderby d.Id
                            select d).ToList()
                        .Select(d => new TimeStampedDataPoints { id = d.Id, value = calibrated ? d.SensorValueCalibrated : d.SensorValue, timestamp = d.Time }).ToList(),
                    photo = new List<TimeStampedDataPoints>()
                };
            }
        }

        public void UpdateAllCalibratedData(long sensorId, AllTimeStampedDataPoints data)
        {
            // A null worker makes UpdateCalibratedData skip its progress reports.
            UpdateAllCalibratedData(sensorId, data, null);
        }

        public void UpdateAllCalibratedData(long sensorId, AllTimeStampedDataPoints data, BackgroundWorker bw)
        {
            // With no calibration id given, each logger row gets back the calibrationId carried by
            // its point, as LoadAllData read it.
            UpdateCalibratedData(data, null, bw);
        }

        public void UpdateAllCalibratedData(long sensorId, AllTimeStampedDataPoints data, long calibrationId, BackgroundWorker bw)
        {
            // Every logger row written gets this calibration id; the profiling and rate updates
            // set no calibration column.
            UpdateCalibratedData(data, calibrationId, bw);
        }

        public long GetBinaryDataAmountBytes(long sensorId)
        {
            // Counts the raw blocks only. Example: blocks of 4000 and 2000 bytes give 6000.
            return ReadBlocks(sensorId, false).Sum(b => (long)b.Data.Length);
        }

        public long GetBinaryDataAmountSamples(long sensorId)
        {
            // Four bytes per float, so 6000 bytes give 1500 samples.
            return GetBinaryDataAmountBytes(sensorId) / sizeof(float);
        }

        /// <summary>
        /// One page of the sensor's binary logger samples, from the sample index lower on, of the
        /// blocks that start at startTime or later; an empty page after the last one. A block
        /// without calibrated values gives its raw ones.
        /// </summary>
        public SampleData LoadAllLoggerDataBinary(long sensorId, DateTime startTime, int lower, bool calibrated)
        {
            // Keeps the blocks whose TimeBase is at or after startTime. A block without a time
            // base reads as DateTime.MinValue, so any later start time drops it.
            var blocks = ReadBlocks(sensorId, calibrated).Where(b => b.TimeBase >= startTime).ToList();
            // Evaluated lazily. Each block's bytes are read as consecutive 32-bit floats and
            // widened to double, and trailing bytes short of a float are dropped by the integer
            // division. Skip and Take then page across block boundaries: with blocks of 40000 and
            // 50000 samples and lower 70000, the page holds samples 30000 to 49999 of the second
            // block.
            var samples = blocks.SelectMany(b => Enumerable.Range(0, b.Data.Length / sizeof(float)).Select(i => (double)BitConverter.ToSingle(b.Data, i * sizeof(float))));
            // SampleRate is that of the first remaining block, or 0 when no block is left.
            return new SampleData
            {
                SampleRate = blocks.Select(b => b.SampleRate).FirstOrDefault(),
                Samples = samples.Skip(lower).Take(BinaryPageSize).ToList()
            };
        }

        /// <summary>
        /// Writes the calibrated values over the sensor's binary logger blocks, in the order the
        /// samples are read.
        /// </summary>
        public void UpdateLoggerCal(long sensorId, List<double> cal)
        {
            // A running index into cal, shared across blocks, so each block takes the next run of
            // values.
            var offset = 0;
            using (var connection = new SQLiteConnection("Data Source=" + SuiteConnection.CurrentDbPath + ";Version=3;"))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    // Blocks come in the same Id order as the reads. The raw data gives only the
                    // length, so a block gets as many calibrated floats as it has raw samples.
                    foreach (var block in ReadBlocks(sensorId, false))
                    {
                        // Capped by the values left, so offset never passes cal.Count. Example:
                        // blocks of 1000 and 500 samples with 1200 values take 1000 and then 200.
                        var count = Math.Min(block.Data.Length / sizeof(float), cal.Count - offset);
                        // Each double is narrowed to a 32-bit float of four bytes, in
                        // BitConverter's byte order, the same one BitConverter.ToSingle reads back
                        // in LoadAllLoggerDataBinary.
                        var bytes = cal.Skip(offset).Take(count).SelectMany(v => BitConverter.GetBytes((float)v)).ToArray();
                        offset += count;
                        using (var cmd = new SQLiteCommand("UPDATE SensorData SET DataCalibrated = @data WHERE Id = @id", connection, transaction))
                        {
                            cmd.Parameters.Add("@data", System.Data.DbType.Binary).Value = bytes;
                            cmd.Parameters.AddWithValue("@id", block.Id);
                            cmd.ExecuteNonQuery();
                        }
                    }
                    // The commit comes only after all blocks are written. An exception before it
                    // disposes the transaction uncommitted, so no block is changed.
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Copies the calibrations of another experiment file to the sensors of this experiment that
        /// are the same sensors (device serial number, channel and DAQ), as imported calibrations.
        /// Gives the number copied.
        /// </summary>
        public static int ImportSensorCalibrations(string file)
        {
            var imported = 0;
            // Backslashes become forward slashes before the connection string for the other file
            // is built.
            using (var source = new ExperimentDB(SuiteConnection.CreateExpConnectionString(file.Replace("\\", "/"))))
            using (var db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                // The first experiment of this file, or 0 when there is none, owns the import
                // records.
                var experimentId = db.Experiments.Select(e => e.Id).FirstOrDefault();
                // Both sensor lists are loaded into memory so they can be matched across the two
                // contexts. A sensor's type is not part of the match.
                var sensors = (from s in db.Sensors join d in db.Devices on s.DeviceId equals d.Id select new { s.Id, s.ChannelNr, s.DaqId, d.SerialNumber }).ToList();
                var sourceSensors = (from s in source.Sensors join d in source.Devices on s.DeviceId equals d.Id select new { s.Id, s.ChannelNr, s.DaqId, d.SerialNumber }).ToList();
                foreach (var sourceSensor in sourceSensors)
                {
                    // When several sensors here match, the first one is used; source sensors with
                    // no match are skipped.
                    var sensor = sensors.FirstOrDefault(s => s.SerialNumber == sourceSensor.SerialNumber && s.ChannelNr == sourceSensor.ChannelNr && s.DaqId == sourceSensor.DaqId);
                    if (sensor == null)
                        continue;
                    // Rows read with AsNoTracking are added to db as new rows. Each N-point
                    // calibration is saved at once so that its new Id is known for its points and
                    // its import record.
                    foreach (var calibration in source.Calibrations.AsNoTracking().Where(c => c.SensorId == sourceSensor.Id).ToList())
                    {
                        var points = source.CalibrationDatas.AsNoTracking().Where(p => p.CalibrationId == calibration.Id).ToList();
                        // A null CommentId becomes 0, which CopyComment turns into no comment; a
                        // comment that is found is copied with experiment 0.
                        calibration.CommentId = CopyComment(source, db, calibration.CommentId ?? 0);
                        // The imported calibration belongs to no experiment here; the
                        // CalibrationImport record links it to this experiment instead.
                        calibration.ExperimentId = 0;
                        calibration.SensorId = sensor.Id;
                        db.Calibrations.Add(calibration);
                        db.SaveChanges();
                        points.ForEach(p => { p.CalibrationId = calibration.Id; db.CalibrationDatas.Add(p); });
                        db.CalibrationImports.Add(new CalibrationImport { ExperimentId = experimentId, SensorId = sensor.Id, ImportedCalibrationId = calibration.Id });
                        imported++;
                    }
                    // Two-point and expression calibrations have no points, so they are saved
                    // together with the sensor's other changes.
                    foreach (var calibration in source.FirestingCalibrations.AsNoTracking().Where(c => c.SensorId == sourceSensor.Id).ToList())
                    {
                        calibration.CommentId = CopyComment(source, db, calibration.CommentId);
                        calibration.SensorId = sensor.Id;
                        db.FirestingCalibrations.Add(calibration);
                        imported++;
                    }
                    foreach (var calibration in source.ExpressionCalibrations.AsNoTracking().Where(c => c.SensorId == sourceSensor.Id).ToList())
                    {
                        calibration.CommentId = CopyComment(source, db, calibration.CommentId);
                        calibration.SensorId = sensor.Id;
                        db.ExpressionCalibrations.Add(calibration);
                        imported++;
                    }
                    // One save per matched source sensor. Example count: a sensor with two N-point
                    // calibrations and one two-point calibration adds 3 to imported.
                    db.SaveChanges();
                }
            }
            return imported;
        }

        public static string GetCalibrationDatabaseVersion(string file)
        {
            // Opens the given file directly, not the current experiment.
            using (var connection = new SQLiteConnection("Data Source=" + file + ";Version=3;"))
            {
                connection.Open();
                using (var cmd = new SQLiteCommand("SELECT DatabaseVersion FROM Version", connection))
                {
                    return Convert.ToString(cmd.ExecuteScalar());
                }
            }
        }

        public static bool IsDatabaseUpgradeRequired(string file)
        {
            // Only asks the ExperimentUpdater; nothing is changed here.
            return !new ExperimentUpdater(file).IsUpToDate;
        }

        private static void AddCalibrationRow(long experimentId, long sensorId, NPointCalibration calibration, IEnumerable<CalibrationPoint> points)
        {
            using (var db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                // Three saves in this order: the comment for its id, the calibration row for its
                // id, then the points that reference that row.
                calibration.CommentId = AddComment(db, experimentId, calibration.Comment);
                var row = CalibrationRow(calibration);
                row.ExperimentId = experimentId;
                row.SensorId = sensorId;
                row.CommentId = calibration.CommentId;
                db.Calibrations.Add(row);
                db.SaveChanges();
                // A null points list stores the calibration without points.
                foreach (var point in points ?? Enumerable.Empty<CalibrationPoint>())
                {
                    db.CalibrationDatas.Add(new CalibrationData { CalibrationId = row.Id, Time = UnixTimeConverter.ToDBTime(point.Time), Concentration = point.Concentration, Signal = point.Signal });
                }
                db.SaveChanges();
                // Written back so the caller's object can find its row again, as in
                // UpdateCalibrationComment.
                calibration.Id = row.Id;
                calibration.SensorId = sensorId;
            }
        }

        /// <summary>
        /// The common database's calibration of the sensor with this line (or this BriteZa
        /// calibration) is written again; another one is added with its points.
        /// </summary>
        private static void SaveCommonCalibration(ISensor sensor, AppDaqDevice device, NPointCalibration calibration, IEnumerable<CalibrationPoint> points)
        {
            using (var db = new CommonDBEntities(SuiteConnection.CommonDbConnectionString))
            {
                var sensorId = GetCommonSensorId(db, sensor, device);
                var experimentId = calibration.ExperimentId;
                // A calibration in the common database is identified by the same sensor, the same
                // experiment id and exactly equal slope and intercept. A recalculated line that
                // differs in any of these becomes a new row.
                var stored = db.CommonCalibrations.FirstOrDefault(c => c.SensorId == sensorId && c.ExperimentId == experimentId && c.Slope == calibration.Slope && c.Intercept == calibration.Intercept);
                var commentId = SetCommonComment(db, stored?.CommentId, calibration);
                // CalibrationRow leaves SensorId, ExperimentId and CommentId unset, and CopyRow
                // copies them over as well, so the three assignments after it must stay after it.
                stored = CopyRow(CalibrationRow(calibration), stored ?? db.CommonCalibrations.Add(new CommonCalibration()));
                stored.SensorId = sensorId;
                stored.ExperimentId = experimentId;
                stored.CommentId = commentId;
                // Saved here so that a new row has its Id before its points are replaced.
                db.SaveChanges();
                var storedId = stored.Id;
                // The stored calibration's old points are removed first, so it holds only the
                // points passed now; a null list leaves it with none.
                db.CommonCalibrationDatas.RemoveRange(db.CommonCalibrationDatas.Where(p => p.CalibrationId == storedId));
                foreach (var point in points ?? Enumerable.Empty<CalibrationPoint>())
                {
                    db.CommonCalibrationDatas.Add(new CommonCalibrationData { CalibrationId = storedId, Time = UnixTimeConverter.ToDBTime(point.Time), Concentration = point.Concentration, Signal = point.Signal });
                }
                db.SaveChanges();
            }
        }

        /// <summary>
        /// The line of the calibration and, for a BriteZa calibration, the sensor settings it was
        /// made with; temperature and salinity are kept in thousandths, as they are read back.
        /// </summary>
        private static Suite.ServiceAgent.Calibration CalibrationRow(NPointCalibration calibration)
        {
            var row = new Suite.ServiceAgent.Calibration
            {
                Slope = calibration.Slope,
                Intercept = calibration.Intercept,
                r2 = calibration.R2,
                TimeCreated = UnixTimeConverter.ToDBTime(calibration.TimeCreated),
                Unit = calibration.Unit.ToString()
            };
            // Only BriteZa calibrations fill these columns; other calibrations leave them at their
            // defaults.
            if (calibration is BriteZaCalibration briteZa)
            {
                row.Polarisation = briteZa.Polarisation;
                row.Gain = briteZa.Gain;
                row.temp_comp_ANumber = briteZa.ANumberToDB();
                // Example: 21.5 is stored as 21500; Math.Round takes the nearest whole thousandth.
                row.Calibration_temp = (long)Math.Round(briteZa.calibration_Temp * 1000);
                row.Calibration_pressure = briteZa.calibration_pressure;
                row.Calibration_relative_humidity = briteZa.calibration_relative_humidity;
                row.Sensor_Serial = briteZa.SerialNumber;
                // Example: a salinity of 35 is stored as 35000.
                row.Salinity = briteZa.Salinity * 1000L;
                // The calibration type is stored in temp_comp_as; for nitrate calibrations it
                // holds the model that AddCalibrationBriteZaNitrate set.
                row.temp_comp_as = briteZa.Calibration_type;
            }
            return row;
        }

        /// <summary>
        /// An experiment row's values into the common database's row of the same columns.
        /// </summary>
        private static T CopyRow<T>(object row, T stored)
        {
            // Properties are matched by name, and Id is left out so the stored row keeps its own
            // key. A name missing on T makes GetProperty give null, and the call throws.
            foreach (var property in row.GetType().GetProperties().Where(p => p.Name != "Id"))
            {
                typeof(T).GetProperty(property.Name).SetValue(stored, property.GetValue(row));
            }
            return stored;
        }

        /// <summary>
        /// Fills the given row in place and returns it, so a caller can insert it or use it as the
        /// source for CopyRow. The comment id comes from the calibration, so AddComment must run
        /// first.
        /// </summary>
        private static FirestingCalibration FirestingRow(FirestingCalibration row, TwoPointCalibration calibration)
        {
            row.SensorId = calibration.SensorId;
            row.TimeCreated = UnixTimeConverter.ToDBTime(calibration.TimeCreated);
            row.TemperatureHigh = calibration.TemperatureHigh;
            row.TemperatureLow = calibration.TemperatureLow;
            row.Pressure = calibration.Pressure;
            row.Humidity = calibration.Humidity;
            row.Salinity = calibration.Salinity;
            row.Period = calibration.Period;
            row.LedIntensity = calibration.LedIntensity;
            row.PDAampLevel = calibration.PDAampLevel;
            row.TempPeriod = calibration.TempPeriod;
            row.FiberType = calibration.FiberType;
            row.BkgComp = calibration.BkgComp;
            row.RefDuration = calibration.RefDuration;
            row.CommentId = calibration.CommentId;
            row.DPHI0 = calibration.Dphi0;
            row.DPHI100 = calibration.Dphi100;
            row.Factor_f = calibration.Factor_f;
            row.Factor_m = calibration.Factor_m;
            row.comp_m_T = calibration.comp_m_T;
            row.comp_tau0_T = calibration.comp_tau0_T;
            row.comp_KSV_T = calibration.comp_KSV_T;
            return row;
        }

        private static long AddComment(ExperimentDB db, long experimentId, string text)
        {
            // Saved at once so the returned Id is the real one; the comment is typed as a
            // calibration comment.
            var comment = db.Comments.Add(new Comment { ExperimentId = experimentId, Text = text, CommentType = CommentType.Calibration.ToString(), TimeUpdated = UnixTimeConverter.ToDBTime(SteadyClock.Now) });
            db.SaveChanges();
            return comment.Id;
        }

        private static long CopyComment(ExperimentDB source, ExperimentDB db, long commentId)
        {
            var text = source.Comments.Where(c => c.Id == commentId).Select(c => c.Text).FirstOrDefault();
            // A missing source comment, or id 0, gives 0 instead of a new comment.
            return text == null ? 0 : AddComment(db, 0, text);
        }

        /// <summary>
        /// The comment of a common calibration, written again or added; gives its id.
        /// </summary>
        private static long SetCommonComment(CommonDBEntities db, long? commentId, ICalibration calibration)
        {
            // A null commentId matches no comment, so the first save of a calibration always adds
            // one. Text and time are set on found and new comments alike.
            var comment = db.CommonComments.FirstOrDefault(c => c.Id == commentId)
                          ?? db.CommonComments.Add(new CommonComment { ExperimentId = calibration.ExperimentId, CommentType = CommentType.Calibration.ToString() });
            comment.Text = calibration.Comment;
            comment.TimeUpdated = UnixTimeConverter.ToDBTime(SteadyClock.Now);
            db.SaveChanges();
            return comment.Id;
        }

        /// <summary>
        /// The common database's sensor of the device's serial number, channel, DAQ and type, with
        /// the sensor's name and unit now; added with its device when it is not there yet.
        /// </summary>
        private static long GetCommonSensorId(CommonDBEntities db, ISensor sensor, AppDaqDevice device, string serialNumber = null)
        {
            serialNumber = serialNumber ?? device.Device.SerialNumber;
            // The device is saved before the sensor lookup so that a newly added device has an Id
            // to match and to reference.
            var commonDevice = db.CommonDevices.FirstOrDefault(d => d.SerialNumber == serialNumber)
                               ?? db.CommonDevices.Add(new CommonDevice { SerialNumber = serialNumber, Name = device.Device.Name, Type = device.Device.DeviceType.ToString() });
            db.SaveChanges();
            var type = sensor.Type.ToString();
            // A sensor is identified by its device, channel, DAQ and type as text. Its serial
            // number is written only when the row is created.
            var commonSensor = db.CommonSensors.FirstOrDefault(s => s.DeviceId == commonDevice.Id && s.ChannelNr == sensor.ChannelNumber && s.DaqId == sensor.DaqId && s.Type == type)
                               ?? db.CommonSensors.Add(new CommonSensor { DeviceId = commonDevice.Id, ChannelNr = sensor.ChannelNumber, DaqId = sensor.DaqId, Type = type, SerialNumber = sensor.SerialNumber });
            // Name and unit are updated on every save, so the common database keeps the sensor's
            // latest ones.
            commonSensor.Name = sensor.Name;
            commonSensor.Unit = sensor.Unit.ToString();
            db.SaveChanges();
            return commonSensor.Id;
        }

        /// <summary>
        /// One SensorData row: its key, its sample rate, its start time and the chosen data bytes.
        /// </summary>
        private class Block
        {
            public long Id;
            public int SampleRate;
            public DateTime TimeBase;
            public byte[] Data;
        }

        /// <summary>
        /// The sensor's binary logger blocks in the order they were written, with their raw or
        /// calibrated samples.
        /// </summary>
        private static List<Block> ReadBlocks(long sensorId, bool calibrated)
        {
            var blocks = new List<Block>();
            using (var connection = new SQLiteConnection("Data Source=" + SuiteConnection.CurrentDbPath + ";Version=3;"))
            {
                connection.Open();
                // Only rows with TimeType 0 are read, ordered by Id; column 3 is DataRaw and
                // column 4 is DataCalibrated.
                using (var cmd = new SQLiteCommand("SELECT Id, SampleRate, TimeBase, DataRaw, DataCalibrated FROM SensorData WHERE SensorId = @sensorId AND TimeType = 0 ORDER BY Id", connection))
                {
                    cmd.Parameters.AddWithValue("@sensorId", sensorId);
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // A calibrated read falls back to the raw bytes when DataCalibrated is
                            // NULL.
                            var data = calibrated && !reader.IsDBNull(4) ? reader[4] : reader[3];
                            // A missing sample rate reads as 0, a missing time base as
                            // DateTime.MinValue and missing data as an empty array, so callers see
                            // zero samples rather than null.
                            blocks.Add(new Block
                            {
                                Id = reader.GetInt64(0),
                                SampleRate = reader.IsDBNull(1) ? 0 : reader.GetInt32(1),
                                TimeBase = reader.IsDBNull(2) ? DateTime.MinValue : UnixTimeConverter.FromDBTime(reader.GetInt64(2)),
                                Data = data as byte[] ?? new byte[0]
                            });
                        }
                    }
                }
            }
            return blocks;
        }

        /// <summary>
        /// Writes the calibrated values of the points; the logger's points are marked with the
        /// calibration, when one is given, or keep theirs.
        /// </summary>
        private static void UpdateCalibratedData(AllTimeStampedDataPoints data, long? calibrationId, BackgroundWorker bw)
        {
            if (bw != null)
            {
                ProgressDialog.Report(bw, "Step 2/3: Saving recalibrated data...");
            }
            using (var connection = new SQLiteConnection("Data Source=" + SuiteConnection.CurrentDbPath + ";Version=3;"))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    // All three tables are written in one transaction, so either every update is
                    // committed or none is.
                    foreach (var point in data.logger ?? new List<TimeStampedDataPoints>())
                    {
                        // A null value is written as NULL through Execute.
                        Execute(connection, transaction, "UPDATE LoggerData SET CalibratedSensorSignal = @value, CalibrationId = @calibrationId WHERE Id = @id", point.id, point.value, calibrationId ?? point.calibrationId);
                    }
                    // Profiling points without a value are skipped and keep their stored
                    // calibrated value; logger and rate points are written even when their value
                    // is null.
                    foreach (var point in (data.profiling ?? new List<TimeStampedDataPoints>()).Where(p => p.value.HasValue))
                    {
                        Execute(connection, transaction, "UPDATE ProfileMeasurementData SET DataCalibrated = @value WHERE Id = @id", point.id, point.value, null);
                    }
                    foreach (var point in data.rate ?? new List<TimeStampedDataPoints>())
                    {
                        Execute(connection, transaction, "UPDATE RateMeasurementData SET SensorValueCalibrated = @value WHERE Id = @id", point.id, point.value, null);
                    }
                    if (bw != null)
                    {
                        ProgressDialog.Report(bw, "Step 3/3: Writing to the experiment file...");
                    }
                    transaction.Commit();
                }
            }
        }

        private static void Execute(SQLiteConnection connection, SQLiteTransaction transaction, string sql, long id, double? value, long? calibrationId)
        {
            using (var cmd = new SQLiteCommand(sql, connection, transaction))
            {
                cmd.Parameters.AddWithValue("@id", id);
                // A null value or calibration id is bound as DBNull, so the column becomes NULL.
                cmd.Parameters.AddWithValue("@value", (object)value ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@calibrationId", (object)calibrationId ?? DBNull.Value);
                cmd.ExecuteNonQuery();
            }
        }
    }
    /// <summary>
    /// Binary logger samples returned together with their sample rate.
    /// </summary>
    public struct SampleData
    {
        /// <summary>
        /// 0 when no block was read.
        /// </summary>
        public int SampleRate;
        public IList<double> Samples;
    }
}
