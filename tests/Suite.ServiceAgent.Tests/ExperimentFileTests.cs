/*
 * Checks that experiment files built from the database templates keep what is written to them. One
 * test writes through the ExperimentDB context. Another writes through the importer services that
 * take a file path, then reads the rows back through the context. The last two tests check
 * CreateProfile's lookup by name and the argument rules of CreateSensorData. Every test works on
 * its own copy of a template made by NewFile.
 */
using System;
using System.Linq;
using Suite.Foundation;
using Suite.Foundation.Converters;
using Suite.Infrastructure;
using Suite.ServiceAgent.FmmImportServices;
using Xunit;

namespace Suite.ServiceAgent.Tests
{
    public class ExperimentFileTests : TestFiles
    {
        [Fact]
        public void NewExperimentFile_KeepsWhatExperimentDBWrites()
        {
            // The file is a fresh copy of the default template, so the test starts from an empty,
            // current schema.
            var connectionString = SuiteConnection.CreateExpConnectionString(NewFile(ApplicationConstants.DefaultDb));
            using (var db = new ExperimentDB(connectionString))
            {
                var experiment = db.Experiments.Add(new Experiment { ExpType = "Logger", Description = "Test", TimeCreated = 1024 });
                var device = db.Devices.Add(new Device { Name = "FireSting O2", Type = "FireSting", SerialNumber = "FS-1" });
                db.SaveChanges();
                var sensor = db.Sensors.Add(new Sensor { DeviceId = device.Id, ChannelNr = 1, Name = "Oxygen", Unit = "MicroMolar", Type = "O2", DaqId = 0, CalibrationType = CalibrationTypeConverter.Convert(CalibrationType.Linear) });
                db.SaveChanges();
                db.Calibrations.Add(new Calibration { ExperimentId = experiment.Id, SensorId = sensor.Id, Slope = 2.5, Intercept = -1, r2 = 0.99, Unit = "MicroMolar" });
                // LoggerId 1 is written as a plain value, and no logger row is created for it.
                db.SensorDatas.Add(new SensorData { SensorId = sensor.Id, LoggerId = 1, TimeBase = 2048, SampleRate = 10, DataRaw = new byte[] { 1, 2, 3 } });
                db.SaveChanges();
            }

            // A second context reads the file again, so the values come from the database and not
            // from entities tracked by the first context.
            using (var db = new ExperimentDB(connectionString))
            {
                // The default template's schema is at database version 14.
                Assert.Equal(14, db.Versions.Single().DatabaseVersion);
                var sensor = db.Sensors.Single();
                Assert.Equal("FS-1", db.Devices.Single(d => d.Id == sensor.DeviceId).SerialNumber);
                Assert.Equal(CalibrationType.Linear, CalibrationTypeConverter.Convert((int)sensor.CalibrationType));
                var calibration = db.Calibrations.Single(c => c.SensorId == sensor.Id);
                Assert.Equal(new[] { 2.5, -1, 0.99 }, new[] { calibration.Slope, calibration.Intercept, calibration.r2 });
                Assert.Equal(new byte[] { 1, 2, 3 }, db.SensorDatas.Single(d => d.SensorId == sensor.Id).DataRaw);
            }
        }

