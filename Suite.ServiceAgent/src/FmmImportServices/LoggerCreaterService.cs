/*
 * Writes logger records into the same kind of SQLite file. CreateLogger inserts a Logger row under
 * an experiment and returns its id, CreateLoggerSensor links a logger to a sensor, and
 * CreateLoggerData runs a caller-built SQL statement. Each call opens and closes its own
 * connection, so nothing is shared between them and no transaction spans them.
 */
using System;

using System.Data.Common;
using System.Data.SQLite;
using Suite.Foundation.Converters;

namespace Suite.ServiceAgent.FmmImportServices
{
    public static class LoggerCreaterService
    {
        //---------------------------------------------------------------------
        // Create Logger
        //---------------------------------------------------------------------
        public static long CreateLogger(string databasePath, long experimentId, string name, DateTime createdDate)
        {
            // Returns the new Logger row id, read with last_insert_rowid on the same connection. A
            // null name is stored as an empty string, and createdDate goes through
            // UnixTimeConverter.ToDBTime.
            long lastID;

            string cs = "Data Source=" + databasePath + ";Version=3;";
            using (SQLiteConnection con = new SQLiteConnection(cs))
            {
                con.Open();

                using (var cmd = new SQLiteCommand("INSERT INTO Logger (ExperimentId, Name, CreatedDate) VALUES (@experimentId, @name, @createdDate)", con))
                {
                    cmd.Parameters.AddWithValue("@experimentId", experimentId);
                    cmd.Parameters.AddWithValue("@name", name ?? string.Empty);
                    cmd.Parameters.AddWithValue("@createdDate", UnixTimeConverter.ToDBTime(createdDate));
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "select last_insert_rowid()";
                    lastID = (long)cmd.ExecuteScalar();
                }

                con.Close();
            }

            return lastID;
        }

        //---------------------------------------------------------------------
        // Create LoggerData
        //---------------------------------------------------------------------
        public static void CreateLoggerData(string databasePath, long loggerId, string sql)
        {
            // The whole statement comes from the caller in sql and is run once with
            // ExecuteNonQuery; nothing is bound to it and nothing is read back.
            string cs = "Data Source=" + databasePath + ";Version=3;";
            using (SQLiteConnection con = new SQLiteConnection(cs))
            {
                con.Open();

                using (var cmd = new SQLiteCommand(sql, con))
                    cmd.ExecuteNonQuery();

                con.Close();
            }
        }
        //---------------------------------------------------------------------
        // Create LoggerSensor
        //---------------------------------------------------------------------
        public static void CreateLoggerSensor(string databasePath, long loggerId, long sensorId)
        {
            // Inserts a link row pairing loggerId with sensorId and returns nothing; both ids are
            // written as given.
            string cs = "Data Source=" + databasePath + ";Version=3;";
            using (SQLiteConnection con = new SQLiteConnection(cs))
            {
                con.Open();

                using (var cmd = new SQLiteCommand("INSERT INTO LoggerSensor (LoggerId, SensorId) VALUES (@loggerId, @sensorId)", con))
                {
                    cmd.Parameters.AddWithValue("@loggerId", loggerId);
                    cmd.Parameters.AddWithValue("@sensorId", sensorId);
                    cmd.ExecuteNonQuery();
                }

                con.Close();
            }
        }
    }
}
