using System;
using System.Collections.Generic;
using System.Linq;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Device.UL;
using Suite.Infrastructure;
using Suite.Infrastructure.Tests;
using Suite.Module.ExperimentSettings.Models;
using Suite.Module.Instruments.Services;
using Suite.Module.RateExperiment.Models;
using Suite.Module.RateExperiment.Services;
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
        public void TwoChambers_GiveTheWithinAndBetweenRatesAndIntervalsWorkedByHand()
        {
            var sensor = new Suite.Device.Sensors.Sensor(0, 0) { Name = "O2", Type = SensorType.O2, Unit = SensorUnit.umolL, Number = 1 };
            var devices = new List<AppDaqDevice> { new AppDaqDevice { Device = new DummyULDevice(), Sensors = new List<ISensor> { sensor } } };
            App.DeviceManager.ExperimentDaqDevices = devices;
            new InstrumentsService().SaveDevices(App.ExperimentSettings.ExperimentId, devices);
            var service = new RateExperimentService();
            // 1 ml and 2 ml, as the rate set-up stores them.
            var chambers = new[] { new ChamberSettings(1) { Name = "Chamber 1", Volume = 1000 }, new ChamberSettings(2) { Name = "Chamber 2", Volume = 2000 } };
            var slopes = new[] { new[] { -0.010, -0.012 }, new[] { -0.020, -0.018 } };
            for (var c = 0; c < 2; c++)
            {
                service.CreateItem(App.ExperimentSettings.ExperimentId, chambers[c]);
                for (var m = 0; m < 2; m++)
                {
                    // As a chamber's measurement is logged: its row, then its readings.
                    var measurement = new MeasurementData { Chamber = chambers[c], Sensor = sensor, MeasurementNumber = m + 1, Start = Begin.AddMinutes(10 * c + 3 * m) };
                    service.SaveMeasurement(measurement);
                    service.SaveMeasurementData(measurement, Readings(measurement.Start, 250 - 10 * m, slopes[c][m]));
                }
            }

            // As the chambers load them when the experiment is opened.
            var loaded = chambers.Select(chamber => service.Load(chamber, App.DeviceManager.ExperimentSensors, App.CalibrationsHelper)).ToList();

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
        }
    }
}
