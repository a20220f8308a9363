/*
 * Keeps the open project and its link to a target device, and carries out the operations on both.
 * Projects are read from and written to named XML sections and held in a nested object that is
 * both this class's own state and the project model that views see. A background connect task's
 * completion callback merges the target's tool set and configuration schema into the project.
 * Later connection events are re-posted to the dispatcher with a session id, so events from a
 * closed connection are dropped. Runs and deployments carry a serialized copy of the project,
 * which following uses to rebuild that project and highlight the step the target reports.
 */
namespace SequenceTool.Models
{
    using MivetixClientEnv;
    using MivetixClientEnv.LPI;
    using MivetixNET;
    using MivetixNET.Timing;
    using log4net;
    using Microsoft.Win32;
    using SequenceTool.Models.Persistence;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Security.Cryptography;
    using System.Text;
    using System.Windows;
    using System.Windows.Threading;
    using TelvaLio.Foundation;
    using Version = System.Version;


    /// <summary>
    /// Project operations check IsProjectOpen and throw InvalidOperationException when no project
    /// is open. Target operations check for the Connected state in the same way. When the
    /// connection library reports a ConnectionException, the method logs it and throws a new
    /// ConnectionException with a short message. The inner exception is not chained, so its details
    /// are only in the log.
    /// </summary>
    internal class MainModel : IMainModel
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Stamped into every saved project as AppVersion. IsSupportedAppVersion compares it with
        /// the AppVersion of each file being loaded or imported.
        /// </summary>
        private static readonly Version APPLICATION_VERSION = Assembly.GetExecutingAssembly().GetName().Version;

        // Bookkeeping data keys for deployed sequences
        private static readonly int DEPLOYEDSEQUENCE_ASSOCIATEDDATAKEY_PROJECT = 1;

        /// <summary>
        /// Only exposed through DefaultProjectFileExtension. Load and Save take any path as given
        /// and neither add nor check an extension.
        /// </summary>
        private static readonly string DEFAULT_PROJECTFILE_EXTENSION = ".xstp";

        /// <summary>
        /// Passed to every nested model built from stored project text, and into each project's
        /// data so that CoreTool can be answered. NotifyToolSetChanged pushes the current tool set
        /// into it, and Check and CreateTimingModel parse and time scripts through it.
        /// </summary>
        private readonly IScriptInterpreterModel scriptModel;
        /// <summary>
        /// Receives the script model in the constructor. OnConnected gives it a connection session,
        /// and Disconnect deactivates it and ends that session. Nested models share the same
        /// instance.
        /// </summary>
        private readonly IInternalMonitoredExpressionsModel monitoredExpressionsModel;

        /// <summary>
        /// The three binders map between the identifier strings stored in project files and enum
        /// values in both directions. GetEnumValue is used on load and GetIdentifier on save. The
        /// static constructor fills them once for the whole process.
        /// </summary>
        private static readonly EnumBinder<ToolMethodType> methodTypeBinder;
        private static readonly EnumBinder<SettingType> settingTypeBinder;
        private static readonly EnumBinder<MivetixNET.ValueType> valueTypeBinder;

        /// <summary>
        /// Only Idle, Connecting and Connected are assigned here. Connect moves Idle to Connecting.
        /// OnConnected moves Connecting to Connected, or back to Idle on failure, cancellation or
        /// rejection. Disconnect returns to Idle.
        /// </summary>
        private ConnectionState connectionState;
        /// <summary>
        /// Refreshed from the target in OnConnected and on every sequencer state event of the
        /// current session. EvaluateExpression and expression monitoring both test it for Running
        /// or Completed.
        /// </summary>
        private SequencerState targetSequencerState;
        /// <summary>
        /// Set when the target accepts a pause request. It is cleared by CancelTargetPauseRequest
        /// or by the next sequencer state event.
        /// </summary>
        private bool isPauseRequestIssued;

        /// <summary>
        /// FollowTarget requires Editing. BeginMonitoring switches to Following, and
        /// RestoreEditingState switches back. EditingStateChanged is raised on each switch.
        /// </summary>
        private EditingState editingState;
        /// <summary>
        /// The model being followed: this instance when the local script matches the temporary run,
        /// otherwise a read-only nested model rebuilt from project text stored on the target.
        /// BeginMonitoring assigns it, and leaving Following does not reset it.
        /// </summary>
        private IMainModel followedModel;
        /// <summary>
        /// Together with followedCurrentStatement, this marks the statement highlighted for the
        /// current step. The two are set and cleared together, so both are null or both are
        /// non-null.
        /// </summary>
        private SequenceModel followedCurrentSequence;
        private SequenceTool.Statements.StatementNode followedCurrentStatement;
        /// <summary>
        /// Its runId is what ProcessMonitoringStepUpdate passes to the target to ask for the
        /// current step id.
        /// </summary>
        private MonitorSession monitorSession;

        /// <summary>
        /// Taken from the connect task result in OnConnected. It is set to null on Disconnect and
        /// when the target's tool set is rejected.
        /// </summary>
        private MivetixClientEnv.SystemInfo.IBasicSystemInfo targetSystemInfo;

        /// <summary>
        /// Lock object that guards connectionSessionId. The connection's threads read the id while
        /// the dispatcher thread changes it.
        /// </summary>
        private object connectionMonitor;
        /// <summary>
        /// Compared against the id captured when a connection event was raised. Example: the first
        /// completed connection gets 0 and the next gets 1, with -1 in between after Disconnect, so
        /// an event captured as 0 fails the comparison once the second connection is live.
        /// </summary>
        private int connectionSessionId;
        /// <summary>
        /// Source of session ids. OnConnected takes its current value and increments it, so each
        /// completed connect attempt gets a larger number than the one before.
        /// </summary>
        private int nextConnectionSessionId;

        /// <summary>
        /// Held only while Connecting, so that Disconnect can cancel the attempt. OnConnected sets
        /// it back to null when the attempt finishes.
        /// </summary>
        private ITask connectTask;

        /// <summary>
        /// Returned by Errors when no project is open, so callers get an empty sequence instead of
        /// null.
        /// </summary>
        private readonly static IEnumerable<IErrorItem> errorsEmpty;

        public event EventHandler StateChanged;

        public event EventHandler EditingStateChanged;

        public event EventHandler ProjectLoaded;

        public event EventHandler ProjectUnloading;

        public event EventHandler ProjectUnloaded;

        public event EventHandler ProjectSaved;

        public event EventHandler ToolSetChanged;

        public event EventHandler ErrorListChanged;

        public event SequenceOpenRequestedHandler SequenceOpenRequested;

        /// <summary>
        /// A handler sets Accept on the event args. The raiser reads Accept back after the
        /// invocation returns, so with several subscribers the last value written decides.
        /// </summary>
        public event ToolSetDiffHandler ToolSetDiff;

        /// <summary>
        /// Raised on the dispatcher thread, and only for entries from the connection that is
        /// currently live.
        /// </summary>
        public event LogEntryHandler LogEntriesReceived;

        /// <summary>
        /// Raised after a pause request or its cancellation is confirmed, and after each sequencer
        /// state event of the current session.
        /// </summary>
        public event EventHandler TargetSequencerStateChanged;

        /// <summary>
        /// Raised on the dispatcher for each step update while following, carrying the matched
        /// sequence and statement. Both are null when no statement has the reported step id.
        /// </summary>
        public event FollowStepUpdatedHandler FollowStepUpdated;

        /// <summary>
        /// The open project. Null means no project is open, and every IsProjectOpen check reads
        /// this field. DoDeserializeProject and NewProject assign it, and CloseProject clears it.
        /// </summary>
        private InternalProjectData data;

        /// <summary>
        /// Assigned in OnConnected when a connection is accepted. The cancelled-connect branch sets
        /// it to null.
        /// </summary>
        private ConnectionData connectionData;

        /// <summary>
        /// The bound strings are the exact text stored in project files. Changing one makes files
        /// that hold the old text fail to load with DataException, because the loaders turn any
        /// GetEnumValue failure into that exception.
        /// </summary>
        static MainModel()
        {
            errorsEmpty = new List<IErrorItem>();

            methodTypeBinder = new EnumBinder<ToolMethodType>();
            methodTypeBinder.Bind("Getter", ToolMethodType.Getter);
            methodTypeBinder.Bind("GetterAndSetter", ToolMethodType.GetterAndSetter);
            methodTypeBinder.Bind("Setter", ToolMethodType.Setter);

            settingTypeBinder = new EnumBinder<SettingType>();
            settingTypeBinder.Bind("Enum", SettingType.Enum);
            settingTypeBinder.Bind("String", SettingType.String);
            settingTypeBinder.Bind("FileLeaf", SettingType.FileLeaf);
            settingTypeBinder.Bind("Integer", SettingType.Integer);

            valueTypeBinder = new EnumBinder<MivetixNET.ValueType>();
            valueTypeBinder.Bind("Void", MivetixNET.ValueType.Void);
            valueTypeBinder.Bind("Boolean", MivetixNET.ValueType.Boolean);
            valueTypeBinder.Bind("Number", MivetixNET.ValueType.Number);
            valueTypeBinder.Bind("String", MivetixNET.ValueType.String);
        }

        /// <summary>
        /// The new model is Idle with no project. Load, Load(Stream) or NewProject has to run
        /// before any project or connection operation. The monitored expressions model receives the
        /// script model before either is stored here.
        /// </summary>
        public MainModel(IScriptInterpreterModel scriptModel, IInternalMonitoredExpressionsModel monitoredExpressionsModel)
        {
            // NOTE: resolve scriptModel build in a dependency injecting main module
            monitoredExpressionsModel.SetScriptModel(scriptModel);

            connectionState = ConnectionState.Idle;
            targetSequencerState = SequencerState.Running;
            this.connectionMonitor = new object();

            this.scriptModel = scriptModel;
            this.monitoredExpressionsModel = monitoredExpressionsModel;
        }

        /// <summary>
        /// A blank or whitespace-only address is invalid. A project file with one keeps the default
        /// address instead.
        /// </summary>
        public static bool IsValidTargetAddress(string targetAddress)
        {
            // Example: a string of spaces trims to length 0 and is rejected, while " x " trims to
            // "x" and is accepted.
            return targetAddress.Trim().Length != 0;
        }

        /// <summary>
        /// Example with a running version of 2.5: a 2.4 file passes because the major matches and
        /// it is older. A 2.6 file fails because it is newer, and 3.0 fails the major check. The
        /// legacy test only changes the result for a 2.3.x file that is newer than the running
        /// application.
        /// </summary>
        public static bool IsSupportedAppVersion(Version appVersion)
        {
            // Backwards compatibility versions are specified here in a .dump file format independent way.
            // It doesn't seem wise to expect that each version of this executable can decode any older
            // data version, so this method determines whether tolerance should be permitted, and when.
            return APPLICATION_VERSION.Major == appVersion.Major 
                && (APPLICATION_VERSION.CompareTo(appVersion) >= 0 || MainModel.IsLegacyAppVersion(appVersion));
        }

        public IMonitoredExpressionsModel MonitoredExpressionModel
        {
            get { return this.monitoredExpressionsModel; }
        }

        public SequencerState TargetSequencerState
        {
            get
            {
                // Only meaningful while connected; targetSequencerState is reset to Running on
                // disconnect.
                if (this.ConnectionState != ConnectionState.Connected)
                    throw new InvalidOperationException("Not connected");

                // Connected implies an open project, because Connect requires one and CloseProject
                // disconnects before dropping the data.
                System.Diagnostics.Trace.Assert(data != null);

                return this.targetSequencerState;
            }
        }

        public bool IsPauseRequestIssued
        {
            get { return this.isPauseRequestIssued; }
        }

        public MivetixClientEnv.SystemInfo.IBasicSystemInfo TargetSystemInfo
        {
            get { return this.targetSystemInfo; }
        }

        public string DefaultProjectFileExtension
        {
            get { return DEFAULT_PROJECTFILE_EXTENSION; }
        }

        /// <summary>
        /// Used by OnConnected, which catches the failure and falls back to Running, and by the
        /// state-change handler, which logs the failure. The original exception goes only to the
        /// log.
        /// </summary>
        private static SequencerState GetTargetSequencerState(MivetixClientEnv.LPI.V3_0.IConnection connection)
        {
            System.Diagnostics.Trace.Assert(connection.CurrentState == State.Connected);

            try
            {
                return connection.GetSequencerState();
            }
            catch (MivetixClientEnv.ConnectionException ex)
            {
                log.Error("Unable to get target sequencer state", ex);

                throw new ConnectionException("Failed to get target sequencer state");
            }
        }

        /// <summary>
        /// Returns the 16-byte MD5 digest of the input. FollowTarget compares it byte by byte with
        /// the fingerprint reported by the monitor session.
        /// </summary>
        private static byte[] CalculateMD5Hash(string input)
        {
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);

