/*
 * Runs as a Windows service that hosts the device's WCF service on one local base address,
 * offering a REST-style API, a duplex HTTP endpoint and metadata. The constructor reads start
 * arguments to choose the event log source and log. OnStart toggles a pressure marker file and
 * arms a one-shot timer, whose handler builds and opens the ServiceHost around a single
 * BriteZaDuplexService instance. Progress and failures go to the Windows event log and, for some
 * steps, to log4net. A faulted host is rebuilt from scratch, and OnStop shuts the service instance
 * down before closing the host.
 */
using Suite.Device.BriteZa.BriteZaDuplexServiceInterface;
using Suite.Device.BriteZa.BriteZaDuplexServiceInterface.V1;
using System;
using System.Configuration.Install;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Web;
using System.ServiceProcess;
using System.Reflection;
using Suite.Device.BriteZa.BriteZaDuplexServiceLibrary;
using System.Timers;
using log4net;
using System.IO;

namespace Suite.Device.BriteZa.WindowsService {
    public class BriteZaWindowsService : ServiceBase {

        /// <summary>
        /// Null until the timer first builds the host, and null again after OnStop; OnStart and
        /// OnStop check it before closing.
        /// </summary>
        public ServiceHost serviceHost = null;
        private EventLog eventLog1;
        private bool showPressure;
        private Timer startCommunicationTimer;
        /// <summary>
        /// Replaced by a fresh instance each time SetupServiceHost runs, including after a fault,
        /// so state held in the old instance does not carry over.
        /// </summary>
        private BriteZaDuplexService svc;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Only whether this file exists matters: DisplayPressure creates it empty and HidePressure
        /// deletes it.
        /// </summary>
        private string pressureFile = "svc.ui.unipressure";
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public BriteZaWindowsService(string[] args) {
            InitializeComponent();
            Log.Info($"BriteZaWindowsService");
            SetupEventLog(args);
        }

        /// <summary>
        /// Arguments are positional: the first names the event source and the second the log. For
        /// example, args {"MySource", "MyLog"} write entries to source MySource in log MyLog, while
        /// no arguments keep the defaults below.
        /// </summary>
        private void SetupEventLog(string[] args) {
            string eventLogSource = "Cyveto BriteZa Service";
            string eventLogName = "Application";
            if (args.Count() > 0) {
                eventLogSource = args[0];
            }

            if (args.Count() > 1) {
                eventLogName = args[1];
            }

            // Matched case-insensitively anywhere in the list, so this word in the first or second
            // slot is also taken as the source or log name.
            if (args.Any(s => s.ToLower() == "showpressure")) {
                showPressure = true;
            }

            this.eventLog1 = new EventLog();
            // Creating a missing source needs administrative rights; an existing source is reused
            // as it is.
            if (!EventLog.SourceExists(eventLogSource)) {
                EventLog.CreateEventSource(eventLogSource, eventLogName);
            }

            eventLog1.Source = eventLogSource;
            eventLog1.Log = eventLogName;
        }

        #region default the Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "BriteZaWindowsService";
        }
        #endregion

        protected override void OnStart(string[] args) {
            Log.Info($"BriteZaWindowsService OnStart");
            eventLog1.WriteEntry("In OnStart");

            // These start parameters are separate from the constructor's args and only create or
            // delete the marker file.
            if (args.Any(s => s.ToLower() == "showpressure")) {
                DisplayPressure();
            }
            if (args.Any(s => s.ToLower() == "hidepressure")) {
                HidePressure();
            }

            if (serviceHost != null) {
                serviceHost.Close();
            }

            // AutoReset is false, so host setup runs once, about one second after OnStart, on a
            // timer thread rather than inside the start call.
            startCommunicationTimer = new Timer(1 * 1000);
            startCommunicationTimer.Elapsed += StartCommunicationTimer_Elapsed;
            startCommunicationTimer.AutoReset = false;
            startCommunicationTimer.Start();
        }

