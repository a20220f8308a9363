using System;
using System.Data.SQLite;
using System.IO;
using Suite.Infrastructure;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.Services;

namespace Suite.Infrastructure.Tests
{
    /// <summary>
    /// A new experiment of the application's infrastructure in a file of its own, made as the
    /// program makes it; the folder is removed afterwards.
    /// </summary>
    public abstract class ExperimentFile : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "Suite.Infrastructure.Tests." + Guid.NewGuid().ToString("N"));

        protected readonly AppInfrastructure App = (AppInfrastructure)ProgramAssemblies.Resolver.Get<IAppInfrastructure>();

        protected ExperimentFile()
        {
            Directory.CreateDirectory(_folder);
            App.ExperimentSettings = new ExperimentSettings { Type = ExperimentType.Logger, ExperimentDescription = "Test" };
            App.CreateExperimentDatabase(Path.Combine(_folder, "experiment.s3db"));
            new InfrastructureService().CreateExperiment(App.ExperimentSettings);
        }

        public void Dispose()
        {
            SQLiteConnection.ClearAllPools();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Directory.Delete(_folder, true);
        }
    }
}
