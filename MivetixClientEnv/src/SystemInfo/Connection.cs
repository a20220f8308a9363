/*
 * Opens a system-information connection to a target and reads the LPI version, application name
 * and application version once. It keeps these as BasicSystemInfo until Disconnect. Connect and
 * Disconnect must alternate, and each throws InvalidOperationException if called in the wrong
 * state. The client and cached info are stored only after all three calls succeed.
 */
using PririNix;
using log4net;
using System;

namespace MivetixClientEnv.SystemInfo
{
    internal class BasicSystemInfo : IBasicSystemInfo
    {
        public BasicSystemInfo(Version lpiVersion, string appName, Version appVersion)
        {
            LPIVersion = lpiVersion;
            AppName = appName;
            AppVersion = appVersion;
        }

        public Version LPIVersion { get; private set; }
        public string AppName { get; private set; }
        public Version AppVersion { get; private set; }
    }

    public class Connection
    {
        /// <summary>
        /// Timeout in milliseconds passed to each Execute. The field is static, so every Connection
        /// shares it.
        /// </summary>
        private static int operationTimeout = 5000; //Milliseconds

        public enum State
        {
            // Not connected
            Disconnected,

            // Connected
            Connected
        }

        /// <summary>
        /// Logger named after Connection, found through reflection on the declaring type.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private SystemInfo.Client client;
        private IBasicSystemInfo info;

        public Connection()
        {
            CurrentState = State.Disconnected;
        }

        public State CurrentState { get; private set; }

        public IBasicSystemInfo BasicSystemInfo
        {
            get
            {
                // The info is available only while connected; Disconnect clears it.
                if (CurrentState != State.Connected)
                {
                    throw new InvalidOperationException("Attempt to get basic system info from closed connection");
                }
                return info;
            }
        }

        public void Connect(string targetAddress)
        {
            if (CurrentState == State.Connected)
            {
                throw new InvalidOperationException("Already connected");
            }

            SystemInfo.Client newClient = new SystemInfo.Client();
            try
            {
                // The port 9089 is fixed. Only protocol and transport failures are logged and
                // wrapped in ConnectionException; other exceptions from Connect pass through
                // unchanged.
                newClient.Connect(targetAddress, 9089);
            }
            catch (ProtocolException e)
            {
                log.Error("Protocol exception while trying to connect", e);
                throw new ConnectionException("Unable to connect");
            }
            catch (TransportException e)
            {
                log.Error("Transport exception while trying to connect", e);
                throw new ConnectionException("Unable to connect");
            }

            try
            {
                // The three calls run one after another, each bounded by operationTimeout. The
                // wire versions are converted to MivetixClientEnv.Version.
                Version lpiVersion = Convert(newClient.Service.GetLPIVersion().Execute(operationTimeout));
                string appName = newClient.Service.GetAppName().Execute(operationTimeout);
                Version appVersion = Convert(newClient.Service.GetAppVersion().Execute(operationTimeout));

                info = new BasicSystemInfo(lpiVersion, appName, appVersion);
            }
            catch (Exception e)
            {
                // SilentlyClose works on the client field, so the new client is stored briefly,
                // closed and then cleared. CurrentState stays Disconnected.
                this.client = newClient;
                SilentlyClose();
                this.client = null;
                log.Error("Failed to get basic system info", e);
                throw new ConnectionException("Unable to connect");
            }

            // The state changes only after every step has succeeded, so a failed Connect leaves
            // the object ready for another attempt.
            this.client = newClient;
            CurrentState = State.Connected;
        }

        public void Disconnect()
        {
            if (CurrentState == State.Disconnected)
            {
                throw new InvalidOperationException("Not connected");
            }

            // Close errors are logged and swallowed, so Disconnect always goes on to reset the
            // state.
            SilentlyClose();

            CurrentState = State.Disconnected;
            client = null;
            info = null;
        }

        /// <summary>
        /// Builds the three-part MivetixClientEnv.Version from the wire fields.
        /// </summary>
        private static Version Convert(MivetixClientEnv.SystemInfo.Types.Version version)
        {
            return new Version(version.major, version.minor, version.release);
        }

        private void SilentlyClose()
        {
            try
            {
                client.Disconnect();
            }
            catch (Exception e)
            {
                log.Error("Error closing connection to target. Error swallowed", e);
            }
        }
    }
}