        private void DisplayPressure() {
            // File.Create throws if the folder under the common application data directory does
            // not exist. Close releases the handle, so the file is not left open.
            string pressureFilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Cyveto\\SensorTrace Suite\\\\" + pressureFile;
            if (!File.Exists(pressureFilePath)) {
                File.Create(pressureFilePath).Close();
            }
        }
        private void HidePressure() {
            string pressureFilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Cyveto\\SensorTrace Suite\\\\" + pressureFile;
            if (File.Exists(pressureFilePath)) {
                File.Delete(pressureFilePath);
            }
        }

        private void SetupServiceHost() {
            Uri baseAddress = new Uri("http://localhost:9001/BriteZaService/");

            this.eventLog1.WriteEntry("Initializing servicecontroller");
            svc = new BriteZaDuplexService();
            this.eventLog1.WriteEntry("Servicecontroller initialized ");

            this.eventLog1.WriteEntry("Initializing servicehost");
            // Passing an instance rather than a type makes the host serve this one object for
            // every call, which OnStop relies on when it reads SingletonInstance.
            serviceHost = new ServiceHost(svc, baseAddress);
            this.eventLog1.WriteEntry("Servicehost Initialized");
            try {
                // Setup metadata

                ServiceMetadataBehavior smd = new ServiceMetadataBehavior();
                // Enable Client endpoint generation for .svcutil support
                smd.MetadataExporter.PolicyVersion = PolicyVersion.Policy15;
                smd.HttpGetEnabled = true;
                serviceHost.Description.Behaviors.Add(smd);

                this.eventLog1.WriteEntry($"Metadata behaviors endpoint added");

                // Attached before Open, so a fault after opening triggers the rebuild in
                // ServiceHost_Faulted.
                serviceHost.Faulted += ServiceHost_Faulted;
                serviceHost.UnknownMessageReceived += ServiceHost_UnknownMessageReceived;

                serviceHost.AddServiceEndpoint(ServiceMetadataBehavior.MexContractName,
                    MetadataExchangeBindings.CreateMexHttpBinding(), "mex");

                SetupApiV1CommunicationService("api/v1");
                SetupInternalCommunicationService("BriteZaDuplexService");

                this.eventLog1.WriteEntry($"Opening servicehost");
                // All endpoints and behaviors must be added before this point, because the host
                // description cannot change once it is open.
                serviceHost.Open();
                this.eventLog1.WriteEntry("ServiceHost opened");
            } catch (Exception ex) {
                // Failures here are only logged and nothing retries, so the service keeps running
                // without an open host.
                this.eventLog1.WriteEntry($"An exception occured in SetupServiceHost: {ex.Message}");
                if (ex.InnerException != null) {
                    this.eventLog1.WriteEntry($"Inner exception: {ex.InnerException.Message}\n{ex.InnerException.StackTrace}");
                }
            }
        }

        private void ServiceHost_UnknownMessageReceived(object sender, UnknownMessageReceivedEventArgs e) {
            this.eventLog1.WriteEntry($"ServiceHost_UnknownMessageReceived: {e.ToString()}");

            Log.Error($"ServiceHost_UnknownMessageReceived: {e.ToString()}");
        }

        private void StartCommunicationTimer_Elapsed(object sender, ElapsedEventArgs e) {
            SetupServiceHost();
        }

        protected override void OnStop() {
            this.eventLog1.WriteEntry("In OnStop");

            Log.Info($"BriteZaWindowsService onStop");

            // Close the ServiceHost.
            if (serviceHost != null) {
                (serviceHost.SingletonInstance as BriteZaDuplexService).Shutdown();
                // Runs after the instance's Shutdown call above. Clearing the field then keeps
                // OnStart and a repeated OnStop from touching the closed host.
                serviceHost.Close();
                serviceHost = null;
            }
        }

