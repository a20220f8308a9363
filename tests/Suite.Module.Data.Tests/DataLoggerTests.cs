using System;
using System.Collections.Generic;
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
using Xunit;

namespace Suite.Module.Data.Tests
{
    public class DataLoggerTests : ExperimentFile
    {
        [Fact]
        public void RecordingOfAStandInDeviceIsStoredInTheExperimentFile()
        {
            // AppMode is app-wide. It is restored in finally so later tests see the mode they
            // expect.
            var mode = App.AppMode;
            App.AppMode = AppMode.Started;
            // As the application makes it for the experiment.
            App.CalibrationsHelper = new CalibrationsHelper(App.ExperimentSettings, App, new InfrastructureService());
            var board = new DummyULDevice();
            // The board's background I/O runs before the logger starts and is stopped in finally.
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
                // 2.5 s of recording. The row check below allows 1 to 4 rows per sensor for that
                // span.
                Thread.Sleep(2500);
                model.Stop();

                var service = ProgramAssemblies.Resolver.Get<IDataLoggerService>();
                Logger logger;
                using (var db = new ExperimentDB(SuiteConnection.ConnectionString))
                {
                    // Single, because starting and stopping once must leave exactly one logger for
                    // the experiment.
                    logger = db.Loggers.Single(l => l.ExperimentId == App.ExperimentSettings.ExperimentId);
                }
                Assert.Equal("Logger 1", logger.Name);
                var sensors = service.GetLoggerSensors(logger.Id);
                // The dummy board's three channels, all recorded because the pane answers with
                // them.
                Assert.Equal(new[] { 0L, 1L, 2L }, sensors.Select(sensor => sensor.ChannelNr).OrderBy(n => n));
                foreach (var sensor in sensors)
                {
                    // As the export of the device reads them.
                    IDisposable reader = null;
                    // ToList reads every row before the reader handed back through ref is
                    // disposed.
                    var rows = service.LoadLoggerDataForDevice(sensor.DeviceId, logger.Id, sensor.Id, 0, ref reader).ToList();
                    reader.Dispose();
                    Assert.InRange(rows.Count, 1, 4);
                    // The board's sine, cosine and square wave of amplitude 2.
                    Assert.All(rows, row => Assert.InRange(row.SensorSignal.Value, -2.0, 2.0));
                    // The square wave on channel 2 takes only its two extremes and zero.
                    if (sensor.ChannelNr == 2)
                        Assert.All(rows, row => Assert.Contains(row.SensorSignal.Value, new[] { -2.0, 0.0, 2.0 }));
                }
            }
            finally
            {
                model.Disconnect();
                board.StopIOBackground();
                // Both registrations are removed, otherwise messages sent by later tests would
                // still reach this model and pane.
                App.Messenger.Unregister(model);
                App.Messenger.Unregister(sensorsPane);
                App.AppMode = mode;
            }
        }
    }
}
