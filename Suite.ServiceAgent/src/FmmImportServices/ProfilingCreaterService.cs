/*
 * Writes profiling data to a SQLite file at three levels: an experiment, a named profile inside an
 * experiment, and single measurement rows inside a profile. Each method builds its own connection
 * string from the path, opens a connection, runs parameterized commands, and closes it again, so
 * no state is kept between calls. The two create methods return the id of the row they insert or
 * find, and the methods below them take such an id as a key. DateTime values are stored in the
 * form returned by UnixTimeConverter.ToDBTime.
 */
using System;
using Suite.Foundation.Converters;

using System.Data.Common;
using System.Data.SQLite;

namespace Suite.ServiceAgent.FmmImportServices
{
    /// <summary>
    /// Inserts profile rows, opening a new connection for each call.
    /// </summary>
    public static class ProfilingCreaterService
    {
        //---------------------------------------------------------------------
        // Create ProfileExperiment
        //---------------------------------------------------------------------
        public static long CreateProfileExperiment(string databasePath, long experimentId, DateTime timeCreated, string name)
        {
            long lastId;
            // Version=3 selects the SQLite 3 file format for the System.Data.SQLite provider.
            string cs = "Data Source=" + databasePath + ";Version=3;";
            using (SQLiteConnection con = new SQLiteConnection(cs))
            {
                con.Open();

                using (SQLiteCommand cmd = new SQLiteCommand("INSERT INTO ProfileExperiment (ExperimentId, TimeCreated, Name) VALUES (@experimentId, @timeCreated, @name)", con))
                {
                    cmd.Parameters.AddWithValue("@experimentId", experimentId);
                    // The time is converted before binding, so this column holds the converter's
                    // database time rather than a .NET DateTime.
                    cmd.Parameters.AddWithValue("@timeCreated", UnixTimeConverter.ToDBTime(timeCreated));
                    // A null name is stored as an empty string, the same rule CreateProfile
                    // applies to its lookup and insert.
                    cmd.Parameters.AddWithValue("@name", name ?? string.Empty);
                    cmd.ExecuteNonQuery();

                    // The same command and connection are reused because last_insert_rowid()
                    // reports the last insert made on this connection. Querying it after opening a
                    // new connection would not return this row's id.
                    cmd.CommandText = "select last_insert_rowid()";
                    // SQLite returns integers as Int64, so the boxed result unboxes directly to
                    // long.
                    lastId = (long)cmd.ExecuteScalar();
                }

                con.Close();
            }

            return lastId;
        }

        //---------------------------------------------------------------------
        // Create Profile
        //---------------------------------------------------------------------
        public static long CreateProfile(string databasePath, long profileExperimentId, string name)
        {
            long lastId;
            string cs = "Data Source=" + databasePath + ";Version=3;";
            using (SQLiteConnection con = new SQLiteConnection(cs))
            {
                con.Open();

                // The lookup matches the name within this profile experiment only.
                var cmd = new SQLiteCommand("SELECT Id FROM Profile WHERE Name = @name AND ProfileExperimentId = @profileExperimentId", con);
                // A null name becomes an empty string, so null and "" resolve to the same profile.
                cmd.Parameters.AddWithValue("@name", name ?? string.Empty);
                // Added now so the same parameter set serves the insert below.
                cmd.Parameters.AddWithValue("@profileExperimentId", profileExperimentId);

                // ExecuteScalar gives null when no row matches.
                if (cmd.ExecuteScalar() == null)
                {
                    // The insert reuses both parameters bound for the lookup, so no new values
                    // need to be added. For example, name "A" with experiment id 5 is first looked
                    // up and, if absent, then inserted with exactly those values.
                    cmd.CommandText = "INSERT INTO Profile (ProfileExperimentId, Name) VALUES (@profileExperimentId, @name)";
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "select last_insert_rowid()";
                    // This runs on the same open connection as the insert, so it returns the id of
                    // the profile just created.
                    lastId = (long)cmd.ExecuteScalar();
                }
                else
                {
                    // Runs the lookup again to read the existing id.
                    lastId = (long)cmd.ExecuteScalar();
                }

                con.Close();
            }

            return lastId;
        }

        //---------------------------------------------------------------------
        // Create ProfilingMeasurementData
        //---------------------------------------------------------------------
        public static void CreateProfileMeasurementData(string databasePath, long profileId, double dataCalibrated, double dataUncalibrated, int depth, double standarDeviation, int cycle, long sensorId, int motorXPosition, int motorYPosition, DateTime timeStamp)
        {
            // A fresh connection is opened for every measurement row, so each call stands alone
            // and needs only the profile id from CreateProfile.
            string cs = "Data Source=" + databasePath + ";Version=3;";
            using (SQLiteConnection con = new SQLiteConnection(cs))
            {
                con.Open();

                using (var cmd = new SQLiteCommand("INSERT INTO ProfileMeasurementData (ProfileId, DataCalibrated, DataUncalibrated, Depth, Standard_deviation, Cycle, SensorId, MotorXPosition, MotorYPosition, TimeStamp) VALUES (@profileId, @dataCalibrated, @dataUncalibrated, @depth, @standardDeviation, @cycle, @sensorId, @motorXPosition, @motorYPosition, @timeStamp)", con))
                {
                    cmd.Parameters.AddWithValue("@profileId", profileId);
                    cmd.Parameters.AddWithValue("@dataCalibrated", dataCalibrated);
                    cmd.Parameters.AddWithValue("@dataUncalibrated", dataUncalibrated);
                    cmd.Parameters.AddWithValue("@depth", depth);
                    // The argument is bound under @standardDeviation, the name used in the SQL
                    // text, which fills the Standard_deviation column.
                    cmd.Parameters.AddWithValue("@standardDeviation", standarDeviation);
                    cmd.Parameters.AddWithValue("@cycle", cycle);
                    cmd.Parameters.AddWithValue("@sensorId", sensorId);
                    cmd.Parameters.AddWithValue("@motorXPosition", motorXPosition);
                    cmd.Parameters.AddWithValue("@motorYPosition", motorYPosition);
                    // The timestamp goes through the same converter as the experiment's creation
                    // time.
                    cmd.Parameters.AddWithValue("@timeStamp", UnixTimeConverter.ToDBTime(timeStamp));
                    cmd.ExecuteNonQuery();
                }

                con.Close();
            }
        }
    }
}
