using System;
using System.Linq;
using Suite.Application.Models;
using Suite.Application.Profiling.Sevice;
using Suite.Application.Profiling.ViewModels;
using Suite.Application.Rate.Services;
using Suite.Application.Rate.ViewModels;
using Suite.Application.Service;
using Suite.Infrastructure;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.Tests;
using Xunit;

namespace Suite.Application.Tests
{
    /// <summary>
    /// The program's start: the resolver with every module and application assembly, and what it builds for the
    /// applications of the experiment types (their windows and the licence window are WPF, which Mono lacks).
    /// </summary>
    public class ProgramTests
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
    }
}