        [Fact]
        public void ImporterServices_WriteRowsThatExperimentDBReads()
        {
            var path = NewFile(ApplicationConstants.DefaultDb);
            // The 250 ms part checks that the creation time keeps its milliseconds through
            // UnixTimeConverter's database time format.
            var time = new DateTime(2024, 5, 1, 12, 0, 0, 250);
            // Each importer call opens the file by its path and returns the new row's Id. Later
            // calls are given those Ids to link their rows.
            var experimentId = CommonCreaterService.CreateExperiment(path, "Logger", "Import", time);
            var deviceId = CommonCreaterService.CreateDevice(path, "FMM", "FieldMultimeter", "123");
            CommonCreaterService.CreateExperimentDevice(path, experimentId, deviceId);
            var motorId = CommonCreaterService.CreateMotor(path, "Z", 100, 50, "Absolute");
            CommonCreaterService.CreateExperimentMotor(path, experimentId, motorId);
            CommonCreaterService.CreateDaq(path, "0", deviceId.ToString(), "FOM 1");
            var sensorId = CommonCreaterService.CreateSensor(path, deviceId, 0, 1, "FOM 1.1 Oxygen", "MicroMolar", "O2", "", "", "0", "PhaseAngle", "FomOxygen", CalibrationType.Robust);
            CommonCreaterService.CreateDeviceSensor(path, experimentId, deviceId, sensorId);
            var calibrationId = CommonCreaterService.CreateCalibration(path, experimentId, sensorId, 1.5, 0.5, 0.98, 0, time, "MicroMolar");
            CommonCreaterService.CreateCalibrationData(path, calibrationId, time, 10, 20);
            CommonCreaterService.CreateSensorCalibration(path, experimentId, sensorId, calibrationId);
            var loggerId = LoggerCreaterService.CreateLogger(path, experimentId, "Logger 1", time);
            LoggerCreaterService.CreateLoggerSensor(path, loggerId, sensorId);
            // The logger data is written with the full SQL insert passed in as a string. It stores
            // 1.5 as the raw signal and 3.0 as the calibrated one.
            LoggerCreaterService.CreateLoggerData(path, loggerId, "INSERT INTO LoggerData (LoggerId, SensorId, CalibrationId, SensorSignal, CalibratedSensorSignal, Time, IsEmpty, MotorPositionZ) VALUES (" + loggerId + ", " + sensorId + ", NULL, 1.5, 3.0, 1024, 0, 0)");
            // Only the raw bytes are given, and the calibrated data is null.
            CommonCreaterService.CreateSensorData(path, sensorId, loggerId, 0, time, 10, 0, new byte[] { 7, 8 }, null);
            var profileExperimentId = ProfilingCreaterService.CreateProfileExperiment(path, experimentId, time, "Profiles");
            var profileId = ProfilingCreaterService.CreateProfile(path, profileExperimentId, "Profile 1");
            ProfilingCreaterService.CreateProfileMeasurementData(path, profileId, 1.0, 2.0, -100, 0.1, 1, sensorId, 0, 0, time);

            using (var db = new ExperimentDB(SuiteConnection.CreateExpConnectionString(path)))
            {
                // Converting the stored time back must give exactly the DateTime passed in,
                // milliseconds included.
                Assert.Equal(time, UnixTimeConverter.FromDBTime(db.Experiments.Single().TimeCreated));
                Assert.Equal(deviceId, db.ExperimentDevices.Single(e => e.ExperimentId == experimentId).DeviceId);
                Assert.Equal(motorId, db.ExperimentMotors.Single(e => e.ExperimentId == experimentId).MotorId);
                Assert.Equal("Z", db.Motors.Single(m => m.Id == motorId).Axis);
                Assert.Equal("FOM 1", db.Daqs.Single(d => d.DeviceId == deviceId && d.Id == 0).Locator);
                var sensor = db.Sensors.Single(s => s.Id == sensorId);
                Assert.Equal(new[] { "FomOxygen", "PhaseAngle" }, new[] { sensor.TypeId, sensor.RawUnit });
                Assert.Equal(CalibrationType.Robust, CalibrationTypeConverter.Convert((int)sensor.CalibrationType));
                Assert.Equal(sensorId, db.DeviceSensors.Single().SensorId);
                Assert.Equal(0.98, db.Calibrations.Single(c => c.Id == calibrationId).r2);
                Assert.Equal(20, db.CalibrationDatas.Single(c => c.CalibrationId == calibrationId).Signal);
                Assert.Equal(calibrationId, db.SensorCalibrations.Single(c => c.SensorId == sensorId).Calibrationid);
                Assert.Equal(sensorId, db.LoggerSensors.Single(l => l.LoggerId == loggerId).SensorId);
                Assert.Equal(3.0, db.LoggerDatas.Single(l => l.LoggerId == loggerId).CalibratedSensorSignal);
                var sensorData = db.SensorDatas.Single(d => d.LoggerId == loggerId);
                Assert.Equal(UnixTimeConverter.ToDBTime(time), sensorData.TimeBase);
                Assert.Equal(new byte[] { 7, 8 }, sensorData.DataRaw);
                Assert.Equal(-100, db.ProfileMeasurementDatas.Single(p => p.ProfileId == profileId).Depth);
            }
        }

        /// <summary>
        /// CreateProfile returns the existing profile's Id when the name is already used in the
        /// same profile experiment. The same name in another profile experiment gets a new row.
        /// </summary>
        [Fact]
        public void CreateProfile_FindsAProfileByNameWithinItsOwnProfileExperiment()
        {
            var path = NewFile(ApplicationConstants.DefaultDb);
            // Both profile experiments belong to experiment 1, so only the profile experiment Id
            // tells the two "Profile 1" profiles apart.
            var first = ProfilingCreaterService.CreateProfileExperiment(path, 1, DateTime.Now, "First");
            var second = ProfilingCreaterService.CreateProfileExperiment(path, 1, DateTime.Now, "Second");

            var profileId = ProfilingCreaterService.CreateProfile(path, first, "Profile 1");

            Assert.Equal(profileId, ProfilingCreaterService.CreateProfile(path, first, "Profile 1"));
            Assert.NotEqual(profileId, ProfilingCreaterService.CreateProfile(path, second, "Profile 1"));
        }

        [Fact]
        public void CreateSensorData_RefusesArgumentsThatDoNotFitTheTimeType()
        {
            var path = NewFile(ApplicationConstants.DefaultDb);
            var data = new byte[] { 1 };

            // The fourth argument selects the time type. This call uses type 0 with no sample
            // rate.
            Assert.Throws<ArgumentException>(() => CommonCreaterService.CreateSensorData(path, 1, 1, 0, DateTime.Now, null, 0, data, data));
            // Type 1 is refused when a start time is given.
            Assert.Throws<ArgumentException>(() => CommonCreaterService.CreateSensorData(path, 1, 1, 1, DateTime.Now, null, 0, data, data));
            // Type 1 is also refused when neither raw nor calibrated data is given.
            Assert.Throws<ArgumentException>(() => CommonCreaterService.CreateSensorData(path, 1, 1, 1, null, null, 0, null, null));

            CommonCreaterService.CreateSensorData(path, 1, 1, 1, null, null, 0, null, data);
            Assert.Equal("0 0", Scalar(path, "SELECT TimeBase || ' ' || SampleRate FROM SensorData"));
        }
    }
}