        private void SetupApiV1CommunicationService(string endpoint) {
            Log.Info($"BriteZaWindowsService SetupBasicService");
            this.eventLog1.WriteEntry($"Setting up API Communication service");
            try {
                this.eventLog1.WriteEntry("Adding binding");
                // Plain HTTP with no security. Every timeout is ten minutes, and one message may
                // be up to Int32.MaxValue bytes.
                var binding = new WebHttpBinding(WebHttpSecurityMode.None) {
                    CrossDomainScriptAccessEnabled = false,
                    CloseTimeout = TimeSpan.Parse("00:10:00"),
                    OpenTimeout = TimeSpan.Parse("00:10:00"),
                    ReceiveTimeout = TimeSpan.Parse("00:10:00"),
                    SendTimeout = TimeSpan.Parse("00:10:00"),
                    MaxBufferPoolSize = Int32.MaxValue,
                    MaxReceivedMessageSize = Int32.MaxValue
                };

                // These quotas cap parsing: nesting depth 32, arrays of 16384 items and 4096 bytes
                // per read, while string content length is unbounded.
                binding.ReaderQuotas.MaxDepth = 32;
                binding.ReaderQuotas.MaxStringContentLength = Int32.MaxValue;
                binding.ReaderQuotas.MaxArrayLength = 16384;
                binding.ReaderQuotas.MaxBytesPerRead = 4096;
                binding.ReaderQuotas.MaxNameTableCharCount = 16384;

                this.eventLog1.WriteEntry("Binding set up");

                // WebHttpBehavior makes the endpoint REST-style, mapping HTTP requests to
                // IBriteZaHttpApiServiceV1 operations.
                serviceHost.AddServiceEndpoint(typeof(IBriteZaHttpApiServiceV1), binding, endpoint)
                    .EndpointBehaviors.Add(new WebHttpBehavior());
            } catch (CommunicationException ex) {
                this.eventLog1.WriteEntry($"An exception occurred: {ex.Message}");
                Console.WriteLine("An exception occurred: {0}", ex.Message);
                Log.Error($"BriteZaWindowsService CommunicationException: { ex.ToString()}");
                // Abort leaves the host closed, so the later Open in SetupServiceHost throws and
                // is logged by its catch.
                serviceHost.Abort();
            }

            catch (Exception ex) {
                this.eventLog1.WriteEntry($"An exception occured: {ex.Message}");
                if (ex.InnerException != null) {
                    this.eventLog1.WriteEntry($"Inner exception: {ex.InnerException.Message}\n{ex.InnerException.StackTrace}");
                }
            }
        }

        private void SetupInternalCommunicationService(string endpoint) {
            Log.Info($"BriteZaWindowsService SetupCommunicationService");
            this.eventLog1.WriteEntry($"Setting up internal communication service");
            try {
                // WSDualHttpBinding carries IBriteZaDuplexService callbacks over HTTP, so each
                // client must expose an address the service can call back on.
                serviceHost.AddServiceEndpoint(typeof(IBriteZaDuplexService), new WSDualHttpBinding(WSDualHttpSecurityMode.None), endpoint);
            } catch (CommunicationException ex) {
                this.eventLog1.WriteEntry($"An exception occurred: {{0}}{ex.Message}");
                Console.WriteLine("An exception occurred: {0}", ex.Message);
                Log.Error($"BriteZaWindowsService CommunicationException: { ex.ToString()}");
                serviceHost.Abort();
            }
        }

        /// <summary>
        /// Rebuilds the whole host, with a new service instance, through the same path as the first
        /// start.
        /// </summary>
        private void ServiceHost_Faulted(object sender, EventArgs e) {
            this.eventLog1.WriteEntry(e.ToString(), EventLogEntryType.Error);

            Log.Error($"BriteZaWindowsService Faulted: { e.ToString()}");

            if (serviceHost != null) {
                serviceHost.Close();
            }

            //Restart communication
            SetupServiceHost();
        }
    }
}
