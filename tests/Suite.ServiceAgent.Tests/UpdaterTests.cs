/*
 * Tests the experiment-file updater and the common-database updater on copies of template files.
 * For the experiment updater, they cover the version checks, a full migration from version 4 with
 * its row changes, and rollback when one package fails. For the common database, they cover a full
 * update, the partial update before the split and the calibration type converter.
 */
using System;
using System.IO;
using System.Linq;
using Suite.Foundation;
using Suite.Infrastructure;
using Xunit;

namespace Suite.ServiceAgent.Tests
{
    public class UpdaterTests : TestFiles
    {
        /// <summary>
        /// The first common database is read from the test binaries' folder.
        /// </summary>
        private static readonly string FirstCommonDb = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CommonDB.s3db");

        [Fact]
        public void ExperimentUpdater_LeavesAnUpToDateFileAndRefusesANewerOne()
        {
            // A fresh copy of the default template is already current, so it can be read but has
            // nothing to update.
            var upToDate = new ExperimentUpdater(NewFile(ApplicationConstants.DefaultDb));
            Assert.True(upToDate.IsReadable && upToDate.IsUpToDate);
            Assert.False(upToDate.CanUpdate || upToDate.IsNewer);

            var newerPath = NewFile(ApplicationConstants.DefaultDb);
            // Version 15 is one above the default template's version 14, so the file counts as
            // newer, and Update throws instead of changing it.
            Execute(newerPath, "UPDATE Version SET DatabaseVersion = 15");
            var newer = new ExperimentUpdater(newerPath);
            Assert.True(newer.IsNewer);
            Assert.False(newer.IsUpToDate || newer.CanUpdate);
            Assert.Throws<InvalidOperationException>(() => newer.Update());

            var notADatabase = NewFile(ApplicationConstants.DefaultDb);
            // Overwriting the copy with plain text makes it unreadable as a database.
            File.WriteAllText(notADatabase, "not a database");
            Assert.False(new ExperimentUpdater(notADatabase).IsReadable);
        }

        [Fact]
        public void ExperimentUpdater_BringsAVersion4FileToTheLatestSchemaAndMigratesItsRows()
        {
            var path = NewFile(ApplicationConstants.DefaultDbV4);
            // The seeded rows are two devices with two sensors each and one calibration. The
            // update derives each sensor's TypeId, RawUnit, DaqId and calibration type and fills
            // in the Daq table.
            Execute(path, "INSERT INTO Device (Id, Name, Type) VALUES (1, 'FMM', 'FieldMultimeter'), (2, 'FireSting O2', 'FireSting');" +
                          "INSERT INTO Sensor (Id, DeviceId, Name, Unit, Type) VALUES (1, 1, 'FOM 1.2 Oxygen', 'MicroMolar', 'O2'), (2, 1, 'FOM 1.2 Temperature', 'Celsius', 'Temperature')," +
                          " (3, 2, 'BriteZa Opto-F oxygen', 'MicroMolar', 'O2'), (4, 2, 'Temperature', 'Celsius', 'Temperature');" +
                          "INSERT INTO Calibration (SensorId, Calibration_temp) VALUES (1, 25);");
            var updater = new ExperimentUpdater(path);
            Assert.True(updater.CanUpdate);

            Assert.True(updater.Update());

            Assert.True(new ExperimentUpdater(path).IsUpToDate);
            // The updated file's schema must match a fresh default file's column for column.
            Assert.Equal(Schema(NewFile(ApplicationConstants.DefaultDb)), Schema(path));
            using (var db = new ExperimentDB(SuiteConnection.CreateExpConnectionString(path)))
            {
                // Device 1 ends up with daqs 0 and 1, and device 2 with daq 0.
                Assert.Equal(new[] { "1 0", "1 1", "2 0" }, db.Daqs.ToList().Select(d => d.DeviceId + " " + d.Id).OrderBy(d => d));
                var sensors = db.Sensors.OrderBy(s => s.Id).ToList();
                Assert.Equal(new[] { "FomOxygen", "FomTemperature", "LabOptodeOxygenV2", "LabOptodeTemperature" }, sensors.Select(s => s.TypeId));
                Assert.Equal(new[] { "Degrees", "Temperature", "MilliVolt", "Temperature" }, sensors.Select(s => s.RawUnit));
                Assert.Equal(new long[] { 1, 1, 0, 0 }, sensors.Select(s => s.DaqId));
                Assert.Equal(new[] { CalibrationType.Internal, CalibrationType.Robust, CalibrationType.Internal, CalibrationType.Robust },
                    sensors.Select(s => CalibrationTypeConverter.Convert((int)s.CalibrationType)).ToArray());
                var calibration = db.Calibrations.Single();
                Assert.Equal("MicroMolar", calibration.Unit);
                // The calibration temperature of 25 is stored as 25000 after the update.
                Assert.Equal(25000, calibration.Calibration_temp);
            }
        }

