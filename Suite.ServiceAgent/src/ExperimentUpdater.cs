/*
 * Migrates an experiment database file to the newest schema by applying code-defined update
 * packages in version order inside one SQLite transaction. The constructor reads the file's
 * current number from its Version table once. Every property and Update compare that stored number
 * with the highest DbVersion among the registered packages. Update applies the package for each
 * next version in turn and commits only if all of them succeeded, so a failure leaves the file as
 * it was. Update throws when CanUpdate is false, so callers check IsReadable, IsNewer and
 * CanUpdate first.
 */
using System;
using System.Linq;
using System.Reflection;
using log4net;
using System.Data.SQLite;
using Suite.ServiceAgent.ExperimentUpdates;

namespace Suite.ServiceAgent
{
    public class ExperimentUpdater
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly string _databasePath;
        private readonly int _currentVersion;
        /// <summary>
        /// The latest version is derived from this list, so registering a new package is enough to
        /// raise it. Each DbVersion must appear once, because Update takes the first match and
        /// CanUpdate only checks presence.
        /// </summary>
        private static readonly APackage[] Packages = new APackage[]
        {
            new Package5(), 
            new Package6(),
            new Package7(), 
            new Package8(), 
            new Package9(), 
            new Package10(),
            new Package11(), 
            new Package12(), 
            new Package13(),
            new Package14()
        };


        public ExperimentUpdater(string databasePath)
        {
            _databasePath = databasePath;
            // The version is read once here and never refreshed, so after a successful Update this
            // instance still reports the old number; a new updater is needed to re-check.
            _currentVersion = GetCurrentDbVersion();
        }

        private static int LatestDbVersion
        {
            get
            {
                // Recomputed on every access; Max would throw if the array were empty.
                return Packages.Max(p => p.DbVersion);
            }
        }

        /// <summary>
        /// False when the Version table could not be read: not an experiment file, or a corrupt one.
        /// </summary>
        public bool IsReadable { get; private set; }

        public bool IsUpToDate
        {
            get
            {
               return _currentVersion == LatestDbVersion;
            }
        }

        public bool IsNewer
        {
            get
            {
                // True for a file whose schema is above every registered package; no package leads
                // down from there, so CanUpdate is false as well.
                return _currentVersion > LatestDbVersion;
            }
        }

        public bool CanUpdate
        {
            // Tests if _all_ necessary packages are present and available for update
            get
            {
                bool result = false;
                if (_currentVersion < LatestDbVersion)
                {
                    result = true;
                    // Every step from the current version to the latest needs a package whose
                    // DbVersion is the next number. At version 11 with a latest of 14, it looks
                    // for 12, 13 and 14, and one gap makes the whole update impossible. An
                    // unreadable file starts at 0 and needs a package for version 1.
                    for (int v = _currentVersion; v < LatestDbVersion; ++v)
                    {
                        APackage package = Packages.FirstOrDefault(p => p.DbVersion == v + 1);
                        if (package == null)
                        {
                            result = false;
                            break;
                        }
                    }
                }
                return result;
            }
        }

        public bool Update()
        {
            // The assertion fires only in debug builds; the check below enforces the same rule in
            // release builds.
            System.Diagnostics.Debug.Assert(CanUpdate);
            if (!CanUpdate)
            {
                throw new InvalidOperationException(string.Format("Cannot update from {0} to {1}", _currentVersion, LatestDbVersion));
            }
            bool result = false;
            bool connected = false;
            System.Data.Common.DbTransaction transaction = null;
            SQLiteConnection connection = null;
            try
            {
                connection = new SQLiteConnection("Data Source=" + _databasePath + ";Version=3;");
                connection.Open();
                connected = true;
                // One transaction spans all packages, so the file is either fully migrated or left
                // as it was. Each package receives this same open connection.
                transaction = connection.BeginTransaction();
                int version = _currentVersion;
                while (version < LatestDbVersion)
                {
                    // First cannot fail here, because CanUpdate already confirmed a package exists
                    // for every step.
                    APackage patch = Packages.First(u => u.DbVersion == (version + 1));
                    Log.Info(string.Format("Applying update package {0}", patch.DbVersion));
                    patch.Update(connection);
                    Log.Info(string.Format("Update package {0} was successfully applied.", patch.DbVersion));
                    ++version;
                }
                // The loop exits normally only once version reaches the latest, so result is true
                // unless a package threw.
                result = version == LatestDbVersion;
            }
            catch (Exception ex)
            {
                Log.Warn("Failed to execute update", ex);
            }
            finally
            {
                try
                {
                    if (connection != null)
                    {
                        if (connected)
                        {
                            try
                            {
                                if (transaction != null)
                                {
                                    // Commit on success, otherwise roll back so partial package
                                    // changes are discarded; the inner finally closes the
                                    // connection either way.
                                    if (result)
                                    {
                                        transaction.Commit();
                                    }
                                    else
                                    {
                                        transaction.Rollback();
                                    }
                                }
                            }
                            finally
                            {
                                connection.Close();
                            }
                        }
                    }
                }
                catch (Exception ex2)
                {
                    // A failing Commit, Rollback or Close turns the result to false even if every
                    // package ran.
                    Log.Error("Unable to finalize connection", ex2);
                    result = false;
                }
            }
            return result;
        }

        private int GetCurrentDbVersion()
        {
            int dbVersion = 0;
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + _databasePath + ";Version=3;"))
                {
                    connection.Open();
                    // Reads the DatabaseVersion column of the Version table. If several rows
                    // exist, the last one read wins. An empty table gives 0 while still marking
                    // the file readable.
                    SQLiteCommand cmd = new SQLiteCommand("SELECT DatabaseVersion FROM Version", connection);
                    SQLiteDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        dbVersion = Convert.ToInt32(reader["DatabaseVersion"]);
                    }
                    // Set only when the query ran without throwing, so a missing table or a
                    // non-database file leaves IsReadable false and the version at 0.
                    IsReadable = true;
                }
            }
            catch (Exception ex)
            {
                Log.Warn("Error occurred while reading current experiment version. Assuming version 0", ex);
            }
            return dbVersion;
        }
    }
}
