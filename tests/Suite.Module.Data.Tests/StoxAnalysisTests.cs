/*
 * Tests the STOX analysis. StoxResultViewModel takes chart points, with the STOX reading in ValueY
 * and the reference in ValueY2, plus the marker times. From these it splits the data into
 * zero/measure pairs and works out their means, population deviations and deltas.
 * StoxChartViewModel loads a stored recording and pairs a STOX sensor's readings with the
 * reference's by time. The first two tests run in memory; the third opens an experiment file of
 * its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Suite.Foundation.Converters;
using Suite.Infrastructure;
using Suite.Infrastructure.Tests;
using Suite.Module.DataLogger.Models;
using Suite.Module.DataLogger.ViewModels;
using Suite.ServiceAgent;
using Xunit;

namespace Suite.Module.Data.Tests
{
    public class StoxAnalysisTests
    {
        // One reading a second: the reference sensor is low (10) while the STOX sensor reads its
        // zero, high (100) while it measures; two zero/measure pairs, then a zero.
        private static readonly double[] Stox =
        {
            1.0, 1.2, 0.8, 1.1, 0.9, 5.0, 5.4, 4.6, 5.2, 4.8,
            2.0, 2.0, 2.0, 2.0, 2.0, 6.0, 7.0, 8.0, 7.0, 6.0,
            2.0, 2.0, 2.0, 2.0, 2.0
        };

        [Fact]
        public void RecordedZeroAndMeasurePhasesGiveTheirMeansAndDeviations()
        {
            var start = new DateTime(2026, 5, 4, 10, 0, 0);
            // i % 10 < 5 sets the reference to 10 at 0–4, 10–14 and 20–24 s and to 100 at 5–9 and
            // 15–19 s.
            var data = Stox.Select((value, i) => new ChartObject
            {
                Id = i,
                Category = start.AddSeconds(i),
                ValueY = value,
                ValueY2 = i % 10 < 5 ? 10 : 100
            }).ToList();
            var app = ProgramAssemblies.Resolver.Get<Suite.Infrastructure.Interfaces.IAppInfrastructure>();
            var result = new StoxResultViewModel(app, new StoxResultModel()) { Data = data };

            // The markers on the first pair, as the analysis sets them on the chart.
            result.Calculate(start, start, start.AddSeconds(4), start.AddSeconds(5), start.AddSeconds(9), start.AddSeconds(24));

            var measurements = result.Result.Measurements;
            Assert.Equal(2, measurements.Count);
            // The markers cover only the first pair, yet both pairs are found 10 s apart. The
            // trailing zero at 20–24 s has no measure phase, so it gives no third pair.
            Assert.Equal(new[] { 0.0, 10.0 }, measurements.Select(m => (m.Start - start).TotalSeconds));
            Assert.Equal(new[] { 9.0, 19.0 }, measurements.Select(m => (m.Stop - start).TotalSeconds));
            // First pair: zero 1.0 ± sqrt(0.10 / 5), measure 5.0 ± sqrt(0.40 / 5).
            Assert.Equal(1.0, measurements[0].ZeroMean, 9);
            // Zero readings 1.0, 1.2, 0.8, 1.1, 0.9 differ from 1.0 by 0, ±0.2, ±0.1, so the
            // squares sum to 0.10. Dividing by n = 5 rather than 4 gives 0.02.
            Assert.Equal(Math.Sqrt(0.02), measurements[0].ZeroStdDev, 9);
            Assert.Equal(5.0, measurements[0].MeasurementMean, 9);
            Assert.Equal(Math.Sqrt(0.08), measurements[0].MeasurementStdDev, 9);
            Assert.Equal(4.0, measurements[0].DeltaMean3D);
            // The delta is 5.0 − 1.0 = 4.0, and sqrt(0.02 + 0.08) ≈ 0.3162. The properties ending
            // in 3D are compared exactly, so they hold values rounded to three places.
            Assert.Equal(0.316, measurements[0].DeltaStdDev3D);
            // Second pair: zero 2.0 ± 0, measure 6.8 ± sqrt(2.8 / 5).
            Assert.Equal(2.0, measurements[1].ZeroMean, 9);
            Assert.Equal(0.0, measurements[1].ZeroStdDev, 9);
            Assert.Equal(6.8, measurements[1].MeasurementMean, 9);
            // For 6, 7, 8, 7, 6 the squares about 6.8 are 0.64 + 0.04 + 1.44 + 0.04 + 0.64 = 2.8,
            // and sqrt(2.8 / 5) ≈ 0.7483.
            Assert.Equal(0.748, measurements[1].MeasurementStdDev3D);
            // Over both: means of the means, deviations as root mean squares of 0.141, 0 and of
            // 0.283, 0.748, the delta's in quadrature.
            Assert.Equal(1.5, result.Result.ZeroMean);
            Assert.Equal(5.9, result.Result.MeasurementMean);
            // sqrt((0.02 + 0) / 2) = 0.1, and sqrt((0.08 + 0.56) / 2) = sqrt(0.32) ≈ 0.566.
            Assert.Equal(0.1, result.Result.ZeroStdDev);
            Assert.Equal(0.566, result.Result.MeasurementStdDev);
            Assert.Equal(4.4, result.Result.DeltaMean);
            // 0.575 matches the quadrature of the rounded 0.1 and 0.566, sqrt(0.330356) ≈ 0.5748.
            // The unrounded deviations would give sqrt(0.33) ≈ 0.5745.
            Assert.Equal(0.575, result.Result.DeltaStdDev);
        }

        [Fact]
        public void RecordingThatEndsWhileTheReferenceRisesSlowlyGivesItsCompletePair()
        {
            var start = new DateTime(2026, 5, 4, 10, 0, 0);
            // A zero/measure pair and a zero, then the reference rises 4 % a reading until the
            // recording stops.
            var reference = new[] { 10, 10, 10, 10, 10, 100, 100, 100, 100, 100, 10, 10, 10, 10, 10, 10.4, 10.816, 11.249 };
            // Only the first 18 STOX readings are used, one for each reference value. The last
            // three reference values are 10 × 1.04, × 1.04², × 1.04³.
            var data = reference.Select((value, i) => new ChartObject
            {
                Id = i,
                Category = start.AddSeconds(i),
                ValueY = Stox[i],
                ValueY2 = value
            }).ToList();
            var app = ProgramAssemblies.Resolver.Get<Suite.Infrastructure.Interfaces.IAppInfrastructure>();
            var result = new StoxResultViewModel(app, new StoxResultModel()) { Data = data };

            result.Calculate(start, start, start.AddSeconds(4), start.AddSeconds(5), start.AddSeconds(9), start.AddSeconds(17));

            var measurement = result.Result.Measurements.Single();
            // The slow rise after the second zero neither stretches the pair past 9 s nor starts a
            // second pair. The mean 5.0 shows that only the readings at 5–9 s were measured.
            Assert.Equal(9.0, (measurement.Stop - start).TotalSeconds);
            Assert.Equal(5.0, measurement.MeasurementMean, 9);
        }

        /// <summary>
        /// An empty ExperimentFile, so that a test in this otherwise file-less class can open an
        /// experiment and dispose of it in a using.
        /// </summary>
        private sealed class NewExperiment : ExperimentFile { }

        [Fact]
        public void SecondStoxSensorOfARecordingWithOneReferenceIsPairedWithIt()
        {
            using (new NewExperiment())
            {
                var start = new DateTime(2026, 5, 4, 10, 0, 0);
                List<Suite.ServiceAgent.Sensor> sensors;
                using (var db = new ExperimentDB(SuiteConnection.ConnectionString))
                {
                    // sensors[0] and sensors[1] are both STOX and sensors[2] is the only
                    // reference. By the rule below, they read 0–2, 10–12 and 20–22.
                    sensors = new[] { "STOX", "STOX", "StoxRef" }.Select(type => db.Sensors.Add(new Suite.ServiceAgent.Sensor { Name = type, Type = type })).ToList();
                    db.SaveChanges();
                    // Three readings of each sensor: 10 * sensor number + reading number.
                    foreach (var i in Enumerable.Range(0, 3))
                        sensors.ForEach(s => db.LoggerDatas.Add(new LoggerData { LoggerId = 1, SensorId = s.Id, Time = UnixTimeConverter.ToDBTime(start.AddSeconds(i)), SensorSignal = 10 * sensors.IndexOf(s) + i }));
                    db.SaveChanges();
                }
                var app = ProgramAssemblies.Resolver.Get<Suite.Infrastructure.Interfaces.IAppInfrastructure>();

                var data = new StoxChartViewModel(app).LoadData((int)sensors[1].Id);

                // The requested second STOX sensor supplies ValueY and the lone reference ValueY2,
                // matched by time. The first STOX sensor's 0–2 appear nowhere.
                Assert.Equal(new double?[] { 10, 11, 12 }, data.Select(d => d.ValueY));
                Assert.Equal(new double?[] { 20, 21, 22 }, data.Select(d => d.ValueY2));
            }
        }
    }
}