        [Fact]
        public void ExperimentUpdater_RollsBackEveryPackageWhenOneFails()
        {
            var path = NewFile(ApplicationConstants.DefaultDbV4);
            // Dropping Sensor makes one update package fail.
            Execute(path, "DROP TABLE Sensor");

            Assert.False(new ExperimentUpdater(path).Update());

            // Version 4 is kept and no Daq table exists afterwards, so the packages that ran
            // before the failure were rolled back too.
            Assert.Equal("4", Scalar(path, "SELECT DatabaseVersion FROM Version"));
            Assert.Equal("0", Scalar(path, "SELECT count(*) FROM sqlite_master WHERE name = 'Daq'"));
        }

        [Fact]
        public void DatabaseUpdater_BringsTheFirstCommonDbToTheLatestVersion()
        {
            var path = NewFile(FirstCommonDb);
            var updater = new DatabaseUpdater(path);
            Assert.True(updater.NeedUpdate);

            Assert.True(updater.Run());

            Assert.Equal("1.13", updater.GetFullDbVersion());
            Assert.False(updater.NeedUpdate);
            // Running again on a database that needs no update still returns true.
            Assert.True(updater.Run());
            using (var db = new CommonDBEntities(SuiteConnection.CommonDbConnectionString.Replace(SuiteConnection.CommonDbPath, path)))
            {
                Assert.Equal("13", db.Settings.Single(s => s.Parameter == "Version").Value);
                // A sensor with a DaqId and serial number and a calibration with a unit are saved,
                // to check that the updated tables take those columns.
                db.CommonSensors.Add(new CommonSensor { Name = "Oxygen", DaqId = 2, SerialNumber = "S-7" });
                db.CommonCalibrations.Add(new CommonCalibration { Unit = "MicroMolar" });
                db.SaveChanges();
                Assert.Equal("S-7", db.CommonSensors.Single(s => s.DaqId == 2).SerialNumber);
            }
        }

        [Fact]
        public void DatabaseUpdater_UpdatesTheOldDatabaseOnlyToVersion3BeforeTheSplit()
        {
            var path = NewFile(FirstCommonDb);

            Assert.True(new DatabaseUpdater(path).UpdateOldDatabaseBeforeSplit());

            Assert.Equal(3, new DatabaseUpdater(path).GetCurrentDbVersion());
        }

        [Fact]
        public void CalibrationTypeConverter_StoresEveryCalibrationType()
        {
            foreach (CalibrationType type in Enum.GetValues(typeof(CalibrationType)))
            {
                // Every CalibrationType value must come back unchanged after conversion to its
                // stored form and back.
                Assert.Equal(type, CalibrationTypeConverter.Convert(CalibrationTypeConverter.Convert(type)));
            }
            // An unknown number such as 99 converts to the same type as 0.
            Assert.Equal(CalibrationTypeConverter.Convert(0), CalibrationTypeConverter.Convert(99));
            Assert.Equal(CalibrationType.Manual, CalibrationTypeConverter.Convert("Manual"));
            // Known names such as "Manual" convert to their type, and an unknown name converts to
            // the same type as 0.
            Assert.Equal(CalibrationTypeConverter.Convert(0), CalibrationTypeConverter.Convert("Self"));
        }
    }
}
