/*
 * Writes caller-supplied calibrated values into one sensor's LoggerData rows within a single
 * transaction. The points are staged in a temporary table keyed by Id. One correlated UPDATE then
 * copies them into CalibratedSensorSignal and stamps the calibration id on every row of the
 * sensor. Exec runs the DDL on the same connection and transaction as the inserts and the update.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.SQLite;
using Suite.Device;
using Suite.Infrastructure;
using Suite.ServiceAgent;

namespace Suite.Module.Calibration.Services
{
    /// <summary>
    /// One staged value, where Id matches LoggerData.Id and Value becomes that row's calibrated
    /// signal.
    /// </summary>
    public sealed class CalibPoint
    {
        public long Id { get; set; }
        public double Value { get; set; }
    }

    public static class CalibrationWriter
    {
        public static int WriteCalibratedValuesToSqlite(
            long sensorId,
            long calibrationId,
            IEnumerable<CalibPoint> dataLogger,
            int insertBatchSize = 10000)
        {
            using (var db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                var conn = (SQLiteConnection)db.Database.Connection;
                if (conn.State != ConnectionState.Open) conn.Open();
                using (var pragmaJournal = new SQLiteCommand("PRAGMA journal_mode=WAL;", conn)) pragmaJournal.ExecuteNonQuery();
                using (var pragmaSync = new SQLiteCommand("PRAGMA synchronous=OFF;", conn)) pragmaSync.ExecuteNonQuery();
                // With temp_store set to MEMORY, tmp_vals is kept in memory, and SQLite reads the
                // negative cache_size as KiB, which gives about 200 MB of page cache.
                using (var pragmaTemp = new SQLiteCommand("PRAGMA temp_store=MEMORY;", conn)) pragmaTemp.ExecuteNonQuery();
                using (var pragmaCache = new SQLiteCommand("PRAGMA cache_size=-200000;", conn)) pragmaCache.ExecuteNonQuery();

                using (var tx = conn.BeginTransaction())
                {
                    // 1) Temp table to stage computed values
                    Exec(conn, tx,
                        "CREATE TEMP TABLE tmp_vals (Id INTEGER PRIMARY KEY, Value REAL);");

                    // 2) Insert computed values
                    using (var insTmp = new SQLiteCommand(
                        "INSERT INTO tmp_vals (Id, Value) VALUES (@id, @val);", conn, tx))
                    {
                        var pId = insTmp.Parameters.Add("@id", DbType.Int64);
                        var pVal = insTmp.Parameters.Add("@val", DbType.Double);

                        int i = 0;
                        // Each point is inserted as it is enumerated, so the sequence is read only
                        // once. A repeated Id violates the primary key and the insert throws, so
                        // the transaction is disposed without Commit and the whole batch rolls
                        // back.
                        foreach (var x in dataLogger)
                        {
                            pId.Value = x.Id;
                            pVal.Value = x.Value;
                            insTmp.ExecuteNonQuery();

                            _ = ++i % insertBatchSize;
                        }
                    }

                    // 3) Single UPDATE from temp table
                    int rows;
                    // Rows of this sensor with no staged point get NULL from the subquery, and
                    // staged Ids that belong to other sensors are left untouched, so rows counts
                    // every row of the sensor.
                    using (var upd = new SQLiteCommand(@"
UPDATE LoggerData
SET
  CalibratedSensorSignal = (SELECT Value FROM tmp_vals WHERE tmp_vals.Id = LoggerData.Id),
  calibrationId          = @calId
WHERE SensorId = @sensorId;", conn, tx))
                    {
                        upd.Parameters.AddWithValue("@calId", calibrationId);
                        upd.Parameters.AddWithValue("@sensorId", sensorId);
                        rows = upd.ExecuteNonQuery();
                    }

                    // 4) Cleanup
                    Exec(conn, tx, "DROP TABLE tmp_vals;");

                    tx.Commit();
                    return rows;
                }
            }
        }

        private static void Exec(SQLiteConnection conn, SQLiteTransaction tx, string sql)
        {
            using (var cmd = new SQLiteCommand(sql, conn, tx))
                cmd.ExecuteNonQuery();
        }
    }
}
