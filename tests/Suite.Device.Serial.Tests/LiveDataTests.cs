/*
 * Runs the live data view model on a started board and pumps the dispatcher until every chart
 * series has points. It checks the values of the channel-2 series, then exports the series as CSV
 * to compare them. The finally block closes the modules, stops the board and restores the app mode
 * the test found.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Suite.Infrastructure;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Tests;
using Suite.Module.LiveData.Models;
using Suite.Module.LiveData.ViewModels;
using Xunit;

namespace Suite.Device.Serial.Tests
{
    [Collection("Serial")]
    public class LiveDataTests : CalibrationDatabases
    {
        [Fact]
        public void LiveDataOfTheSimulatedBoardReachesTheChartAndIsExportedAsCsv()
        {
            var mode = App.AppMode;
            App.AppMode = AppMode.Started;
            var board = Board();
            board.StartIOBackground();
            App.DeviceManager.ExperimentDaqDevices = new List<AppDaqDevice> { new AppDaqDevice { Device = board, Sensors = board.Sensors.ToList() } };
            // As the live data view's locator makes its view model, and the view starts it.
            var viewModel = (LiveDataViewModel)ProgramAssemblies.Resolver.Get(typeof(LiveDataViewModel));
            try
            {
                viewModel.Start();

                // The pump lets the view model's timers tick, waiting up to 15 seconds for each
                // series to hold at least three points.
                Assert.True(DispatcherPump.Until(() => viewModel.ChartData.Data.All(series => series.ChartData.Count >= 3), 15000));
                var square = viewModel.ChartData.Data.Single(series => series.Sensor.ChannelNumber == 2).ChartData;
                // The channel-2 series only ever takes the levels -2, 0 and 2.
                Assert.All(square.YValues, value => Assert.Contains(value, new[] { -2.0, 0.0, 2.0 }));

                // What the chart's Export data hands to the export dialog, exported as CSV.
                var folder = Path.Combine(Path.GetDirectoryName(SuiteConnection.CurrentDbPath), "export");
                Directory.CreateDirectory(folder);
                // The count is taken before the export, since the board keeps acquiring and the
                // file may hold more rows than the chart had at this point.
                var points = square.Count;
                new LiveDataExportModel(viewModel.ChartData.Data, App).ExportCsv(folder);

                var data = File.ReadAllLines(Path.Combine(folder, "Data.csv"));
                // The header splits into five fields: a leading column and four more.
                Assert.Equal(4, data[0].Split(';').Length - 1);
                Assert.True(data.Length - 1 >= points);
                var squareColumn = data.Skip(1).Select(line => double.Parse(line.Split(';')[3])).Take(points);
                Assert.Equal(square.YValues.Take(points), squareColumn);
            }
            finally
            {
                // As the application closes the experiment's modules.
                App.CloseModules();
                board.StopIOBackground();
                App.AppMode = mode;
            }
        }
    }
}
