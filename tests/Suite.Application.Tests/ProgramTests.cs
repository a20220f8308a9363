using System;
using System.Linq;
using Suite.Application.Models;
using Suite.Application.Profiling.Sevice;
using Suite.Application.Profiling.ViewModels;
using Suite.Application.Rate.Services;
using Suite.Application.Rate.ViewModels;
using Suite.Application.Service;
using Suite.Foundation;
using Suite.Foundation.Tests;
using Suite.Infrastructure;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.Tests;
using Suite.ServiceAgent;
using Xunit;

namespace Suite.Application.Tests
{
    /// <summary>
    /// The program's start: the resolver with every module and application assembly, and the licence gate of
    /// ApplicationModel, which starts an experiment type's application or asks for a licence.
    /// </summary>
    public class ProgramTests : IDisposable
    {
        private static readonly string[] ResolverAssemblies =
        {
            "Suite.ServiceAgent", "Suite.Application.Sloper", "Suite.Application.Profiling", "Suite.Application.Logger",
            "Suite.Application.Rate", "Suite.Module.Common", "Suite.Module.Comments", "Suite.Module.Calibration",
            "Suite.Module.Camera", "Suite.Module.Instruments", "Suite.Module.Motors", "Suite.Module.Sensors",
            "Suite.Module.ProjectExplorer", "Suite.Module.SlopeExperiment", "Suite.Module.LiveData",
            "Suite.Module.DataLogger", "Suite.Module.ExperimentSettings", "Suite.Module.RateExperiment",
            "Suite.Module.Profiling"
        };

        // The program's own assembly, with its bindings, is in the domain when the resolver is made, as it is in a run.
        private static readonly System.Reflection.Assembly Program = typeof(Suite.Application.Models.ApplicationModel).Assembly;

        private readonly AppInfrastructure _app = (AppInfrastructure)ProgramAssemblies.Resolver.Get<IAppInfrastructure>();
        private readonly LicenseFileScope _licence = new LicenseFileScope();

        public void Dispose()
        {
            // A start registers this process as a running suite.
            EventLogManager.RemoveCurrentProcessId();
            _licence.Dispose();
        }

        [Fact]
        public void ResolverLoadsEveryAssemblyAndBuildsTheApplicationsModelsAndServices()
        {
            var resolver = ProgramAssemblies.Resolver;

            var loaded = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name).ToList();
            Assert.Empty(ResolverAssemblies.Except(loaded));
            Assert.NotNull(resolver.Get<ApplicationModel>());
            Assert.IsType<ApplicationService>(resolver.Get<IApplicationService>());
            Assert.IsType<RateApplicationService>(resolver.Get<IRateApplicationService>());
            Assert.Equal(_app.AppMode, resolver.Get<RateViewModel>().AppMode);
            Assert.Equal(_app.AppMode, resolver.Get<ProfileViewModel>().AppMode);
            Assert.NotNull(resolver.Get<ProfilingService>());
        }

        /// <summary>
        /// The start goes as far as the application's window, which Mono cannot make; what it set up by then shows
        /// which way the gate went.
        /// </summary>
        private ExperimentType? Started(string type)
        {
            _app.ExperimentSettings = new ExperimentSettings { Type = ExperimentType.None };
            var model = ProgramAssemblies.Resolver.Get<ApplicationModel>();
            Assert.NotNull(Record.Exception(() => model.StartApplication(new Experiment { ExpType = type, Description = " " }, false, true)));
            return _app.ExperimentSettings.Type == ExperimentType.None ? (ExperimentType?)null : _app.ExperimentSettings.Type;
        }

        [Fact]
        public void WithoutLicenceOnlyTheLoggerStartsAndATrialStartsEveryType()
        {
            Assert.Equal(ExperimentType.Logger, Started("Logger"));
            Assert.Null(Started("Photo"));
            Assert.Null(Started("Profiling"));
            Assert.Null(Started("Rate"));
            Assert.Null(Started("Stox"));

            TrialHandler.RegisterTrial();

            Assert.Equal(ExperimentType.Photo, Started("Photo"));
            Assert.Equal(ExperimentType.Profiling, Started("Profiling"));
            Assert.Equal(ExperimentType.Rate, Started("Rate"));
            Assert.True(_app.IsTempFile);
            Assert.Null(Started("Stox"));
        }
    }
}
