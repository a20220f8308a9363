using System;
using System.IO;
using Suite.Infrastructure;
using Suite.Module.Calibration.Tests;
using Suite.ServiceAgent;

namespace Suite.Device.Serial.Tests
{
    /// <summary>
    /// A new experiment for the calibration module and a common database of the machine as the
    /// program installs it (its first template) and brings it up to date at start; the common
    /// database the machine had is back afterwards.
    /// </summary>
    public abstract class CalibrationDatabases : CalibrationExperiment, IDisposable
    {
        private readonly SuiteDataScope _commonDatabase = new SuiteDataScope(SuiteConnection.CommonDbPath);

        protected CalibrationDatabases()
        {
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CommonDB.s3db"), SuiteConnection.CommonDbPath);
            new DatabaseUpdater(SuiteConnection.CommonDbPath).Run();
        }

        void IDisposable.Dispose()
        {
            Dispose();
            _commonDatabase.Dispose();
        }
    }
}
