using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Device.UL;
using Suite.Infrastructure;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Messages;
using Suite.Infrastructure.Tests;
using Suite.Module.ExperimentSettings.Models;
using Suite.Module.ExperimentSettings.Services;
using Suite.Module.Instruments.Services;
using Suite.Module.RateExperiment.Models;
using Suite.Module.RateExperiment.Services;
using Suite.Module.RateExperiment.ViewModels;
using Suite.Module.RateExperiment.Views;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using Xunit;

namespace Suite.Module.Analysis.Tests
{
    public class RateTests : ExperimentFile
    {
        private static readonly DateTime Begin = new DateTime(2026, 12, 1, 10, 0, 0);

        /// <summary>Student's t at 95 % for 8 degrees of freedom (10 points of a line).</summary>
        private const double T8 = 2.306;

        /// <summary>Ten readings 10 s apart, falling by the given µM/s, ±0.05 µM of noise.</summary>
        private static List<ChartObject> Readings(DateTime start, double first, double slope)
        {
            return Enumerable.Range(0, 10).Select(i => new ChartObject
            {
                Category = start.AddSeconds(10 * i),
                ValueY = first + slope * 10 * i,
                ValueY2 = first + slope * 10 * i + (i % 2 == 0 ? 0.05 : -0.05)
            }).ToList();
        }

        /// <summary>Rate and its 95 % interval (nmol/h) of the points' least-squares line.</summary>
        private static Tuple<double, double> ByHand(IList<ChartObject> points, double litres)
        {
            var x = points.Select(p => (p.Category - points[0].Category).TotalSeconds).ToList();
            var y = points.Select(p => p.ValueY2.Value).ToList();
            var meanX = x.Average();
            var meanY = y.Average();
            var sxx = x.Sum(v => (v - meanX) * (v - meanX));
            var slope = x.Zip(y, (a, b) => (a - meanX) * (b - meanY)).Sum() / sxx;
            var intercept = meanY - slope * meanX;
            var residuals = x.Zip(y, (a, b) => b - intercept - slope * a).Sum(r => r * r);
            var standardError = Math.Sqrt(residuals / (x.Count - 2) / sxx);
            var toRate = litres * 1000 * 3600;
            return Tuple.Create(Math.Round(slope * toRate, 4), Math.Round(T8 * standardError * toRate, 4));
        }

        [Fact]
        public void TwoChambersStartedAndMeasured_AreStoredAndGiveTheWithinAndBetweenRatesAndIntervalsWorkedByHand()
        {
            var sensor = new Suite.Device.Sensors.Sensor(0, 0) { Name = "O2", Type = SensorType.O2, Unit = SensorUnit.umolL, Number = 1 };
            var devices = new List<AppDaqDevice> { new AppDaqDevice { Device = new DummyULDevice(), Sensors = new List<ISensor> { sensor } } };
            App.DeviceManager.ExperimentDaqDevices = devices;
            new InstrumentsService().SaveDevices(App.ExperimentSettings.ExperimentId, devices);
            var service = new RateExperimentService();
            // The rate set-up of a new experiment: 1 ml and 2 ml, a name typed for the first only.
            App.AppMode = AppMode.New;
            var chambers = new[] { new ChamberSettings(1) { Name = "Oxic", Volume = 1000 }, new ChamberSettings(2) { Volume = 2000 } };
            App.ExperimentConfiguration = new RateExperimentConfiguration(App) { Chambers = new RadObservableCollection<ChamberSettings>(chambers) };
            var slopes = new[] { new[] { -0.010, -0.012 }, new[] { -0.020, -0.018 } };

            // Mono reads no markup: what ChamberView.xaml makes of each chamber view the coordinator
            // resolves, its two date pickers and the view model that its locator resolves.
            AppDomain.CurrentDomain.SetData("LoadComponent", (Action<object>)(component =>
            {
                foreach (var name in new[] { "datePickerStart", "datePickerEnd" })
                    typeof(ChamberView).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, new RadDateTimePicker());
                ((ChamberView)component).DataContext = ProgramAssemblies.Resolver.Get(typeof(ChamberViewModel));
            }));
            try
            {
                // The experiment pane's coordinator, made when the module is opened, makes its chambers
                // again when the experiment starts; then each chamber measures twice.
                var started = ProgramAssemblies.Resolver.Get<IRateExperiment>();
                App.AppMode = AppMode.Started;
                App.StartExperiment();
                for (var c = 0; c < 2; c++)
                {
                    for (var m = 0; m < 2; m++)
                    {
                        // As a chamber's measurement is logged: its row, then its readings.
                        var measurement = new MeasurementData { Chamber = started.Chambers[c].Chamber, Sensor = sensor, MeasurementNumber = m + 1, Start = Begin.AddMinutes(10 * c + 3 * m) };
                        service.SaveMeasurement(measurement);
                        service.SaveMeasurementData(measurement, Readings(measurement.Start, 250 - 10 * m, slopes[c][m]));
                    }
                }
                App.CloseModules();
            }
            finally
            {
                AppDomain.CurrentDomain.SetData("LoadComponent", null);
            }

