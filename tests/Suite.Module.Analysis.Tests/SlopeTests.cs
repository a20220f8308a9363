using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using DocumentFormat.OpenXml.Packaging;
using Spreadsheet = DocumentFormat.OpenXml.Spreadsheet;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Device.UL;
using Suite.Infrastructure;
using Suite.Infrastructure.Tests;
using Suite.Module.Instruments.Services;
using Suite.Module.SlopeExperiment.Models;
using Suite.Module.SlopeExperiment.Services;
using Xunit;

namespace Suite.Module.Analysis.Tests
{
    public class SlopeTests : ExperimentFile
    {
        /// <summary>
        /// A light sensor the test switches off, and an oxygen sensor that falls 0.05 per ms from
        /// 200 once the light is off (a stand-in device).
        /// </summary>
        private class LightStandIn : Suite.Device.Sensors.Sensor
        {
            public readonly Stopwatch SinceOff = new Stopwatch();

            public LightStandIn() : base(1, 0)
            {
            }

            public override double GetLastValue(double maxPeriod = 1, double averagePeriod = 1)
            {
                return SinceOff.IsRunning ? 2 : 800;
            }
        }

        private class OxygenStandIn : Suite.Device.Sensors.Sensor
        {
            private readonly LightStandIn _light;

            public OxygenStandIn(LightStandIn light) : base(0, 0)
            {
                _light = light;
            }

            public override double GetLastValue(double maxPeriod = 1, double averagePeriod = 1)
            {
                return 200 - 0.05 * _light.SinceOff.Elapsed.TotalMilliseconds;
            }
        }

