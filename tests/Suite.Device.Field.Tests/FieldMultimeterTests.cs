/*
 * Runs a field multimeter end to end against a simulated host: discovery, live acquisition into
 * sensors, the export plug-in's registration, and imports of Logger, Profiling and EC deployments
 * into a new experiment file. Most tests begin with FindDevice, call Import, and then query the
 * stored tables with Rows. Rows gives each row as one string with its columns joined by '|'.
 * Expected values come from StandIn.Ask queries, so the assertions compare what the host sent with
 * what was stored, rounded to the decimals the stores keep. Tests that download also compare the
 * SensorTraceSuite temp folder before and after the import.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Suite.Device.FieldMultimeter;
using Suite.Device.FieldMultimeter.Plugins.Export;
using Suite.Device.Interfaces;
using Suite.Device.Plugins;
using Suite.Infrastructure;
using Xunit;
using ActivationContext = Suite.Device.Plugins.ActivationContext;
using CalibrationFileParser = Suite.Device.FieldMultimeter.Import.CalibrationFileParser;
using IManualCalibration = Suite.Device.FieldMultimeter.Import.IManualCalibration;

namespace Suite.Device.Field.Tests
{
    public class FieldMultimeterTests : FieldDeviceTests
    {
        /// <summary>
        /// Scans without extra hosts, and Assert.Single fails the test unless exactly one device is
        /// found.
        /// </summary>
        private static FieldMultimeterDevice FindDevice()
        {
            var enumerator = new FieldMultimeterDeviceEnumerator(new string[0], null, 3000);
            return (FieldMultimeterDevice)Assert.Single(enumerator.FindDevices());
        }

        /// <summary>
        /// Host answers and database text use '.' decimals, so parsing is invariant whatever the
        /// thread's culture is.
        /// </summary>
        private static double Number(string text)
        {
            return double.Parse(text, CultureInfo.InvariantCulture);
        }

        [Fact]
        public void EnumeratorFindsTheDeviceWithItsPlugin_AndEachDaqsFramesReachItsSensorsOneSamplePeriodApart()
        {
            var device = FindDevice();
            Assert.Equal("1410", device.SerialNumber);
            // Two amplifier channels come first, then the optode's oxygen and temperature.
            Assert.Equal(new[] { "Ch 1", "Ch 2", "FOM 1.1 Oxygen", "FOM 1.1 Temperature" }, device.Sensors.Select(s => s.Name));

            // the plug-in's icon is a pack URI, whose scheme WPF registers in the program
            _ = System.IO.Packaging.PackUriHelper.UriSchemePack;
            var context = new ActivationContext { Device = device };
            // The export plug-in registers only while the device is connected; after Disconnect
            // the same context gets no registrations.
            Assert.Equal(new[] { "Export EC data" }, ManagerHolder.Instance.GetRegistrations(context).Select(r => r.Title));

            // Acquires for two seconds before disconnecting, long enough for several batches from
            // each DAQ.
            Assert.True(device.StartIOBackground());
            Thread.Sleep(2000);
            device.Disconnect();

            Assert.Empty(ManagerHolder.Instance.GetRegistrations(context));

            // two frames of each DAQ come four times a second, the optode DAQ's right after the amplifier DAQ's
            foreach (var (sensor, daq, channel) in new[] { (device.Sensors.ElementAt(1), 1, 1), (device.Sensors.ElementAt(3), 2, 1) })
            {
                // Reads the sensor's whole history. Each tuple pairs a sensor with the DAQ and
                // channel whose sent values StandIn reports: Ch 2 is DAQ 1 channel 1, and FOM 1.1
                // Temperature is DAQ 2 channel 1.
                var values = sensor.GetValues(DateTime.MinValue, DateTime.MaxValue);
                // The two numbers returned serve as the lower and upper bound of every stored
                // value, with 1e-4 allowed for rounding.
                var sent = StandIn.Ask($"sent {daq} {channel}").Split(' ').Select(Number).ToArray();
                // At least four samples are required, well under what two seconds should give, so
                // a slow start doesn't fail the test.
                Assert.True(values.Count >= 4, $"{values.Count} samples of {sensor.Name}");
                Assert.All(values, v => Assert.InRange(v.Value, sent[0] - 1e-4, sent[1] + 1e-4));
                // the frames of a batch share the time since the DAQ's batch before: few come close together
                var period = 1000.0 / ((FieldMultimeterSensor)sensor).Daq.SampleFrequency;
                var spacings = values.Zip(values.Skip(1), (a, b) => (b.Time - a.Time).TotalMilliseconds).ToList();
                // If both frames of each batch got the same time stamp, about half the spacings
                // would be near zero. Only a quarter is allowed, by integer division, so 15
                // spacings allow 3.
                Assert.True(spacings.Count(spacing => spacing < period * 0.4) <= spacings.Count / 4, string.Join(" ", spacings));
            }
        }

        [Fact]
        public void LoggerDeployment_ImportsEachGroupIntoALoggerOfItsOwnSensors_AndLeavesNoDownload()
        {
            // Snapshot of the download folders, compared at the end to show the import removed its
            // download.
            var downloads = Path.Combine(Path.GetTempPath(), "SensorTraceSuite");
            var before = Directory.Exists(downloads) ? Directory.GetDirectories(downloads) : new string[0];
            var device = FindDevice();
            var path = NewExperimentFile();

            // the name holds a character that file names here can't: the download keeps it in its folder name
            var task = Import(device, "Logger", device.Name, "Logger run 1/2", path);

            Assert.Equal(ImportResult.Success, task.StateInfo.Result);
            // The description keeps its '/', which the download's folder name can't hold as it is.
            Assert.Equal(new[] { "Logger|Logger run 1/2" }, Rows(path, "SELECT ExpType, Description FROM Experiment"));
            // Each sensor keeps the id of its DAQ: 0 for the amplifier channels, 1 for the optode.
            Assert.Equal(new[] { "Ch 1|umolL|O2|0", "Ch 2|MilliVolt|pH|0", "FOM 1.1 Oxygen|umolL|O2|1", "FOM 1.1 Temperature|Temperature|Temperature|1" },
                         Rows(path, "SELECT Name, Unit, Type, DaqId FROM Sensor ORDER BY Id"));
            // Each DAQ group becomes a logger of its own, holding only that group's sensors.
            Assert.Equal(new[] { "Logger 0|Ch 1", "Logger 0|Ch 2", "Logger 1|FOM 1.1 Oxygen", "Logger 1|FOM 1.1 Temperature" },
                         Rows(path, "SELECT l.Name, s.Name FROM LoggerSensor ls JOIN Logger l ON l.Id = ls.LoggerId JOIN Sensor s ON s.Id = ls.SensorId ORDER BY l.Id, s.Id"));
            Assert.Equal(new[] { "Logger 0|12", "Logger 1|12" },
                         Rows(path, "SELECT l.Name, COUNT(*) FROM LoggerData d JOIN Logger l ON l.Id = d.LoggerId GROUP BY l.Id ORDER BY l.Id"));

            // the second row of Ch 1, and its calibration from daqCalibrations.xml: raw = 9 + calibrated / 100
            var raw = Number(StandIn.Ask("sample 1 0 1"));
            // OFFSET 1 picks Ch 1's second row by time, the same sample that "sample 1 0 1" names.
            var row = Rows(path, "SELECT d.SensorSignal, d.CalibratedSensorSignal FROM LoggerData d JOIN Sensor s ON s.Id = d.SensorId WHERE s.Name = 'Ch 1' ORDER BY d.Time LIMIT 1 OFFSET 1").Single().Split('|').Select(Number).ToArray();
            // The raw value is stored rounded to four decimals, and the calibrated value inverts
            // raw = 9 + calibrated / 100. For example, raw 9.5 is stored with calibrated 50.
            Assert.Equal(new[] { Math.Round(raw, 4), Math.Round((raw - 9) * 100, 4) }, row);
            var calibration = Rows(path, "SELECT c.Slope, c.Intercept, c.R2, COUNT(d.Id) FROM Calibration c JOIN Sensor s ON s.Id = c.SensorId JOIN CalibrationData d ON d.CalibrationId = c.Id WHERE s.Name = 'Ch 1'").Single().Split('|').Select(Number).ToArray();
            // Slope 0.01 and intercept 9 are that line's. R2 is 1 because two points fit exactly,
            // and the two CalibrationData rows are those points.
            Assert.Equal(new[] { 0.01, 9, 1, 2 }, calibration.Select(v => Math.Round(v, 6)));

            Assert.Equal(before, Directory.GetDirectories(downloads));
        }

        [Fact]
        public void DaqCalibrationsWithDecimalPoints_AreReadAlikeWhereTheDecimalSeparatorIsAComma()
        {
            var file = Path.Combine(Folder, "daqCalibrations.xml");
            // The point values are written with '.' decimals, as the file holds them.
            File.WriteAllText(file, "<section serializerVersion=\"1.0.0\" version=\"1.0.0\"><calibrationData><calibration locator=\"dev1@daq\" channelIndex=\"0\">" +
                "<creationTimestamp>04052026 103015</creationTimestamp><type>Manual</type><data><points><point x=\"9.5\" y=\"0\"/><point x=\"11.25\" y=\"200.5\"/></points></data>" +
                "</calibration></calibrationData></section>");
            var culture = Thread.CurrentThread.CurrentCulture;
            // da-DK uses ',' as its decimal separator, so a parse that followed the thread's
            // culture would misread 9.5.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("da-DK");
            try
            {
                var calibration = (IManualCalibration)CalibrationFileParser.Parse(file).GetCalibration("dev1@daq", 0);
                Assert.Equal(new[] { 9.5, 0, 11.25, 200.5 }, calibration.Points.SelectMany(p => new[] { p.RawValue, p.CalibratedValue }));
            }
            finally
            {
                // Restores the thread's culture so later tests on this thread aren't affected.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ProfilingDeployment_ImportsOneProfilePerGroupWithTheMotorPositions()
        {
            var device = FindDevice();
            var path = NewExperimentFile();

            var task = Import(device, "Profiling", device.Name, "Profile run", path);

            Assert.Equal(ImportResult.Success, task.StateInfo.Result);
            // The experiment links two motors, Z first by Id and then X.
            Assert.Equal(new[] { "Z", "X" }, Rows(path, "SELECT m.Axis FROM ExperimentMotor e JOIN Motors m ON m.Id = e.MotorId ORDER BY m.Id"));
            Assert.Equal(new[] { "Profile 0|8", "Profile 1|8" },
                         Rows(path, "SELECT p.Name, COUNT(*) FROM ProfileMeasurementData d JOIN Profile p ON p.Id = d.ProfileId GROUP BY p.Id ORDER BY p.Id"));
            // Ch 2's rows in insert order: depth steps from 1000 to 2500 by 500 in each profile,
            // and X is 0 in the first profile and 2500 in the second.
            Assert.Equal(new[] { "1000|0", "1500|0", "2000|0", "2500|0", "1000|2500", "1500|2500", "2000|2500", "2500|2500" },
                         Rows(path, "SELECT d.Depth, d.MotorXPosition FROM ProfileMeasurementData d JOIN Sensor s ON s.Id = d.SensorId WHERE s.Name = 'Ch 2' ORDER BY d.Id"));
            // The arguments name DAQ 1, channel 1 (Ch 2) and sample 5, which matches OFFSET 5
            // below and is rounded as stored.
            var raw = Math.Round(Number(StandIn.Ask("sample 1 1 5")), 4);
            Assert.Equal(raw, Number(Rows(path, "SELECT d.DataUncalibrated FROM ProfileMeasurementData d JOIN Sensor s ON s.Id = d.SensorId WHERE s.Name = 'Ch 2' ORDER BY d.Id LIMIT 1 OFFSET 5").Single()));
        }

        [Fact]
        public void DeploymentWithAFileThatFailsToDownload_EndsTheImportAsAFailure_AndLeavesNoDownload()
        {
            var downloads = Path.Combine(Path.GetTempPath(), "SensorTraceSuite");
            var before = Directory.Exists(downloads) ? Directory.GetDirectories(downloads) : new string[0];
            var device = FindDevice();
            // Makes the host fail one request for deployment data, partway through the import's
            // downloads.
            StandIn.Ask("fail /service/deployments/data 1");

            var task = Import(device, "Profiling", device.Name, "Profile run", NewExperimentFile());

            // The import still reaches Completed, and marks its result as Failure instead of
            // stopping midway.
            Assert.Equal(ImportState.Completed, task.StateInfo.State);
            Assert.Equal(ImportResult.Failure, task.StateInfo.Result);
            // Any partial download is gone as well.
            Assert.Equal(before, Directory.GetDirectories(downloads));
        }

        [Fact]
        public void EcDeployment_ImportsItsBinaryAndVectorData_WhichTheExportPluginWritesSideBySide()
        {
            var device = FindDevice();
            var path = NewExperimentFile();

            var task = Import(device, "Logger", device.Name, "EC run", path);

            Assert.Equal(ImportResult.Success, task.StateInfo.Result);
            var model = new Model(path, SuiteConnection.CreateExpConnectionString(path));
            // Only sensors that carry calibrated data are asked for. Ch 1 and Ch 2 come first,
            // then the Vector channels.
            var sensors = model.QueryExportableSensors(exportRawData: false).ToList();
            Assert.Equal(new[] { "Ch 1", "Ch 2", "Vector Velocity X", "Vector Velocity Y", "Vector Velocity Z", "Vector Pressure", "Vector Temperature" }, sensors.Select(s => s.Name));

            // Exports Ch 1 alone. The cancel flag always reads false, and progress is ignored.
            var result = model.Export(Folder, sensors.Take(1), new ValueWrapper<bool>(() => false), new ProgressReporter(p => { }));

            Assert.True(result.IsSuccess, result.ErrorMessage);
            var lines = File.ReadAllLines(Path.Combine(Folder, "Ch_1.txt"));
            // Each row's time comes first, then the vector velocities, the exported sensor's O2
            // and the vector's pressure.
            Assert.Equal("hour\tvx\tvy\tvz\tO2\tpres", lines[0]);
            // The file holds the header and 81 data rows.
            Assert.Equal(82, lines.Length);
            // row 3 holds the fourth vector packet and, at half the vector's rate, the second amplifier sample
            var row = lines[4].Split('\t').Skip(1).Select(Number).ToArray();
            // Packet 3 counts from zero; lines[4] is that row once the header is skipped, and
            // Skip(1) drops the hour column.
            var vector = StandIn.Ask("vector 3").Split(' ').Select(Number).ToArray();
            // The expected row is the packet's three velocities, Ch 1's second sample rounded to
            // three decimals, and then the packet's fourth value as pressure.
            Assert.Equal(new[] { vector[0], vector[1], vector[2], Math.Round(Number(StandIn.Ask("sample 1 0 1")), 3), vector[3] }, row.Select(v => Math.Round(v, 3)));
        }
    }
}
