/*
 * Run starts a background thread that reads the target's system information, checks its LPI
 * version and, unless cancelled, opens the LPI connection. Any failure becomes a
 * ConnectionException, and the result or error is posted to the GlobalsHost dispatcher, where
 * Complete reports it. The volatile cancel flag is the only state shared between the caller and
 * the background thread.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Windows.Threading;
using log4net;
using MivetixClientEnv;

namespace SequenceTool.Models
{
    /// <summary>
    /// Connects to a target in the background: its system information (SystemInfo service) first,
    /// which must report LPI 3.0, then the LPI v3.0 service. Completion is reported on the
    /// dispatcher of GlobalsHost, to the handler given first and then to Completion.
    /// </summary>
    public class ConnectTask : ITask
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly string targetAddress;
        private readonly TaskCompletionHandler completionHandler;
        /// <summary>
        /// Volatile because Cancel writes it on the caller's thread while Connect and Complete read
        /// it on others.
        /// </summary>
        private volatile bool isCancelled;

        public ConnectTask(string targetAddress, TaskCompletionHandler completionHandler)
        {
            this.targetAddress = targetAddress;
            this.completionHandler = completionHandler;
        }

        public bool IsCancelSupported
        {
            get { return true; }
        }

        public event TaskCompletionHandler Completion;

        public void Run()
        {
            // A background thread does not keep the process alive if the application exits
            // mid-connect.
            new Thread(Connect) { IsBackground = true, Name = "ConnectTask" }.Start();
        }

        /// <summary>
        /// The task still ends through Completion, with IsCancelled set; a connection made in the
        /// meantime is closed.
        /// </summary>
        public void Cancel()
        {
            isCancelled = true;
        }

        private void Connect()
        {
            ConnectTaskResult result = null;
            Exception error = null;
            try
            {
                var systemInfoConnection = new MivetixClientEnv.SystemInfo.Connection();
                systemInfoConnection.Connect(targetAddress);
                var systemInfo = systemInfoConnection.BasicSystemInfo;
                systemInfoConnection.Disconnect();

                if (systemInfo.LPIVersion.Major != 3 || systemInfo.LPIVersion.Minor != 0)
                    throw new ConnectionException("Unsupported LPI version " + systemInfo.LPIVersion);

                // Cancellation is checked only before the LPI connect; a cancel that arrives later
                // is handled in Complete.
                if (!isCancelled)
                {
                    var lpiConnection = new MivetixClientEnv.LPI.V3_0.Connection(targetAddress);
                    lpiConnection.Connect();
                    result = new ConnectTaskResult { lpiConnection = lpiConnection, basicSystemInfo = systemInfo };
                }
            }
            catch (ConnectionException e)
            {
                error = e;
            }
            catch (Exception e)
            {
                log.Error("Unexpected error while connecting", e);
                // Unexpected exceptions are logged and replaced, so handlers only ever see a
                // ConnectionException as the error.
                error = new ConnectionException("Unable to connect");
            }

            // Posting to the dispatcher runs Complete and every handler on the UI thread instead
            // of this worker thread.
            GlobalsHost.Instance.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => Complete(result, error)));
        }

        private void Complete(ConnectTaskResult result, Exception error)
        {
            // The flag is read again here, so a cancel made after Connect finished still closes
            // the new connection.
            if (isCancelled && result != null)
                result.lpiConnection.Disconnect();

            // When cancelled, the arguments carry neither the error nor the result, even if one
            // exists.
            var eventArgs = new TaskCompletionEventArgs(isCancelled, isCancelled ? null : error, isCancelled ? null : result);
            completionHandler(this, eventArgs);
            if (Completion != null)
                Completion(this, eventArgs);
        }
    }
}
