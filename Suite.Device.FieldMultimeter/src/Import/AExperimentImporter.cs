/*
 * Imports deployments from a field multimeter reached by IP address. ScanExperiments lists the
 * device's deployment records, and Import downloads one record's files into a fresh temporary
 * folder and returns an FmmImportTask that callers can poll or cancel. When the download reaches
 * Completed with no failed items, a BackgroundWorker parses the files into ImportFile objects and
 * writes experiment, device, motor, sensor and calibration rows to the suite database, then hands
 * the files to the subclass's ProcessData. Per-import state such as the temporary folder, typed
 * experiment, import files and ids lives in instance fields, so one instance serves one import at
 * a time. ProgressReporter and CancellationToken are thin views over the task, whose lock-guarded
 * state machine decides the final result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using log4net;
using Suite.Device.Enums;
using Suite.Device.Exceptions;
using Suite.Utilities;
using Suite.ServiceAgent.FmmImportServices;
using Suite.Foundation;
using TelvaLio.Services;
using TelvaLio.Services.Deployments;
using DeviceType = Suite.Device.Enums.DeviceType;
using System.Globalization;
using Suite.Device.Interfaces;
using Cyveto.Science;

namespace Suite.Device.FieldMultimeter.Import {
    /// <summary>
    /// Subclasses pass the experiment type string through the constructor and implement
    /// ProcessData. Every step before ProcessData is shared.
    /// </summary>
    internal abstract class AExperimentImporter : IExperimentImporter {
        readonly string _ipAddress;
        readonly string _experimentType;
        FieldMultimeterImportExperiment _typedExperiment;
        /// <summary>
        /// Set by each call to Import and deleted when that import ends. Subclasses read it through
        /// TemporaryPath.
        /// </summary>
        string _temporaryFolderImportFolder;
        readonly static ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// File names are classified by substring. The default data marker is checked first, then
        /// the two optode markers, and the first match selects the parser.
        /// </summary>
        const string FIELD_OPTODE_DATA_FILE_IDENTIFIER = "fom_";
        const string AANDERAA_OPTODE_DATA_FILE_IDENTIFIER = "aaOptode_";
        const string DEFAULT_DATA_FILE_IDENTIFIER = "data.txt";
        readonly string _serialNumber;
        List<ImportFile> _importFiles;
        private long _experimentId;
        private long _deviceId;
        /// <summary>
        /// Overall success flag of ProcessCommonData. ConvertToObjects can clear it when a default
        /// data file lacks its definition, and the import still continues.
        /// </summary>
        private bool _result;
        /// <summary>
        /// MemberwiseClone copies this reference, so shallow copies share the lock and their
        /// ProcessCommonData runs happen one after another.
        /// </summary>
        readonly object _processLock = new object();

        protected AExperimentImporter(string ipAddress, string serialNumber, string experimentType) {
            _experimentType = experimentType;
            _serialNumber = serialNumber;
            _ipAddress = ipAddress;
        }

        /// <summary>
        /// Connects with the long timeout and maps each deployment record to an experiment that
        /// carries the record itself, so Import can download it later. ToList runs the request
        /// before the method returns.
        /// </summary>
        public IEnumerable<IDeviceImportExperiment> ScanExperiments(
            string deviceName) {
            var client = new TelvaLio.Services.Deployments.Client(
                TransportFactories.CreateForHttp(_ipAddress));
            client.Connect(TimeoutType.LongTimeout);
            return client.List().Select(
                record => new FieldMultimeterImportExperiment {
                    Name = record.Name,
                    TimeStamp = record.Timestamp,
                    DeploymentRecord = record,
                    DeviceName = deviceName,
                    Result = record.Result.ToString(),
                    DataSize = Helper.GetHumanReadableFileSize(record.DataSize)
                }).Cast<IDeviceImportExperiment>().ToList();
        }

        /// <summary>
        /// Returns null when the temporary folder cannot be created. After Start, the download runs
        /// asynchronously and reports item changes, progress and state through downloadModel
        /// events; the final state triggers parsing. The experiment must be a
        /// FieldMultimeterImportExperiment as produced by ScanExperiments, otherwise the cast
        /// throws and the error is logged.
        /// </summary>
        public IImportTask Import(
            IDeviceImportExperiment deviceImportExperiment,
            string suiteExperimentFilePath
            ) {
            FmmImportTask task = null;
            // Stays true until Start returns. Any exception before that point makes the finally
            // block delete the temporary folder; once the download is running, later cleanup
            // happens in the state-change handling.
            var importInProgress = true;
            try {
                // GetRandomFileName gives each import its own folder under a common subfolder of
                // the temp path.
                _temporaryFolderImportFolder = Path.Combine(
                    Path.GetTempPath(), "SensorTraceSuite",
                    Path.GetRandomFileName());
                Directory.CreateDirectory(_temporaryFolderImportFolder);
                if (!Directory.Exists(_temporaryFolderImportFolder)) {
                    Log.Error(string.Format(
                        "Unable to create temporary directory {0}",
                        _temporaryFolderImportFolder));
                    return null;
                }

                _typedExperiment =
                    (FieldMultimeterImportExperiment)deviceImportExperiment;
                var record = _typedExperiment.DeploymentRecord;

                var client = new Client(
                    TransportFactories.CreateForHttp(_ipAddress));
                client.Connect(TimeoutType.LongTimeout);
                var downloadModel = client.Download(
                    _typedExperiment.DeploymentRecord,
                    _temporaryFolderImportFolder);
                // Running totals for progress across several data items. bytesCompleted sums the
                // sizes of finished items, and currentItemSize holds the latest size reported for
                // the item in progress.
                DataItem currentItem = null;
                long bytesCompleted = 0;
                long currentItemSize = 0;
                task = new FmmImportTask(downloadModel);
                var reporter = new ProgressReporter(task);
                var cancellationToken = new CancellationToken(task);

                downloadModel.DataItemChanged +=
                    (o, e) => {
                        Console.WriteLine(string.Format("Starting {0}:{1}",
                            e.DataItem.Title, record.DataSize));
                        // The size last reported for the previous item is added before switching
                        // items, so finished items count in full. Example: DataSize 1000 and a
                        // first item of size 400; when the second item has received 250 bytes,
                        // progress is (400+250)*100/1000 = 65.
                        bytesCompleted += currentItemSize;
                        currentItem = e.DataItem;
                    };

                downloadModel.ProgressChanged +=
                    (o, e) => {
                        currentItemSize = e.Size;
                        var totalBytes = bytesCompleted + e.BytesReceived;
                        // Clamped to 0..100 because SetProgress throws for values outside that
                        // range.
                        var progress = Math.Min(100, Math.Max(0, totalBytes * 100.0 / record.DataSize));
                        reporter.ReportProgress((int)progress);
                    };

                downloadModel.StateChanged +=
                    (c, d) => DownloadModelStateChanged(downloadModel, record, suiteExperimentFilePath, reporter, cancellationToken);

                reporter.ReportInfo(string.Format("Starting data download"));
                downloadModel.Start();

                importInProgress = false;
            } catch (Exception ex) {
                // Only logged. The caller still gets the task if it was created before the
                // failure, otherwise null.
                Log.Error("Connection to FMM was lost under experiment import: " + ex?.ToString());
            } finally {
                if (importInProgress) {
                    RemoveTemporaryImportData();
                    _temporaryFolderImportFolder = null;
                }
            }

            return task;
        }

        /// <summary>
        /// Deleting deployments from the device is not offered, and CanDelete reports the same.
        /// </summary>
        public Boolean Delete(IDeviceImportExperiment experiment) {
            return false;
        }

        public bool CanDelete => false;

        /// <summary>
        /// Field values are shared with the original, including the lock object and the import file
        /// list reference.
        /// </summary>
        public IExperimentImporter CopyShallow() {
            return (IExperimentImporter)MemberwiseClone();
        }

        protected string ExperimentType => _experimentType;

        protected string SerialNumber => _serialNumber;

        protected string IpAddress => _ipAddress;

        protected string TemporaryPath => _temporaryFolderImportFolder;

        protected FieldMultimeterImportExperiment Experiment => _typedExperiment;

        /// <summary>
        /// Runs last in ProcessCommonData, inside the lock, after sensors have ids and calibrations
        /// are stored. importFiles is the list that ConvertToObjects built for this import.
        /// </summary>
        protected abstract void ProcessData(IDeploymentRecord record,
                                            List<ImportFile> importFiles, long experimentId,
                                            string suiteDatabasePath);

        /// <summary>
        /// Parsing starts only when the download completes with no failed items. A completed
        /// download with failed items is reported as a failure, as is a cancelled one.
        /// </summary>
        private void DownloadModelStateChanged(IDownloadModel downloadModel,
                                               IDeploymentRecord record, string suiteDatabasePath,
                                               ProgressReporter progressReporter, ICancellationToken cancellationToken) {
            if (downloadModel.State == DownloadModelState.Completed) {
                if (!downloadModel.FailedItems.Any()) {
                    // Parsing runs off the event thread. SetImporting fails if the task is no
                    // longer Waiting, for example after Cancel; nothing is then written and the
                    // import is reported as failed. Any exception from processing is swallowed and
                    // also ends as a failure, and the temporary folder is removed either way.
                    var backgroundWorker = new BackgroundWorker();
                    backgroundWorker.DoWork +=
                        (sender, e) => {
                            var importSuccessful = false;
                            try {
                                var isInImportAndCanBeExecuted = progressReporter.Task.SetImporting();
                                if (isInImportAndCanBeExecuted) {
                                    progressReporter.ReportInfo("Starting data import");
                                    importSuccessful = ProcessCommonData(record, suiteDatabasePath,
                                        progressReporter, cancellationToken);
                                }
                            } catch (Exception) {
                            } finally {
                                // A cancel requested while importing only sets Cancelling. This
                                // check therefore turns a finished run into Fail, which
                                // FmmImportTask records as Cancelled.
                                if (importSuccessful &&
                                    progressReporter.Task.StateInfo.State != ImportState.Cancelling) {
                                    progressReporter.ReportInfo("Import successfully completed");
                                    progressReporter.Complete();
                                } else {
                                    progressReporter.ReportError("Import failed (or has been cancelled)");
                                    progressReporter.Fail();
                                }
                                RemoveTemporaryImportData();
                            }
                        };

                    backgroundWorker.RunWorkerAsync();
                } else {
                    // Some items failed, so the folder is removed before anything is parsed.
                    RemoveTemporaryImportData();
                    progressReporter.ReportError("Import failed (or has been cancelled)");
                    progressReporter.Fail();
                }
            } else if (downloadModel.State == DownloadModelState.Canceled) {
                progressReporter.ReportError("Import failed (or has been cancelled)");
                progressReporter.Fail();
            }
        }

        protected virtual bool ProcessCommonData(IDeploymentRecord record,
                                                 string suiteDatabasePath, IProgressReporter progressReporter,
                                                 ICancellationToken cancellationToken) {
            // Parsing runs on a worker thread, so the invariant culture is set on that thread.
            // Culture-sensitive parsing and formatting there then does not depend on the user's
            // locale.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;

            // Reset on each run; ConvertToObjects may set it to false.
            _result = true;

            try {
                lock (_processLock) {
                    Thread.Sleep(1000);
                    // A new list is created on every run, so a shallow copy that shared the old
                    // list does not see this one.
                    _importFiles = new List<ImportFile>();
                    // The download puts files in a subfolder named from the record prefix plus the
                    // name.
                    var folderName = Path.Combine(_temporaryFolderImportFolder,
                        record.FilePrefix + record.Name);
                    // Order matters. Files are parsed first and the experiment and device ids are
                    // created next. Motors and sensors use those ids, CreateDeviceAndSensor stores
                    // each channel's SensorId, and the calibration steps and ProcessData read
                    // those SensorIds.
                    ConvertToObjects(record, folderName, progressReporter);

                    _experimentId = CommonCreaterService.CreateExperiment(suiteDatabasePath,
                        _experimentType, record.Name, DateTime.Now);
                    _deviceId = CommonCreaterService.CreateDevice(suiteDatabasePath, Experiment.DeviceName, DeviceType.FieldMultimeter.ToString(), _serialNumber);

                    CreateMotors(suiteDatabasePath);
                    CreateDeviceAndSensor(suiteDatabasePath);
                    CreateNPointCalibration(suiteDatabasePath);
                    CreateOptodeTemperatureCalibration();
                    ProcessData(record, _importFiles, _experimentId, suiteDatabasePath);
                }
            } catch (WrongImportFileVersionException ex) {
                progressReporter.ReportError("Unsupported firmware version");
                _result = false;
                lock (_processLock) {
                    Log.Warn("Wrong file version for file " + record.Name, ex);
                }
            }

            return _result;
        }

        /// <summary>
        /// Each record file is looked for as folderName plus prefix plus name, and missing files
        /// are logged and skipped. The definition file comes from GetDefinitionFile, and all files
        /// share the prefix plus daqCalibrations.xml file in the same folder.
        /// </summary>
        private void ConvertToObjects(IDeploymentRecord record, string folderName,
                                      IProgressReporter progressReporter) {
            foreach (var deploymentFile in record.Files) {
                var file = Path.Combine(folderName, record.FilePrefix + deploymentFile.Name);
                if (!File.Exists(file)) {
                    Log.Warn("Unable to open deployment file " + deploymentFile.Name);
                    continue;
                }

                // A default data file needs both a definition and a calibration file. Only a
                // missing definition marks the result as failed; a missing calibration file is
                // just logged.
                if (file.Contains(DEFAULT_DATA_FILE_IDENTIFIER)) {
                    var definitionFile = GetDefinitionFile(file, folderName);
                    var calibrationFile = Path.Combine(folderName, record.FilePrefix +
                                          "daqCalibrations.xml");
                    if (File.Exists(definitionFile) &&
                        File.Exists(calibrationFile)) {
                        _importFiles.Add(
                            ImportFileUtilities.DefaultDataFile(file, definitionFile,
                                calibrationFile, deploymentFile.Version));
                    } else {
                        if (!File.Exists(definitionFile)) { 
                            progressReporter.ReportError("Missing default data");
                            _result = false;
                        }
                        Log.Warn("Could not find the definition or calibration file for " + file);
                    }
                } else if (file.Contains(FIELD_OPTODE_DATA_FILE_IDENTIFIER)) {
                    var definitionFile = GetDefinitionFile(file, folderName);
                    var calibrationFile = Path.Combine(folderName, record.FilePrefix +
                                          "daqCalibrations.xml");
                    if (File.Exists(definitionFile) &&
                        File.Exists(calibrationFile)) {
                        _importFiles.Add(
                            ImportFileUtilities.FieldOptodeMeterDataFile(file, definitionFile,
                                deploymentFile.Version));
                    } else {
                        Log.Warn("Could not find the definition or calibration file for " + file);
                    }
                } else if (file.Contains(AANDERAA_OPTODE_DATA_FILE_IDENTIFIER)) {
                    var definitionFile = GetDefinitionFile(file, folderName);
                    var calibrationFile = Path.Combine(folderName, record.FilePrefix +
                                          "daqCalibrations.xml");
                    if (File.Exists(definitionFile) &&
                        File.Exists(calibrationFile)) {
                        _importFiles.Add(
                            ImportFileUtilities.AanderaaOptodeDataFile(file, definitionFile,
                                deploymentFile.Version));
                    } else {
                        Log.Warn("Could not find the definition or calibration file for " + file);
                    }
                }
            }
        }

        /// <summary>
        /// Uses only the first non-empty file's first row. With at least two motors it creates an X
        /// and a Y motor from entries 0 and 1; with one or none the loop stops and no motors are
        /// linked. The experiment gets motor links only when both motors were created.
        /// </summary>
        private void CreateMotors(string suiteDatabasePath) {
            long motorIdX = -1;
            long motorIdY = -1;
            foreach (var importFile in _importFiles) {
                if (importFile.Data.Count <= 0) continue;

                if (importFile.Data[0].Motors.Count <= 1) break;

                motorIdX = CommonCreaterService.CreateMotor(suiteDatabasePath,
                    importFile.Data[0].Motors[0].Axis.ToString(), 1000, 1000,
                    importFile.Data[0].Motors[0].Mode.ToString());
                motorIdY = CommonCreaterService.CreateMotor(suiteDatabasePath,
                    importFile.Data[0].Motors[1].Axis.ToString(), 1000, 1000,
                    importFile.Data[0].Motors[1].Mode.ToString());
                break;
            }

            if (motorIdX >= 0 && motorIdY >= 0) {
                CommonCreaterService.CreateExperimentMotor(suiteDatabasePath,
                    _experimentId, motorIdX);
                CommonCreaterService.CreateExperimentMotor(suiteDatabasePath,
                    _experimentId, motorIdY);
            } else {
                Log.Warn("No motors could be found");
            }
        }

        /// <summary>
        /// Every channel of every file becomes a sensor on the device, and each file gets one DAQ
        /// whose id string is the file's position in _importFiles; its sensors get the same string.
        /// Example: two files with 3 and 2 channels create 5 sensors and DAQs "0" and "1". Sensors
        /// are linked to the experiment in a second pass, once all ids exist.
        /// </summary>
        private void CreateDeviceAndSensor(string suiteDatabasePath) {
            CommonCreaterService.CreateExperimentDevice(suiteDatabasePath, _experimentId,
                _deviceId);
            int sensorIndex = 0;
            foreach (var importFile in _importFiles) {
                foreach (var channelSettings in importFile.ChannelSettings) {
                    // The returned id is stored on the channel settings, and later calibration and
                    // measurement rows refer to it.
                    channelSettings.SensorId = CommonCreaterService.CreateSensor(
                        suiteDatabasePath, _deviceId, channelSettings.Index,
                        channelSettings.Index + 1, channelSettings.Name,
                        channelSettings.Unit.ToString(), channelSettings.Type.ToString(),
                        "", "", sensorIndex.ToString(),
                        channelSettings.RawUnit.ToString(), channelSettings.TypeId,
                        channelSettings.CalibrationType);
                }
                CommonCreaterService.CreateDaq(suiteDatabasePath, sensorIndex.ToString(),
                    _deviceId.ToString(), null);
                sensorIndex++;
            }

            foreach (var importFile in _importFiles) {
                foreach (var channelSettings in importFile.ChannelSettings) {
                    CommonCreaterService.CreateDeviceSensor(suiteDatabasePath, _experimentId,
                        _deviceId, channelSettings.SensorId);
                }
            }
        }

        /// <summary>
        /// Handles only default data files with a manual calibration. Each point contributes its
        /// calibrated value to keys and its raw value to values. The regression's correlation,
        /// multiplier and offset are stored for the sensor, followed by every point and a link
        /// between sensor and calibration.
        /// </summary>
        private void CreateNPointCalibration(string suiteDatabasePath) {
            double offset = 0, multiplyer = 0, correlation = 0;
            foreach (var importFile in _importFiles.Where(
                importFile => importFile.Type.Equals(ImportFileType.DefaultDataFile))) {
                foreach (var settings in importFile.ChannelSettings) {
                    if (!settings.IsCalibrated ||
                        settings.Calibration == null ||
                        settings.Calibration.Type != CalibrationType.Manual ||
                        !(settings.Calibration is ManualCalibration))
                        continue;

                    var calib = (ManualCalibration)settings.Calibration;
                    var keys = new double[calib.Points.Count];
                    var values = new double[calib.Points.Count];
                    for(int i = 0; i < calib.Points.Count; i++) {
                        keys[i] = calib.Points[i].CalibratedValue;
                        values[i] = calib.Points[i].RawValue;
                    }
                    
                    Science.LinearRegression(keys, values, 0, keys.Length,
                        out correlation, out multiplyer, out offset);

                    var calibrationId = CommonCreaterService.CreateCalibration(
                        suiteDatabasePath, _experimentId, settings.SensorId, offset,
                        multiplyer, correlation, 0, calib.CreationTimestamp,
                        settings.Unit.ToString());
                    // Point rows get the current time, not the calibration's creation timestamp
                    // used above.
                    foreach (var point in calib.Points)
                        CommonCreaterService.CreateCalibrationData(suiteDatabasePath,
                            calibrationId, DateTime.Now, 
                            point.CalibratedValue, point.RawValue);

                    CommonCreaterService.CreateSensorCalibration(suiteDatabasePath,
                        _experimentId, settings.SensorId, calibrationId);
                }
            }
        }

        /// <summary>
        /// For temperature channels of optode files, copies each row's raw value into its
        /// calibrated value. The channel's column position is looked up once in the first row and
        /// reused for every row. An empty file, or a channel absent from the first row, stops
        /// processing of that file's remaining channels.
        /// </summary>
        private void CreateOptodeTemperatureCalibration() {
            foreach (var importFile in _importFiles.Where(
                importFile => importFile.Type.Equals(ImportFileType.FieldOptodeMeterDataFile) || importFile.Type.Equals(ImportFileType.AanderaaOptodeDataFile))) {
                foreach (var settings in importFile.ChannelSettings) {
                    if (settings.Type != SensorType.Temperature)
                        continue;

                    var index = -1;
                    var firstRow = importFile.Data.FirstOrDefault();
                    if (firstRow == null)
                        break;

                    for (int i = 0; i < firstRow.Channels.Count; i++) {
                        if (firstRow.Channels[i].Index != settings.Index) continue;

                        index = i;
                        break;
                    }
                    if (index == -1)
                        break;

                    try {
                        foreach (var row in importFile.Data) {
                            // A row whose channel list is shorter than index throws here. The
                            // exception is ignored and that row's calibrated value stays as it
                            // was.
                            try {
                                row.Channels[index].CalibratedValue =
                                    row.Channels[index].RawValue;
                            } catch (Exception) {
                            }
                        }
                    } catch (Exception) {
                    }
                }
            }
        }

        /// <summary>
        /// Example: folder/P_data.txt gives folder/P_data_def.xml; the extension is dropped and
        /// _def.xml is appended.
        /// </summary>
        private string GetDefinitionFile(string file, string folderName) {
            var fileNameNoFolder = Path.GetFileNameWithoutExtension(file);
            return Path.Combine(folderName, fileNameNoFolder + "_def.xml");
        }

        /// <summary>
        /// The assertion checks that the folder lies under the temp path before the recursive
        /// delete. Any exception, including one from a null folder path, is only logged as a
        /// warning.
        /// </summary>
        private void RemoveTemporaryImportData() {
            try {
                Trace.Assert(_temporaryFolderImportFolder.StartsWith(Path.GetTempPath()));
                Directory.Delete(_temporaryFolderImportFolder, true);
            } catch (Exception) {
                Log.Warn(string.Format(
                    "Unable to remove temporary data at {0} after import",
                    _temporaryFolderImportFolder));
            }
        }
    }

    /// <summary>
    /// Adapter that forwards status calls to an FmmImportTask. Task exposes the task so the worker
    /// can call SetImporting and read StateInfo.
    /// </summary>
    internal class ProgressReporter : IProgressReporter {
        FmmImportTask task_;

        public ProgressReporter(FmmImportTask task) {
            task_ = task;
        }

        public void Complete() {
            task_.Complete();
        }

        public void Fail() {
            task_.Fail();
        }

        public void ReportProgress(int progress) {
            task_.SetProgress(progress);
        }

        public void ReportInfo(string message) {
            task_.AddInfo(message);
        }

        public void ReportWarning(string message) {
            task_.AddWarning(message);
        }

        public void ReportError(string message) {
            task_.AddError(message);
        }

        public FmmImportTask Task => task_;
    }

    /// <summary>
    /// True only while the task is in the Cancelling state; once the task is Completed after a
    /// cancel, this reads false.
    /// </summary>
    internal class CancellationToken : ICancellationToken {
        IImportTask task_;

        public CancellationToken(IImportTask task) {
            task_ = task;
        }

        public bool IsCancelling => task_.StateInfo.State == ImportState.Cancelling;
    }

    /// <summary>
    /// State machine: Waiting during the download, Importing once SetImporting succeeds, Cancelling
    /// after Cancel, and Completed after Complete or Fail. Every state read and write locks on the
    /// task itself, and StateInfo returns a snapshot.
    /// </summary>
    internal class FmmImportTask : IImportTask {
        public event ImportIssueAddedEventHandler IssueAdded;

        IList<ImportIssue> issues_;
        IDownloadModel downloadModel_;
        ImportState state_ = ImportState.Waiting;
        ImportResult result_;
        /// <summary>
        /// -1 means not yet known. SetImporting resets both to -1, and Complete and Fail set
        /// progress to 100 unless the task is cancelling.
        /// </summary>
        int progress_ = -1;
        int timeRemaning_ = -1;
        int nextIssueId_;

        public FmmImportTask(IDownloadModel downloadModel) {
            issues_ = new List<ImportIssue>();
            downloadModel_ = downloadModel;
        }

        /// <summary>
        /// Succeeds only from Waiting, so it succeeds at most once per task and never after Cancel.
        /// </summary>
        public bool SetImporting() {
            var retVal = false;
            lock (this) {
                if (state_ != ImportState.Waiting) return false;

                state_ = ImportState.Importing;
                progress_ = -1;
                timeRemaning_ = -1;
                retVal = true;
            }

            return retVal;
        }

        public void Complete() {
            lock (this) {
                // While cancelling, completion is recorded as Cancelled and progress is left
                // unchanged.
                if (state_ != ImportState.Cancelling) {
                    state_ = ImportState.Completed;
                    result_ = ImportResult.Success;
                    progress_ = 100;
                    timeRemaning_ = -1;
                } else {
                    state_ = ImportState.Completed;
                    result_ = ImportResult.Cancelled;
                }
            }
        }

        public void Fail() {
            lock (this) {
                if (state_ != ImportState.Cancelling) {
                    state_ = ImportState.Completed;
                    result_ = ImportResult.Failure;
                    progress_ = 100;
                    timeRemaning_ = -1;
                } else {
                    state_ = ImportState.Completed;
                    result_ = ImportResult.Cancelled;
                }
            }
        }

        /// <summary>
        /// Validated before taking the lock. Updates after Completed or Cancelling are ignored.
        /// </summary>
        public void SetProgress(int progress) {
            if (progress < 0 || progress > 100) {
                throw new ArgumentException("progress must be on [0; 100]");
            }

            lock (this) {
                if (state_ == ImportState.Waiting || state_ == ImportState.Importing) {
                    progress_ = progress;
                }
            }
        }

        public void AddInfo(string message) {
            AddIssue(ImportIssueSeverity.Info, message);
        }

        public void AddWarning(string message) {
            AddIssue(ImportIssueSeverity.Warning, message);
        }

        public void AddError(string message) {
            AddIssue(ImportIssueSeverity.Error, message);
        }

        /// <summary>
        /// The copy is taken under the lock so callers can enumerate it while new issues are added.
        /// </summary>
        public IEnumerable<ImportIssue> GetIssues() {
            lock (this) {
                return new List<ImportIssue>(issues_);
            }
        }

        /// <summary>
        /// From Waiting the download is still running, so it is also cancelled, outside the lock.
        /// From Importing only the state changes, and the worker checks it when done. Other states
        /// are left as they are.
        /// </summary>
        public void Cancel() {
            var doCancel = false;
            lock (this) {
                if (state_ == ImportState.Waiting) {
                    doCancel = true;
                    state_ = ImportState.Cancelling;
                } else if (state_ == ImportState.Importing) {
                    state_ = ImportState.Cancelling;
                }
            }

            if (doCancel) {
                downloadModel_.Cancel();
            }
        }

        public ImportStateInfo StateInfo {
            get {
                lock (this) {
                    return new ImportStateInfo(state_, result_, progress_, timeRemaning_);
                }
            }
        }

        /// <summary>
        /// Ids start at 0 and increase by one per issue under the lock. IssueAdded is raised after
        /// the lock is released, on the caller's thread.
        /// </summary>
        void AddIssue(ImportIssueSeverity severity, string message) {
            ImportIssue issue;
            lock (this) {
                issue = new ImportIssue(nextIssueId_, severity, message);
                issues_.Add(issue);
                ++nextIssueId_;
            }

            if (IssueAdded != null) {
                IssueAdded(this, new ImportIssueAddedEventArgs(issue));
            }
        }
    }
}