        [Fact]
        public void SlopeMeasuredAroundTheLightSwitch_IsFittedSavedRecalculatedAndExported()
        {
            // The run's notices come straight from its worker, as no dispatcher runs here.
            SynchronizationContext.SetSynchronizationContext(null);
            var light = new LightStandIn { Name = "Light", Type = SensorType.Light, Number = 2, IsCalibrated = true };
            var oxygen = new OxygenStandIn(light) { Name = "O2", Type = SensorType.O2, Number = 1, IsCalibrated = true };
            var devices = new List<AppDaqDevice> { new AppDaqDevice { Device = new DummyULDevice(), Sensors = new List<ISensor> { oxygen, light } } };
            App.DeviceManager.ExperimentDaqDevices = devices;
            new InstrumentsService().SaveDevices(App.ExperimentSettings.ExperimentId, devices);
            // As the application makes it for an experiment.
            App.CalibrationsHelper = new Suite.Infrastructure.Helpers.CalibrationsHelper(App.ExperimentSettings, App, new Suite.Infrastructure.Services.InfrastructureService());

            // As the module's view model makes it when a sensor is selected.
            var model = (ISlopeExperimentModel)ProgramAssemblies.Resolver.Get(typeof(ISlopeExperimentModel));
            model.Settings.Samples = 100;
            model.Settings.BeforeSwitch = 300;
            model.Settings.AfterSwitch = 600;
            model.Settings.IntervalStart = 100;
            model.Settings.IntervalEnd = 500;
            model.Measure.Sensor = oxygen;
            model.Settings.Sensor = oxygen;
            var measure = model.Measure;
            // The user switches the light off when asked to.
            measure.TurnLightOff += (sender, e) => light.SinceOff.Start();
            var done = new ManualResetEventSlim();
            measure.SteadyStateLinePointsChanged += (sender, e) => done.Set();

            measure.Measure();

            Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
            Assert.True(measure.IsMeasured);
            measure.SaveResults();

            var service = new SlopeExperimentService();
            var stored = service.GetOverviewData(App.ExperimentSettings.ExperimentId, oxygen.Id).Single();
            Assert.Equal("Slope 1", stored.Comment);
            var samples = service.LoadCalculationData(stored.SlopeId).OrderBy(p => p.Time).ToList();
            var calculation = service.LoadCalculations(stored.CalculationId);
            Assert.Equal(light.Id, service.LoadSlope(stored.SlopeId).LightSensorId);
            // Before the switch the light is on and the signal steady; after it the signal falls.
            // The points are kept from 300 ms before the switch: a late sample may leave a gap
            // after that, but a run that didn't sample from then is caught.
            Assert.InRange(samples.First().Time, -300, -250);
            // The run samples every 10 ms to 600 ms after the switch: on a busy machine a sample
            // may come late, but a run that stopped by the end of the fitted interval is caught.
            Assert.InRange(samples.Last().Time, 550, 620);
            Assert.All(samples.Where(p => p.Time < 0), p => Assert.Equal(800, p.LightSignal));
            var fit = LeastSquares(samples.Where(p => p.Time >= 100 && p.Time <= 500).ToList());
            Assert.Equal(fit.Item1, calculation.Slope, 6);
            Assert.Equal(fit.Item2, calculation.Intercept, 4);
            Assert.InRange(calculation.Slope, -0.055, -0.045);
            var steady = samples.Where(p => p.Time >= -300 && p.Time <= 0).Select(p => p.SensorSignal).ToList();
            Assert.Equal(steady.Average(), calculation.SteadyState, 6);
            Assert.Equal(Math.Sqrt(steady.Average(v => (v - steady.Average()) * (v - steady.Average()))), calculation.SteadyStateStDev, 6);

            // Recalculated over a later interval and saved as a new calculation.
            measure.Calculation.Start = 300;
            measure.Caluclate();
            measure.CloneResults();
            var overview = service.GetOverviewData(App.ExperimentSettings.ExperimentId, oxygen.Id);
            Assert.Equal(new[] { "Slope 1", "Recalculation 1.1" }, overview.Select(o => o.Comment));
            var recalculation = service.LoadCalculations(overview[1].CalculationId);
            Assert.True(recalculation.IsReCalculation);
            Assert.Equal(LeastSquares(samples.Where(p => p.Time >= 300 && p.Time <= 500).ToList()).Item1, recalculation.Slope, 6);
            // The overview reloads after each save.
            Assert.Equal(2, model.Overview.MeasureModels.Count);

            var folder = Path.Combine(Path.GetTempPath(), "Suite.Module.Analysis.Tests." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                // As the measurement's export makes it for the recalculation.
                new ExportModel(service, new SlopeCalculationHelper(recalculation), App).ExportCsv(folder);
                var result = File.ReadAllLines(Path.Combine(folder, "Slope calculation.csv"));
                Assert.Contains(recalculation.Slope.ToString(System.Globalization.CultureInfo.InvariantCulture), result.Last());
                var data = File.ReadAllLines(Directory.GetFiles(folder, "Data (*").Single());
                Assert.Equal(samples.Count, data.Count(line => line.Length > 0 && char.IsDigit(line.TrimStart('-')[0])));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void CalculationNotSavedYetIsExportedWithItsValuesUnderTheirHeadings()
        {
            App.DeviceManager.ExperimentDaqDevices = new List<AppDaqDevice>();
            App.CalibrationsHelper = new Suite.Infrastructure.Helpers.CalibrationsHelper(App.ExperimentSettings, App, new Suite.Infrastructure.Services.InfrastructureService());
            // A measurement's export before it is saved: the calculation has no creation time yet.
            var calculation = new ServiceAgent.SlopeCalculation { Slope = -0.05, Intercept = 200 };
            var file = Path.Combine(Path.GetTempPath(), "Suite.Module.Analysis.Tests." + Guid.NewGuid().ToString("N") + ".xlsx");
            try
            {
                new ExportModel(new SlopeExperimentService(), new SlopeCalculationHelper(calculation), App).ExportOpenXml(file);

                using (var document = SpreadsheetDocument.Open(file, false))
                {
                    var workbook = document.WorkbookPart;
                    var sheet = workbook.Workbook.Sheets.Elements<Spreadsheet.Sheet>().First();
                    Assert.Equal("Slope calculation", sheet.Name.Value);
                    var rows = ((WorksheetPart)workbook.GetPartById(sheet.Id)).Worksheet.Descendants<Spreadsheet.Row>().ToList();
                    var header = rows[0].Elements<Spreadsheet.Cell>().Select(c => c.InnerText).ToList();
                    var values = rows[1].Elements<Spreadsheet.Cell>().Select(c => c.InnerText).ToList();
                    Assert.Equal(header.Count, values.Count);
                    Assert.Equal("", values[0]);
                    Assert.Equal("-0.05", values[header.IndexOf("Slope(cal./ms)")]);
                    Assert.Equal("200", values[header.IndexOf("Slope Intercept")]);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>Slope and intercept of the least-squares line through the points.</summary>
        private static Tuple<double, double> LeastSquares(IList<ServiceAgent.SlopeData> points)
        {
            var meanX = points.Average(p => p.Time);
            var meanY = points.Average(p => p.SensorSignal);
            var slope = points.Sum(p => (p.Time - meanX) * (p.SensorSignal - meanY)) / points.Sum(p => (p.Time - meanX) * (p.Time - meanX));
            return Tuple.Create(slope, meanY - slope * meanX);
        }
    }
}
