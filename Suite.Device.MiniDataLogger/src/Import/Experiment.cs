/*
 * Lists the deployments stored on a mini data logger and imports one of them into an output file.
 * ScanExperiments turns each deployment that has readable metadata and data sizes into an
 * Experiment. Import starts an asynchronous fetch into a temporary stream and returns a
 * GenericTask that callers poll for state, progress and issues. When the fetch ends,
 * HandleFetchCompleted moves the task to Importing; Transform then locates every signature in the
 * downloaded bytes, reads the first header, creates the experiment, device, DAQ and logger
 * records, and hands off to the format 1 transformer. ProgressReporter and CancellationToken are
 * thin views over the same GenericTask, so cancelling that task is what the transformer observes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Suite.Device.Interfaces;
using Suite.ServiceAgent;
using Version = System.Version;
using FmmImportServices = Suite.ServiceAgent.FmmImportServices;

namespace Suite.Device.MiniDataLogger.Import
{
    class Experiment : IDeviceImportExperiment
    {
        private IExperimentImporter _importer;

        public int Id { get; set; }

        public DeploymentMeta Meta { get; set; }

        public string Name { get; set; }

        public string DeviceName { get; set; }

        public DateTime TimeStamp { get; set; }

        public Version FileVersion { get; set; }

        public IExperimentImporter Importer
        {
            get
            {
                return _importer;
            }

            set
            {
                // Only this importer can process an Experiment, so any other importer type is
                // refused with a plain Exception.
                if (!(value is LoggerExperimentImporter))
                {
                    throw new Exception();
                }
                this._importer = value;
            }
        }

        public string Result { get; set; }

        public string DataSize { get; set; }

        public int DaqCount { get; set; }

        public int DaqCounter { get; set; }
    };

    class LoggerExperimentImporter : IExperimentImporter
    {
        /// <summary>
        /// Divisor for the time-left estimate in GenericTask.StateInfo.
        /// </summary>
        private const uint MAX_TRANSFER_RATE = 6480;

        private Device _device;

        public LoggerExperimentImporter(Device device)
        {
            _device = device;
        }

        public IImportTask Import(IDeviceImportExperiment experiment, string experimentPath)
        {
            IImportTask importTask = null;

            Experiment typedExperiment = experiment as Experiment;
            if (typedExperiment == null)
            {
                // Experiments from another device type cannot be imported here and are rejected
                // before any stream is created.
                throw new ArgumentException("Invalid experiment type");
            }

            TempFileStreamFactory tempFileStreamFactory =
                new TempFileStreamFactory();
            // The temporary stream receives the fetched bytes and is read back by Transform; if
            // anything throws before the task is handed out, the catch below disposes it.
            StreamHolder binaryStreamHolder = tempFileStreamFactory.Create();
            try
            {
                GenericTask genericTask = new GenericTask(MAX_TRANSFER_RATE);
                ProgressReporter progressReporter = new ProgressReporter(genericTask);
                CancellationToken cancellationToken = new CancellationToken(
                    genericTask);

                DeploymentFetcher deploymentFetcher = new DeploymentFetcher(
                    tempFileStreamFactory);
                progressReporter.ReportInfo(string.Format("Starting data download"));

                // The callback runs when the fetch ends and captures this import's stream holder,
                // task, reporter and token, so it works only on this one import.
                IFetcherTask fetcherTask = deploymentFetcher.Fetch(_device, typedExperiment.Id,
                    typedExperiment.DaqCount, binaryStreamHolder.Value,
                    fetchArgs =>
                        HandleFetchCompleted(binaryStreamHolder, typedExperiment,
                            experimentPath, fetchArgs, genericTask, progressReporter,
                            cancellationToken));
                // Records the fetcher so Cancel can stop it and StateInfo can report download
                // progress; the state changes only if the task is still Waiting, and the result is
                // not checked.
                genericTask.SetDownloading(fetcherTask);

                // The task is returned while the fetch is still running; the caller follows it
                // through StateInfo and the IssueAdded event.
                importTask = genericTask;
            }
            catch (Exception)
            {
                binaryStreamHolder.Dispose();
                throw;
            }

            return importTask;
        }

        public bool Delete(IDeviceImportExperiment experiment)
        {
            Experiment typedExperiment = experiment as Experiment;
            if (typedExperiment == null)
            {
                throw new ArgumentException("Invalid experiment type");
            }

            // Blocks until the device answers and returns its answer unchanged.
            return _device.DeleteDeployment(typedExperiment.Id).Get();
        }

        public IExperimentImporter CopyShallow()
        {
            // The memberwise copy shares the same Device as the original.
            return (IExperimentImporter)MemberwiseClone();
        }

        public bool CanDelete
        {
            get { return true; }
        }

        public IEnumerable<IDeviceImportExperiment> ScanExperiments(string deviceName)
        {
            List<Experiment> experiments = new List<Experiment>();

            // A null id list yields an empty result.
            IList<int> deploymentIds = _device.GetDeployments().Get();
            if (deploymentIds != null)
            {
                foreach (int deploymentId in deploymentIds)
                {
                    DeploymentMeta deploymentMeta = _device.ReadDeploymentMeta(deploymentId).Get();
                    if (deploymentMeta != null)
                    {
                        // Both size requests are issued before either is waited on.
                        Task<uint?> daq0DataSizeTask =
                            _device.GetDeploymentDataSize(deploymentId, 0);
                        Task<uint?> daq1DataSizeTask =
                            _device.GetDeploymentDataSize(deploymentId, 1);

                        // Lifted addition on nullable values: if either size is null the sum is
                        // null and the deployment is left out, so sizes 5000 and null skip it.
                        uint? dataSize = daq0DataSizeTask.Get() + daq1DataSizeTask.Get();
                        if (dataSize != null)
                        {
                            int daqCount = 1;
                            uint? dataSize2 = daq1DataSizeTask.Get();
                            // A second DAQ is counted only when its size exceeds 10: sizes 5000
                            // and 200 give DaqCount 2 and a name ending in (with MUX), while 5000
                            // and 8 give DaqCount 1.
                            if (dataSize2 > 10)
                            {
                                daqCount++;
                            }

                            Experiment experiment = new Experiment { Id = deploymentId, Importer = this,
                                DeviceName = _device.Name, Name = daqCount > 1 ? string.Format("Deployment {0} (with MUX)", deploymentId) : string.Format("Deployment {0}", deploymentId),
                                TimeStamp = deploymentMeta.CreatedDate,
                                Meta = deploymentMeta,
                                DataSize = Utilities.Helper.GetHumanReadableFileSize(dataSize.Value),
                                DaqCount = daqCount,
                                DaqCounter = 1
                                };

                            experiments.Add(experiment);
                        }
                    }
                }
                // The list is returned oldest first by metadata creation date.
                experiments = experiments.OrderBy(r => r.Meta.CreatedDate).ToList();
            }

            return experiments;
        }

        /// <summary>
        /// Swallows only I/O and access errors; any other exception still propagates.
        /// </summary>
        private void SilentlyDeleteFile(string path)
        {
            try
            {
                System.IO.File.Delete(path);
            }
            catch (System.IO.IOException)
            {
            }
            catch (System.UnauthorizedAccessException)
            {
            }
        }

        private void HandleFetchCompleted(StreamHolder binaryStream,
            Experiment experiment, string experimentPath, DeploymentFetcher.CompletionArgs args,
            GenericTask genericTask, ProgressReporter progressReporter, ICancellationToken cancellationToken)
        {
            // Any other state, such as Cancelling after Cancel, skips processing; Fail then
            // records the Cancelled result because GenericTask.Fail checks for Cancelling.
            if (genericTask.State == ImportState.Waiting || genericTask.State == ImportState.Downloading)
            {
                bool success = false;
                try
                {
                    progressReporter.ReportInfo("Starting data import");

                    // The return value is not checked, because the state test above already admits
                    // only the states SetImporting accepts.
                    genericTask.SetImporting();

                    success = ProcessData(binaryStream.Value, experiment, experimentPath, args,
                        progressReporter, cancellationToken);
                }
                finally
                {
                    // Because this runs in finally, the task reaches Completed even when
                    // ProcessData throws; the exception still propagates after the task has
                    // failed.
                    if (success)
                    {
                        progressReporter.ReportInfo("Import successfully completed");
                        progressReporter.Complete();
                    }
                    else
                    {
                        progressReporter.ReportError("Import failed (or has been cancelled)");
                        progressReporter.Fail();
                    }
                }
            }
            else
            {
                progressReporter.ReportError("Import failed (or has been cancelled)");
                progressReporter.Fail();
            }
        }

        private bool ProcessData(System.IO.Stream binaryStream, Experiment experiment, string experimentPath,
            DeploymentFetcher.CompletionArgs args, ProgressReporter progressReporter,
            ICancellationToken cancellationToken)
        {
            bool success = false;
            // Only a successful fetch is transformed; every other result, including any value not
            // listed here, yields false.
            switch (args.Result)
            {
                case FetchResult.OK:
                    success = Transform(binaryStream, experiment, experimentPath, progressReporter, cancellationToken);
                    break;
                case FetchResult.InvalidData:
                    progressReporter.ReportError("Invalid base 64 data");
                    break;
                case FetchResult.TransferError:
                    progressReporter.ReportError("Transfer error");
                    break;
                case FetchResult.IOError:
                    progressReporter.ReportError("I/O error");
                    break;
            }

            return success;
        }

        private List<int> getDaqMatchesInStream(System.IO.Stream binaryStream)
        {
            List<int> matches = new List<int>();
            // An empty stream returns no offsets before any seek.
            if (binaryStream.Length < 1) { return matches;  }
            binaryStream.Seek(0, System.IO.SeekOrigin.Begin);
            try
            {
                long binaryStreamLength = binaryStream.Length;
                // The loop keeps one byte read ahead, so on its last pass ReadByte returns -1 at
                // end of stream and Convert.ToByte throws OverflowException. The catch below is
                // therefore the normal exit. A match ending at the last byte is added before that
                // read, so it is not lost. After a full match the count restarts, so occurrences
                // never overlap.
                byte currentByte = Convert.ToByte(binaryStream.ReadByte());
                List<byte> magicBeef = new List<byte>() { 11, 14, 14, 15 };
                int magicCount = 0;
                for (int i = 0; i < binaryStreamLength; i++)
                {
                    if (magicBeef[magicCount] == currentByte)
                    {
                        magicCount++;
                    }
                    else
                    {
                        // A byte that breaks a partial match may itself start the signature.
                        magicCount = magicBeef[0] == currentByte ? 1 : 0;
                    }
                    if (magicCount == magicBeef.Count)
                    {
                        // The offset is worked back from the index of the fourth byte: i at 7 gives
                        // 7 - 4 + 1 = 4.
                        matches.Add(i - magicBeef.Count + 1);
                        magicCount = 0;
                    }
                    currentByte = Convert.ToByte(binaryStream.ReadByte());
                }
            }
            catch (OverflowException) { return matches;  }
            return matches;
        }

        private bool Transform(System.IO.Stream binaryStream, Experiment experiment, string experimentPath,
            ProgressReporter progressReporter, ICancellationToken cancellationToken)
        {
            bool success = false;

            // The offsets are absolute positions in the downloaded stream, one per signature
            // found; the whole list also goes to the format 1 transformer.
            List<int> daqMatchIndexes = getDaqMatchesInStream(binaryStream);
            int matchCount = daqMatchIndexes.Count;
            List<BeefFormat.Header> headerArray = new List<BeefFormat.Header>();
            for (int i = 0; i < matchCount; i++)
            {
                binaryStream.Seek(daqMatchIndexes[i], System.IO.SeekOrigin.Begin);
                // This read sits outside the try below: a signature too close to the end for its
                // version bytes throws EOFException out of Transform, and HandleFetchCompleted
                // then fails the task.
                headerArray.Add(BeefFormat.HeaderReader.Read(binaryStream));
            }

            // Rewinds so the transformer starts reading from the beginning.
            binaryStream.Seek(0, System.IO.SeekOrigin.Begin);


            // Only the first block's header decides the format; it is null when no signature was
            // found.
            BeefFormat.Header header = headerArray.FirstOrDefault();
            if (header != null)
            {
                BeefFormat.TransformData data = new BeefFormat.TransformData
                {
                    ProgressReporter = progressReporter,
                    CancellationToken = cancellationToken,
                    InputStream = binaryStream,
                    OutputPath = experimentPath
                };

                // Creates the experiment, device, their link, the DAQ and the logger records under
                // experimentPath, keeping the returned ids in data; if any step throws, the partly
                // written file is deleted and the exception is rethrown.
                try
                {
                    data.ExperimentId = FmmImportServices.CommonCreaterService.CreateExperiment(experimentPath, "Logger", experiment.Name, DateTime.Now);
                    data.DeviceId = FmmImportServices.CommonCreaterService.CreateDevice(experimentPath, _device.Name, Enums.DeviceType.MiniDataLogger.ToString(), _device.SerialNumber);
                    FmmImportServices.CommonCreaterService.CreateExperimentDevice(experimentPath, data.ExperimentId, data.DeviceId);
                    data.DaqId = 0; // only one Daq
                    FmmImportServices.CommonCreaterService.CreateDaq(experimentPath, data.DaqId.ToString(), data.DeviceId.ToString(), null);
                    data.LoggerId = FmmImportServices.LoggerCreaterService.CreateLogger(data.OutputPath, data.ExperimentId, "Logger 1", experiment.TimeStamp);
                }
                catch (Exception)
                {
                    SilentlyDeleteFile(experimentPath);
                    throw;
                }

                // Version(1, 0, 0) sets major, minor and build the same way HeaderReader builds
                // the version, so header bytes 1, 0, 0 compare equal, while 1, 0, 1 falls through
                // to the unsupported-format error.
                if (header.FormatVersion.CompareTo(new Version(1, 0, 0)) == 0)
                {
                    try
                    {
                        success = BeefFormat.Format1.Transformer.Transform(data, daqMatchIndexes);
                        if(!success)
                        progressReporter.ReportError("Invalid data");
                    }
                    catch (BeefFormat.EOFException)
                    {
                        // EOFException must be caught before its base IOException to get its own
                        // message; InvalidDataException, also an IOException, lands in the next
                        // handler.
                        progressReporter.ReportError("Unexpected end of data");
                    }
                    catch (System.IO.IOException)
                    {
                        progressReporter.ReportError("I/O error");
                    }
                }
                else
                {
                    progressReporter.ReportError("Unsupported data format");
                }
            }
            else
            {
                progressReporter.ReportError("Invalid data");
            }

            return success;
        }

        /// <summary>
        /// Adapts IProgressReporter to GenericTask by forwarding each call unchanged.
        /// </summary>
        class ProgressReporter : IProgressReporter
        {
            private GenericTask task_;

            public ProgressReporter(GenericTask task)
            {
                this.task_ = task;
            }

            public void Complete()
            {
                task_.Complete();
            }

            public void Waiting()
            {
                task_.Waiting();
            }

            public void Fail()
            {
                task_.Fail();
            }

            public void ReportProgress(int progress)
            {
                task_.SetProgress(progress);
            }

            public void ReportInfo(string message)
            {
                task_.AddInfo(message);
            }

            public void ReportWarning(string message)
            {
                task_.AddWarning(message);
            }

            public void ReportError(string message)
            {
                task_.AddError(message);
            }

            public GenericTask Task
            {
                get { return task_; }
            }
        }

        /// <summary>
        /// Lets the transformer poll for cancellation; each check reads StateInfo, which takes the
        /// task's lock.
        /// </summary>
        class CancellationToken : ICancellationToken
        {
            private IImportTask task_;

            public CancellationToken(IImportTask task)
            {
                task_ = task;
            }

            public bool IsCancelling
            {
                get { return task_.StateInfo.State == ImportState.Cancelling; }
            }
        }

        /// <summary>
        /// Import state machine guarded by lock(this). SetDownloading moves Waiting to Downloading,
        /// SetImporting moves Waiting or Downloading to Importing, Waiting() moves Importing back
        /// to Waiting, and Cancel moves any of those three to Cancelling. Complete and Fail always
        /// end in Completed, with the Cancelled result if the task was cancelling.
        /// </summary>
        class GenericTask : IImportTask
        {
            IList<ImportIssue> issues_;
            ImportState state_;
            ImportResult result_;
            /// <summary>
            /// -1 means no progress value; SetDownloading sets it to 0 and SetImporting back to -1.
            /// </summary>
            int progress_ = -1;
            IFetcherTask task_;
            uint transferRate;

            /// <summary>
            /// Issue ids start at 0 and rise by one under the lock, so each id is unique within a
            /// task.
            /// </summary>
            int nextIssueId_ = 0;

            public GenericTask(uint transferRate)
            {
                this.issues_ = new List<ImportIssue>();
                this.transferRate = transferRate;
            }

            public bool Waiting()
            {
                bool success = false;
                lock (this)
                {
                    // Only an Importing task can return to Waiting; any other state is left
                    // unchanged and false is returned.
                    if (this.state_ == ImportState.Importing)
                    {
                        this.state_ = ImportState.Waiting;
                        success = true;
                    }
                }
                return success;
            }

            public bool SetDownloading(IFetcherTask task)
            {
                bool success = false;
                lock (this)
                {
                    if (this.state_ == ImportState.Waiting)
                    {
                        this.state_ = ImportState.Downloading;
                        this.task_ = task;
                        this.progress_ = 0;
                        success = true;
                    }
                }
                return success;
            }

            public bool SetImporting()
            {
                bool success = false;
                lock (this)
                {
                    // Waiting is accepted as well as Downloading, so an import can start even if
                    // SetDownloading never took effect.
                    if (this.state_ == ImportState.Waiting ||
                        state_ == ImportState.Downloading)
                    {
                        this.state_ = ImportState.Importing;
                        this.progress_ = -1;
                        success = true;
                    }
                }
                return success;
            }

            public void AddInfo(string message)
            {
                AddIssue(ImportIssueSeverity.Info, message);
            }

            public void AddWarning(string message)
            {
                AddIssue(ImportIssueSeverity.Warning, message);
            }

            public void AddError(string message)
            {
                AddIssue(ImportIssueSeverity.Error, message);
            }

            public void Complete()
            {
                lock (this)
                {
                    // Both branches end in Completed; only the result differs, so a cancelled task
                    // never reports Success.
                    if (this.state_ != ImportState.Cancelling)
                    {
                        this.state_ = ImportState.Completed;
                        this.result_ = ImportResult.Success;
                    }
                    else
                    {
                        this.state_ = ImportState.Completed;
                        this.result_ = ImportResult.Cancelled;
                    }
                }
            }

            public void Fail()
            {
                lock (this)
                {
                    if (this.state_ != ImportState.Cancelling)
                    {
                        this.state_ = ImportState.Completed;
                        this.result_ = ImportResult.Failure;
                    }
                    else
                    {
                        this.state_ = ImportState.Completed;
                        this.result_ = ImportResult.Cancelled;
                    }
                }
            }

            public void SetProgress(int progress)
            {
                // Out-of-range values throw before the lock is taken; in-range values are stored
                // only while Importing and are otherwise ignored.
                if (progress < 0 || progress > 100)
                {
                    throw new ArgumentException("progress must be on [0; 100]");
                }

                lock (this)
                {
                    if (state_ == ImportState.Importing)
                    {
                        this.progress_ = progress;
                    }
                }
            }

            public IEnumerable<ImportIssue> GetIssues()
            {
                lock (this)
                {
                    // Returns a copy so callers can iterate it while new issues are being added.
                    return issues_.ToList();
                }
            }

            public void Cancel()
            {
                bool hasFetcherTask = false;

                lock (this)
                {
                    // Only a task still Waiting, Downloading or Importing can be cancelled; once
                    // Cancelling or Completed, further calls do nothing.
                    if (this.state_ == ImportState.Waiting ||
                        this.state_ == ImportState.Downloading ||
                        this.state_ == ImportState.Importing)
                    {
                        if (state_ == ImportState.Downloading)
                        {
                            System.Diagnostics.Trace.Assert(task_ != null);
                            hasFetcherTask = true;
                        }

                        this.state_ = ImportState.Cancelling;
                    }
                }

                // The fetcher is cancelled after the lock is released, so its Cancel runs without
                // holding this task's lock.
                if (hasFetcherTask)
                {
                    task_.Cancel();
                }
            }

            public ImportStateInfo StateInfo
            {
                get
                {
                    lock (this)
                    {
                        ImportState state = this.state_;
                        ImportResult result = this.result_;
                        int progress = -1;
                        int timeLeft = -1;

                        // Progress comes from the fetcher's byte counts: 3240 of 12960 bytes gives
                        // 25 percent, and 9720 remaining divided by 6480 gives 1 by integer
                        // division. Outside Downloading, or while either count is 0, both values
                        // stay -1.
                        if (state_ == ImportState.Downloading)
                        {
                            System.Diagnostics.Trace.Assert(task_ != null);

                            if (task_.Progress.BytesTransferred != 0 &&
                                task_.Progress.BytesTotal != 0)
                            {
                                progress = Math.Min(100,
                                    (int)((task_.Progress.BytesTransferred * 100) /
                                        task_.Progress.BytesTotal));

                                if (progress < 100)
                                {
                                    //get time left;
                                    ulong bytesRemaining = task_.Progress.BytesTotal -
                                        task_.Progress.BytesTransferred;

                                    System.Diagnostics.Trace.Assert(bytesRemaining >= 0);

                                    timeLeft = (int)(bytesRemaining / transferRate);
                                }
                            }
                        }

                        return new ImportStateInfo(state, result,
                            progress, timeLeft);
                    }
                }
            }

            public event ImportIssueAddedEventHandler IssueAdded;

            private void AddIssue(ImportIssueSeverity severity, string message)
            {
                ImportIssue issue;

                lock (this)
                {
                    issue = new ImportIssue(nextIssueId_, severity, message);
                    issues_.Add(issue);

                    nextIssueId_++;
                }

                // The event is raised after the lock is released, so a handler that calls back
                // into the task does not run while that lock is held.
                IssueAdded?.Invoke(this, new ImportIssueAddedEventArgs(issue));
            }

            public ImportState State
            {
                get
                {
                    // Read without the lock, unlike StateInfo.
                    return state_;
                }
            }
        }
    }
}
