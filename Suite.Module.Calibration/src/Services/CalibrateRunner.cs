using System;
using System.Data;
using System.Data.Entity;
using System.Data.SQLite;
using Suite.Device;
using Suite.Infrastructure;
using Suite.ServiceAgent;

namespace Suite.Module.Calibration.Services
{
    public static class CalibrateRunner
    {
        /// <summary>
        /// Returns the signal as the calibrated value and time does not change it, so a row with
        /// signal 2.5 is stored as 2.5.
        /// </summary>
        private static double Compute(double sensorSignal, long time) => sensorSignal;

        public static int RecalculateAndUpdate(string connectionStringName, long sensorId, long calibrationId)
        {
            using (var db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                var conn = (SQLiteConnection)db.Database.Connection;
                // The provider connection is used directly so the raw SQLite commands share it,
                // and it is opened only if Entity Framework has not opened it already.
                if (conn.State != ConnectionState.Open) conn.Open();

                // Journal mode is set before BeginTransaction because SQLite cannot change it
                // while a transaction is open.
                Exec(conn, null, "PRAGMA journal_mode=WAL;");
                // With synchronous off, commits do not wait for data to reach disk, so durability
                // is traded for speed until the setting is reset after commit.
                Exec(conn, null, "PRAGMA synchronous=OFF;");
                using (var tx = conn.BeginTransaction())
                {
                    // 1) Create target temp table.
                    Exec(conn, tx, "CREATE TEMP TABLE tmp_vals (Id INTEGER PRIMARY KEY, Value REAL);");

                    // 2) Insert computed values via streaming select.
                    using (var insTmp = new SQLiteCommand("INSERT INTO tmp_vals (Id, Value) VALUES (@id, @val);", conn, tx))
                    {
                        var pId = insTmp.Parameters.Add("@id", DbType.Int64);
                        var pVal = insTmp.Parameters.Add("@val", DbType.Double);

                        using (var sel = new SQLiteCommand(@"
SELECT Id, SensorSignal, Time
FROM   LoggerData
WHERE  SensorId = @sid;", conn, tx))
                        {
                            sel.Parameters.AddWithValue("@sid", sensorId);

                            // SequentialAccess requires columns to be read in ascending order, and
                            // the reads below keep that order: 0, then 1, then 2.
                            using (var r = sel.ExecuteReader(CommandBehavior.SequentialAccess))
                            {
                                while (r.Read())
                                {
                                    long id = r.GetInt64(0);
                                    // A NULL signal is treated as 0.0, so that row is calibrated
                                    // as zero rather than skipped.
                                    double sig = r.IsDBNull(1) ? 0.0 : r.GetDouble(1);
                                    long time = r.GetInt64(2);

                                    double val = Compute(sig, time);

                                    pId.Value = id;
                                    pVal.Value = val;
                                    insTmp.ExecuteNonQuery();
                                }
                            }
                        }
                    }

                    // 3) Single UPDATE from temp table.
                    int updated;
                    // Every row of this sensor was staged above, so each row gets its own value,
                    // and the count returned is the number of rows this sensor has.
                    using (var upd = new SQLiteCommand(@"
UPDATE LoggerData
SET
  CalibratedSensorSignal = (SELECT Value FROM tmp_vals WHERE tmp_vals.Id = LoggerData.Id),
  calibrationId          = @calId
WHERE SensorId = @sid;", conn, tx))
                    {
                        upd.Parameters.AddWithValue("@calId", calibrationId);
                        upd.Parameters.AddWithValue("@sid", sensorId);
                        updated = upd.ExecuteNonQuery();
                    }

                    // 4) Cleanup
                    Exec(conn, tx, "DROP TABLE tmp_vals;");
                    tx.Commit();
                    Exec(conn, null, "PRAGMA synchronous=NORMAL;");

                    return updated;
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