            return md5.ComputeHash(inputBytes);
        }

        /// <summary>
        /// Each step uses CreateSubKey, so missing keys are created. Values end up under a
        /// per-version subkey (major.minor.build), which means recent files are not shared between
        /// builds.
        /// </summary>
        private RegistryKey OpenAppRegistrySubKey()
        {
            // Path segments are separated by '/' and created one at a time under the current
            // user's hive. This lets a failure report how deep the path got.
            string baseKeyPath = @"Software/Cyveto SensorTrace Suite/ProgrammingTool";

            string[] parts = baseKeyPath.Split('/');
            RegistryKey key = Registry.CurrentUser;

            for (int i = 0; i < parts.Length; ++i)
            {
                key = key.CreateSubKey(parts[i]);
                if (key == null)
                {
                    // Example: if the second segment cannot be created, keyPath joins the first
                    // two segments with '/'.
                    string keyPath = string.Join("/", parts.Take(i + 1));

                    throw new Exception("Unable to create or open registry key " + keyPath);
                }
            }

            // Only the first three version parts are used, so builds differing only in the
            // revision number share settings.
            string appVersionS = Assembly.GetExecutingAssembly().GetName().Version.ToString(3);

            key = key.CreateSubKey(appVersionS);
            if (key == null)
            {
                string keyPath = string.Join("/", new string[] { baseKeyPath });

                throw new Exception("Unable to create registry subkey of " + keyPath);
            }

            return key;
        }

        /// <summary>
        /// Returns an empty list when the registry value is missing or is not a string. An empty
        /// stored string splits into a single empty entry.
        /// </summary>
        private IEnumerable<string> ReadRecentProjectPaths()
        {
            IList<string> recentProjectPaths = new List<string>();

            RegistryKey key = this.OpenAppRegistrySubKey();

            string recentFiles = key.GetValue("RecentFiles") as string;
            if (recentFiles != null)
            {
                // Stored as one registry string, one path per line. The open project's path is
                // left out, so it is not offered as a recent file.
                recentProjectPaths = recentFiles.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
                if (this.IsProjectOpen)
                    recentProjectPaths = new List<string>(recentProjectPaths.Except(new string[] { this.data.Path }));
            }

            return recentProjectPaths;
        }

        private void MarkPathAsRecent(string path)
        {
            // The existing list already leaves out the open project's path. When path is the open
            // project's own path, as after Load or Save, that path is added back at the top below.
            IEnumerable<string> existingPaths = this.ReadRecentProjectPaths();

            IList<string> paths;
            if (existingPaths != null)
            {
                // Keeps at most 10 paths, newest first, with no duplicates. Re-opening a listed
                // file moves it to the top. Example: given [a, b, c], marking b gives [b, a, c].
                paths = new List<string>(existingPaths.Except(new string[] { path }).Take(9));
                paths.Insert(0, path);
            }
            else
            {
                paths = new List<string>(new[] { path });
            }

            // Joined with the platform newline, the same separator that ReadRecentProjectPaths
            // splits on.
            string content = string.Join(Environment.NewLine, paths);

            RegistryKey key = this.OpenAppRegistrySubKey();

            key.SetValue("RecentFiles", content);
        }

        /// <summary>
        /// Reads the registry on every access. Nothing is cached, so each enumeration reflects the
        /// latest stored list.
        /// </summary>
        public IEnumerable<string> RecentProjectPaths
        {
            get { return this.ReadRecentProjectPaths(); }
        }

        /// <summary>
        /// The comparison depends on order: tools, methods and arguments must match position by
        /// position. Description and return type are not compared. A reordered but otherwise
        /// identical tool set counts as different.
        /// </summary>
        private bool ToolSetsEqual(IEnumerable<IToolRecord> currentToolSet, IEnumerable<IToolRecord> newToolSet)
        {
            // Counting first guarantees that the lockstep walk below never runs past the end of
            // newToolSet, which is what the MoveNext assert relies on.
            if (currentToolSet.Count() != newToolSet.Count())
                return false;

            using (IEnumerator<IToolRecord> enumerator1 = newToolSet.GetEnumerator())
            {
                foreach (IToolRecord currentTool in currentToolSet)
                {
                    System.Diagnostics.Trace.Assert(enumerator1.MoveNext());

                    IToolRecord newTool = enumerator1.Current;

                    if (!currentTool.Name.Equals(newTool.Name))
                        return false;

                    if (currentTool.Methods.Length != newTool.Methods.Length)
                        return false;

                    for (int methodIndex = 0; methodIndex < currentTool.Methods.Length; ++methodIndex)
                    {
                        IMethodRecord currentMethod = currentTool.Methods[methodIndex];
                        IMethodRecord newMethod = newTool.Methods[methodIndex];

                        if (!currentMethod.Name.Equals(newMethod.Name))
                            return false;

                        if (currentMethod.Arguments.Length != newMethod.Arguments.Length)
                            return false;

                        for (int argIndex = 0; argIndex < newMethod.Arguments.Length; ++argIndex)
                        {
                            // Arguments are compared with their own Equals, so the argument type
                            // decides which fields count toward equality.
                            if (!newMethod.Arguments[argIndex].Equals(currentMethod.Arguments[argIndex]))
                                return false;
                        }

                        // A change only in a method's duration expression is enough to make the
                        // two sets differ.
                        if (!currentMethod.DurationExpression.Equals(newMethod.DurationExpression))
                            return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Parses the whole stream into one section tree. The root has to be named Project,
        /// otherwise DataException is thrown before anything else is read.
        /// </summary>
        private Persistence.ISection LoadProjectSections(Stream inStream)
        {
            Persistence.ISectionReader reader = new XmlSectionReader();

            Persistence.ISection section = reader.Read(inStream);
            if (!section.Name.Equals("Project"))
                throw new DataException("Missing project section");

            return section;
        }

        private static bool IsLegacyAppVersion(Version appVersion)
        {
            // Any 2.3.x file is legacy. These are accepted by IsSupportedAppVersion as long as the
            // major version matches.
            return appVersion.Major == 2 && appVersion.Minor == 3;
        }

        /// <summary>
        /// Example: "2.3.1" parses. "2" and "abc" fail, because Version.Parse needs at least a
        /// major and a minor part. The failure is reported as DataException carrying the text.
        /// </summary>
        private Version LoadAppVersion(string appVersionS)
        {
            try
            {
                return Version.Parse(appVersionS);
            }
            catch (Exception)
            {
                throw new DataException("Invalid app version: " + appVersionS);
            }
        }

        /// <summary>
        /// Reads tools, their methods and each method's arguments in file order and keeps that
        /// order, because ToolSetsEqual compares by position. Any malformed field aborts the whole
        /// load with DataException, so no partial tool set is returned. appVersion only decides how
        /// argument default values are read.
        /// </summary>
        private IList<IToolRecord> LoadToolSet(Version appVersion, Persistence.ISection parentSection)
        {
            // A null result from FindSections is treated as no entries, both here and in the null
            // checks further down.
            IList<Persistence.ISection> toolSections = parentSection.FindSections("Tool");
            if (toolSections == null)
                return new List<IToolRecord>();

            IList<IToolRecord> toolRecords = new List<IToolRecord>(toolSections.Count);

            foreach (Persistence.ISection toolSection in toolSections)
            {
                string toolName = Persistence.Utils.GetSingleDataSection(toolSection, "Name").Value;

                IList<Persistence.ISection> methodSections = Persistence.Utils.GetSingleDataSection(toolSection, "Methods").FindSections("Method");
                // A tool whose Methods section holds no Method entries is not added at all, so it
                // disappears from the loaded tool set.
                if (methodSections != null)
                {
                    // Sized from the section count and filled through methodIndex, so the array
                    // keeps the file's method order.
                    IMethodRecord[] methods = new IMethodRecord[methodSections.Count];
                    int methodIndex = 0;
                    foreach (Persistence.ISection methodSection in methodSections)
                    {
                        string methodName = Persistence.Utils.GetSingleDataSection(methodSection, "Name").Value;

                        string description = Persistence.Utils.GetSingleDataSection(methodSection, "Description").Value;

                        string toolSetS = Persistence.Utils.GetSingleDataSection(methodSection, "ToolSet").Value;

                        int toolSet;
                        // The tool set must parse as an integer of 0 or more. Any other value
                        // makes the whole file unreadable.
                        if (!int.TryParse(toolSetS, out toolSet) || toolSet < 0)
                            throw new DataException("Invalid toolset: " + toolSetS);

                        string methodTypeS = Persistence.Utils.GetSingleDataSection(methodSection, "Type").Value;

                        ToolMethodType methodType;
                        try
                        {
                            // The binder's own exception is replaced by DataException naming the
                            // offending text. The original exception is dropped.
                            methodType = methodTypeBinder.GetEnumValue(methodTypeS);
                        }
                        catch (Exception)
                        {
                            throw new DataException("Invalid method type: " + methodTypeS);
                        }

                        string methodReturnTypeS = Persistence.Utils.GetSingleDataSection(methodSection, "ReturnType").Value;

                        MivetixNET.ValueType methodReturnType;
                        try
                        {
                            methodReturnType = valueTypeBinder.GetEnumValue(methodReturnTypeS);
                        }
                        catch (Exception)
                        {
                            throw new DataException("Invalid method return type: " + methodReturnTypeS);
                        }

                        IList<Persistence.ISection> sectionArguments = Persistence.Utils.GetSingleDataSection(methodSection, "Arguments").FindSections("Argument");

                        IToolMethodArgument[] arguments;
                        if (sectionArguments != null)
                        {
                            arguments = new IToolMethodArgument[sectionArguments.Count];
                            int argumentIndex = 0;

                            foreach (Persistence.ISection sectionArgument in sectionArguments)
                            {
                                string argTypeS = Persistence.Utils.GetSingleDataSection(sectionArgument, "Type").Value;
                                MivetixNET.ValueType argType;
                                try
                                {
                                    argType = valueTypeBinder.GetEnumValue(argTypeS);
                                }
                                catch (Exception)
                                {
                                    throw new DataException("Invalid method argument type: " + argTypeS);
                                }

                                // Void is only valid as a return type, so an argument of that type
                                // rejects the file.
                                if (argType == MivetixNET.ValueType.Void)
                                    throw new DataException("Type not valid for an argument: " + argTypeS);

                                string argName = Persistence.Utils.GetSingleDataSection(sectionArgument, "Name").Value;

                                string argDescription = Persistence.Utils.GetSingleDataSection(sectionArgument, "Description").Value;

                                Value defaultValue;
                                // Argument default values are stored only from format 2.3 on.
                                // Older files get the type's default, so saving such a project
                                // writes defaults it did not contain.
                                if (appVersion.CompareTo(new Version(2, 3)) >= 0)
                                {
                                    string defaultValueS = Persistence.Utils.GetSingleDataSection(sectionArgument, "DefaultValue").Value;

                                    // Item1 reports whether the text parsed for argType, and Item2
                                    // holds the parsed value.
                                    Tuple<bool, Value> parsed = TypeSystem.ValueFromString(defaultValueS, argType);
                                    if (!parsed.Item1)
                                        throw new DataException("Invalid argument default value: " + defaultValueS);

                                    defaultValue = parsed.Item2;
                                }
                                else
                                {
                                    // Unsupported in v2.2, so revert to type default
                                    defaultValue = TypeSystem.DefaultValueOf(argType);
                                }

                                arguments[argumentIndex++] = new ToolMethodArgument(argType, argName, defaultValue, argDescription);
                            }
                        }
                        else
                        {
                            // A method without Argument entries gets an empty array rather than
                            // null, so callers can read Arguments.Length and iterate without a
                            // check.
                            arguments = new IToolMethodArgument[0];
                        }

                        string durationExpression = Persistence.Utils.GetSingleDataSection(methodSection, "DurationExpression").Value;

                        methods[methodIndex++] = new MethodRecord(methodName, description, toolSet, arguments, durationExpression, methodType, methodReturnType);
                    }

                    toolRecords.Add(new ToolRecord(toolName, methods));
                }
            }

            return toolRecords;
        }

        /// <summary>
        /// Builds typed settings grouped by Group sections. The setting type selects the
        /// constructor, and only Enum and Integer receive the Domain string. An ArgumentException
        /// from a constructor becomes DataException naming the setting, so malformed defaults or
        /// domains reject the file.
        /// </summary>
        private IConfigSchema LoadConfigurationSchema(Persistence.ISection parentSection)
        {
            IList<Persistence.ISection> groupSections = parentSection.FindSections("Group");
            IList<IConfigSettingGroup> groups = null;
            if (groupSections != null)
            {
                groups = new List<IConfigSettingGroup>(groupSections.Count);
                foreach (Persistence.ISection groupSection in groupSections)
                {
                    string groupName = Persistence.Utils.GetSingleDataSection(groupSection, "Name").Value;

                    IList<Persistence.ISection> settingSections = groupSection.FindSections("Setting");
                    // A Group section with no Setting entries is not added, so that group
                    // disappears from the loaded schema.
                    if (settingSections != null)
                    {
                        IList<IConfigSetting> settings = new List<IConfigSetting>(settingSections.Count);
                        foreach (Persistence.ISection settingSection in settingSections)
                        {
                            string settingTypeS = Persistence.Utils.GetSingleDataSection(settingSection, "Type").Value;

                            string settingName = Persistence.Utils.GetSingleDataSection(settingSection, "Name").Value;

                            string defaultValue = Persistence.Utils.GetSingleDataSection(settingSection, "DefaultValue").Value;

                            string domain = Persistence.Utils.GetSingleDataSection(settingSection, "Domain").Value;

                            string friendlyName = Persistence.Utils.GetSingleDataSection(settingSection, "FriendlyName").Value;

                            string description = Persistence.Utils.GetSingleDataSection(settingSection, "Description").Value;

                            // WORKAROUND: Deal with turning empty strings in .dump data sections into nulls
                            if (friendlyName == string.Empty)
                                friendlyName = null;
                            if (description == string.Empty)
                                description = null;

                            SettingType settingType;
                            try
                            {
                                settingType = settingTypeBinder.GetEnumValue(settingTypeS);
                            }
                            catch (Exception)
                            {
                                throw new DataException("Invalid setting type: " + settingTypeS);
                            }

                            try
                            {
                                IConfigSetting setting = null;
                                switch (settingType)
                                {
                                    case SettingType.Enum:
                                        setting = new ConfigEnumSetting(settingName, defaultValue, domain, friendlyName, description);
                                        break;

                                    case SettingType.String:
                                        setting = new ConfigStringSetting(settingName, defaultValue, friendlyName, description);
                                        break;

                                    case SettingType.FileLeaf:
                                        setting = new ConfigFileLeafSetting(settingName, defaultValue, friendlyName, description);
                                        break;

                                    case SettingType.Integer:
                                        setting = new ConfigIntegerSetting(settingName, defaultValue, domain, friendlyName, description);
                                        break;
                                }

                                // Every value the binder can return has a case above, so this
                                // holds whenever GetEnumValue succeeded.
                                System.Diagnostics.Trace.Assert(setting != null);

                                settings.Add(setting);
                            }
                            catch (ArgumentException)
                            {
                                throw new DataException("Invalid setting found: " + settingName);
                            }
                        }

                        groups.Add(new ConfigSettingGroup(groupName, settings));
                    }
                }
            }

            // If there are no Group sections, the shared empty schema is used rather than an empty
            // new one.
            if (groups == null)
                return ConfigSchema.Empty;

            return new ConfigSchema(groups);
        }

        private IConfig LoadConfiguration(Persistence.ISection parentSection, IConfigSchema schema)
        {
            // Starts from the schema defaults, so settings absent from the file keep their default
            // values. Entries for unknown settings are passed to config.Set unchecked.
            IConfig config = schema.CreateDefaultConfiguration();

            IList<Persistence.ISection> entrySections = parentSection.FindSections("Entry");
            if (entrySections != null)
            {
                foreach (Persistence.ISection entrySection in entrySections)
                {
                    string groupName = Persistence.Utils.GetSingleDataSection(entrySection, "GroupName").Value;

                    string name = Persistence.Utils.GetSingleDataSection(entrySection, "Name").Value;

                    string value = Persistence.Utils.GetSingleDataSection(entrySection, "Value").Value;

                    config.Set(groupName, name, value);
                }

                // Validation runs only when the file has entries. An all-default configuration is
                // accepted even if the schema considers it incomplete.
                if (schema.Validate(config) == ConfigValidity.Invalid)
                {
                    // Hacking this in for now.
                    throw new DataException("Invalid configuration");
                }
            }

            return config;
        }

        /// <summary>
        /// Builds a fresh InternalProjectData from the stream and installs it as this.data. It does
        /// not raise ProjectLoaded, push tools to the script model or check statements; the callers
        /// do that. Name and path stay empty here, and callers set them. Failures before the
        /// assignment to this.data leave the model unchanged.
        /// </summary>
        private void DoDeserializeProject(Stream outStream)
        {
            Persistence.ISection sectionProject = this.LoadProjectSections(outStream);

            InternalProjectData data = new InternalProjectData();
            data.scriptModel = scriptModel;
            data.projectPath = string.Empty;

            string appVersionS = Persistence.Utils.GetSingleDataSection(sectionProject, "AppVersion").Value;
            Version appVersion = LoadAppVersion(appVersionS);

            // A file of another major version, or of a newer version, is refused.
            bool isDataCompatible = MainModel.IsSupportedAppVersion(appVersion);
            if (!isDataCompatible)
                throw new DataVersionException("Unsupported app version: " + appVersion);

            string targetAddress = Persistence.Utils.GetSingleDataSection(sectionProject, "TargetAddress").Value;
            if (MainModel.IsValidTargetAddress(targetAddress))
                data.targetAddress = targetAddress;

            Persistence.ISection sectionSequences = Persistence.Utils.GetSingleDataSection(sectionProject, "Sequences");
            // GetSingleDataSection is used for lookup, so a missing Sequences section surfaces as
            // null here.
            if (sectionSequences == null)
                throw new DataException("Missing sequences section");

            Persistence.ISection sectionToolSet = Persistence.Utils.GetSingleDataSection(sectionProject, "ToolSet");
            // The tool set is stored in data before the sequences below are built from their
            // sections with that same data object.
            data.Tools = LoadToolSet(appVersion, sectionToolSet);

            IList<Persistence.ISection> sequenceSections = sectionSequences.FindSections("Sequence");
            IList<SequenceModel> sequences = new List<SequenceModel>();
            foreach (Persistence.ISection sequenceSection in sequenceSections)
            {
                SequenceModel sequence = new SequenceModel(sequenceSection, data);
                sequences.Add(sequence);
            }

            Persistence.ISection sectionConfigurationSchema = Persistence.Utils.GetSingleDataSection(sectionProject, "ConfigurationSchema");
            // The schema is loaded before the configuration, because LoadConfiguration starts from
            // that schema's defaults and validates against it.
            data.configSchema = LoadConfigurationSchema(sectionConfigurationSchema);

            Persistence.ISection sectionConfiguration = Persistence.Utils.GetSingleDataSection(sectionProject, "Configuration");
            data.config = LoadConfiguration(sectionConfiguration, data.configSchema);

            data.maxTimeConfigKey = Persistence.Utils.GetSingleDataSection(sectionProject, "MaxTimeConfigKey").Value;

            // Assigned before sequences are added. InternalAddSequence registers on this same data
            // object, and IsProjectOpen becomes true at this point.
            this.data = data;

            // NOTE: Load before validation & version checks, so loading can be misinterpreted
            //       as correct for old projects. Saving that to a sensor should be discouraged,
            //       but it's allowed (only blocked in the UI), and it turns out that it generally works.
            foreach (SequenceModel sequence in sequences)
            {
                // Two sequences with the same name make the dictionary's Add throw
                // ArgumentException here.
                data.InternalAddSequence(sequence);
            }
        }

        private void DoSerializeProject(Stream outStream)
        {
            System.Diagnostics.Trace.Assert(this.IsProjectOpen);
            // Serialization requires a configuration that is not Invalid. Save() checks this
            // before writing.
            System.Diagnostics.Trace.Assert(data.configSchema.Validate(data.config) != ConfigValidity.Invalid);

            Persistence.ISection sectionProject = new Persistence.Section("Project");

            // The running application's version is written, not the version the file was loaded
            // with. An older file saved again is therefore stamped as current.
            sectionProject.AddSection("AppVersion", APPLICATION_VERSION.ToString());

            sectionProject.AddSection("TargetAddress", data.targetAddress);

            Persistence.ISection sectionSequences = sectionProject.AddSection("Sequences");
            // Sequences are written in dictionary enumeration order, and the tool set follows
            // them. LoadToolSet reads sections by name, so this order does not affect loading.
            foreach (KeyValuePair<string, SequenceModel> oneSequence in data.SequencesByName)
            {
                Persistence.ISection sectionSequence = sectionSequences.AddSection("Sequence");
                oneSequence.Value.SaveState(sectionSequence);
            }

            // An empty tool set still writes an empty ToolSet section, which LoadToolSet reads
            // back as no tools.
            Persistence.ISection sectionToolSet = sectionProject.AddSection("ToolSet");
            this.SaveToolSet(sectionToolSet);

            Persistence.ISection sectionConfigurationSchema = sectionProject.AddSection("ConfigurationSchema");
            this.SaveConfigurationSchema(sectionConfigurationSchema);

            Persistence.ISection sectionConfiguration = sectionProject.AddSection("Configuration");
            this.SaveConfiguration(sectionConfiguration);

            sectionProject.AddSection("MaxTimeConfigKey", data.maxTimeConfigKey);

            Persistence.ISectionWriter writer = new XmlSectionWriter();
            writer.Write(outStream, sectionProject);
        }

        public bool IsProjectOpen
        {
            get { return this.data != null; }
        }

        /// <summary>
        /// Builds a separate read-only model from stored project text. The StreamWriter is flushed
        /// but not disposed, because disposing it would also close the MemoryStream that
        /// DoDeserializeProject still has to read.
        /// </summary>
        private MainModel DeserializeProjectFromString(string projectData)
        {
            MainModel nestedModel = null;

            using (Stream stream = new MemoryStream())
            {
                StreamWriter writer = new StreamWriter(stream);
                writer.Write(projectData);
                writer.Flush();

                stream.Seek(0, SeekOrigin.Begin);

                // The nested model shares this model's script and monitored-expression models, but
                // it has its own connection state, which stays Idle.
                nestedModel = new MainModel(scriptModel, monitoredExpressionsModel);
                nestedModel.DoDeserializeProject(stream);

                // Deployed copies are read-only and get a placeholder path. IsNew is false for
                // them, because it tests for an empty path.
                nestedModel.data.projectName = "Temporary";
                nestedModel.data.projectPath = "[Deployed]";
                nestedModel.data.projectCreationTimestamp = DateTime.Now;
                nestedModel.data.isReadOnly = true;
            }

            return nestedModel;
        }

        /// <summary>
        /// Serializes into memory, rewinds, and reads the whole text back. DeployToTarget and
        /// InternalRunOnTarget attach this text to the target under the project data key.
        /// </summary>
        private string SerializeProjectToString()
        {
            String projectData = null;

            using (MemoryStream outStream = new MemoryStream())
            {
                this.DoSerializeProject(outStream);
                outStream.Seek(0, SeekOrigin.Begin);

                using (StreamReader reader = new StreamReader(outStream))
                {
                    projectData = reader.ReadToEnd();
                }
            }

            System.Diagnostics.Trace.Assert(projectData != null);

            return projectData;
        }

        /// <summary>
        /// DefaultValue is always written for each argument. The loader requires that field for
        /// files of version 2.3 or later.
        /// </summary>
        private void SaveToolSet(Persistence.ISection parentSection)
        {
            foreach (IToolRecord tool in this.data.Tools)
            {
                Persistence.ISection sectionTool = parentSection.AddSection("Tool");

                sectionTool.AddSection("Name", tool.Name);

                Persistence.ISection sectionMethods = sectionTool.AddSection("Methods");
                foreach (IMethodRecord method in tool.Methods)
                {
                    Persistence.ISection sectionMethod = sectionMethods.AddSection("Method");

                    sectionMethod.AddSection("Name", method.Name);

                    sectionMethod.AddSection("Description", method.Description);

                    sectionMethod.AddSection("ToolSet", method.ToolSet.ToString());

                    Persistence.ISection sectionArguments = sectionMethod.AddSection("Arguments");
                    foreach (IToolMethodArgument arg in method.Arguments)
                    {
                        Persistence.ISection sectionArgument = sectionArguments.AddSection("Argument");
                        sectionArgument.AddSection("Type", valueTypeBinder.GetIdentifier(arg.Type));

                        sectionArgument.AddSection("Name", arg.Name);

                        sectionArgument.AddSection("DefaultValue", TypeSystem.ValueToString(arg.DefaultValue));

                        sectionArgument.AddSection("Description", arg.Description);
                    }

                    sectionMethod.AddSection("DurationExpression", method.DurationExpression);

                    sectionMethod.AddSection("Type", methodTypeBinder.GetIdentifier(method.Type));

                    sectionMethod.AddSection("ReturnType", valueTypeBinder.GetIdentifier(method.ReturnType));
                }
            }
        }

        /// <summary>
        /// A null schema writes an empty ConfigurationSchema section. On load that gives no groups
        /// and therefore ConfigSchema.Empty.
        /// </summary>
        private void SaveConfigurationSchema(Persistence.ISection parentSection)
        {
            if (data.configSchema == null)
                return;

            foreach (IConfigSettingGroup group in data.configSchema.Groups)
            {
                Persistence.ISection sectionGroup = parentSection.AddSection("Group");

                sectionGroup.AddSection("Name", group.Name);

                foreach (IConfigSetting setting in group.Settings)
                {
                    Persistence.ISection sectionSetting = sectionGroup.AddSection("Setting");

                    sectionSetting.AddSection("Type", settingTypeBinder.GetIdentifier(setting.Type));

                    sectionSetting.AddSection("Name", setting.Name);

                    sectionSetting.AddSection("DefaultValue", setting.DefaultValue);

                    sectionSetting.AddSection("Domain", setting.Domain);

                    // Null is written as an empty string; LoadConfigurationSchema maps it back to
                    // null.
                    sectionSetting.AddSection("FriendlyName", setting.FriendlyName ?? string.Empty);

                    sectionSetting.AddSection("Description", setting.Description ?? string.Empty);
                }
            }
        }

        /// <summary>
        /// Writes only the entries held in data.config. Each key is split back into the GroupName
        /// and Name pair that LoadConfiguration hands to config.Set.
        /// </summary>
        private void SaveConfiguration(Persistence.ISection parentSection)
        {
            if (data.configSchema == null)
                return;

            System.Diagnostics.Trace.Assert(data.config != null);

            foreach (KeyValuePair<string, string> oneEntry in data.config.Entries)
            {
                Persistence.ISection sectionEntry = parentSection.AddSection("Entry");

                string confKey = oneEntry.Key;

                // Configuration keys have the form "group.setting" and are split at the first dot.
                // For example, "Sensor.Rate.Max" gives group "Sensor" and setting "Rate.Max".
                int separatorIndex = confKey.IndexOf('.');

                string groupName = confKey.Substring(0, separatorIndex);

                string settingName = confKey.Substring(separatorIndex + 1);

                string value = oneEntry.Value;

                sectionEntry.AddSection("GroupName", groupName);

                sectionEntry.AddSection("Name", settingName);

                sectionEntry.AddSection("Value", value);
            }
        }

        /// <summary>
        /// The order matters. The connection is closed first, then ProjectUnloading fires while the
        /// data is still reachable, then the data is dropped. NotifyToolSetChanged then hands the
        /// script model a null tool set.
        /// </summary>
        public void CloseProject()
        {
            // With no project open, the call does nothing and raises no events.
            if (this.data != null)
            {
                // Disconnect throws for any state other than Connected or Connecting. This relies
                // on those being the only non-Idle states.
                if (this.connectionState != ConnectionState.Idle)
                {
                    this.Disconnect();
                    System.Diagnostics.Trace.Assert(this.connectionState == ConnectionState.Idle);
                }

                if (this.ProjectUnloading != null)
                    ProjectUnloading(this, new EventArgs());

                this.data = null;

                if (this.ProjectUnloaded != null)
                    ProjectUnloaded(this, new EventArgs());

                this.NotifyToolSetChanged();
            }
        }

        /// <summary>
        /// Unlike Load, the new project has no path, so IsNew is true. Save() then throws until
        /// Save(path) gives the project a file.
        /// </summary>
        public void NewProject()
        {
            if (this.IsProjectOpen)
                throw new InvalidOperationException("A project is already loaded");

            // Starts from the constructor defaults: no tools, an empty schema with its default
            // configuration, and the default target address.
            data = new InternalProjectData();

            data.scriptModel = this.scriptModel;

            // A new project always starts with a "Main" sequence. GenerateScript looks it up by
            // that exact name and throws if it is missing.
            data.InternalAddSequence(new SequenceModel(data, "Main"));

            if (this.ProjectLoaded != null)
                ProjectLoaded(this, new EventArgs());

            this.NotifyToolSetChanged();
        }

        /// <summary>
        /// Only the AppVersion and ToolSet sections of the other file are used; its sequences and
        /// configuration are ignored. The file is fully parsed and version-checked before anyone is
        /// asked, so a bad file throws without touching the open project.
        /// </summary>
        public void ImportToolSet(string projectPath)
        {
            if (!this.IsProjectOpen)
                throw new InvalidOperationException("No project is open");

            using (Stream stream = new FileStream(projectPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                Persistence.ISection sectionProject = this.LoadProjectSections(stream);

                string appVersionS = Persistence.Utils.GetSingleDataSection(sectionProject, "AppVersion").Value;
                Version appVersion = LoadAppVersion(appVersionS);

                if (!IsSupportedAppVersion(appVersion))
                    throw new DataVersionException(@"Unsupported app version: " + appVersion);

                Persistence.ISection sectionToolSet = Persistence.Utils.GetSingleDataSection(sectionProject, "ToolSet");
                IList<IToolRecord> loadedToolSet = LoadToolSet(appVersion, sectionToolSet);

                bool accept = true;
                // An empty current tool set is replaced without asking. With no ToolSetDiff
                // subscriber, a differing set is accepted silently.
                if (this.data.Tools.Count() != 0 && !this.ToolSetsEqual(this.data.Tools, loadedToolSet))
                {
                    if (this.ToolSetDiff != null)
                    {
                        ToolSetDiffEventArgs eventArgs = new ToolSetDiffEventArgs();

                        this.ToolSetDiff(this, eventArgs);

                        accept = eventArgs.Accept;
                    }
                }

                if (accept)
                {
                    this.data.Tools = loadedToolSet;

                    this.NotifyToolSetChanged();

                    // Re-checks statements against the new tool set. This runs after
                    // NotifyToolSetChanged has updated the script model.
                    this.data.CheckSequenceStatements();
                }
            }
        }

        /// <summary>
        /// A schema with no groups counts as Valid without calling Validate.
        /// </summary>
        public ConfigValidity ValidateConfiguration()
        {
            if (!this.IsProjectOpen)
                throw new InvalidOperationException("No project is open");

            ConfigValidity validity = ConfigValidity.Valid;
            if (data.ConfigSchema.Groups.Count > 0)
                validity = data.ConfigSchema.Validate(data.config);

            return validity;
        }

        /// <summary>
        /// Writes one line per entry with tab-separated timestamp, severity, context and message.
        /// The WPF clipboard call needs an STA thread.
        /// </summary>
        public void CopyLogEntriesToClipboard(IEnumerable<ILogEntry> entries)
        {
            StringBuilder sb = new StringBuilder();

            foreach (ILogEntry entry in entries)
            {
                string[] strings = { SequenceTool.Utils.Conversion.ToString(entry.Timestamp), entry.Severity.ToString(), entry.Context, entry.Message };

                sb.AppendLine(string.Join("\t", strings));
            }

            System.Windows.Clipboard.SetText(sb.ToString());
        }

        /// <summary>
        /// Projects loaded from a stream are marked read-only and are not added to the recent list.
        /// They also keep the name and path placeholders set below.
        /// </summary>
        public void Load(Stream inStream)
        {
            if (this.IsProjectOpen)
                throw new InvalidOperationException("A project is already loaded");

            this.DoDeserializeProject(inStream);

            this.data.projectName = "Unknown";
            this.data.projectPath = "Deployed";
            this.data.projectCreationTimestamp = DateTime.Now;
            this.data.isReadOnly = true;

            if (this.ProjectLoaded != null)
                ProjectLoaded(this, new EventArgs());

            // Pushes the loaded tools into the script model. Deserializing only stored them in
            // data.
            this.NotifyToolSetChanged();

            this.data.CheckSequenceStatements();
        }

        /// <summary>
        /// If deserialization throws, the path is not marked recent and no event fires, because
        /// those steps come after DoDeserializeProject returns.
        /// </summary>
        public void Load(string projectPath)
        {
            if (this.IsProjectOpen)
                throw new InvalidOperationException("A project is already loaded");

            // FileShare.ReadWrite lets the file be opened while another process still has it open
            // for writing.
            using (Stream stream = new FileStream(projectPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                this.DoDeserializeProject(stream);

                this.data.projectName = System.IO.Path.GetFileNameWithoutExtension(projectPath);
                this.data.projectPath = projectPath;
                // The project's creation timestamp comes from the file system's creation time of
                // the file, not from the project contents.
                this.data.projectCreationTimestamp = System.IO.File.GetCreationTime(projectPath);
            }

            this.MarkPathAsRecent(projectPath);

            if (this.ProjectLoaded != null)
                ProjectLoaded(this, new EventArgs());

            this.NotifyToolSetChanged();

            this.data.CheckSequenceStatements();
        }

        public void Save()
        {
            if (!this.IsProjectOpen)
                throw new InvalidOperationException("No project is open");

            if (data.IsNew)
                throw new InvalidOperationException("Missing filename for new project");

            // NOTE: This is to avoid saving a bad project, since DoSerializeProject() depends
            //       on a valid schema and config. Maybe this limitation could be distributed
            //       throughout to relax it.
            if (data.configSchema.Validate(data.config) == ConfigValidity.Invalid)
                throw new InvalidOperationException("Invalid configuration - unable to save");

            // Save(path) with the current path sets the name and path to the same values again and
            // moves the path to the top of the recent list.
            this.Save(data.projectPath);
        }

        /// <summary>
        /// Saving under a new path makes it the project's path and renames the project after the
        /// file name, so later Save() calls write to the new file.
        /// </summary>
        public void Save(string projectPath)
        {
            if (!this.IsProjectOpen)
                throw new InvalidOperationException("No project is open");

            try
            {
                // FileMode.Create truncates an existing file before writing. If serialization
                // fails partway, the file is left incomplete. Any failure is reported as
                // DataException.
                using (Stream stream = new FileStream(projectPath, FileMode.Create))
                {
                    this.DoSerializeProject(stream);
                }
            }
            catch (Exception ex)
            {
                log.Error("Error writing project file", ex);

                throw new DataException("Error writing project file");
            }

            data.projectName = System.IO.Path.GetFileNameWithoutExtension(projectPath);
            data.projectPath = projectPath;

            this.MarkPathAsRecent(projectPath);

            if (ProjectSaved != null)
                ProjectSaved(this, new EventArgs());

            // The modified flag is cleared last, after ProjectSaved fires, so ProjectSaved
            // handlers still see the project as modified.
            data.SetIsModified(false);
        }

        public ConnectionState ConnectionState
        {
            get { return this.connectionState; }
        }

        public EditingState EditingState
        {
            get { return this.editingState; }
        }

        /// <summary>
        /// After a Check(), holds either the traversal errors or the parser errors of that check.
        /// </summary>
        public IEnumerable<IErrorItem> Errors
        {
            get { return this.IsProjectOpen ? data.errors : MainModel.errorsEmpty; }
        }

        /// <summary>
        /// True only after a Check() whose script parsed. CreateTimingModel requires it.
        /// </summary>
        public bool HasValidScript
        {
            get { return this.IsProjectOpen && this.data.currentScript != null; }
        }

        /// <summary>
        /// Returns null for an unknown name. RequestOpenSequence and GetSequenceHistory throw
        /// ArgumentException for an unknown name instead.
        /// </summary>
        public SequenceModel GetSequenceByName(string sequenceName)
        {
            SequenceModel sequence = null;
            if (!data.SequencesByName.TryGetValue(sequenceName, out sequence))
                sequence = null;

            return sequence;
        }

        /// <summary>
        /// Returns as soon as the task is started. The outcome arrives later through OnConnected
        /// and StateChanged. connectionState becomes Connecting only after task.Run(), and
        /// OnConnected asserts Connecting, so the completion callback has to come after this method
        /// returns.
        /// </summary>
        public ITask Connect()
        {
            if (!this.IsProjectOpen)
                throw new InvalidOperationException("No project is open");

            if (this.connectionState != ConnectionState.Idle)
                throw new InvalidOperationException("Illegal state");

            log.Info("Connecting to target. Target address is " + data.TargetAddress);

            ConnectTask task = new ConnectTask(data.TargetAddress, this.OnConnected);
            // This is only a bump. OnConnected assigns the real session id, which makes any
            // callbacks from an earlier attempt stale.
            this.connectionSessionId++;
            task.Run();

            this.connectionState = ConnectionState.Connecting;
            this.connectTask = task;

            return task;
        }

        public void Disconnect()
        {
            if (this.connectionState != ConnectionState.Connected && this.connectionState != ConnectionState.Connecting)
                throw new InvalidOperationException("Illegal state");

            log.Info("Disconnecting");

            if (this.connectionState == ConnectionState.Connected)
            {
                // Expression monitoring is stopped before the connection it uses is closed.
                if (this.monitoredExpressionsModel.HasSession)
                {
                    this.monitoredExpressionsModel.IsActive = false;

                    this.monitoredExpressionsModel.EndConnectionSession();
                }

                // Only the log handler is detached below. The sequencer state and monitoring
                // handlers stay attached, and the session id reset further down makes their later
                // events fail the id comparison.
                connectionData.connection.Disconnect();

                connectionData.connection.LogEntriesReceived -= this.OnLogEntriesReceived;

                this.connectionState = ConnectionState.Idle;
                this.targetSequencerState = SequencerState.Running;
                if (this.StateChanged != null)
                    this.NotifyStateChanged();

                this.targetSystemInfo = null;

                lock (this.connectionMonitor)
                {
                    // A value of -1 never equals a live session id, so callbacks already queued on
                    // the dispatcher for this connection are ignored.
                    this.connectionSessionId = -1;
                }
            }
            else if (this.connectionState == ConnectionState.Connecting)
            {
                System.Diagnostics.Trace.Assert(this.connectTask != null);

                // No connection data was assigned for this attempt, so only the task needs
                // cancelling.
                this.connectTask.Cancel();

                this.connectionState = ConnectionState.Idle;
                if (this.StateChanged != null)
                    this.NotifyStateChanged();
            }

            // Leaves Following mode when a connection goes away.
            this.RestoreEditingState();
        }

        /// <summary>
        /// The dictionary is read lazily, when the result is enumerated rather than when the
        /// property is read. It yields each sequence's own Name.
        /// </summary>
        public IEnumerable<string> SequenceNames
        {
            get
            {
                foreach (KeyValuePair<string, SequenceModel> oneSequence in data.SequencesByName)
                    yield return oneSequence.Value.Name;
            }
        }

        /// <summary>
        /// Only raises SequenceOpenRequested. Opening the sequence is up to the subscriber, and
        /// with no subscriber a known name does nothing.
        /// </summary>
        public void RequestOpenSequence(string name)
        {
            SequenceModel sequence = null;
            if (data.SequencesByName.TryGetValue(name, out sequence))
            {
                if (this.SequenceOpenRequested != null)
                {
                    SequenceOpenRequestedEventArgs eventArgs = new SequenceOpenRequestedEventArgs(sequence);

                    this.SequenceOpenRequested(this, eventArgs);
                }
            }
            else
            {
                throw new ArgumentException("Sequence not found: " + name);
            }
        }

        public ISequenceActionHistory GetSequenceHistory(string sequenceName)
        {
            ISequenceActionHistory history;

            SequenceModel sequence = null;
            if (data.SequencesByName.TryGetValue(sequenceName, out sequence))
            {
                history = sequence.History;
            }
            else
            {
                throw new ArgumentException("Sequence not found: " + sequenceName);
            }

            return history;
        }

        /// <summary>
        /// Returns the configuration and script to deploy when the project checks clean, otherwise
        /// null. In either case ErrorListChanged is raised so the error display refreshes.
        /// </summary>
        public Deployment? Check()
        {
            Deployment? deployment = null;

            IList<IErrorItem> errors = new List<IErrorItem>();
            try
            {
                string script = this.GenerateScript(errors);
                // A deployment is produced only if statement traversal gives no errors and the
                // script also parses. A failed parse clears currentScript in CheckScript.
                // Traversal errors clear it below.
                if (errors.Count == 0 && this.CheckScript(script))
                    deployment = new Deployment(data.config, script);
            }
            catch(UnconfiguredStatementException exNotConf)
            {
                errors.Add(new SequenceErrorItem(exNotConf.Model, exNotConf.Statement, Strings.ResourceManager.GetString("Model_Project_ErrorStatementNeedsConfiguration")));
            }
            catch(CircularReferenceException exCircRef)
            {
                errors.Add(new SequenceErrorItem(exCircRef.Model, exCircRef.Statement, Strings.ResourceManager.GetString("Model_Project_ErrorCircularReference")));
            }

            // The error list is replaced on every check: by the traversal's errors, or else by
            // the parser's, which CheckScript stored.
            if (errors.Count > 0)
            {
                data.errors = errors;
                data.currentScript = null;
            }

            this.NotifyErrorListChanged();

            return deployment;
        }

        /// <summary>
        /// Incomplete configurations are accepted here; only Invalid is rejected. InvokeToolMethod
        /// later demands a fully Valid configuration.
        /// </summary>
        public void SetProjectConfig(IConfig config)
        {
            if (!this.IsProjectOpen)
                throw new InvalidOperationException("No project is open");

            if (data.configSchema == null)
                throw new InvalidOperationException("No configuration schema available");

            if (data.configSchema.Validate(config) == ConfigValidity.Invalid)
                throw new ArgumentException("Invalid config");

            data.config = config;
            data.SetIsModified(true);
        }

        public void SetProjectTargetAddress(string address)
        {
            if (!this.IsProjectOpen)
                throw new InvalidOperationException("No project is open");

            // Allowed while Connecting. The running connect task keeps the address it was created
            // with.
            if (this.connectionState == ConnectionState.Connected)
                throw new InvalidOperationException("Connected");

            // The address cannot change while connected; it takes effect on the next Connect.
            data.SetIsModified(true);

            data.targetAddress = address;
        }

        /// <summary>
        /// The run id is not returned, and a project with check errors is silently not run. Callers
        /// see the outcome through ErrorListChanged.
        /// </summary>
        public void RunOnTarget()
        {
            if (this.connectionState != ConnectionState.Connected)
                throw new InvalidOperationException("Not connected");

            this.InternalRunOnTarget();
        }

        public FollowResult RunOnTargetAndFollow()
        {
            // Runs the checked project as a temporary sequence first, then follows that run.
            return this.FollowTarget(true);
        }

        public FollowResult FollowTarget()
        {
            // Follows whatever the target is running now, without starting anything.
            return this.FollowTarget(false);
        }

        public void SaveFollowedProject(string projectPath)
        {
            if (followedModel == null || followedModel == this)
                throw new Exception("No external project being followed");

            // The followed model's Save(path) gives that copy the new name and path. The path is
            // then marked recent once more through this model.
            this.followedModel.Save(projectPath);

            this.MarkPathAsRecent(projectPath);
        }

        /// <summary>
        /// When the target declines, it returns false with no flag change and no event.
        /// </summary>
        public bool RequestPauseTarget()
        {
            bool result = false;

            if (this.connectionState != ConnectionState.Connected)
                throw new InvalidOperationException("Not connected");

            try
            {
                if (this.connectionData.connection.RequestPause())
                {
                    this.isPauseRequestIssued = true;

                    if (this.TargetSequencerStateChanged != null)
                        this.TargetSequencerStateChanged(this, new EventArgs());

                    result = true;
                }
            }
            catch (MivetixClientEnv.ConnectionException ex)
            {
                log.Error("Failed to pause target", ex);

                throw new ConnectionException("Failed to pause target");
            }

            return result;
        }

        /// <summary>
        /// isPauseRequestIssued is left alone here. The sequencer state event that follows a resume
        /// clears it.
        /// </summary>
        public bool RequestResumeTarget()
        {
            if (this.connectionState != ConnectionState.Connected)
                throw new InvalidOperationException("Not connected");

            try
            {
                return this.connectionData.connection.RequestResume();
            }
            catch (MivetixClientEnv.ConnectionException ex)
            {
                log.Error("Failed to resume target", ex);

                throw new ConnectionException("Failed to resume target");
            }
        }

        /// <summary>
        /// Mirrors RequestPauseTarget. The flag is cleared and the event raised only when the
        /// target confirms.
        /// </summary>
        public bool CancelTargetPauseRequest()
        {
            bool result = false;

            if (this.connectionState != ConnectionState.Connected)
                throw new InvalidOperationException("Not connected");

            try
            {
                if (this.connectionData.connection.CancelPauseRequest())
                {
                    this.isPauseRequestIssued = false;

                    if (this.TargetSequencerStateChanged != null)
                        this.TargetSequencerStateChanged(this, new EventArgs());

                    result = true;
                }

                return result;
            }
            catch (MivetixClientEnv.ConnectionException ex)
            {
                log.Error("Failed to cancel pause request", ex);

                throw new ConnectionException("Failed to cancel pause request");
            }
        }

        public void StopTarget()
        {
            if (this.connectionState != ConnectionState.Connected)
                throw new InvalidOperationException("Not connected");

            try
            {
                connectionData.connection.Stop();

                // Stopping ends any following. Editing state is restored even when the stop fails,
                // so the UI is not left locked in Following.
                RestoreEditingState();
            }
            catch (MivetixClientEnv.ConnectionException ex)
            {
                log.Error("Failed to stop target. Restoring editing state", ex);

                RestoreEditingState();

                throw new ConnectionException("Failed to stop target");
            }
        }

        /// <summary>
        /// This and the queries below pass straight to the connection after the Connected check,
        /// and they convert library connection errors in the same way.
        /// </summary>
        public IEnumerable<ISequenceRecord> GetDeployedSequences()
        {
            if (this.ConnectionState != ConnectionState.Connected)
                throw new InvalidOperationException("Not connected");

            try
            {
                return this.connectionData.connection.GetSequences();
            }
            catch (MivetixClientEnv.ConnectionException ex)
            {
                log.Error("Failed to get list of deployed sequences", ex);

                throw new ConnectionException("Unable to get deployed sequences");
            }
        }

        /// <summary>
        /// FollowTarget treats a null record as a sequence that was deleted on the target.
        /// </summary>
        public ISequenceRecord GetDeployedSequenceById(int id)
        {
            if (this.ConnectionState != ConnectionState.Connected)
                throw new InvalidOperationException("Not connected");

            try
            {
                return this.connectionData.connection.GetSequenceById(id);
            }
            catch (MivetixClientEnv.ConnectionException ex)
            {
                log.Error("Failed to get deployed sequence by id", ex);

                throw new ConnectionException("Unable to get deployed sequence by id");
            }
        }

        public int GetActiveDeployedSequenceId()
        {
            if (this.ConnectionState != ConnectionState.Connected)
                throw new InvalidOperationException("Not connected");

            try
            {
                return this.connectionData.connection.GetActiveSequenceId();
            }
            catch (MivetixClientEnv.ConnectionException ex)
            {
                log.Error("Failed to get active sequence id", ex);

                throw new ConnectionException("Unable to get id of the active sequence");
            }
        }

        public bool SetActiveDeployedSequenceId(int id)
        {
            if (this.ConnectionState != ConnectionState.Connected)
                throw new InvalidOperationException("Not connected");

            try
            {
                return this.connectionData.connection.SetActiveSequenceId(id);
            }
            catch (MivetixClientEnv.ConnectionException ex)
            {
                log.Error("Failed to set active sequence id", ex);

                throw new ConnectionException("Unable to set id of the active sequence");
            }
        }

        public int FindDeployedSequenceIdByName(string name)
        {
            if (this.connectionState != ConnectionState.Connected)
                throw new InvalidOperationException("Not connected");

            try
            {
                return this.connectionData.connection.FindSequenceIdByName(name);
            }
            catch (MivetixClientEnv.ConnectionException ex)
            {
                log.Error("Failed to find deployed sequence id by name", ex);

                throw new ConnectionException("Unable to find deployed sequence id by name");
            }
        }

        public bool DeleteSequence(int id)
        {
            if (this.connectionState != ConnectionState.Connected)
                throw new InvalidOperationException("Not connected");

            try
            {
                return this.connectionData.connection.DeleteSequence(id);
            }
            catch (MivetixClientEnv.ConnectionException ex)
            {
                log.Error("Failed to delete deployed sequence", ex);

                throw new ConnectionException("Unable to delete sequence");
            }
        }

        /// <summary>
        /// projectData is serialized from the project as it is at call time, separately from the
        /// deployment argument. Serialization asserts that the configuration is not Invalid.
        /// </summary>
        public bool DeployToTarget(string name, Deployment deployment, int durationEstimate, bool setActive, bool replace)
        {
            bool succeeded = false;

            if (this.connectionState != ConnectionState.Connected)
                throw new InvalidOperationException("Not connected");

            try
            {
                // Once deployed, the sequence equivalent project path is no longer known,
                // so that is also stored here to facilitate later retrieval and perusal
                string projectData = SerializeProjectToString();

                DeployResult deployResult = this.connectionData.connection.Deploy(name, deployment.Config, deployment.Script, durationEstimate, setActive, replace);
                if (deployResult.success)
                {
                    // The project copy is attached only when the deploy succeeds. Later it is read
                    // back under the same key by CreateDeployedSequenceModel and
                    // SaveDeployedProject.
                    connectionData.connection.SetSequenceAssociatedData(deployResult.id, DEPLOYEDSEQUENCE_ASSOCIATEDDATAKEY_PROJECT, projectData);

                    succeeded = true;
                }

                // Recorded even when the deploy reports failure, so the next suggested name reuses
                // it.
                data.lastDeployedSequenceName = name;
            }
            catch (MivetixClientEnv.ConnectionException ex)
            {
                log.Error("Failed to deploy to target", ex);

                throw new ConnectionException("Failed to deploy to target");
            }

            return succeeded;
        }

        public bool RunDeployedSequenceOnTarget(int id)
        {
            if (this.ConnectionState != ConnectionState.Connected)
                throw new InvalidOperationException("Not connected");

            try
            {
                return this.connectionData.connection.RunDeployed(id);
            }
            catch (MivetixClientEnv.ConnectionException ex)
            {
                log.Error("Failed to run deployed sequence", ex);

                throw new ConnectionException("Unable to run deployed sequence");
            }
        }

        /// <summary>
        /// Builds a one-statement script that calls the named method and runs it manually with the
        /// project configuration. Tool and method names are matched exactly and the first match
        /// wins. Only the argument count is checked here, not the argument types.
        /// </summary>
        public void InvokeToolMethod(string toolName, string methodName, IList<IToolCallStatement.ArgumentBinding> arguments)
        {
            // Searches the project's tool set, so a tool known only to the target, and not yet
            // accepted into the project, is reported as missing.
            IToolRecord tool = data.Tools.FirstOrDefault(s => s.Name.Equals(toolName));
            if (tool == null)
                throw new ArgumentException("No such tool: " + toolName);

            IMethodRecord method = tool.Methods.FirstOrDefault(s => s.Name.Equals(methodName));
            if (method == null)
                throw new ArgumentException("No such method: " + methodName);

            if (arguments.Count != method.Arguments.Length)
                throw new ArgumentException("Argument count mismatch");

            // Manual calls require a fully Valid configuration. Not Invalid is not enough.
            if (data.configSchema.Validate(data.config) != ConfigValidity.Valid)
                throw new InvalidOperationException("Configuration currently invalid or incomplete");

            Builder b = new Builder();

            // The arguments are passed through an `as` cast, so they must be a List<T>. Any other
            // IList gives null.
            b.Main().Add(Builder.CreateToolCallStatement(toolName, methodName, arguments as List<IToolCallStatement.ArgumentBinding>));

            string script = b.Build();

            try
            {
                this.connectionData.connection.RunManually(data.config, script);
            }
            catch (MivetixClientEnv.ConnectionException ex)
            {
                log.Error("Failed to invoke tool method", ex);

                throw new ConnectionException("Failed to invoke tool method");
            }
        }

        public EvaluateResult EvaluateExpression(string expression)
        {
            if (this.ConnectionState != ConnectionState.Connected)
                throw new InvalidOperationException("Not connected");

            // Expressions are evaluated only while the sequencer runs or has completed. The same states
            // keep expression monitoring active.
            if (this.TargetSequencerState != SequencerState.Running && this.TargetSequencerState != SequencerState.Completed)
                throw new InvalidOperationException("Target not running or paused");

            try
            {
                return this.connectionData.connection.EvaluateExpression(expression);
            }
            catch (MivetixClientEnv.ConnectionException ex)
            {
                log.Error("Failed to evaluate expression", ex);

                throw new ConnectionException("Failed to evaluate expression");
            }
        }

        /// <summary>
        /// Same state rules as the string overload. The id is handed to the connection unchanged.
        /// </summary>
        public EvaluateResult EvaluateExpression(int id)
        {
            if (this.ConnectionState != ConnectionState.Connected)
                throw new InvalidOperationException("Not connected");

            if (this.TargetSequencerState != SequencerState.Running && this.TargetSequencerState != SequencerState.Completed)
                throw new InvalidOperationException("Target not running or paused");

            try
            {
                return this.connectionData.connection.EvaluateExpression(id);
            }
            catch (MivetixClientEnv.ConnectionException ex)
            {
                log.Error("Failed to evaluate expression", ex);

                throw new ConnectionException("Failed to evaluate expression");
            }
        }

        /// <summary>
        /// Unlike evaluation, storing only needs a connection; the sequencer state is not checked.
        /// DropExpression below behaves the same way.
        /// </summary>
        public StoreExpressionResult StoreExpression(string expression)
        {
            if (this.ConnectionState != ConnectionState.Connected)
                throw new InvalidOperationException("Not connected");
            
            try
            {
                return this.connectionData.connection.StoreExpression(expression);
            }
            catch (MivetixClientEnv.ConnectionException ex)
            {
                log.Error("Failed to store expression", ex);

                throw new ConnectionException("Failed to store expression");
            }
        }

        public bool DropExpression(int id)
        {
            if (this.ConnectionState != ConnectionState.Connected)
                throw new InvalidOperationException("Not connected");

            try
            {
                return this.connectionData.connection.DropExpression(id);
            }
            catch (MivetixClientEnv.ConnectionException ex)
            {
                log.Error("Failed to drop expression", ex);

                throw new ConnectionException("Failed to drop expression");
            }
        }

        /// <summary>
        /// lastDeployedSequenceName belongs to the in-memory project data and is not written to the
        /// file, so it starts as null after every load.
        /// </summary>
        public string SuggestDeployedSequenceName()
        {
            string suggestion = null;

            // The last deployed name takes priority over the project name. New, unsaved projects
            // get no name-based suggestion.
            if (data.lastDeployedSequenceName != null)
            {
                suggestion = data.lastDeployedSequenceName;
            }
            else if (this.IsProjectOpen && !data.IsNew)
            {
                suggestion = data.Name;
            }

            return suggestion;
        }

        /// <summary>
        /// Uses the same steps as DeserializeProjectFromString, but fetches the text from the
        /// temporary run's data by run id. DataException and DataVersionException from parsing
        /// propagate to the caller; FollowTarget catches them.
        /// </summary>
        public IMainModel CreateTemporarySequenceModel(int runId)
        {
            MainModel nestedModel = null;

            if (connectionState != ConnectionState.Connected)
                throw new InvalidOperationException("Not connected");

            string projectData = null;
            bool haveProjectData = false;

            try
            {
                haveProjectData = connectionData.connection.GetTemporarySequenceAssociatedData(runId, DEPLOYEDSEQUENCE_ASSOCIATEDDATAKEY_PROJECT, out projectData);
            }
            catch (MivetixClientEnv.ConnectionException ex)
            {
                log.Error("Failed to get sequence associated project data", ex);

                throw new ConnectionException("Failed to get sequence associated project data");
            }

            // Returns null when the run has no stored project. FollowTarget reports that as
            // RemoteProjectMissing.
            if (haveProjectData && projectData != null)
            {
                using (Stream stream = new MemoryStream())
                {
                    StreamWriter writer = new StreamWriter(stream);
                    writer.Write(projectData);
                    writer.Flush();

                    stream.Seek(0, SeekOrigin.Begin);

                    nestedModel = new MainModel(scriptModel, monitoredExpressionsModel);
                    nestedModel.DoDeserializeProject(stream);

                    nestedModel.data.projectName = "Temporary";
                    nestedModel.data.projectPath = "[Deployed]";
                    nestedModel.data.projectCreationTimestamp = DateTime.Now;
                    nestedModel.data.isReadOnly = true;
                }
            }

            return nestedModel;
        }

        /// <summary>
        /// Fetches the project text attached at deploy time for the record's id and rebuilds a
        /// read-only model from it. Returns null when no text is stored. Parse failures propagate
        /// as DataException or DataVersionException.
        /// </summary>
        public IMainModel CreateDeployedSequenceModel(ISequenceRecord sequenceRecord)
        {
            MainModel sequenceModel = null;

            if (connectionState != ConnectionState.Connected)
                throw new InvalidOperationException("Not connected");

            string projectData = null;
            bool haveProjectData = false;

            try
            {
                haveProjectData = connectionData.connection.GetSequenceAssociatedData(sequenceRecord.Id, DEPLOYEDSEQUENCE_ASSOCIATEDDATAKEY_PROJECT, out projectData);
            }
            catch (MivetixClientEnv.ConnectionException ex)
            {
                log.Error("Failed to get sequence associated project data", ex);

                throw new ConnectionException("Failed to get sequence associated project data");
            }

            if (haveProjectData && projectData != null)
            {
                sequenceModel = this.DeserializeProjectFromString(projectData);
            }

            return sequenceModel;
        }

        /// <summary>
        /// The target file is overwritten if it already exists, because the StreamWriter is opened
        /// with append set to false.
        /// </summary>
        public bool SaveDeployedProject(ISequenceRecord sequenceRecord, string projectPath)
        {
            bool haveProjectData = false;

            if (connectionState != ConnectionState.Connected)
                throw new InvalidOperationException("Not connected");

            string projectData;
            try
            {
                haveProjectData = connectionData.connection.GetSequenceAssociatedData(sequenceRecord.Id, DEPLOYEDSEQUENCE_ASSOCIATEDDATAKEY_PROJECT, out projectData);
            }
            catch (MivetixClientEnv.ConnectionException ex)
            {
                log.Error("Failed to get sequence associated project data", ex);

                throw new ConnectionException("Failed to get sequence associated project data");
            }

            // The stored project text is written unchanged as UTF-8. It is not parsed or
            // version-checked, and false means nothing was written.
            if (haveProjectData)
            {
                using (TextWriter writer = new StreamWriter(projectPath, false, System.Text.Encoding.UTF8))
                {
                    writer.Write(projectData);
                }
            }

            return haveProjectData;
        }

        public ITimingModel CreateTimingModel()
        {
            if (!this.IsProjectOpen)
                throw new InvalidOperationException("No project is open");

            // Requires a successful Check() since the last change, because currentScript is
            // cleared on any check error.
            if (!this.HasValidScript)
                throw new InvalidOperationException("Method called without being checked");

            System.Diagnostics.Trace.Assert(this.data != null);

            System.Diagnostics.Trace.Assert(this.data.currentScript != null);
            System.Diagnostics.Trace.Assert(this.data.currentScript.Success);

            return scriptModel.CreateTimingModel(data.currentScript);
        }

        public int DeploymentToolSet
        {
            get { return 5; }
        }

        public int ManualControlToolSet
        {
            get { return 10; }
        }

        /// <summary>
        /// Walks the statements starting from the Main sequence with a fresh builder. Errors are
        /// appended to the caller's collection, and the script text is returned even when errors
        /// were found.
        /// </summary>
        private string GenerateScript(ICollection<IErrorItem> errors)
        {
            SequenceModel mainSequence = data.SequencesByName["Main"];

            Builder builder = new Builder();

            mainSequence.TraverseStatements(builder, null, errors);

            return builder.Build();
        }

        /// <summary>
        /// Stores the parser's errors and, on success, the parsed script on the project. A
        /// successful parse therefore also replaces the error list, which is how Check clears old
        /// errors.
        /// </summary>
        private bool CheckScript(string script)
        {
            System.Diagnostics.Trace.Assert(this.IsProjectOpen);

            IEnumerable<IErrorItem> errors;
            IScriptObject result = this.scriptModel.Parse(script, out errors);
            data.errors = errors;
            if (result.Success)
            {
                data.currentScript = result;
            }
            else
            {
                data.currentScript = null;
            }

            return result.Success;
        }

        private int InternalRunOnTarget()
        {
            // Stays -1 when Check() finds errors. In that case nothing is sent to the target.
            int id = -1;

            if (this.connectionState != ConnectionState.Connected)
                throw new InvalidOperationException("Not connected");

            // Check() updates the error list and raises ErrorListChanged here, before the run goes
            // ahead.
            Deployment? deployment = this.Check();
            if (deployment != null)
            {
                // Run is treated as a temporary sequence (the target will delete is when any other sequence is run).
                // The editable project containing the sequence that will be run on the target is stored in the
                // sequence's associated data. This is necessary to allow peeking at the editable project even the
                // target is not programmed, and because the deployment itself doesn't contain all the information
                // that is present in the editable project's file format.
                string projectData = this.SerializeProjectToString();

                try
                {
                    // The project copy is attached to the temporary run right after starting it.
                    // FollowTarget fetches it with the run id when the local script does not
                    // match.
                    id = connectionData.connection.Run(deployment.Value.Config, deployment.Value.Script);

                    connectionData.connection.SetTemporarySequenceAssociatedData(id, DEPLOYEDSEQUENCE_ASSOCIATEDDATAKEY_PROJECT, projectData);
                }
                catch (MivetixClientEnv.ConnectionException ex)
                {
                    log.Error("Failed to run deployment on target", ex);

                    throw new ConnectionException("Failed to run deployment on target");
                }
            }

            return id;
        }

        /// <summary>
        /// Decides which project to follow. For a deployed sequence, with a non-zero seqId, the
        /// project stored with it is rebuilt. For a temporary run, this project is followed if the
        /// fingerprints match, otherwise the run's stored copy is used. Problems with stored copies
        /// become FollowResult values rather than exceptions; only connection errors throw.
        /// </summary>
        private FollowResult FollowTarget(bool runEdited)
        {
            // Stays UnknownError if monitoring did not succeed, or if BeginMonitoring returned
            // false because the step id was -1.
            FollowResult result = FollowResult.UnknownError;

            if (this.connectionState != ConnectionState.Connected)
                throw new InvalidOperationException("Not connected");

            if (this.editingState != EditingState.Editing)
                throw new InvalidOperationException("Not currently editing");

            try
            {
                // When runEdited is set and the project fails Check(), nothing is run and no
                // monitor session is begun.
                if (runEdited && this.InternalRunOnTarget() == -1)
                    return FollowResult.LocalProjectHasErrors;

                MonitorSession monitorSession = this.connectionData.connection.BeginMonitor();

                // A seqId of 0 means a temporary run, which is what InternalRunOnTarget starts.
                // Any other id right after running means the target is on a different sequence.
                if (runEdited && monitorSession.seqId != 0)
                {
                    // Shouldn't be happening, it means that a sequence was run but another sequence finished at the same time,
                    // or perhaps the target jumped to some weird state
                    connectionData.connection.EndMonitor();

                    return FollowResult.ConcurrencyError;
                }

                if (monitorSession.success)
                {
                    // A deployed sequence is being followed. Its project is rebuilt from the data
                    // stored with it at deploy time, not from the open project.
                    if (monitorSession.seqId != 0)
                    {
                        ISequenceRecord sequenceRecord = this.GetDeployedSequenceById(monitorSession.seqId);
                        if (sequenceRecord != null)
                        {
                            try
                            {
                                MainModel remoteModel = (this.CreateDeployedSequenceModel(sequenceRecord) as MainModel);
                                if (remoteModel != null)
                                {
                                    // Force load (avoids delayed exceptions)
                                    IProjectModel remoteProject = remoteModel.Project;

                                    IList<IErrorItem> errors = new List<IErrorItem>();
                                    // Generating the script surfaces statement errors in the
                                    // stored project before following starts. The script text
                                    // itself is discarded.
                                    remoteModel.GenerateScript(errors);

                                    if (errors.Count == 0)
                                    {
                                        remoteModel.data.CheckSequenceStatements();

                                        if (this.BeginMonitoring(monitorSession, remoteModel))
                                            result = FollowResult.OK;
                                    }
                                    else
                                    {
                                        result = FollowResult.RemoteProjectInvalid;
                                    }
                                }
                                else
                                {
                                    result = FollowResult.RemoteProjectMissing;
                                }
                            }
                            catch (DataVersionException vex)
                            {
                                log.Error("Unsupported stored project found when starting target following", vex);

                                result = FollowResult.RemoteProjectUnsupportedVersion;
                            }
                            catch (DataException dex)
                            {
                                log.Error("Unable to deserialize stored project while starting target following", dex);

                                result = FollowResult.RemoteProjectInvalid;
                            }
                        }
                        else
                        {
                            result = FollowResult.RemoteSequenceDeleted;
                        }
                    }
                    else
                    {
                        // A temporary run is being followed. If the local script matches the
                        // running one, this project is followed and locked read-only. Otherwise
                        // the project stored with the run is fetched and followed instead.
                        bool needFetch = true;

                        IList<IErrorItem> errors = new List<IErrorItem>();
                        // GenerateScript does not touch the error list or currentScript, so
                        // following leaves the last Check() result as it was.
                        string script = GenerateScript(errors);
                        if (errors.Count == 0)
                        {
                            // Fingerprints the locally generated script to see whether the
                            // temporary run on the target is the script currently being edited.
                            // Only ASCII is encoded, so any non-ASCII character hashes as '?'. The
                            // hashing must match how the remote fingerprint was produced, or every
                            // comparison fails and the project is fetched instead.
                            byte[] localFingerprint = CalculateMD5Hash(script);
                            byte[] remoteFingerprint = monitorSession.scriptFingerprint;

                            if (localFingerprint.SequenceEqual(remoteFingerprint))
                            {
                                data.CheckSequenceStatements();

                                if (this.BeginMonitoring(monitorSession, this))
                                {
                                    this.Project.IsReadOnly = true;
                                    result = FollowResult.OK;
                                }

                                // Also set when BeginMonitoring fails. The fingerprint matched, so
                                // fetching a remote copy would not help.
                                needFetch = false;
                            }
                        }

                        if (needFetch)
                        {
                            try
                            {
                                MainModel project = (this.CreateTemporarySequenceModel(monitorSession.runId) as MainModel);
                                if (project != null)
                                {
                                    // Force load (avoids delayed exceptions)
                                    IProjectModel remoteProject = project.Project;

                                    errors = new List<IErrorItem>();
                                    project.GenerateScript(errors);
                                    if (errors.Count == 0)
                                    {
                                        project.data.CheckSequenceStatements();

                                        if (this.BeginMonitoring(monitorSession, project))
                                            result = FollowResult.OK;
                                    }
                                    else
                                    {
                                        result = FollowResult.RemoteProjectInvalid;
                                    }
                                }
                                else
                                {
                                    result = FollowResult.RemoteProjectMissing;
                                }
                            }
                            catch (DataVersionException vex)
                            {
                                log.Error("Unsupported temporary project found when starting target following", vex);

                                result = FollowResult.RemoteProjectUnsupportedVersion;
                            }
                            catch (DataException dex)
                            {
                                log.Error("Unable to deserialize temporary project while starting target following", dex);

                                result = FollowResult.RemoteProjectInvalid;
                            }
                        }
                    }
                }
            }
            catch (MivetixClientEnv.ConnectionException ex)
            {
                log.Error("Beginning sequence monitoring failed", ex);

                throw new ConnectionException("Unable to begin sequence monitoring");
            }

            return result;
        }

        /// <summary>
        /// The followed model and editing state are set before the first step update.
        /// ProcessMonitoringStepUpdate reads FollowedProject and may call RestoreEditingState,
        /// which only acts in the Following state.
        /// </summary>
        private bool BeginMonitoring(MonitorSession monitorSession, IMainModel followedModel)
        {
            bool result = false;

            this.followedModel = followedModel;

            this.editingState = EditingState.Following;

            this.NotifyEditingStateChanged();

            this.monitorSession = monitorSession;

            try
            {
                // The first step is read at once rather than waiting for a monitoring event. A
                // step id of -1 returns false after RestoreEditingState has already left
                // Following.
                result = this.ProcessMonitoringStepUpdate();
            }
            catch (MivetixClientEnv.ConnectionException)
            {
                log.Error("Unable to read get first sequence step id after monitor enable");
            }

            return result;
        }

        private bool ProcessMonitoringStepUpdate()
        {
            bool result = false;

            int stepId = connectionData.connection.GetSequenceStepId(monitorSession.runId);

            System.Console.WriteLine("Step id: " + stepId.ToString());
            // A step id of -1 means the run is over. Following ends and editing resumes.
            if (stepId != -1)
            {
                SequenceModel sequence = null;
                SequenceTool.Statements.StatementNode statement = null;
                // Clears the previously highlighted statement first, so at most one statement is
                // active across all followed sequences.
                if (followedCurrentSequence != null)
                {
                    System.Diagnostics.Trace.Assert(followedCurrentStatement != null);

                    followedCurrentSequence.ActiveStatement = null;

                    followedCurrentSequence = null;
                    followedCurrentStatement = null;
                }

                // Step ids are matched across every sequence of the followed project. Sequences
                // scanned before the match have their active statement cleared. The event below is
                // raised even when no statement matches, with null sequence and statement.
                foreach (SequenceModel samplingSequence in this.FollowedProject.Sequences)
                {
                    // Example: the followed project has sequences A, B and C, and the step is in
                    // B. A's active statement is cleared, B's matching statement is highlighted
                    // below, and C is not touched.
                    statement = samplingSequence.AllStatements.FirstOrDefault(s => s.Model.StepId == stepId);
                    if (statement != null)
                    {
                        System.Diagnostics.Trace.Assert(statement.Model.IsConnected);

                        sequence = samplingSequence;

                        break;
                    }

                    samplingSequence.ActiveStatement = null;
                }

                // There is no null check here, so a FollowStepUpdated subscriber must exist
                // whenever following is active.
                this.FollowStepUpdated(this, new FollowStepUpdatedEventArgs(sequence, statement));

                if (statement != null)
                {
                    System.Diagnostics.Trace.Assert(sequence != null);

                    sequence.ActiveStatement = statement;

                    followedCurrentSequence = sequence;
                    followedCurrentStatement = statement;
                }

                result = true;
            }
            else
            {
                this.RestoreEditingState();
            }

            return result;
        }

        /// <summary>
        /// Does nothing outside Following, so Disconnect and StopTarget can call it in any state.
        /// </summary>
        private void RestoreEditingState()
        {
            if (this.editingState == EditingState.Following)
            {
                if (followedCurrentSequence != null)
                    followedCurrentSequence.ActiveStatement = null;

                // The project is made editable again. This undoes the read-only flag set when the
                // local project itself was followed.
                this.Project.IsReadOnly = false;

                this.editingState = EditingState.Editing;

                NotifyEditingStateChanged();
            }
        }

        private void OnConnected(object sender, TaskCompletionEventArgs eventArgs)
        {
            // Runs once per connect attempt and always clears connectTask at the end. Cancelled,
            // failed and rejected attempts all return to Idle.
            System.Diagnostics.Trace.Assert(connectionState == ConnectionState.Connecting);

            if (!eventArgs.IsCancelled)
            {
                if (eventArgs.Error == null)
                {
                    log.Info("Target connection established");

                    // The whole acceptance runs under connectionMonitor. A session-id read from a
                    // connection thread therefore waits until the new id is assigned at the end of
                    // this block.
                    lock (this.connectionMonitor)
                    {
                        ConnectTaskResult taskResult = eventArgs.Result as ConnectTaskResult;

                        System.Diagnostics.Trace.Assert(taskResult != null);
                        System.Diagnostics.Trace.Assert(taskResult.lpiConnection is MivetixClientEnv.LPI.V3_0.IConnection);

                        ConnectionData newConnectionData = new ConnectionData();
                        newConnectionData.connection = taskResult.lpiConnection as MivetixClientEnv.LPI.V3_0.IConnection;
                        // Set before the tool set decision. The rejection branch below sets it
                        // back to null.
                        this.targetSystemInfo = taskResult.basicSystemInfo;

                        newConnectionData.connection.LogEntriesReceived += this.OnLogEntriesReceived;
                        newConnectionData.connection.SequencerStateChanged += this.OnTargetSequencerStateChanged;
                        newConnectionData.connection.SequenceMonitoringUpdated += this.OnSequenceMonitoringUpdated;

                        SequencerState sequencerState = SequencerState.Running;
                        try
                        {
                            sequencerState = GetTargetSequencerState(newConnectionData.connection);
                        }
                        catch (ConnectionException ex)
                        {
                            log.Error("Unable to get initial target sequencer state", ex);
                        }

                        bool accept = true;
                        bool toolSetChanged = true;
                        // A project with no tools takes the target's tool set without asking.
                        // Otherwise the user may reject a differing set, which drops the
                        // connection.
                        if (this.data.Tools.Count() > 0)
                        {
                            IList<IToolRecord> newToolSet = newConnectionData.connection.Tools;

                            if (!this.ToolSetsEqual(this.data.Tools, newToolSet))
                            {
                                log.Info("Tool set has changed");

                                if (this.ToolSetDiff != null)
                                {
                                    ToolSetDiffEventArgs eventArgs2 = new ToolSetDiffEventArgs();

                                    this.ToolSetDiff(this, eventArgs2);

                                    accept = eventArgs2.Accept;
                                    if (!accept)
                                        log.Info("New tool set rejected by user");
                                }
                            }
                            else
                            {
                                toolSetChanged = false;
                            }
                        }

                        if (accept)
                        {
                            // The target's tool set always replaces the project's once accepted,
                            // even when equal.
                            this.data.Tools = newConnectionData.connection.Tools;

                            this.connectionState = ConnectionState.Connected;
                            this.targetSequencerState = sequencerState;
                            this.connectionData = newConnectionData;

                            if (this.StateChanged != null)
                                this.NotifyStateChanged();

                            this.NotifyToolSetChanged();


                            try
                            {
                                this.monitoredExpressionsModel.BeginConnectionSession(newConnectionData.connection);
                                // Expression monitoring runs only while the sequencer runs or has
                                // completed. A failure here does not fail the connection.
                                this.monitoredExpressionsModel.IsActive = sequencerState == SequencerState.Running || sequencerState == SequencerState.Completed;
                                newConnectionData.isMonitoringExpressions = true;
                            }
                            catch (ConnectionException ex)
                            {
                                log.Error("Error starting expresssion monitoring", ex);

                                if (this.monitoredExpressionsModel.HasSession)
                                {
                                    this.monitoredExpressionsModel.EndConnectionSession();
                                }
                            }


                            if (toolSetChanged && this.ToolSetChanged != null)
                                ToolSetChanged(this, new EventArgs());
  
                            // A changed tool set marks the project modified. That includes a
                            // project that had no tools before.
                            if (toolSetChanged)
                                data.SetIsModified(true);

                            data.CheckSequenceStatements();

                            // The target's schema replaces the project's. Existing values are kept
                            // only for settings the target still has and where the value is not
                            // Invalid. Everything else falls back to the target's defaults.
                            IConfig config = newConnectionData.connection.ConfigSchema.CreateDefaultConfiguration();
                            foreach (IConfigSettingGroup group in newConnectionData.connection.ConfigSchema.Groups)
                            {
                                foreach (IConfigSetting setting in group.Settings)
                                {
                                    // Example: if the old configuration has group A, setting x =
                                    // 5, and the target's schema still has A.x with 5 valid, then
                                    // 5 is kept. An old A.y that the new schema lacks is dropped.
                                    if (data.config.Contains(group.Name, setting.Name))
                                    {
                                        string existingValue = data.config.Get(group.Name, setting.Name);
                                        // NOTE: Assumes all empty strings are invalid
                                        if (setting.Validate(existingValue) != ConfigValidity.Invalid)
                                            config.Set(group.Name, setting.Name, existingValue);
                                    }
                                }
                            }

                            data.configSchema = newConnectionData.connection.ConfigSchema;
                            data.config = config;

                            data.maxTimeConfigKey = newConnectionData.connection.MaxTimeConfigKey;
                        }
                        else
                        {
                            // A rejected tool set closes the new connection at once. The project's
                            // tools, schema and configuration stay as they were.
                            newConnectionData.connection.Disconnect();

                            this.connectionState = ConnectionState.Idle;

                            if (this.StateChanged != null)
                                this.NotifyStateChanged();

                            this.targetSystemInfo = null;
                        }

                        // Gives this connection a fresh session id, under the same lock the event
                        // handlers read it with. Callbacks stamped with an older id are dropped
                        // from now on.
                        this.connectionSessionId = this.nextConnectionSessionId++;
                    }
                }
                else
                {
                    log.Error("Unable to connect to target", eventArgs.Error);

                    if(!(eventArgs.Error is ConnectionException))
                        Console.WriteLine(eventArgs.Error.Message);
                    System.Diagnostics.Trace.Assert(eventArgs.Error is ConnectionException);

                    this.connectionState = ConnectionState.Idle;
                    this.NotifyStateChanged();
                }
            }
            else
            {
                this.connectionData = null;

                this.connectionState = ConnectionState.Idle;
                if (this.StateChanged != null)
                    this.NotifyStateChanged();
            }

            this.connectTask = null;
        }

        /// <summary>
        /// Reads under the lock, so a connection thread sees the id as last written on the
        /// dispatcher thread.
        /// </summary>
        private int GetConnectionSessionId()
        {
            lock (this.connectionMonitor)
            {
                return this.connectionSessionId;
            }
        }

        private void OnLogEntriesReceived(IList<ILogEntry> entries, bool hasOverflow)
        {
            // Raised on the connection's thread. It is marshalled to the dispatcher together with
            // the current session id, so entries from a connection that has since closed are not
            // forwarded to listeners.
            GlobalsHost.Instance.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new InternalLogEntriesReceivedHandler(this.OnLogEntriesReceived), entries, new object[] { hasOverflow, this.GetConnectionSessionId() });
        }

        /// <summary>
        /// The three-parameter shape lets BeginInvoke pass entries as its single argument.
        /// hasOverflow and the session id follow from its params array.
        /// </summary>
        private delegate void InternalLogEntriesReceivedHandler(IList<ILogEntry> entries, bool hasOverflow, int sessionId);

        /// <summary>
        /// Runs on the dispatcher. Entries are forwarded only when a listener exists and the
        /// session id is still current.
        /// </summary>
        private void OnLogEntriesReceived(IList<ILogEntry> entries, bool hasOverflow, int connectionSessionId)
        {
            System.Diagnostics.Trace.Assert(GlobalsHost.Instance.Dispatcher.CheckAccess());

            if (this.LogEntriesReceived != null && connectionSessionId == GetConnectionSessionId())
            {
                this.LogEntriesReceived(entries, hasOverflow);
            }
        }

        private void OnTargetSequencerStateChanged(object sender, EventArgs eventArgs)
        {
            // The session id is read here, on the connection's thread, so that an event of a
            // connection closed before the dispatcher runs the handler is dropped.
            int sessionId = this.GetConnectionSessionId();

            GlobalsHost.Instance.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => OnTargetSequencerStateChanged(sessionId)));
        }

        private void OnTargetSequencerStateChanged(int connectionSessionId)
        {
            System.Diagnostics.Trace.Assert(GlobalsHost.Instance.Dispatcher.CheckAccess());

            if (connectionSessionId == GetConnectionSessionId())
            {
                System.Diagnostics.Trace.Assert(this.ConnectionState == ConnectionState.Connected);

                try
                {
                    // The event carries no state, so the current state is fetched from the target
                    // here, on the dispatcher thread.
                    targetSequencerState = GetTargetSequencerState(connectionData.connection);

                    if (connectionData.isMonitoringExpressions)
                    {
                        // Pause monitoring on pause or stop
                        this.monitoredExpressionsModel.IsActive = targetSequencerState == SequencerState.Running || targetSequencerState == SequencerState.Completed;
                    }

                    // The pause flag is cleared on every state change. A pause request only lasts
                    // until the next reported state.
                    if (this.isPauseRequestIssued && this.targetSequencerState == SequencerState.Running)
                    {
                        // This shouldn't happen (with 2.2), but sequencer state does still support pausing, so compensate
                        // if things happen unexpectedly (the reason For PauseOnNextStep being discontinued is not documented).
                        // Might happen if the last step happens at almost exactly the same time as the pause request is issued
                        log.Warn("Encountered sequencer state set to running after successfully issuing pause request");
                    }
                    this.isPauseRequestIssued = false; // Cancel the pause request automatically if pause isn't encountered immediately now

                    if (this.TargetSequencerStateChanged != null)
                        this.TargetSequencerStateChanged(this, new EventArgs());
                }
                catch (ConnectionException ex)
                {
                    log.Error("State change event received, but unable to get current target sequencer state", ex);
                }
            }
            else
            {
                log.Warn("State change event received, but the receiving connection has been closed. Ignoring event");
            }
        }

        private void OnSequenceMonitoringUpdated(object sender, EventArgs e)
        {
            // The session id is captured here, on the connection's thread, before dispatching. If
            // the connection is closed or replaced before the dispatcher runs the handler, the ids
            // differ and the update is ignored.
            int sessionId = this.GetConnectionSessionId();

            GlobalsHost.Instance.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => this.OnSequenceMonitoringUpdated(sessionId)));
        }

        private void OnSequenceMonitoringUpdated(int connectionSessionId)
        {
            System.Diagnostics.Trace.Assert(GlobalsHost.Instance.Dispatcher.CheckAccess());

            if (connectionSessionId == GetConnectionSessionId())
            {
                System.Diagnostics.Trace.Assert(this.ConnectionState == ConnectionState.Connected);

                try
                {
                    // Updates that arrive while not Following are ignored. Monitoring events after
                    // RestoreEditingState therefore do nothing.
                    if (this.EditingState == EditingState.Following)
                        this.ProcessMonitoringStepUpdate();
                }
                catch (MivetixClientEnv.ConnectionException ex)
                {
                    log.Error("Sequence update change event received, but unable to get current sequence step id", ex);
                }
            }
            else
            {
                log.Warn("State change event received, but the receiving connection has been closed. Ignoring event");
            }
        }

        private void NotifyStateChanged()
        {
            if (this.StateChanged != null)
                this.StateChanged(this, new EventArgs());
        }

        private void NotifyEditingStateChanged()
        {
            if (this.EditingStateChanged != null)
                this.EditingStateChanged(this, new EventArgs());
        }

        /// <summary>
        /// The script model is updated before ToolSetChanged fires, so handlers already see the new
        /// tools there.
        /// </summary>
        private void NotifyToolSetChanged()
        {
            scriptModel.Update(data != null ? data.Tools : null);

            if (this.ToolSetChanged != null)
                this.ToolSetChanged(this, new EventArgs());
        }

        private void NotifyErrorListChanged()
        {
            if (this.ErrorListChanged != null)
                this.ErrorListChanged(this, new EventArgs());
        }

        /// <summary>
        /// Returns the InternalProjectData instance itself, so listeners subscribe to its events
        /// directly.
        /// </summary>
        public IProjectModel Project
        {
            get
            {
                if (!this.IsProjectOpen)
                    throw new InvalidOperationException("No project is open");

                return data;
            }
        }

        /// <summary>
        /// followedModel is assigned by BeginMonitoring. It is either this model or a read-only
        /// nested one.
        /// </summary>
        public IProjectModel FollowedProject
        {
            get
            {
                if (this.ConnectionState != ConnectionState.Connected)
                    throw new InvalidOperationException("Not connected");

                return followedModel.Project;
            }
        }

        /// <summary>
        /// Serves both as MainModel's state, through public fields written directly, and as the
        /// IProjectModel given to views. Views use its properties and its sequence-editing methods.
        /// It tracks the modified flag and raises the project-level events.
        /// </summary>
        class InternalProjectData : IProjectModel
        {
            public IConfigSchema configSchema;

            public IConfig config;

            public string maxTimeConfigKey;

            /// <summary>
            /// Keyed by sequence name. RenameSequence swaps in a new dictionary, so a reference
            /// kept to the old one misses later renames.
            /// </summary>
            public IDictionary<string, SequenceModel> SequencesByName;

            public string projectName;

            public string projectPath;

            public DateTime projectCreationTimestamp;

            public string lastDeployedSequenceName;

            public string targetAddress;

            public bool isModified;

            public IEnumerable<IErrorItem> errors;

            public IScriptInterpreterModel scriptModel;

            /// <summary>
            /// The parsed script of the last Check() that succeeded, or null after any check error.
            /// </summary>
            public IScriptObject currentScript;

            public bool isReadOnly;

            /// <summary>
            /// The defaults describe an empty, unmodified project with no path, so it counts as
            /// new. It also has an empty schema with its default configuration and the default
            /// target address.
            /// </summary>
            public InternalProjectData()
            {
                this.Tools = new List<IToolRecord>();

                this.configSchema = MivetixClientEnv.ConfigSchema.Empty;
                this.config = configSchema.CreateDefaultConfiguration();
                this.maxTimeConfigKey = string.Empty;

                this.SequencesByName = new Dictionary<string, SequenceModel>();

                this.projectName = string.Empty;
                this.projectPath = string.Empty;
                this.projectCreationTimestamp = DateTime.Now;

                this.targetAddress = "10.254.1.1";

                this.isModified = false;

                errors = new List<IErrorItem>();

                this.isReadOnly = false;
            }

            /// <summary>
            /// Unlike InternalAddSequence, this marks the project modified and raises SequenceAdded
            /// and then SequencesChanged. A duplicate name throws from the dictionary before any of
            /// that.
            /// </summary>
            public SequenceModel AddSequence(string name)
            {
                SequenceModel sequence = new SequenceModel(this, name);

                this.InternalAddSequence(sequence);
                this.SetIsModified(true);

                if (SequenceAdded != null)
                    SequenceAdded(this, new SequenceAddedEventArgs(sequence));

                if (SequencesChanged != null)
                    SequencesChanged(this, new SequencesChangedEventArgs());

                return sequence;
            }

            /// <summary>
            /// Adds the sequence without touching the modified flag or raising events, which suits
            /// loading and the Main sequence of a new project. The Updated subscription makes later
            /// edits mark the project modified.
            /// </summary>
            internal void InternalAddSequence(SequenceModel sequence)
            {
                SequencesByName.Add(sequence.Name, sequence);

                sequence.Updated += OnSequenceUpdated;
            }

            private void OnSequenceUpdated(SequenceUpdatedEventArgs eventArgs)
            {
                // IsModifiedChanged fires only on the first change after a clean state, not on
                // every sequence update.
                bool modifiedNotify = !isModified;
                isModified = true;

                if (SequenceUpdated != null)
                    SequenceUpdated(eventArgs);

                if (modifiedNotify)
                {
                    this.NotifyIsProjectModifiedChanged();
                }
            }

            internal void NotifyIsProjectModifiedChanged()
            {
                if (this.IsModifiedChanged != null)
                    this.IsModifiedChanged(this, new EventArgs());
            }

            /// <summary>
            /// Removes by the sequence's current name. A sequence that is not in the map still gets
            /// unsubscribed, and the events still fire.
            /// </summary>
            public void RemoveSequence(SequenceModel sequence)
            {
                SequencesByName.Remove(sequence.Name);

                sequence.Updated -= OnSequenceUpdated;
                this.SetIsModified(true);

                if (SequenceRemoved != null)
                    SequenceRemoved(this, new SequenceRemovedEventArgs(sequence));

                if (SequencesChanged != null)
                    SequencesChanged(this, new SequencesChangedEventArgs());

                // Removing a sequence can leave statements that refer to it, so all sequences are
                // re-checked.
                this.CheckSequenceStatements();
            }

            public void RenameSequence(string name, string newName)
            {
                SequenceModel sequence = null;
                if (SequencesByName.TryGetValue(name, out sequence))
                {
                    // The renamed map is built on a copy. A duplicate newName throws from Add
                    // before the sequence or the live map is changed.
                    IDictionary<string, SequenceModel> mapFilter = new Dictionary<string, SequenceModel>(SequencesByName);

                    mapFilter.Remove(name);

                    mapFilter.Add(newName, sequence);

                    sequence.SetName(newName);

                    SequencesByName = mapFilter;

                    if (SequenceRenamed != null)
                        SequenceRenamed(this, new SequenceRenamedEventArgs(sequence, name));
                }
                else
                {
                    throw new ArgumentException("Sequence not found: " + name);
                }
            }

            /// <summary>
            /// Example: on an unmodified project, SetIsModified(true) flips the flag and notifies.
            /// A second call with true notifies nothing.
            /// </summary>
            internal void SetIsModified(bool isModified)
            {
                // Holds the old value. Listeners are notified only when the flag actually flips.
                bool changed = this.isModified;
                this.isModified = isModified;

                if (changed != isModified)
                {
                    this.NotifyIsProjectModifiedChanged();
                }
            }

            public string Name
            {
                get { return this.projectName; }
            }

            public string Path
            {
                get { return this.projectPath; }
            }

            public bool IsNew
            {
                // An empty path means the project has never been saved. Deployed copies use
                // placeholder paths, so they are not new.
                get { return this.projectPath == string.Empty; }
            }

            public bool IsModified
            {
                get { return this.isModified; }
            }

            /// <summary>
            /// The setter raises IsReadOnlyChanged on every set, even when the value does not
            /// change.
            /// </summary>
            public bool IsReadOnly
            {
                get { return this.isReadOnly; }
                set
                {
                    this.isReadOnly = value;

                    if (this.IsReadOnlyChanged != null)
                        this.IsReadOnlyChanged(this, new EventArgs());
                }
            }

            /// <summary>
            /// Always has a value. Files use the file's creation time, while new, stream-loaded and
            /// deployed projects use the moment they were created in memory.
            /// </summary>
            public Nullable<DateTime> CreationTimestamp
            {
                get { return new Nullable<DateTime>(this.projectCreationTimestamp); }
            }

            public IToolRecord CoreTool
            {
                get { return scriptModel.CoreTool;  }
            }

            /// <summary>
            /// Replaced as a whole by loading, importing and connecting. MainModel passes it to the
            /// script model through NotifyToolSetChanged.
            /// </summary>
            public IEnumerable<IToolRecord> Tools
            {
                get;
                set;
            }

            /// <summary>
            /// Yields sequences in dictionary enumeration order, the same order
            /// DoDeserializeProject uses for saving.
            /// </summary>
            public IEnumerable<SequenceModel> Sequences
            {
                get
                {
                    foreach (KeyValuePair<string, SequenceModel> oneSequence in SequencesByName)
                        yield return oneSequence.Value;
                }
            }

            public string TargetAddress
            {
                get { return this.targetAddress; }
            }

            public IConfigSchema ConfigSchema
            {
                get { return this.configSchema; }
            }

            public string MaxTimeConfigKey
            {
                get { return this.maxTimeConfigKey; }
            }

            public IConfig Config
            {
                get { return this.config; }
            }

            public event EventHandler IsModifiedChanged;

            public event EventHandler IsReadOnlyChanged;

            public event SequencesChangedHandler SequencesChanged;

            public event SequenceAddedHandler SequenceAdded;

            public event SequenceRemovedHandler SequenceRemoved;

            public event SequenceRenamedHandler SequenceRenamed;

            public event SequenceUpdatedHandler SequenceUpdated;
            
            /// <summary>
            /// Re-runs each sequence's own statement check. It is called after tool set changes,
            /// after loads and after a sequence is removed.
            /// </summary>
            internal void CheckSequenceStatements()
            {
                foreach(SequenceModel sequence in this.Sequences)
                {
                    sequence.CheckStatements();
                }
            }
        }



        /// <summary>
        /// Pairs the live connection with whether expression monitoring started on it. The
        /// sequencer state handler toggles monitoring only when the flag is set.
        /// </summary>
        class ConnectionData
        {
            public MivetixClientEnv.LPI.V3_0.IConnection connection;

            public bool isMonitoringExpressions;
        }
    }
}
