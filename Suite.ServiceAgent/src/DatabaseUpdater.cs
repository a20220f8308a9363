/*
 * Brings a SQLite database's schema up to version 13 by running numbered SQL scripts embedded in
 * this assembly. The current version is read from the Settings row whose Parameter is Version. Run
 * then executes each later script in order and writes the new number back after every success.
 * Each script is a single ExecuteNonQuery against the file at the constructor's path. No
 * transaction spans several scripts, so a failed run leaves the database at the last script that
 * succeeded, and the next run continues from there.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using log4net;
using System.Data.SQLite;
using Telerik.Windows.Controls;

namespace Suite.ServiceAgent
{
    public class DatabaseUpdater
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Only the text forms use this: GetFullDbVersion on a version-10 database gives "1.10",
        /// and GetFullLatestDbVersion gives "1.13".
        /// </summary>
        private const int MajorVersion = 1;
        private readonly string _databasePath;
        /// <summary>
        /// Raising this needs an embedded script with each new number, because Run stops with false
        /// at the first number whose script cannot be found.
        /// </summary>
        private const int LatestDbVersion = 13;
        private const string UpdatesFolder = "UpdatePackages";


        /// <summary>
        /// The path feeds both the raw connection strings below and SQLiteDatabase; nothing is
        /// opened until a method is called.
        /// </summary>
        public DatabaseUpdater(string databasePath)
        {
            this._databasePath = databasePath;
        }

        /// <summary>
        /// Also true when the version cannot be read, because GetCurrentDbVersion then returns 0.
        /// </summary>
        public bool NeedUpdate
        {
            get
            {
                bool result = false;
                if (GetCurrentDbVersion() < LatestDbVersion)
                    result = true;
                return result;
            }
        }

        public string GetFullDbVersion()
        {
            return MajorVersion + "." + GetCurrentDbVersion();
        }

        public static string GetFullLatestDbVersion()
        {
            return MajorVersion + "." + LatestDbVersion;
        }

        /// <summary>
        /// Returns true when no update was needed or every remaining script ran. A failed script
        /// stops the loop and returns false.
        /// </summary>
        public bool Run()
        {
            Log.Info("Updating database schema");
            bool success = false;
            try
            {
                int currentDbVersion = GetCurrentDbVersion();

                if (currentDbVersion < LatestDbVersion)
                {
                    // For a database at version 10 this runs scripts 11, 12 and 13. A database
                    // whose version could not be read counts as 0 and starts from script 1.
                    for (int updatePackageNr = currentDbVersion + 1; updatePackageNr <= LatestDbVersion; updatePackageNr++)
                    {
                        success = ExecutionUpdatePackage(updatePackageNr);
                        if (!success)
                        {
                            Log.Warn("Failed to execute update package: " + updatePackageNr);
                            break;
                        }
                        Log.Info("Update package " + updatePackageNr + " was successfully executed.");
                        // The version is written only after its script succeeded, so an
                        // interrupted run resumes at the first script not yet recorded.
                        UpdateDabaseVersion(updatePackageNr);
                    }
                }
                else
                {
                    success = true;
                }
            }
            catch (Exception ex)
            {
                Log.Warn(ex.Message, ex);
            }
            
            return success;
        }


        /// <summary>
        /// This method updates only the old suite.s3db database, before it is splitted.
        /// After the split it is no longer useful and should not be used, because the method
        /// updates only the suite.s3db database. (since the schema version 3)
        /// </summary>
        /// <returns></returns>
        public bool UpdateOldDatabaseBeforeSplit()
        {
            Log.Info("Updating old database before split");
            bool success = false;
            try
            {
                int currentDbVersion = GetCurrentDbVersion();

                // Same loop as Run, but capped at script 3. A database already at 3 or above is
                // left alone and reported as success.
                if (currentDbVersion < 3)
                {
                    for (int updatePackageNr = currentDbVersion + 1; updatePackageNr <= 3; updatePackageNr++)
                    {
                        success = ExecutionUpdatePackage(updatePackageNr);
                        if (!success)
                        {
                            Log.Warn("Failed to execute update package: " + updatePackageNr);
                            break;
                        }
                        UpdateDabaseVersion(updatePackageNr);
                    }
                }
                else
                {
                    success = true;
                }
            }
            catch (Exception ex)
            {
                Log.Warn(ex.Message, ex);
            }
            return success;
        }


        #region Private methods

        private bool ExecutionUpdatePackage(int updatePackageNr)
        {
            bool success = false;
            // Get the update package manifest, which is an embedded resource
            Stream stream = Assembly.GetAssembly(typeof(DatabaseUpdater)).GetManifestResourceStream("Suite.ServiceAgent." + UpdatesFolder + "." + updatePackageNr + ".txt");

            if (stream != null)
            {
                StreamReader reader = new StreamReader(stream);
                // The whole script is read into one string and handed to ExecuteUpdate in a single
                // call.
                string sqlString = reader.ReadToEnd();
                success = ExecuteUpdate(sqlString, updatePackageNr);
            }
            return success;
        }


        /// <summary>
        /// Runs the package against the database at _databasePath, whose version it then records.
        /// </summary>
        private bool ExecuteUpdate(string sqlQuery, int version)
        {
            bool success = false;
            try
            {
                // Forcing a collection and waiting for finalizers lets any unreferenced connection
                // objects finalize before the database file is opened again.
                GC.Collect();
                GC.WaitForPendingFinalizers();

                SQLiteDatabase db = new SQLiteDatabase(this._databasePath);
                db.ExecuteNonQuery(sqlQuery);
                success = true;

            }
            catch (Exception ex)
            {
                Log.Warn("Failed to execute update", ex);
            }

            return success;
        }

        /// <summary>
        /// Returns 0 when the file, the Settings table or the Version row cannot be read, or when
        /// Value is not numeric. That makes NeedUpdate true and Run start from script 1. If several
        /// Version rows exist, the last one read wins.
        /// </summary>
        public int GetCurrentDbVersion()
        {
            int dbVersion = 0;

            try
            {
                using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + this._databasePath + ";Version=3;"))
                {
                    connection.Open();
                    SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM Settings WHERE Parameter='Version'", connection);
                    SQLiteDataReader reader = cmd.ExecuteReader();

                    while (reader.Read())
                    {
                        dbVersion = Convert.ToInt32(reader["Value"]);
                    }

                    connection.Close();
                    connection.Dispose();
                }
            }
            catch (System.IO.FileLoadException ex)
            {
                Log.Warn("Error loading a file", ex);
                AlertMissingDependency();
                Environment.Exit(0);
            }
            catch (Exception ex)
            {
                Log.Warn("Error occurred when communicating with the database", ex);
            }
            return dbVersion;
        }

        /// <summary>
        /// Kept out of GetCurrentDbVersion, so reading the version does not load the WPF assemblies
        /// that only this alert needs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AlertMissingDependency()
        {
            RadWindow.Alert("The application is missing a dependency and will not proceed.\n Follow the guidelines below:" + "\n\n" + 
                "1. Make sure to use the newest version of SensorTrace Suite" + "\n" +
                "(http://www.cyveto.com/Software_download/)" + "\n\n" +
                "2. If you use the newest version then try to uninstall" + "\n" +
                " and then install SensorTrace Suite again" + "\n\n" +
                "3. If none of this works please contact Cyveto for support.");
        }

        /// <summary>
        /// Writes the version into the database at _databasePath, adding the Version row where it
        /// is missing.
        /// </summary>
        private void UpdateDabaseVersion(int dbVersion)
        {
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + this._databasePath + ";Version=3;"))
            {
                connection.Open();
                // UPDATE runs first, and INSERT runs only when no row changed, so repeated calls
                // keep a single Version row when one or none existed before.
                if (new SQLiteCommand("UPDATE Settings SET Value = '" + dbVersion + "' WHERE Parameter='Version'", connection).ExecuteNonQuery() == 0)
                {
                    var insert = new SQLiteCommand("INSERT INTO Settings (Parameter, Value) VALUES ('Version', @value)", connection);
                    insert.Parameters.AddWithValue("@value", dbVersion.ToString());
                    insert.ExecuteNonQuery();
                }
                connection.Close();
            }
        }

        #endregion

        /// <summary>
        /// Called on every start after Run. No table of the common schema holds an interference cbg
        /// value, so there is no column to fix.
        /// </summary>
        public void FixInterferenceCbgColumn()
        {
        }
    }
}
