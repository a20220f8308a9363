/*
 * Builds an old-layout database from the version-4 template, adding experiment names, a master
 * experiment and rows for two experiments. It then runs DatabaseSplitter's private split through
 * reflection, after filling its experiment lists from the old database. Each experiment should
 * land in a file named after its master experiment and itself, holding only its own rows, and the
 * old database should be gone afterwards. Execute and Read open a new SQLite connection for each
 * statement, and Dispose clears the connection pool before deleting files.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using Suite.Application.Models;
using Suite.Application.Service;
using Suite.Foundation;
using Xunit;

namespace Suite.Application.Tests
{
    /// <summary>
    /// The split of the database of the old layout, which held every experiment, into one file per experiment.
    /// </summary>
    public class SplitTests : IDisposable
    {
        /// <summary>
        /// A unique folder per test instance, so runs do not collide; Dispose deletes it with its
        /// contents.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "Suite.Application.Tests." + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // Pooled connections can keep database files open, so the pool is cleared before the
            // files are deleted.
            SQLiteConnection.ClearAllPools();
            File.Delete(ApplicationConstants.OldDatabasePath);
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Runs the whole text as one command, so several semicolon-separated statements run in a
        /// single call.
        /// </summary>
        private static void Execute(string database, string sql)
        {
            using (var connection = new SQLiteConnection("Data Source=" + database + ";Version=3;"))
            {
                connection.Open();
                using (var command = new SQLiteCommand(sql, connection))
                    command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns the first column of the first row with SQLite's own type: long for count(*),
        /// double for a REAL value, string for text.
        /// </summary>
        private static object Read(string database, string sql)
        {
            using (var connection = new SQLiteConnection("Data Source=" + database + ";Version=3;"))
            {
                connection.Open();
                using (var command = new SQLiteCommand(sql, connection))
                    return command.ExecuteScalar();
            }
        }

        [Fact]
        public void SplitWritesEachExperimentWithItsRowsToAFileOfItsOwn()
        {
            // The old database: an experiment file of version 4 whose experiments have a name and a master experiment.
            Directory.CreateDirectory(Path.GetDirectoryName(ApplicationConstants.OldDatabasePath));
            // Overwrites, so a leftover old database from an earlier run is replaced.
            File.Copy(ApplicationConstants.DefaultDbV4, ApplicationConstants.OldDatabasePath, true);
            // Experiment 1 (Logger) gets the device, sensor, calibration, logger and logger data
            // rows; experiment 2 (Rate) gets only the chamber; both belong to master experiment 1,
            // 'Bay'.
            Execute(ApplicationConstants.OldDatabasePath,
                "ALTER TABLE Experiment ADD COLUMN Name nvarchar; ALTER TABLE Experiment ADD COLUMN MasterExperimentId integer;" +
                "CREATE TABLE MasterExperiment (Id integer PRIMARY KEY, Name nvarchar); INSERT INTO MasterExperiment VALUES (1, 'Bay');" +
                "INSERT INTO Experiment (Id, ExpType, Description, Name, MasterExperimentId) VALUES (1, 'Logger', 'logged', 'North', 1), (2, 'Rate', 'rates', 'South', 1);" +
                "INSERT INTO Device (Id, Name, Type) VALUES (1, 'Meter', 'Multimeter'); INSERT INTO ExperimentDevice (ExperimentId, DeviceId) VALUES (1, 1);" +
                "INSERT INTO Sensor (Id, DeviceId, Name) VALUES (1, 1, 'Oxygen'); INSERT INTO DeviceSensor (ExperimentId, DeviceId, SensorId) VALUES (1, 1, 1);" +
                "INSERT INTO Calibration (Id, ExperimentId, SensorId, Slope, Intercept) VALUES (1, 1, 1, 2.0, 1.0);" +
                "INSERT INTO Logger (Id, ExperimentId, Name) VALUES (1, 1, 'Log'); INSERT INTO LoggerData (LoggerId, SensorId, SensorSignal, Time) VALUES (1, 1, 5.0, 100);" +
                "INSERT INTO RateChamber (Id, ExperimentId, ChamberNr, Name, Volume) VALUES (1, 2, 1, 'Chamber', 250);");

            // As Split does once the backup is made and the folder is chosen in its dialog, a WPF window.
            var splitter = new DatabaseSplitter();
            var service = new ApplicationService();
            // The private fields are looked up by name, so renaming either one makes Single throw
            // here.
            var fields = typeof(DatabaseSplitter).GetFields(BindingFlags.NonPublic | BindingFlags.Instance);
            fields.Single(f => f.Name == "_experiments").SetValue(splitter, service.LoadAllExperimentsFromOldDb());
            fields.Single(f => f.Name == "_masterExperiments").SetValue(splitter, service.LoadAllMasterExperimentsFromOldDb());
            typeof(DatabaseSplitter).GetMethod("ExecuteSplit", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(splitter, new object[] { _folder });

            // Files go in a folder named "<master id> - <master name>", under "<ExpType> -
            // <Name>", with the extension chosen by type: .ulog for Logger, .urat for Rate.
            var logger = Path.Combine(_folder, "1 - Bay", "Logger - North.ulog");
            var rate = Path.Combine(_folder, "1 - Bay", "Rate - South.urat");
            Assert.Equal("Logger", Read(logger, "SELECT group_concat(ExpType) FROM Experiment"));
            Assert.Equal("Oxygen", Read(logger, "SELECT Name FROM Sensor"));
            // The expected 2.0 equals (5.0 − 1.0) / 2.0, from the raw signal and the calibration
            // row's intercept and slope.
            Assert.Equal(2.0, Read(logger, "SELECT CalibratedSensorSignal FROM LoggerData"));
            // Each file holds only its own experiment's rows, so the Logger file has no chamber
            // and the Rate file has no logger data.
            Assert.Equal(0L, Read(logger, "SELECT count(*) FROM RateChamber"));
            Assert.Equal("Rate", Read(rate, "SELECT group_concat(ExpType) FROM Experiment"));
            Assert.Equal("Chamber", Read(rate, "SELECT Name FROM RateChamber"));
            Assert.Equal(0L, Read(rate, "SELECT count(*) FROM LoggerData"));
            // The split removes the old database once every experiment has been written.
            Assert.False(File.Exists(ApplicationConstants.OldDatabasePath));
        }
    }
}