            // The file opened again: its set-up loads the stored chambers, and the coordinator makes a
            // chamber for each, in its order, whose Load has the chamber's model load the measurements
            // stored under the chamber's id before drawing them (which Mono can't).
            App.AppMode = AppMode.Loaded;
            var stored = new ExperimentSettingsService().LoadExperimentConfiguration(App.ExperimentSettings.ExperimentId);
            var chamberViewModels = stored.Select(chamber =>
            {
                var chamberViewModel = (ChamberViewModel)ProgramAssemblies.Resolver.Get(typeof(ChamberViewModel));
                chamberViewModel.Chamber = chamber;
                chamberViewModel.Model.Load();
                return chamberViewModel;
            }).ToList();
            Assert.Equal(new[] { "Oxic", "Chamber 2" }, chamberViewModels.Select(chamber => chamber.ChamberName));
            var loaded = chamberViewModels.Select(chamber => chamber.Measurements).ToList();

            // The first chamber's own fit, as its pane works it out for the sensor selected over the
            // span of the readings it loads (which its chart, not drawn here, sets): each stored
            // reading counts once.
            var firstChamber = chamberViewModels[0].Model;
            firstChamber.Sensor = loaded[0][0].Sensor;
            var readings = firstChamber.GetLoadedPoints();
            firstChamber.Chart.CalculationStart = readings.First().Category;
            firstChamber.Chart.CalculationEnd = readings.Last().Category;
            firstChamber.Calculate(true);
            Assert.Equal(20, firstChamber.Calculation.Points.Count);

            var wrapper = new MeasurementsWrapper();
            for (var c = 0; c < 2; c++)
            {
                Assert.Equal(2, loaded[c].Count);
                foreach (var measurement in loaded[c])
                {
                    // The within rate, as the rates-within table works it out.
                    measurement.DoCalculations();
                    var byHand = ByHand(measurement.Points, chambers[c].VolumeConverted);
                    Assert.Equal(byHand.Item1, measurement.RateWithin);
                    Assert.Equal(byHand.Item2, measurement.Confidence);
                    wrapper.AddMeasurement(measurement, 5);
                }
            }
            Assert.InRange(loaded[0][0].RateWithin, -38, -34);

            // The rate between the two measurements of each chamber: the last five readings of the
            // first and the first five of the second, again after the view asks for an update.
            wrapper.UpdateMeasurements(5);
            Assert.Equal(2, wrapper.Measurements.Count);
            for (var c = 0; c < 2; c++)
            {
                var between = wrapper.Measurements[c];
                Assert.Equal("M1-M2", between.Label);
                var points = loaded[c][0].Points.Skip(5).Concat(loaded[c][1].Points.Take(5)).ToList();
                var byHand = ByHand(points, chambers[c].VolumeConverted);
                Assert.Equal(byHand.Item1, between.Rate);
                Assert.Equal(byHand.Item2, between.Confidence);
            }

            // Rate against concentration, refreshed from the chambers as the coordinator does.
            var rateVsConcentration = (RateVSConcentrationViewModel)ProgramAssemblies.Resolver.Get(typeof(RateVSConcentrationViewModel));
            rateVsConcentration.Refresh(chamberViewModels, loaded.SelectMany(measurements => measurements).ToList(), wrapper.Measurements);
            Assert.Equal(new[] { "Oxic", "Oxic", "Chamber 2", "Chamber 2" }, rateVsConcentration.RateWithinVSConcentrationCollection.Select(point => point.ChamberName));
            Assert.Equal(new[] { "Oxic", "Chamber 2" }, rateVsConcentration.RateBetweenVSConcentrationCollection.Select(point => point.ChamberName));
        }

        [Fact]
        public void AChamberMeasuredWithTwoSensorsInTurn_PairsEachSensorsOwnMeasurementsForTheRateBetween()
        {
            var chamber = new ChamberSettings(1) { Volume = 1000 };
            var first = new Suite.Device.Sensors.Sensor(0, 0) { Name = "O2 a" };
            var second = new Suite.Device.Sensors.Sensor(0, 0) { Name = "O2 b" };
            var wrapper = new MeasurementsWrapper();
            var measured = new List<MeasurementData>();
            // The measurements as the chamber stores them: the first sensor, the second, then each again.
            for (var m = 0; m < 4; m++)
            {
                var measurement = new MeasurementData { Chamber = chamber, Sensor = m % 2 == 0 ? first : second, MeasurementNumber = m / 2 + 1, Points = Readings(Begin.AddMinutes(3 * m), 250 - 10 * m, -0.01) };
                measured.Add(measurement);
                wrapper.AddMeasurement(measurement, 5);
            }

            Assert.Equal(new[] { "O2 a M1-M2", "O2 b M1-M2" }, wrapper.Measurements.Select(between => between.Sensor.Name + " " + between.Label));
            var byHand = ByHand(measured[0].Points.Skip(5).Concat(measured[2].Points.Take(5)).ToList(), chamber.VolumeConverted);
            Assert.Equal(byHand.Item1, wrapper.Measurements[0].Rate);
        }

        [Fact]
        public void ACalibrationChangedAfterTheExperimentIsClosed_LeavesItsChambersBe()
        {
            App.AppMode = AppMode.Started;
            App.ExperimentConfiguration = new RateExperimentConfiguration(App) { Chambers = new RadObservableCollection<ChamberSettings>(new[] { new ChamberSettings(1) }) };
            var chamber = (ChamberViewModel)ProgramAssemblies.Resolver.Get(typeof(ChamberViewModel));
            App.CloseModules();

            // As the calibration pane announces a calibration saved after the experiment was closed.
            App.Messenger.Send(new MsgCalibrationChanged());
            Assert.Null(chamber.Chart);
        }
    }
}
