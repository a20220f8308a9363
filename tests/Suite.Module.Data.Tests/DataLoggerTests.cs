using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Suite.Device.UL;
using Suite.Infrastructure;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Helpers;
using Suite.Infrastructure.Services;
using Suite.Infrastructure.Tests;
using Suite.Module.DataLogger.Models;
using Suite.Module.DataLogger.Services;
using Suite.Module.Instruments.Services;
using Suite.Module.Sensors.ViewModels;
using Suite.ServiceAgent;
using Suite.ServiceAgent.FmmImportServices;
using Xunit;

namespace Suite.Module.Data.Tests
{
    public class DataLoggerTests : ExperimentFile
    {
        [Fact]
        public void RecordingOfAStandInDeviceIsStoredInTheExperimentFile()
        {
            var mode = App.AppMode;
            App.AppMode = AppMode.Started;
            // As the application makes it for the experiment.
            App.CalibrationsHelper = new CalibrationsHelper(App.ExperimentSettings, App, new InfrastructureService());
            var board = new DummyULDevice();
            board.StartIOBackground();
            var devices = new List<AppDaqDevice> { new AppDaqDevice { Device = board, Sensors = board.Sensors.ToList() } };
            App.DeviceManager.ExperimentDaqDevices = devices;
            // As the instruments store the experiment's devices when it starts.
            new InstrumentsService().SaveDevices(App.ExperimentSettings.ExperimentId, devices);
            // The sensors pane, which answers the logger's request for the sensors to record.
            var sensorsPane = ProgramAssemblies.Resolver.Get(typeof(MultiSensorsViewModel));
            var model = ProgramAssemblies.Resolver.Get<IDataLoggerModel>();
            try
            {
                model.Start();
                Thread.Sleep(2500);
                model.Stop();

                var service = ProgramAssemblies.Resolver.Get<IDataLoggerService>();
                Logger logger;
                using (var db = new ExperimentDB(SuiteConnection.ConnectionString))
                {
                    logger = db.Loggers.Single(l => l.ExperimentId == App.ExperimentSettings.ExperimentId);
                }
                Assert.Equal("Logger 1", logger.Name);
                var sensors = service.GetLoggerSensors(logger.Id);
                Assert.Equal(new[] { 0L, 1L, 2L }, sensors.Select(sensor => sensor.ChannelNr).OrderBy(n => n));
                foreach (var sensor in sensors)
                {
                    // As the export of the device reads them.
                    IDisposable reader = null;
                    var rows = service.LoadLoggerDataForDevice(sensor.DeviceId, logger.Id, sensor.Id, 0, ref reader).ToList();
                    reader.Dispose();
                    // The collection timer's first 1 ms interval can tick more than once before the first tick
                    // sets the 1 s period, so only the readings after the first half second count the period.
                    Assert.InRange(rows.Count(row => row.Time - rows[0].Time > 500), 1, 3);
                    // The board's sine, cosine and square wave of amplitude 2.
                    Assert.All(rows, row => Assert.InRange(row.SensorSignal.Value, -2.0, 2.0));
                    if (sensor.ChannelNr == 2)
                        Assert.All(rows, row => Assert.Contains(row.SensorSignal.Value, new[] { -2.0, 0.0, 2.0 }));
                }
            }
            finally
            {
                model.Disconnect();
                board.StopIOBackground();
                App.Messenger.Unregister(model);
                App.Messenger.Unregister(sensorsPane);
                App.AppMode = mode;
            }
        }

        [Fact]
        public void LoggerIsExportedWithTheReadingsOfItsSensorsStillConnected()
        {
            App.CalibrationsHelper = new CalibrationsHelper(App.ExperimentSettings, App, new InfrastructureService());
            var board = new DummyULDevice();
            var sensors = board.Sensors.ToList();
            var devices = new List<AppDaqDevice> { new AppDaqDevice { Device = board, Sensors = sensors } };
            App.DeviceManager.ExperimentDaqDevices = devices;
            new InstrumentsService().SaveDevices(App.ExperimentSettings.ExperimentId, devices);
            // A logger's readings of the board's three channels, as the logger model stores them.
            var service = new DataLoggerService();
            var loggerId = service.CreateLogger(1, App.ExperimentSettings.ExperimentId);
            service.CreateLoggerSensors(loggerId, sensors);
            var start = new DateTime(2026, 5, 4, 10, 0, 0);
            service.SaveData(loggerId, sensors.SelectMany(sensor => new[] { 0.5, 1.5 }.Select((value, i) => new ChartObject
            {
                Sensor = sensor, Category = start.AddSeconds(i), ValueY = value + sensor.ChannelNumber, ValueY2 = value
            })).ToList(), 0);
            // The experiment is opened again without the board's last channel.
            App.DeviceManager.ExperimentDaqDevices = new List<AppDaqDevice> { new AppDaqDevice { Device = board, Sensors = sensors.Take(2).ToList() } };
            var folder = Path.Combine(Path.GetDirectoryName(SuiteConnection.CurrentDbPath), "export");
            Directory.CreateDirectory(folder);

            new ExportModel(loggerId, service, App).ExportCsv(folder);

            var data = File.ReadAllLines(Directory.GetFiles(folder, "Data (*").Single());
            var header = data[0].Split(';').ToList();
            Assert.Equal(3, data.Length);
            Assert.Equal(2, header.Count(h => h.StartsWith("Raw, ")));
            Assert.Equal("2.5", data[2].Split(';')[header.FindIndex(h => h.StartsWith("Raw, " + sensors[1].Name + " ("))]);
        }

        [Fact]
        public void BinaryDataOfALoggerSpansItsFirstBlocksReadings()
        {
            var service = new DataLoggerService();
            var loggerId = service.CreateLogger(1, App.ExperimentSettings.ExperimentId);
            var start = new DateTime(2026, 5, 4, 10, 0, 0);
            // 2000 raw readings at 100 Hz, without calibrated ones, as the field multimeter's
            // import stores a calibrated channel.
            var raw = Enumerable.Range(0, 2000).SelectMany(i => BitConverter.GetBytes((float)i)).ToArray();
            CommonCreaterService.CreateSensorData(SuiteConnection.CurrentDbPath, 1, loggerId, 0, start, 100, 1, raw, null);

            Assert.Equal(Tuple.Create(start, start.AddSeconds(20)), service.GetBinaryDataAmount());
        }
    }
}
