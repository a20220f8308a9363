/*
 * Checks and imports a folder of prefixed EC files by copying them, with the prefix removed, into
 * a scratch directory and passing that directory on. ValidateEcDeploymentFolder and Normalize both
 * use DetectPrefixes, so both accept a folder only when exactly one prefix is found.
 * BeginImportFromFolder runs Normalize and then ExperimentImporter.Process on a BackgroundWorker,
 * and reports the outcome through the returned task. The scratch directory made by Normalize is
 * passed back through an out parameter so the worker can delete it whether the import succeeds,
 * fails or throws. The class holds no mutable state, only a logger and constant file names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

using log4net;

using Suite.Device.FieldMultimeter.Import.EC;
using Suite.Device.Interfaces;

using TelvaLio.Services.Deployments;

namespace Suite.Device.FieldMultimeter.Import
{
    /// <summary>
    /// Imports a stand-alone EC deployment folder into an ulog.
    ///
    /// <para><see cref="Normalize"/> picks the single file prefix of the folder, strips it from every
    /// file name and copies the files into a temporary deployment directory.  That directory is described
    /// by an in-memory <see cref="IDeploymentRecord"/> and an experiment, then handed to the
    /// <see cref="ExperimentImporter"/>.</para>
    ///
    /// <para>Only EC deployments are supported: an <c>ec_def.xml</c> is used as the deployment marker.</para>
    /// </summary>
    public static class FolderDeploymentImporter
    {
        /// <summary>
        /// One logger shared by every static method; it records unexpected import errors and failed
        /// clean-up.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // Standard EC file roles.
        private const string EcDefRole = "ec_def.xml";
        /// <summary>
        /// Role names double as the canonical file names in the staged directory and as the
        /// suffixes searched for after the prefix.
        /// </summary>
        private const string VectorRole = "vector.dat";
        private const string DataRole = "data.dat";
        private const string DaqCalibrationsRole = "daqCalibrations.xml";

        /// <summary>
        /// Name of the single subfolder inside the scratch root, and also the name given to the
        /// deployment record.
        /// </summary>
        private const string DeploymentFolderName = "deployment";

        /// <summary>Validates <paramref name="folder"/> as a stand-alone EC deployment folder.</summary>
        /// <returns>
        /// <c>null</c> when the folder holds a single, importable EC deployment; otherwise a user-facing
        /// error message.
        /// </returns>
        public static string ValidateEcDeploymentFolder(string folder)
        {
            // A null, blank or missing path is rejected before any directory listing, so
            // DetectPrefixes never sees an invalid folder.
            if (string.IsNullOrWhiteSpace(folder) || !Directory.Exists(folder))
                return "The selected folder does not exist.";

            // Each distinct prefix stands for one deployment in the folder, so the count alone
            // decides between zero, one and several deployments.
            var prefixes = DetectPrefixes(folder);

            if (prefixes.Count == 0)
                return "This folder is not an Eddy-Correlation deployment (no 'ec_def.xml' was found).\n" +
                       "Folder import currently supports EC (Nortek vector) deployments.";

            // Several prefixes are refused because Normalize stages exactly one prefix and would
            // throw in this case.
            if (prefixes.Count > 1)
                return "This folder contains more than one deployment (" + prefixes.Count + " 'ec_def.xml' files found).\n" +
                       "Please select a folder that holds a single deployment.";

            string prefix = prefixes[0];

            // Only the vector file is required here; Normalize itself treats the vector file as
            // optional if it is called without this check.
            if (!File.Exists(Path.Combine(folder, prefix + VectorRole)))
                return "This EC deployment has no vector data file (" + prefix + "vector.dat).";

            return null;
        }

        /// <summary>
        /// Begins importing the stand-alone deployment folder into an ulog asynchronously.
        /// </summary>
        public static IImportTask BeginImportFromFolder(string sourceFolder, string outputUlogPath,
                                                        string deviceName, string serialNumber)
        {
            // The task is returned at once, before the worker runs, and the caller follows
            // progress and completion through it.
            FmmImportTask task = new FmmImportTask(null);

            var reporter = new ProgressReporter(task); // report progress
            var token = new CancellationToken(task);   // 'cancel' check for long-running process

            // The whole import runs on a thread-pool thread, so this method returns without
            // waiting for any file work.
            var bw = new BackgroundWorker();

            bw.DoWork += (sender, e) =>
            {
                // Stays null if Normalize throws before creating the scratch directory, and
                // TryDeleteDirectory skips a null path.
                string tempRoot = null;
                bool success = false;

                // The import runs under the invariant culture.
                CultureInfo previous = Thread.CurrentThread.CurrentCulture;
                // The culture belongs to the pool thread, so it is saved here and restored in
                // finally to leave the thread as it was found.
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

                try
                {
                    // An early return here still passes through finally, where success is false,
                    // so the run is reported as failed.
                    if (!task.SetImporting()) return;

                    reporter.ReportInfo("Reading deployment from folder");

                    // tempRoot is filled through the out parameter as soon as the scratch
                    // directory path is chosen, so clean-up works even if a later copy fails.
                    NormalizedDeployment staged = Normalize(sourceFolder, outputUlogPath, out tempRoot);

                    var importer = new ExperimentImporter(deviceName, serialNumber);
                    success = importer.Process(staged.Experiment, staged.Record,
                                               tempRoot, outputUlogPath, reporter, token);
                }
                catch (Exception ex)
                {
                    // Exceptions are caught here because an exception on a BackgroundWorker would
                    // otherwise only reach its RunWorkerCompleted handler, and none is attached.
                    Log.Error("Folder import failed with an unexpected error", ex);
                    reporter.ReportError("Import failed: " + ex.Message);
                    success = false;
                }
                finally
                {
                    // Every path through the worker ends here with exactly one call to Complete or
                    // Fail on the reporter.
                    if (success)
                    {
                        reporter.ReportInfo("Import successfully completed");
                        reporter.Complete();
                    }
                    else
                    {
                        reporter.ReportError("Import failed (or has been cancelled)");
                        reporter.Fail();
                    }

                    // The staged copies are deleted only after the importer has finished reading
                    // them and after the final status has been reported.
                    TryDeleteDirectory(tempRoot);

                    Thread.CurrentThread.CurrentCulture = previous;
                }
            };

            bw.RunWorkerAsync();

            return task;
        }

        /// <summary>
        /// Rewrites a stand-alone deployment folder into the canonical, single-deployment layout the
        /// ulog importer expects, staging the result in a fresh temporary directory.
        /// </summary>
        internal static NormalizedDeployment Normalize(string sourceFolder, string outputUlogPath, out string tempRoot)
        {
            string prefix;

            // This repeats the validation's prefix check because Normalize can be called without
            // it; zero prefixes and several prefixes both throw here.
            if (!TryDetectPrefix(sourceFolder, out prefix))
                throw new FileNotFoundException("No 'ec_def.xml' found in deployment folder", sourceFolder);

            // A random subfolder name gives each import its own scratch root, so concurrent
            // imports do not overwrite each other's files.
            tempRoot = Path.Combine(Path.GetTempPath(), "evdaTro", "FolderImport", Path.GetRandomFileName());
            string depFolder = Path.Combine(tempRoot, DeploymentFolderName);
            Directory.CreateDirectory(depFolder);

            // Every role is taken at version 1.0.0.
            var version = new Version(1, 0, 0);

            // The list collects the roles that are reported in the record, while sizeBytes sums
            // only the data files, not their XML definitions.
            var deploymentFiles = new List<DeploymentFile>();
            long sizeBytes = 0;

            // ----------------------------------------------------------
            // Single-file roles (canonical names, prefix stripped)
            // ----------------------------------------------------------
            CopyStripped(sourceFolder, depFolder, prefix, EcDefRole);
            // ec_def.xml is copied without an existence check because a detected prefix means the
            // file exists.
            deploymentFiles.Add(new DeploymentFile(EcDefRole, version));

            if (FileWithPrefixExists(sourceFolder, prefix, VectorRole))
            {
                CopyStripped(sourceFolder, depFolder, prefix, VectorRole);
                // Binary definition files are copied next to their data file but are not listed as
                // deployment files.
                CopyStrippedIfExists(sourceFolder, depFolder, prefix, "vector_binary_def.xml");
                deploymentFiles.Add(new DeploymentFile(VectorRole, version));
                sizeBytes += new FileInfo(Path.Combine(depFolder, VectorRole)).Length;
            }

            if (FileWithPrefixExists(sourceFolder, prefix, DataRole))
            {
                CopyStripped(sourceFolder, depFolder, prefix, DataRole);
                CopyStrippedIfExists(sourceFolder, depFolder, prefix, "data_binary_def.xml");
                deploymentFiles.Add(new DeploymentFile(DataRole, version));
                sizeBytes += new FileInfo(Path.Combine(depFolder, DataRole)).Length;
            }

            // The calibration file is copied when it exists, but it is neither listed in the
            // record nor counted in the size.
            CopyStrippedIfExists(sourceFolder, depFolder, prefix, DaqCalibrationsRole);

            // ----------------------------------------------------------
            // Optode files (aaOptode_*.txt) and their definitions
            // ----------------------------------------------------------
            foreach (var filePath in Directory.GetFiles(sourceFolder))
            {
                // With an empty prefix every file in the folder passes this test, and only the
                // optode name filter below narrows the list.
                string name = Path.GetFileName(filePath);
                if (!StartsWith(name, prefix)) continue;

                // For example, with prefix "D1_" the file "D1_aaOptode_3.txt" gives the role
                // "aaOptode_3.txt", whose definition file is looked up as "D1_aaOptode_3_def.xml".
                string role = name.Substring(prefix.Length);

                // Both ends of the name are compared ignoring case, so "AAOPTODE_1.TXT" is also
                // taken as an optode file.
                if (!(role.StartsWith("aaOptode_", StringComparison.OrdinalIgnoreCase) &&
                      role.EndsWith(".txt", StringComparison.OrdinalIgnoreCase)))
                    continue;

                CopyStripped(sourceFolder, depFolder, prefix, role);
                CopyStrippedIfExists(sourceFolder, depFolder, prefix,
                                     Path.GetFileNameWithoutExtension(role) + "_def.xml");

                deploymentFiles.Add(new DeploymentFile(role, version));
                sizeBytes += new FileInfo(Path.Combine(depFolder, role)).Length;
            }

            // ----------------------------------------------------------
            // A deployment record.
            // ----------------------------------------------------------
            int dataSize = (int)System.Math.Min(int.MaxValue, System.Math.Max(1L, sizeBytes));

            // dataSize is sizeBytes clamped to the range 1 to int.MaxValue: a folder with no data
            // files gives 1, and 3,000,000,000 bytes gives 2,147,483,647.
            var record = new FolderDeploymentRecord(
                id:           0,
                name:         DeploymentFolderName,
                result:       Result.None,
                sequenceName: string.Empty,
                timestamp:    DateTime.Now,
                dataSize:     dataSize,
                filePrefix:   string.Empty,                  // files already carry no prefix
                files:        deploymentFiles);

            // The experiment is named after the output file, so "C:\out\Run7.ulog" gives "Run7"; a
            // path with no usable file name falls back to the fixed name.
            string experimentName = Path.GetFileNameWithoutExtension(outputUlogPath);
            if (string.IsNullOrWhiteSpace(experimentName))
                experimentName = "Imported deployment";

            // The experiment points to the same record instance that is returned beside it, so the
            // importer sees a single description of the files.
            var experiment = new FieldMultimeterImportExperiment
            {
                Name = experimentName,
                DeviceName = "Field MultiMeter (folder import)",
                TimeStamp = DateTime.Now,
                FileVersion = version,
                DeploymentRecord = record
            };

            return new NormalizedDeployment(record, experiment);
        }

        // ============================================================
        // Helpers
        // ============================================================

        internal sealed class NormalizedDeployment
        {
            /// <summary>
            /// A holder that lets Normalize return the record and the experiment together.
            /// </summary>
            public NormalizedDeployment(IDeploymentRecord record, FieldMultimeterImportExperiment experiment)
            {
                Record = record;
                Experiment = experiment;
            }

            public IDeploymentRecord Record { get; private set; }
            public FieldMultimeterImportExperiment Experiment { get; private set; }
        }

        /// <summary>
        /// A deployment held only in temporary storage: its files are physical, and the record exists
        /// to describe them to the ulog importer.
        /// </summary>
        internal sealed class FolderDeploymentRecord : IDeploymentRecord
        {
            /// <summary>
            /// Every value is set once in the constructor; Files keeps the caller's list object
            /// rather than a copy.
            /// </summary>
            public FolderDeploymentRecord(int id, string name, Result result, string sequenceName,
                                          DateTime timestamp, int dataSize, string filePrefix,
                                          IEnumerable<DeploymentFile> files)
            {
                Id = id;
                Name = name;
                Result = result;
                SequenceName = sequenceName;
                Timestamp = timestamp;
                DataSize = dataSize;
                FilePrefix = filePrefix;
                Files = files;
            }

            public int Id { get; private set; }
            public string Name { get; private set; }
            public Result Result { get; private set; }
            public string SequenceName { get; private set; }
            public DateTime Timestamp { get; private set; }
            public int DataSize { get; private set; }
            public string FilePrefix { get; private set; }
            public IEnumerable<DeploymentFile> Files { get; private set; }
        }

        /// <summary>
        /// Returns every distinct filename prefix (segments before 'ec_def.xml') found in the folder.
        /// </summary>
        private static List<string> DetectPrefixes(string folder)
        {
            // The slice keeps everything in front of the last 11 characters, so "ec_def.xml" gives
            // the prefix "" and "Site4_ec_def.xml" gives "Site4_"; prefixes that differ only in
            // case count as one.
            return Directory.GetFiles(folder).Select(Path.GetFileName)
                .Where(n => n.Equals(EcDefRole, StringComparison.OrdinalIgnoreCase)
                         || n.EndsWith("_ec_def.xml", StringComparison.OrdinalIgnoreCase))
                .Select(n => n.Substring(0, n.Length - EcDefRole.Length))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        /// <summary>
        /// Returns true only when there is exactly one prefix; for zero or several prefixes it
        /// returns false and sets prefix to null.
        /// </summary>
        private static bool TryDetectPrefix(string folder, out string prefix)
        {
            var prefixes = DetectPrefixes(folder);
            if (prefixes.Count == 1) { prefix = prefixes[0]; return true; }
            prefix = null;
            return false;
        }

        /// <summary>
        /// The prefix and role are joined as plain strings, so any separator must already be part
        /// of the prefix, such as "Site4_".
        /// </summary>
        private static bool FileWithPrefixExists(string folder, string prefix, string role)
        {
            return File.Exists(Path.Combine(folder, prefix + role));
        }

        /// <summary>
        /// The copy drops the prefix from the target name; the overwrite flag replaces an existing
        /// target instead of throwing an IOException.
        /// </summary>
        private static void CopyStripped(string sourceFolder, string depFolder, string prefix, string role)
        {
            File.Copy(Path.Combine(sourceFolder, prefix + role), Path.Combine(depFolder, role), true);
        }

        /// <summary>
        /// A missing source file is skipped without error, which is how optional companion files
        /// are handled.
        /// </summary>
        private static void CopyStrippedIfExists(string sourceFolder, string depFolder, string prefix, string role)
        {
            string source = Path.Combine(sourceFolder, prefix + role);
            if (File.Exists(source))
                File.Copy(source, Path.Combine(depFolder, role), true);
        }

        /// <summary>
        /// An empty prefix matches every name; other prefixes are compared case-sensitively, unlike
        /// the case-insensitive comparison in DetectPrefixes.
        /// </summary>
        private static bool StartsWith(string value, string prefix)
        {
            return prefix.Length == 0 || value.StartsWith(prefix, StringComparison.Ordinal);
        }

        /// <summary>
        /// Clean-up runs inside finally, so failures are logged as warnings rather than thrown,
        /// which would hide the import result already reported.
        /// </summary>
        private static void TryDeleteDirectory(string path)
        {
            if (string.IsNullOrEmpty(path)) return;
            try
            {
                if (Directory.Exists(path)) Directory.Delete(path, true);
            }
            catch (Exception ex)
            {
                Log.Warn("Unable to remove temporary folder-import data at " + path, ex);
            }
        }
    }
}
