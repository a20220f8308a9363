/*
 * Fetches one deployment's data from a device: the device writes Base64 text into a temporary
 * stream from the factory, and on completion that text is decoded into the caller's output stream.
 * Fetch returns an IFetcherTask right away. The device's completion callback decodes the data,
 * marks the task complete, calls the optional handler and disposes the temporary stream. TaskImpl
 * lets callers poll IsCompleted or block in Get until the result is set, and monitor_ guards all
 * shared state. A fetcher serves only one fetch, because currentTaskImpl_ is set once and never
 * cleared.
 */
using System;
using System.IO;
using System.Diagnostics;
using Suite.Device;

#pragma warning disable CS1591
namespace Suite.Device.MiniDataLogger
{
    public class DeploymentFetcher
    {
        public class CompletionArgs
        {
            public CompletionArgs(FetchResult result)
            {
                Result = result;
            }

            public FetchResult Result { get; private set; }
        }

        public delegate void CompletionHandler(CompletionArgs args);

        /// <summary>
        /// Result holder handed out by Fetch. Complete must be called exactly once, and Get waits
        /// on the fetcher's monitor until then.
        /// </summary>
        private class TaskImpl : IFetcherTask
        {
            private DeploymentFetcher fetcher_;
            private Task<bool> task_;
            private bool isCompleted_ = false;
            private FetchResult result_;
            private IProgressInfo progressInfo_;

            public TaskImpl(DeploymentFetcher fetcher, Task<bool> task, IProgressInfo progressInfo)
            {
                fetcher_ = fetcher;
                task_ = task;
                progressInfo_ = progressInfo;
            }

            public void Complete(FetchResult result)
            {
                lock (fetcher_.monitor_) {
                    System.Diagnostics.Trace.Assert(isCompleted_ == false);
                    isCompleted_ = true;
                    result_ = result;
                    // PulseAll wakes every thread blocked in Get.
                    System.Threading.Monitor.PulseAll(fetcher_.monitor_);
                }
            }

            public void Cancel()
            {
                task_.Cancel();
            }

            public FetchResult Get()
            {
                lock (fetcher_.monitor_) {
                    while (isCompleted_ == false) {
                        System.Threading.Monitor.Wait(fetcher_.monitor_);
                    }
                    return result_;
                }
            }

            public bool IsCompleted
            {
                get
                {
                    lock (fetcher_.monitor_) {
                        return isCompleted_;
                    }
                }
            }

            public IProgressInfo Progress
            {
                get
                {
                    return progressInfo_;
                }
            }
        }

        private IStreamFactory streamFactory_;
        private object monitor_ = new object();
        private TaskImpl currentTaskImpl_;
        private System.Diagnostics.Stopwatch sw = new Stopwatch();

        public DeploymentFetcher(IStreamFactory streamFactory)
        {
            streamFactory_ = streamFactory;
        }

        public IFetcherTask Fetch(Device device, int id, int daqCount, Stream outStream, CompletionHandler completionHandler = null)
        {
            IFetcherTask task = null;
            StreamHolder base64Holder = null;

            try {
                lock (monitor_) {
                    // A second call on the same fetcher throws, even after the first fetch has
                    // finished.
                    if(currentTaskImpl_ != null) {
                        throw new InvalidOperationException("Illegal attempt to reuse fetcher object");
                    }
                    base64Holder = streamFactory_.Create();
                    IProgressInfo progressInfo;
                    var t = device.ReadDeploymentData(id, daqCount, base64Holder.Value, out progressInfo, (s, e) => {
                        FetchResult r;
                        if(e.IsSuccess) {
                            lock (monitor_) {
                                r = HandleTransferCompletion(s, e, base64Holder.Value, outStream);
                                currentTaskImpl_.Complete(r);
                            }
                        } else {
                            r = FetchResult.TransferError;
                            lock (monitor_) {
                                currentTaskImpl_.Complete(r);
                            }
                        }
                        // The handler runs outside the lock and after Complete, so a thread in Get
                        // may resume before it runs. The temporary stream is disposed only after
                        // both.
                        completionHandler?.Invoke(new CompletionArgs(r));
                        base64Holder.Dispose();
                    });
                    // This assignment happens while monitor_ is still held, so a completion
                    // callback raised on another thread blocks on the lock until currentTaskImpl_
                    // exists.
                    task = currentTaskImpl_ = new TaskImpl(this, t, progressInfo);
                }
            } catch (Exception) {
                // If starting the read fails, the temporary stream is released here before the
                // exception propagates.
                if (base64Holder != null) {
                    base64Holder.Dispose();
                }
                throw;
            }
            Trace.Assert(task != null);
            return task;
        }

        private FetchResult HandleTransferCompletion(object sender, DeviceTaskCompletionEventArgs<bool> eventArgs, Stream base64Stream, Stream outStream)
        {
            FetchResult? result = null;
            // Success requires both a completed transfer and a true result from the device. A
            // false result counts as a transfer error.
            if(eventArgs.IsSuccess && eventArgs.Result) {
                // The device has just written this stream, so it is rewound before decoding.
                base64Stream.Seek(0, SeekOrigin.Begin);
                if(Base64Decoder.Decode(base64Stream, outStream)) {
                    result = FetchResult.OK;
                } else {
                    result = FetchResult.InvalidData;
                }
            } else {
                result = FetchResult.TransferError;
            }
            Trace.Assert(result.HasValue);
            return result.Value;
        }
    }
}
#pragma warning restore CS1591
