/*
 * Drives the profiling module against the fresh experiment database that ExperimentFile makes for
 * each test. It covers the duration estimate, two full runs in which a sensor's reading follows a
 * motor's position, the export of stored profile data, and activity analysis of a profile built
 * from a known rate. Views and services are resolved through ProgramAssemblies.Resolver only after
 * AppMode is set. Sensors go through StoreSensors, so they are live in DeviceManager and also
 * saved under the experiment's id. Results are read back from view models, stored profiles and the
 * exported file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Device.Motor.Interface;
using Suite.Device.UL;
using Suite.Infrastructure;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Tests;
using Suite.Module.Instruments.Services;
using Suite.Module.Profiling.Models;
using Suite.Module.Profiling.Services;
using Suite.Module.Profiling.ViewModels;
using Suite.ProfileAnalysis;
using Xunit;

namespace Suite.Module.Analysis.Tests
{
    /// <summary>
    /// Because the class derives from ExperimentFile, App holds a new logger experiment with its
    /// own database before each test, and that folder is deleted afterwards.
    /// </summary>
    public class ProfilingTests : ExperimentFile
    {
        /// <summary>
        /// An oxygen sensor whose reading follows the depth of a motor: 250 at the surface, 0.1 less
        /// per µm (a stand-in device).
        /// </summary>
        private class DepthSensor : Suite.Device.Sensors.Sensor
        {
            /// <summary>
            /// Must be set before the first reading, since every reading uses its position.
            /// </summary>
            public IMotorDevice Motor;
            /// <summary>
            /// Holds the UTC time of each reading in call order; the run test counts the gaps
            /// between them.
            /// </summary>
            public readonly List<DateTime> Readings = new List<DateTime>();

            public DepthSensor() : base(0, 0)
            {
            }

            /// <summary>
            /// Both averaging arguments are ignored, and the value depends only on the motor's
            /// position: 240 at 100 µm and 260 at -100 µm.
            /// </summary>
            public override double GetLastValue(double maxPeriod = 1, double averagePeriod = 1)
            {
                Readings.Add(DateTime.UtcNow);
                return 250 - 0.1 * Motor.Position;
            }
        }

        private void StoreSensors(params ISensor[] sensors)
        {
            // All the sensors sit on one DummyULDevice, and the same list is set as the live
            // devices and saved under the experiment id.
            var devices = new List<AppDaqDevice> { new AppDaqDevice { Device = new DummyULDevice(), Sensors = sensors.ToList() } };
            App.DeviceManager.ExperimentDaqDevices = devices;
            new InstrumentsService().SaveDevices(App.ExperimentSettings.ExperimentId, devices);
            // As the application makes it for an experiment.
            App.CalibrationsHelper = new Suite.Infrastructure.Helpers.CalibrationsHelper(App.ExperimentSettings, App, new Suite.Infrastructure.Services.InfrastructureService());
        }

        [Fact]
        public void ProfileRunOverThreeDepths_IsStoredAndVisualised_AfterItsDurationWasEstimated()
        {
            // The run's notices come straight from its worker, as no dispatcher runs here.
            SynchronizationContext.SetSynchronizationContext(null);
            // The Z axis of a motor controller, as the motor scan finds it.
            var motor = new MotorStandIn { Axis = MotorAxis.Z };
            // The name O2 is checked later as the activity view's selected sensor.
            var sensor = new DepthSensor { Motor = motor, Name = "O2", Type = SensorType.O2, Number = 1, IsCalibrated = true };
            StoreSensors(sensor);
            App.AppMode = AppMode.New;
            // Made as the profiling view makes it when the module is opened.
            var profileExperiment = (ProfileExperiment)ProgramAssemblies.Resolver.Get(typeof(ProfileExperiment));
            // As the motor scan ends: the found motors, and the notice of them.
            App.DeviceManager.MotorsHelper.Motors = new List<IMotorDevice> { motor };
            // With Z found by the scan and X only added manually, the settings move the Z motor
            // and leave X on none, as the next two assertions check.
            App.DeviceManager.AddManualMotor(MotorAxis.X);
            var profiling = profileExperiment.Profiling;
            Assert.True(profiling.MotorSettings.MoveZMotor);
            Assert.True(profiling.MotorSettings.MoveXNone);

            // 11 stops of two replicates, each of 30 s wait and 30 s measuring, and a second's
            // delay (1321 s); the Z motor from 0 to the safe position -1000 µm (100 s), from there
            // to the end (200 s) and 11 steps of 100 µm (110 s).
            profiling.Start = 0;
            profiling.End = 1000;
            profiling.StepSize = 100;
            profiling.Replicates = 2;
            profiling.WaitBeforeMeasures = 30;
            profiling.MeasurePeriods = 30;
            // The parts add to 1321 + 100 + 200 + 110 = 1731 s, or 28.85 minutes, which the
            // estimate shows as 28.
            Assert.Equal("Duration ~ 28 minutes", profiling.ProfilingDuration);

            // The actual run is short: 0 to 200 µm in steps of 100 gives three depths with two
            // replicates each, and the sub-second waits keep it well inside the one-minute limit.
            profiling.End = 200;
            profiling.Safe = -100;
            profiling.WaitBeforeMeasures = 0.5;
            profiling.MeasurePeriods = 0.2;
            profiling.DelayBetween = 0.1;
            profiling.SelectedSensors = new List<ISensor> { sensor };
            // Set by the run's end notice; with no synchronisation context, that notice can come
            // from the worker while this thread waits.
            var ended = new ManualResetEventSlim();
            profiling.ProfilingEndedApplicationUpdate += (sender, e) => ended.Set();

            profiling.StartPauseCommand.Execute(null);

            Assert.True(ended.Wait(TimeSpan.FromMinutes(1)));
            var visualize = (VisualizeViewModel)ProgramAssemblies.Resolver.Get(typeof(VisualizeViewModel));
            var profile = visualize.DataSeries.Single().Profiles.Single();
            Assert.Equal("Profile 1", profile.ProfileName);
            // Each depth appears once per replicate. Rounding to three decimals absorbs the
            // floating-point error of 250 - 0.1 × position.
            Assert.Equal(new long[] { 0, 0, 100, 100, 200, 200 }, profile.Data.Select(d => d.MotorDepth));
            Assert.Equal(new[] { 250.0, 250.0, 240.0, 240.0, 230.0, 230.0 }, profile.Data.Select(d => Math.Round(d.XUnCalibrated, 3)));
            // A reading that comes the wait or more after the one before it follows a wait: one
            // before each replicate at each of the three depths, as the estimate counts them.
            var wait = TimeSpan.FromSeconds(profiling.WaitBeforeMeasures);
            // The first reading always counts, and each later reading counts only if at least 0.5
            // s passed since the one before it, giving 3 depths × 2 replicates = 6.
            Assert.Equal(3 * 2, sensor.Readings.Where((time, i) => i == 0 || time - sensor.Readings[i - 1] >= wait).Count());
            var activity = (ActivityViewModel)ProgramAssemblies.Resolver.Get(typeof(ActivityViewModel));
            // The activity view has picked up the sensor and profile of the finished run.
            Assert.Equal("O2", activity.SelectedSensor);
            Assert.Equal("Profile 1", activity.SelectedProfile);
            // Back at the safe position.
            Assert.Equal(-100, motor.Position);

            // A second run starts with the Z motor already at the safe position: the motor still
            // reaches the first depth before the first reading.
            ended.Reset();
            // The same command starts the second run once the first has ended.
            profiling.StartPauseCommand.Execute(null);

            Assert.True(ended.Wait(TimeSpan.FromMinutes(1)));
            // Runs are numbered, so the second run is found as Profile 2 in the same single data
            // series.
            var second = visualize.DataSeries.Single().Profiles.Single(p => p.ProfileName == "Profile 2");
            Assert.Equal(new long[] { 0, 0, 100, 100, 200, 200 }, second.Data.Select(d => d.MotorDepth));
            // Had the first reading been taken at the safe position of -100 µm, it would be 260
            // rather than 250.
            Assert.Equal(new[] { 250.0, 250.0, 240.0, 240.0, 230.0, 230.0 }, second.Data.Select(d => Math.Round(d.XUnCalibrated, 3)));
        }

        [Fact]
        public void ZStepSizeOfZero_IsTakenAndTheSameEstimateComesBackWithTheStep()
        {
            // The mode is set before ProfileExperiment is resolved, as in the run test.
            App.AppMode = AppMode.New;
            var profileExperiment = (ProfileExperiment)ProgramAssemblies.Resolver.Get(typeof(ProfileExperiment));
            App.DeviceManager.MotorsHelper.Motors = new List<IMotorDevice> { new MotorStandIn { Axis = MotorAxis.Z } };
            App.DeviceManager.AddManualMotor(MotorAxis.X);
            var profiling = profileExperiment.Profiling;
            Assert.True(profiling.MotorSettings.MoveZMotor);

            profiling.StepSize = 100;
            var estimate = profiling.ProfilingDuration;

            // As the user clears the Z step before typing the new one.
            profiling.StepSize = 0;
            // A step of zero is kept as typed, not refused or replaced.
            Assert.Equal(0, profiling.StepSize);

            profiling.StepSize = 100;
            // Equal estimates show that passing through a zero step leaves nothing behind in the
            // estimate.
            Assert.Equal(estimate, profiling.ProfilingDuration);
        }

        [Fact]
        public void ExportOfAProfileWhoseSecondSensorLeftTheExperiment_GivesTheFirstSensorsValuesAtTheirDepths()
        {
            // Values of 250 - depth + 1000 × Number give 1250 and 1150 for the first sensor and
            // 2250 and 2150 for the second, so each exported value shows which sensor it came
            // from.
            var oxygen = new Suite.Device.Sensors.Sensor(0, 0) { Name = "O2", Type = SensorType.O2, Number = 1 };
            var second = new Suite.Device.Sensors.Sensor(0, 0) { Name = "O2 b", Type = SensorType.O2, Number = 2 };
            StoreSensors(oxygen, second);
            var service = new ProfilingService(App);
            var profileExperimentId = service.SaveProfileExperiment(App.ExperimentSettings.ExperimentId, 1);
            var profile = service.SaveProfile(profileExperimentId, "Profile 1");
            // Invariant culture keeps the stored time string independent of the machine's
            // settings.
            var time = DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture);
            var series = new ObservableCollection<SensorChartSeries>();
            foreach (var sensor in new[] { oxygen, second })
            {
                var chart = new SensorChartSeries { Sensor = sensor, IsEnabled = true };
                foreach (var depth in new[] { 0, 100 })
                {
                    chart.LineData.Add(new ProfileData { MotorDepth = depth, XUnCalibrated = 250 - depth + 1000 * sensor.Number, Cycle = 1, Time = time });
                }
                series.Add(chart);
            }
            // Both sensors' series are stored under the profile before the second sensor is
            // dropped.
            service.SaveProfileMeasurementData(profile.Id, series, 0);
            // Only the first sensor stays among the live devices, while the second sensor's stored
            // rows remain in the database.
            App.DeviceManager.ExperimentDaqDevices = new List<AppDaqDevice> { new AppDaqDevice { Device = new DummyULDevice(), Sensors = new List<ISensor> { oxygen } } };
            // The CSV file is written beside the current database.
            var folder = System.IO.Path.GetDirectoryName(SuiteConnection.CurrentDbPath);

            using (var sink = new Suite.Module.Export.Models.CsvExportWriter(folder))
            {
                new Suite.Module.Profiling.Models.Exporters.DataExporter().Export(new Suite.ServiceAgent.ProfileExperiment { Name = "Profile experiment 1" },
                    new ExportItemSource(service, App, profileExperimentId), sink);
            }

            // Skips the header row and splits fields on semicolons; column 1 is read as depth and
            // column 6 as value.
            var rows = System.IO.File.ReadAllLines(System.IO.Path.Combine(folder, "Data (Profile experiment 1).csv")).Skip(1).Select(row => row.Split(';')).ToList();
            Assert.Equal(new[] { "0", "100" }, rows.Select(row => row[1]));
            // Two rows come out, one per depth, and both carry only the first sensor's values.
            Assert.Equal(new[] { "1250", "1150" }, rows.Select(row => row[6]));
        }

        [Fact]
        public void ActivityAnalysisOfAProfileWithAKnownZoneRate_GivesThatRateBack()
        {
            // With por·Ds = 1.2e-5, the upper gradient is -0.02 × 0.15 / 1.2e-5 = -250 µM per cm,
            // giving 237.5 at 500 µm. Below that, the curvature term adds 18.75 by 2000 µm, where
            // the slope is zero, giving 218.75.
            var sensor = new Suite.Device.Sensors.Sensor(0, 0) { Name = "O2", Type = SensorType.O2, Number = 1 };
            StoreSensors(sensor);
            // Steady state with por·Ds = 0.8 · 1.5e-5 cm2/s, no production above 500 µm and
            // consumption of 0.02 nmol cm-3 s-1 below; no flux at 2000 µm.
            const double porosity = 0.8, ds = 1.5e-5, rate = -0.02;
            Func<double, double> concentration = depth =>
            {
                // Depth below the 500 µm boundary, converted from µm to cm; it is zero above the
                // boundary.
                var below = Math.Max(0, depth - 500) * 1e-4;
                return 250 + rate * 1500e-4 * depth * 1e-4 / (porosity * ds) - rate * below * below / 2 / (porosity * ds);
            };
            var series = new SensorChartSeries { Sensor = sensor, IsEnabled = true };
            // Gives 41 depths, from 0 to 2000 µm in steps of 50.
            for (var depth = 0; depth <= 2000; depth += 50)
            {
                // Measurement noise of ±0.05 µM.
                var noise = depth / 50 % 2 == 0 ? 0.05 : -0.05;
                // The calibrated and uncalibrated values are the same noisy concentration.
                series.LineData.Add(new ProfileData { MotorDepth = depth, XCalibrated = concentration(depth) + noise, XUnCalibrated = concentration(depth) + noise, Cycle = 1, Time = DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture) });
            }
            var service = new ProfilingService(App);
            var profileExperimentId = service.SaveProfileExperiment(App.ExperimentSettings.ExperimentId, 1);
            var profile = service.SaveProfile(profileExperimentId, "Profile 1");
            service.SaveProfileMeasurementData(profile.Id, new ObservableCollection<SensorChartSeries> { series }, 0);

            // As the activity view's locator makes it, refreshed after a run.
            var activity = (ActivityViewModel)ProgramAssemblies.Resolver.Get(typeof(ActivityViewModel));
            // Loads the experiment's stored profiles before the sensor and parameters are chosen.
            activity.Refresh(profileExperimentId);
            activity.SelectedSensor = "O2";
            // A single layer covers the whole profile with the porosity and Ds used to build it.
            activity.DsThetaTableData.Add(new DsAndThetaTableData { Start = 0, End = 2000, Porosity = porosity, DiffusionCoefficient = ds });
            // A bottom flux of 0 matches the no-flux condition at 2000 µm.
            activity.SelectedBoundary = ProfileAnalyzer.ConcentrationFluxBottom;
            activity.BottomFluxNumeric = 0;
            // Allows at most three zones, each at least 100 µm wide.
            activity.MaxZones = 3;
            activity.MinWidthZone = 100;
            var analysed = 0;
            activity.ProfileAnalysisComplete += (sender, e) => analysed++;

            activity.Analyze();

            // Statistics are listed for zones 1 to 3, and the selected one is zone 2, the number
            // of zones the profile was built with.
            Assert.Equal(new[] { 1, 2, 3 }, activity.Statistics.Select(s => s.Zone));
            Assert.Equal(2, activity.SelectedStatistic.Zone);
            Assert.Equal(1, analysed);
            // Production and consumption areas are merged and sorted by the top depth Y1, while Y3
            // is the bottom depth and X3 the rate.
            var zones = activity.PositiveAreas.Concat(activity.NegativeAreas).OrderBy(zone => zone.Y1).ToList();
            Assert.Equal(new[] { 0.0, 500.0 }, zones.Select(zone => zone.Y1));
            Assert.Equal(new[] { 500.0, 2000.0 }, zones.Select(zone => zone.Y3));
            Assert.Equal(0, zones[0].X3, 2);
            // Despite the ±0.05 noise, the lower zone's rate matches -0.02 to three decimals.
            Assert.Equal(rate, zones[1].X3, 3);
            Assert.Contains(zones[1], activity.NegativeAreas);
            // The integrated rate is -0.02 × 0.15 cm = -0.003 nmol cm-2 s-1.
            Assert.Equal(rate * 1500e-4, activity.SelectedStatistic.IntegratedPod, 4);
            // The surface value of 250 is matched to whole units.
            Assert.Equal(concentration(0), activity.SelectedStatistic.TopConcentration, 0);
        }
    }
}
