using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading;
using Suite.Device.Interfaces;
using Suite.Device.Serial.Tests;
using Suite.Foundation;
using Xunit;

namespace Suite.Device.Field.Tests
{
    /// <summary>The stand-in listens on the fixed field device ports, so these tests run one at a time.</summary>
    [CollectionDefinition("FieldDevice", DisableParallelization = true)]
    public class FieldDeviceCollection
    {
    }

    /// <summary>
    /// Starts stubs/FieldDevice/fielddevice.py on the address the FieldHostList setting of app.config names,
    /// and keeps the experiment files of a test in a folder of its own.
    /// </summary>
    [Collection("FieldDevice")]
    public abstract class FieldDeviceTests : IDisposable
    {
        protected const string Address = "127.0.0.14";

        protected readonly SerialStandIn StandIn = new SerialStandIn("FieldDevice/fielddevice.py", Address);

        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "Suite.Device.Field.Tests." + Guid.NewGuid().ToString("N"));

        protected FieldDeviceTests()
        {
            Directory.CreateDirectory(Folder);
        }

        protected string NewExperimentFile()
        {
            var path = Path.Combine(Folder, Guid.NewGuid().ToString("N") + ".ulog");
            File.Copy(ApplicationConstants.DefaultDb, path);
            return path;
        }

        /// <summary>Imports a deployment the way the import dialog does: scan, pick by name, import a shallow copy.</summary>
        protected static IImportTask Import(IDAQImporter device, string experimentType, string deviceName, string deployment, string path)
        {
            var importer = device.GetImporter(experimentType);
            var experiment = importer.ScanExperiments(deviceName).Single(e => e.Name == deployment);
            experiment.Importer = importer;
            var task = experiment.Importer.CopyShallow().Import(experiment, path);
            for (var i = 0; i < 300 && task.StateInfo.State != ImportState.Completed; i++)
                Thread.Sleep(100);
            return task;
        }

        /// <summary>The rows of a query, each row's columns joined by '|'.</summary>
        protected static List<string> Rows(string path, string sql)
        {
            var rows = new List<string>();
            using (var connection = new SQLiteConnection("Data Source=" + path))
            {
                connection.Open();
                using (var reader = new SQLiteCommand(sql, connection).ExecuteReader())
                {
                    while (reader.Read())
                        rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(i => Convert.ToString(reader[i], System.Globalization.CultureInfo.InvariantCulture))));
                }
            }
            return rows;
        }

        public void Dispose()
        {
            StandIn.Dispose();
            SQLiteConnection.ClearAllPools();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Directory.Delete(Folder, true);
        }
    }
}
