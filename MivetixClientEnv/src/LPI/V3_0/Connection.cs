using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

using log4net;

using MivetixNET;
using PririNix;
using MivetixClientEnv.LPI.V3_0.Types;

namespace MivetixClientEnv.LPI.V3_0
{
    /// <summary>
    /// Class represents a V3 connection to the remote target. Implements the <see cref="IConnection"/> interface.
    /// </summary>
    public class Connection : IConnection
    {
        /// <summary>
        /// Standard toolset.
        /// </summary>
        public const int TOOLSET_DEPLOYMENT = 5;
        /// <summary>
        /// Toolset used for manual control.
        /// </summary>
        public const int TOOLSET_MANUALCONTROL = 10;

        /// <summary>
        /// Logger for this class.
        /// </summary>
        static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


        /// <summary>
        /// Timeout in milliseconds used for all remote calls.
        /// </summary>
        static int operationTimeout = 5000;

        /// <summary>
        /// State of this connection.
        /// </summary>
        State state = State.Disconnected;
        
        /// <summary>
        /// Address of remote target.
        /// </summary>
        string targetAddress;
        
        /// <summary>
        /// Config schema of remote target.
        /// </summary>
        IConfigSchema configSchema;
        
        /// <summary>
        /// Tools available on remote target.
        /// </summary>
        IList<IToolRecord> tools;
        
        /// <summary>
        /// Remote V3 client object.
        /// </summary>
        Client client;
        
        /// <summary>
        /// The most log entries one read asks for.
        /// </summary>
        internal const int MAX_LOGENTRY_COUNT = 100;

        /// <summary>
        /// Start of the Unix timestamps the target sends.
        /// </summary>
        static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Max time config key support string.
        /// </summary>
        static readonly string MAXTIME_CONFIGKEY = "MaxTime";
        

        /// <summary>
        /// Creates a connection instance.
        /// </summary>
        /// <param name="targetAddress"> Address of target </param>
        public Connection (string targetAddress)
        {
            // Only stored here; nothing is contacted until Connect is called.
            this.targetAddress = targetAddress;
        }

        /// <summary>
        /// Connects to remote target.
        /// </summary>
        public void Connect ()
        {
            // A connection that is already open is never replaced, so the locked client and its
            // event hook stay unique per instance.
            if (state == State.Connected)
            {
                throw new InvalidOperationException("Already connected");
            }

            // Everything is built in locals and copied into fields only after every step succeeds,
            // so a failed Connect leaves this instance Disconnected with its previous fields
            // untouched.
            Client client = new Client ();

            try
            {
                // The port is fixed; only the host comes from the constructor.
                client.Connect (targetAddress, 9090);
            } catch (ProtocolException e)
            {
                log.Error("Protocol exception while trying to connect", e);
                throw new ConnectionException("Unable to connect");
            } catch (TransportException e)
            {
                log.Error("Transport exception while trying to connect", e);
                throw new ConnectionException("Unable to connect");
            }

            // The target is locked before its schema and tools are read. Every failure from here
            // on closes the client before rethrowing, so no half-open client is left behind.
            try
            {                
                client.Service.Lock().Execute (operationTimeout);
            } catch (Exception e)
            {
                SilentlyClose(client);
                log.Error("Failed to lock target", e);
                throw new ConnectionException("Unable to connect");
            }

            IConfigSchema configSchema;
            IList<IToolRecord> tools;

            // A schema with an unknown setting type, or a tool with an unparsable default value or
            // a negative toolset, fails here and aborts the whole connect.
            try
            {
                configSchema = GetConfigSchema(client);
                tools = GetTools(client);
            } catch (Exception e)
            {
                SilentlyClose(client);
                log.Error("Failed getting target data", e);
                throw new ConnectionException("Unable to connect");
            }

            try
            {
                // Hook up to target events
                client.ServerEvent += new ServerEventHandler(OnServerEvent);
            } catch (Exception e)
            {
                SilentlyClose(client);
                log.Error("Failed setting up server event callback or log client", e);
                throw new ConnectionException("Unable to connect");
            }

            // Fields are assigned only here, after every remote step has succeeded.
            this.configSchema = configSchema;
            this.tools = tools;
            this.client = client;
            this.state = State.Connected;
        }

        /// <summary>
        /// Disconnects from remote target.
        /// </summary>
        public void Disconnect ()
        {
            // Calling this twice throws; a failed release does not, because cleanup runs in the
            // finally block.
            if (this.state == State.Disconnected)
            {
                throw new InvalidOperationException("Not connected");
            }

            // Release is best effort: the finally block below closes the client and resets the
            // state whether or not it succeeds.
            try
            {
                // Done with target - release it
                client.Service.Release().Execute(operationTimeout);
            } 
            catch (Exception e)
            {
                // Just warn that we weren't able to release the target - there is nothing
                // more we can do, and the target may still be usable for others.
                log.Warn("Failed releasing target. Error swallowed", e);
            } 
            finally 
            {
                SilentlyClose(client);

                // A new delegate over the same instance method compares equal, so this removes the
                // handler added in Connect.
                client.ServerEvent -= new ServerEventHandler(OnServerEvent);

                // After this, calls that go through client fail, and their own catch blocks report
                // that as ConnectionException.
                client = null;
                state = State.Disconnected;
            }
        }

        /// <summary>
        /// Gets sequencer state from remote target.
        /// </summary>
        /// <returns> Current <see cref="SequencerState"/> </returns>
        public SequencerState GetSequencerState()
        {
            if (this.state != State.Connected)
            {
                throw new InvalidOperationException("Not connected");
            }

            try
            {
                // Convert throws ArgumentException for a state it does not map; that is wrapped
                // below like a transport error.
                V3_0.Types.SequencerState s = client.Service.GetSequencerState().Execute(operationTimeout);
                return Convert(s);
            }
            catch (Exception e)
            {
                log.Warn("Failed getting sequencer state", e);
                throw new ConnectionException("Unable to get sequencer state");
            }
        }

        /// <summary>
        /// Current state of connection.
        /// </summary>
        public State CurrentState
        {
            get
            {
                return state;
            }
        }

        /// <summary>
        /// <see cref="IConfigSchema"/> of remote target if connected.
        /// Throws <exception cref="InvalidOperationException"/> if <see cref="CurrentState"/> is not <see cref="State.Connected"/>.
        /// </summary>
        public IConfigSchema ConfigSchema
        {
            get
            {
                // Returns the schema cached by the last successful Connect; it is not refreshed
                // until the next Connect.
                if (CurrentState != State.Connected)
                    throw new InvalidOperationException("Connection not open");
                return configSchema;
            }
        }

        /// <summary>
        /// <see cref="ConfigKey"/> Max time config key support string.
        /// </summary>
        public string MaxTimeConfigKey
        {
            get
            {
                return MAXTIME_CONFIGKEY;
            }
        }

        /// <summary>
        /// Tools available on remote target if connected.
        /// Throws <exception cref="InvalidOperationException"/> if <see cref="CurrentState"/> is not <see cref="State.Connected"/>.
        /// </summary>
        public IList<IToolRecord> Tools
        {
            get
            {
                // Returns the list cached by the last successful Connect; it is not refreshed
                // until the next Connect.
                if (CurrentState != State.Connected)
                    throw new InvalidOperationException("Connection not open");
                return tools;
            }
        }

        /// <summary>
        /// Toolset used deploy a sequence - used to filter out eligible tools.
        /// </summary>
        public int DeploymentToolSet
        {
            get
            {
                return TOOLSET_DEPLOYMENT;
            }
        }

        /// <summary>
        /// Toolset used for manual control toolset - used to filter out eligible tools.
        /// </summary>
        public int ManualControlToolSet
        {
            get
            {
                return TOOLSET_MANUALCONTROL;
            }
        }

        /// <summary>
        /// Gets available tools by querying a remote <see cref="Client"/>.
        /// </summary>
        /// <param name="client"> Client to query. </param>
        /// <returns></returns>
        private IList<IToolRecord> GetTools(Client client)
        {
            // Builds one ToolRecord per wire tool and one MethodRecord slot per wire method. Any
            // invalid argument default or negative toolset throws and discards the whole list.
            IList<IToolRecord> _tools = new List<IToolRecord>();
            IList<V3_0.Types.Tool> toolNames;

            try
            {
                toolNames = client.Service.GetTools().Execute(operationTimeout);
            }
            catch (Exception e)
            {
                log.Error("Failed to get tool set", e);
                throw new ConnectionException("Unable to communicate with remote side");
            }

            // An empty list from the target yields an empty tool list, not an error.
            foreach (MivetixClientEnv.LPI.V3_0.Types.Tool toolWireData in toolNames)
            {
                // The array length follows the wire list, so positions match the remote method
                // order.
                IMethodRecord[] b_methods = new IMethodRecord[toolWireData.methods.Count];
                for (int iMethod = 0; iMethod < b_methods.Length; iMethod++)
                {
                    V3_0.Types.Method m2 = toolWireData.methods[iMethod];

                    // Get method type
                    ToolMethodType methodType;
                    switch (m2.methodType)
                    {
                        case MethodType.Getter:
                            methodType = ToolMethodType.Getter;
                            break;
                        case MethodType.GetterAndSetter:
                            methodType = ToolMethodType.GetterAndSetter;
                            break;
                        case MethodType.Setter:
                            methodType = ToolMethodType.Setter;
                            break;
                        // continue moves to the next method; its empty slot of b_methods is
                        // dropped when the tool record is made.
                        default:
                            log.Warn("Ignoring method of unknown type: " + m2.methodType.ToString());
                            continue;
                    }

                    // Get return type
                    MivetixNET.ValueType returnType = Convert(m2.returnType);

                    // Gather parameter data
                    IToolMethodArgument[] parameters = new IToolMethodArgument[m2.arguments.Count];
                    for (int iArg = 0; iArg < m2.arguments.Count; iArg++)
                    {
                        MivetixNET.ValueType argParameterType = Convert(m2.arguments[iArg].type);

                        string defaultValueRaw = m2.arguments[iArg].defaultValue;
                        // Item1 reports whether the text parsed as argParameterType; Item2 holds
                        // the parsed value.
                        System.Tuple<bool, MivetixNET.Value> defaultValueTuple = TypeSystem.ValueFromString(
                            defaultValueRaw, argParameterType);

                        if (!defaultValueTuple.Item1) {
                            log.Error("Received tool method with invalid default value string: " + defaultValueRaw);
                            throw new ConnectionException("Invalid toolset");
                        }

                        parameters[iArg] = new ToolMethodArgument(
                            argParameterType, m2.arguments[iArg].name, defaultValueTuple.Item2, m2.arguments[iArg].description);
                    }

                    // Zero is accepted; only negative ids are rejected.
                    if (m2.toolSet < 0)
                    {
                        log.Error("Received tool method with negative toolset id: " + m2.toolSet.ToString());
                        throw new ConnectionException("Invalid toolset");
                    }

                    // Get remaining
                    string description = m2.description;
                    // durationExpression is passed on as received, without evaluation.
                    b_methods[iMethod] = new MethodRecord(m2.name, description, m2.toolSet, parameters, m2.durationExpression, methodType, returnType);
                }

                _tools.Add(new ToolRecord(toolWireData.name, b_methods.Where(m => m != null).ToArray()));
            }

            return _tools;
        }

        /// <summary>
        /// Immediately apply a config and script loading it, finally executing the script.
        /// </summary>
        /// <param name="config"> <see cref="IConfig"/> to apply. </param>
        /// <param name="script"> Script contents. </param>
        /// <returns> Execution id. </returns>
        public int Run(IConfig config, string script)
        {
            // The deployment is built inside the try, so a null config is also reported as
            // ConnectionException.
            try {                
                return client.Service.Run(CreateDeployment(config, script), false).Execute(operationTimeout);
            } 
            catch (Exception e)
            {
                log.Error("Run operation failed", e);
                throw new ConnectionException("Run operation failed");
            }
        }

        /// <summary>
        /// Immediately apply a config and script loading it.
        /// </summary>
        /// <param name="config"> <see cref="IConfig"/> to apply. </param>
        /// <param name="script"> Script contents. </param>
        public void RunManually(IConfig config, string script)
        {
            try {                
                // Same request as Run with the second argument true; the returned value is
                // discarded.
                client.Service.Run(CreateDeployment(config, script), true).Execute(operationTimeout);
            } 
            catch (Exception e)
            {
                log.Error("Run manually operation failed", e);
                throw new ConnectionException("Run manually operation failed");
            }
        }

        /// <summary>
        /// Gets all stored sequences.
        /// </summary>
        /// <returns>
        /// Enumerable of <see cref="ISequenceRecord"/> instances.
        /// </returns>
        public IEnumerable<ISequenceRecord> GetSequences()
        {
            try 
            {
                IList<V3_0.Types.SequenceRecord> sequenceData = client.Service.GetSequences().Execute(operationTimeout);

                IList<ISequenceRecord> sequences = new List<ISequenceRecord>();
                // An empty list from the target yields an empty result; any conversion error below
                // is wrapped like a transport error.
                foreach (V3_0.Types.SequenceRecord sData in sequenceData)
                {
                    // .NET and integer timestamps: http://stackoverflow.com/a/7540864
                    DateTime stamp = UnixEpoch.AddSeconds(sData.creationTimestamp).ToLocalTime();

                    // stamp is creationTimestamp seconds after 1970-01-01 UTC, in local time.
                    sequences.Add(
                        new SequenceRecord(sData.id, sData.name, stamp)
                    );
                }

                return sequences;
            }
            catch (Exception e)
            {
                log.Error("Getting list of stored sequences failed", e);
                throw new ConnectionException("Unable to get list of stored sequences");
            }            
        }

        /// <summary>
        /// Get sequence record by id.
        /// </summary>
        /// <param name="id"> Id of sequence </param>
        /// <returns> 
        /// <see cref="ISequenceRecord" /> of specified sequence.
        /// Null if sequence does not exist.
        /// </returns>
        public ISequenceRecord GetSequenceById(int id)
        {
            try
            {
                IList<V3_0.Types.SequenceRecord> seqRecords = client.Service.GetSequenceById(id).Execute(operationTimeout);
                // One id must match at most one record.
                int count = seqRecords.Count();
                // This throw is caught by the catch below, so the caller sees the generic
                // get-by-id ConnectionException.
                if (count != 0 && count != 1) 
                {
                    throw new ConnectionException("Unable to get list of stored sequences");
                }
                // An unknown id is not an error: it returns null.
                if (count == 0)
                {
                    return null;
                }
                V3_0.Types.SequenceRecord seq = seqRecords.First();

                // .NET and integer timestamps: http://stackoverflow.com/a/7540864
                DateTime stamp = UnixEpoch.AddSeconds(seq.creationTimestamp).ToLocalTime();

                // Same seconds-since-1970 conversion as in GetSequences.
                return new SequenceRecord(seq.id, seq.name, stamp);
            }
            catch (Exception e)
            {
                log.Error("Getting sequence by id failed", e);
                throw new ConnectionException("Unable to get sequence by id");
            }
        }

        /// <summary>
        /// Gets id of the current active sequence. 
        /// </summary>
        /// <returns> 
        /// Sequence Id. 
        /// </returns>
        public int GetActiveSequenceId()
        {
            try
            {
                return client.Service.GetActiveSequenceId().Execute(operationTimeout);
            }
            catch (Exception e)
            {
                log.Error("Getting active sequence id failed", e);
                throw new ConnectionException("Unable to get id of the active sequence");
            }
        }

        /// <summary>
        /// Set the current active sequence. 
        /// </summary>
        /// <returns> 
        /// Success. 
        /// </returns>
        /// <param name="id"> Id of sequence </param>
        public bool SetActiveSequenceId(int id)
        {
            try
            {
                return client.Service.SetActiveSequenceId(id).Execute(operationTimeout);
            }
            catch (Exception e)
            {
                log.Error("Setting active sequence id failed", e);
                throw new ConnectionException("Unable to set id of the active sequence");
            }
        }

        /// <summary>
        /// Gets sequence step id of running sequence.
        /// </summary>
        /// <returns>
        /// sequence step id
        /// </returns>
        /// <param name="runId"> Id of running sequence </param>
        public int GetSequenceStepId(int runId)
        {
            try
            {
                return client.Service.GetSequenceStepId(runId).Execute(operationTimeout);
            }
            catch (Exception e)
            {
                log.Error("Get sequence step id failed", e);
                throw new ConnectionException("Unable to get sequence step id");
            }
        }

        /// <summary>
        /// Finds sequence Id by name of sequence.
        /// </summary>
        /// <returns>
        /// Sequenece Id
        /// </returns>
        /// <param name="name"> Name of sequence </param>
        public int FindSequenceIdByName(string name)
        {
            try
            {
                return client.Service.FindSequenceIdByName(name).Execute(operationTimeout);
            }
            catch (Exception e)
            {
                log.Error("Finding sequenece id by name failed", e);
                throw new ConnectionException("Unable to find sequence id by name");
            }
        }

        /// <summary>
        /// Deletes a stored sequence by Id.
        /// Return success iff sequence exists.
        /// </summary>
        /// <returns>
        /// The sequence.
        /// </returns>
        /// <param name="id"> Id </param>
        public bool DeleteSequence(int id)
        {
            try
            {
                return client.Service.DeleteSequence(id).Execute(operationTimeout);
            }
            catch (Exception e)
            {
                log.Error("Delete sequence operation failed", e);
                throw new ConnectionException("Unable to delete sequence");
            }
        }

        /// <summary>
        /// Gets data blob stored in memory associated with stored sequence.
        /// </summary>
        /// <returns>
        /// Was there a registered data blob
        /// </returns>
        /// <param name="id"> Id of sequence </param>
        /// <param name="key"> Key of data blob registry</param>
        /// <param name="data"> Data blob associated with sequence key </param>
        public bool GetTemporarySequenceAssociatedData(int id, int key, out string data)
        {
            // data stays null whenever false is returned; the target's data is copied only on
            // success.
            data = null;
            try
            {
                V3_0.Types.DataResult result = client.Service.GetTemporarySequenceAssociatedData(id, key).Execute(operationTimeout);
                if (result.success) 
                {
                    data = result.data;
                }
                return result.success;
            }
            catch (Exception e)
            {
                log.Error("Get temporary sequence associated data operation failed", e);
                throw new ConnectionException("Unable to get sequence associated data");
            }
        }

        /// <summary>
        /// Sets data blob store in memory associated with stored sequence.
        /// </summary>
        /// <returns>
        /// Success
        /// </returns>
        /// <param name="id"> Id of sequence </param>
        /// <param name="key"> Key of data blob registry</param>
        /// <param name="data"> Data blob associated with sequence key </param>
        public bool SetTemporarySequenceAssociatedData(int id, int key, string data)
        {
            try
            {
                return client.Service.SetTemporarySequenceAssociatedData(id, key, data).Execute(operationTimeout);
            }
            catch (Exception e)
            {
                log.Error("Set temporary sequence associated data operation failed", e);
                throw new ConnectionException("Unable to set sequence associated data");
            }
        }

        /// <summary>
        /// Gets data blob stored in database associated with stored sequence.
        /// </summary>
        /// <returns>
        /// Was there a registered data blob
        /// </returns>
        /// <param name="id"> Id of sequence </param>
        /// <param name="key"> Key of data blob registry</param>
        /// <param name="data"> Data blob associated with sequence key </param>
        public bool GetSequenceAssociatedData(int id, int key, out string data)
        {
            // Same contract as the temporary variant: data stays null unless success is reported.
            data = null;
            try
            {
                V3_0.Types.DataResult result = client.Service.GetSequenceAssociatedData(id, key).Execute(operationTimeout);
                if (result.success) 
                {
                    data = result.data;
                }
                return result.success;
            }
            catch (Exception e)
            {
                log.Error("Get sequence associated data operation failed", e);
                throw new ConnectionException("Unable to get sequence associated data");
            }
        }

        /// <summary>
        /// Sets data blob stored in database associated with stored sequence.
        /// </summary>
        /// <returns>
        /// Success
        /// </returns>
        /// <param name="id"> Id of sequence </param>
        /// <param name="key"> Key of data blob registry</param>
        /// <param name="data"> Data blob associated with sequence key </param>
        public bool SetSequenceAssociatedData(int id, int key, string data)
        {
            try
            {
                return client.Service.SetSequenceAssociatedData(id, key, data).Execute(operationTimeout);
            }
            catch (Exception e)
            {
                log.Error("Set sequence associated data operation failed", e);
                throw new ConnectionException("Unable to set sequence associated data");
            }
        }

        /// <summary>
        /// Stores sequence data on target, returning an id by which a deployment to be executed 
        /// can be referenced
        /// </summary>
        /// <param name="name"> Sequence name </param>
        /// <param name="config"> Configuration </param>
        /// <param name="script"> Sequence script </param>
        /// <param name="durationEstimate"> Duration estimate </param>
        /// <param name="setActive"> Make the deployed sequence the active one </param>
        /// <param name="replace"> Replace one or more sequence with the same name, if present </param>
        /// <returns> <see cref="DeployResult"/> representing id and success of the operation </returns>
        public DeployResult Deploy(string name, IConfig config, string script, int durationEstimate, bool setActive, bool replace)
        {
            // A fresh DeployResult is filled from the wire result; id is copied even when success
            // is false.
            DeployResult deployResult = new DeployResult();
            try
            {
                V3_0.Types.DeployResult result = client.Service.Deploy(
                    name, 
                    CreateDeployment(config, script), 
                    durationEstimate, 
                    setActive,
                    replace)
                    .Execute(operationTimeout);
 
                deployResult.success = result.success;
                deployResult.id = result.id;
            }
            catch (Exception e)
            {
                log.Error("Deploy operation failed", e);
                throw new ConnectionException("Deploy operation failed");
            }

            return deployResult;
        }

        /// <summary>
        /// Executes a deployed sequence.
        /// </summary>
        /// <param name="sequenceId"> Id of sequence to run </param>
        /// <returns> Success </returns>
        public bool RunDeployed(int sequenceId)
        {
            try
            {
                return client.Service.RunDeployed(sequenceId).Execute(operationTimeout);
            } 
            catch (Exception e)
            {
                log.Error("Run deployed sequence operation failed", e);
                throw new ConnectionException("Unable to run deployed sequence");
            }
        }

        /// <summary>
        /// Requests a currently running sequence to pause at the next opportunity.
        /// </summary>
        /// <returns> Success </returns>
        public bool RequestPause()
        {
            try
            {
                return client.Service.RequestPause().Execute(operationTimeout);
            } 
            catch (Exception e)
            {
                log.Error("Request pause operation failed", e);
                throw new ConnectionException("Unable to request a sequence pause");
            }
        }

        /// <summary>
        /// Requests a currently paused sequence to resume from its paused state
        /// </summary>
        /// <returns> Success </returns>
        public bool RequestResume()
        {
            try
            {
                return client.Service.RequestResume().Execute(operationTimeout);
            } 
            catch (Exception e)
            {
                log.Error("Request resume operation failed", e);
                throw new ConnectionException("Unable to request a sequence resume");
            }
        }

        /// <summary>
        /// Requests a currently running sequence to cancel any pending request for a pause
        /// </summary>
        /// <returns> Success </returns>
        public bool CancelPauseRequest()
        {
            try
            {
                return client.Service.CancelPauseRequest().Execute(operationTimeout);
            } 
            catch (Exception e)
            {
                log.Error("Request cancel operation failed", e);
                throw new ConnectionException("Unable to cancel sequence pause request");
            }
        }

        /// <summary>
        /// Start monitoring execution of the remote sequencer state.
        /// </summary>
        /// <returns> Monitor session including the script fingerprint </returns>
        public MonitorSession BeginMonitor()
        {
            // Fields of output are filled before the fingerprint is checked, but output is
            // returned only once all 32 characters parse.
            MonitorSession output = new MonitorSession();

            V3_0.Types.MonitorSession result;
            try
            {
                output.scriptFingerprint = new byte[16];
                result = client.Service.BeginMonitor().Execute(operationTimeout);
            }
            catch (Exception e)
            {
                log.Error("Begin monitor operation failed", e);
                throw new ConnectionException("Unable to begin sequence monitoring");
            }

            output.success = result.success;
            output.seqId = result.seqId;
            output.runId = result.runId;

            // The fingerprint arrives as 32 hex characters and becomes 16 bytes, two characters
            // per byte. For example, "0aff..." gives 0x0A, 0xFF, and so on.
            if (result.scriptFingerprint.Length != 32)
            {
                log.Error("Begin monitor operation failed - unexpected script fingerprint length");
                throw new ConnectionException("Invalid script fingerprint");
            }
            try
            {
                // i steps by two over the text; i/2 is the byte index, 0 to 15.
                for (int i = 0; i < 32; i += 2)
                {
                    // ToInt32 with base 16 throws FormatException on a non-hex pair; that is
                    // caught below.
                    byte raw = System.Convert.ToByte(System.Convert.ToInt32(result.scriptFingerprint.Substring(i, 2), 16));
                    output.scriptFingerprint[i/2] = raw;
                }
            } 
            catch (FormatException e)
            {
                log.Error("Begin monotor operation failed - invalid script fingerprint", e);
                throw new ConnectionException("Invalid script fingerprint");
            }

            return output;
        }

        /// <summary>
        /// Stop and clear monitor event on target.
        /// </summary>
        public void EndMonitor()
        {
            try
            {
                client.Service.EndMonitor().Execute(operationTimeout);
            } 
            catch (Exception e)
            {
                log.Error("End monitor operation failed", e);
                throw new ConnectionException("Unable to end sequence monitoring");
            }
        }

        /// <summary>
        /// Evaluates an expression on the remote target.
        /// </summary>
        /// <param name="expression"> Expression to evaluate. </param>
        /// <returns> The expression evaluation result. </returns>
        public EvaluateResult EvaluateExpression(string expression)
        {
            try 
            {
                // A ConnectionException from Convert for an unparsable value is caught here as
                // well and rethrown with this message.
                return Convert(client.Service.EvaluateExpression(expression).Execute(operationTimeout));
            } 
            catch (Exception e) 
            {                
                log.Error("Evalulate operation failed", e);
                throw new ConnectionException("Unable to evaluate expression");
            }
        }

        /// <summary>
        /// Evaluates a previously stored expression on the remote target.
        /// </summary>
        /// <param name="id"> Expression id. </param>
        /// <returns> Expression evaluation result. </returns>
        public EvaluateResult EvaluateExpression(int id)
        {
            try
            {
                return Convert(client.Service.EvaluateStoredExpression(id).Execute(operationTimeout));
            } 
            catch (Exception e) 
            {                
                log.Error("Evalulate operation failed", e);
                throw new ConnectionException("Unable to evaluate expression");
            }
        }

        /// <summary>
        /// Sends an expression to remote target to be stored.
        /// </summary>
        /// <param name="expression"> String of expression to be stored. </param>
        /// <returns> Whether expression is stored on remote target and its associated id. </returns>
        public StoreExpressionResult StoreExpression(string expression)
        {
            try
            {
                V3_0.Types.StoreExpressionResult result = client.Service.StoreExpression(expression).Execute(operationTimeout);
                // The id is copied as received. The result type is mapped and may throw
                // ArgumentException, which is wrapped below.
                return new StoreExpressionResult(Convert(result.result), result.id);
            } 
            catch(Exception e) 
            {                
                log.Error("Store expression operation failed", e);
                throw new ConnectionException("Unable to store expression");
            }
        }

        /// <summary>
        /// Sends an id to a previously stored expression to be dropped by remote target.
        /// </summary>
        /// <param name="id"> Expression id on remote target. </param>
        /// <returns> Whether expression was returned on remote target. </returns>
        public bool DropExpression(int id)
        {
            try
            {
                return client.Service.DropExpression(id).Execute(operationTimeout);
            } 
            catch (Exception e) 
            {                
                log.Error("Drop expression operation failed", e);
                throw new ConnectionException("Unable to drop expression");
            }
        }

        /// <summary>
        /// Informs remote target to stop immediately.
        /// </summary>
        public void Stop()
        {
            try
            {
                client.Service.Stop().Execute(operationTimeout);
            } 
            catch(Exception e) 
            {
                log.Error("Request to stop target failed", e);
                throw new ConnectionException("Request to stop target failed");
            }
        }

        /// <summary>
        /// Occurs when one of more log entries has been received.
        /// </summary>
        public event LogEntryHandler LogEntriesReceived;

        /// <summary>
        /// Occurs when <see cref="SequencerState"/> changes.
        /// </summary>
        public event EventHandler SequencerStateChanged;

        /// <summary>
        /// Is there an event in the sequence monitor queue
        /// </summary>
        public event EventHandler SequenceMonitoringUpdated;


        /// <summary>
        /// Converts an <see cref="IConfig"/> instance to the corresponding V3 type.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        static Deployment CreateDeployment(IConfig config, string script)
        {
            // Entries are copied in enumeration order. An empty config yields an empty, non-null
            // values list.
            Types.Config configV3 = new Types.Config();
            configV3.values = new List<ConfigSettingValue>();
            foreach (KeyValuePair<string, string> e in config.Entries)
            {
                ConfigSettingValue configValueV3 = new ConfigSettingValue();
                configValueV3.key = e.Key;
                configValueV3.value = e.Value;
                configV3.values.Add(configValueV3);
            }

            return new Deployment () {
                config = configV3, 
                script = script, 
            };
        }

        /// <summary>
        /// Convert this V3 <see cref="V3_0.Types.SequencerState"/> instance to its corresponding L2 instance.
        /// </summary>
        /// <param name="sequencerStateIn"> <see cref="V3_0.Types.SequencerState"/> instance. </param>
        /// <returns> Corresponding <see cref="SequencerState"/> instance. </returns>
        static SequencerState Convert(V3_0.Types.SequencerState sequencerStateIn)
        {
            // Each V3 state maps to the value of the same name. Anything else throws
            // ArgumentException, which GetSequencerState wraps as ConnectionException.
            switch (sequencerStateIn)
            {
                case V3_0.Types.SequencerState.Running:
                    return SequencerState.Running;
                case V3_0.Types.SequencerState.Paused:
                    return SequencerState.Paused;
                case V3_0.Types.SequencerState.Completed:
                    return SequencerState.Completed;
                case V3_0.Types.SequencerState.Interrupted:
                    return SequencerState.Interrupted;
                case V3_0.Types.SequencerState.Crashed:
                    return SequencerState.Crashed;
                case V3_0.Types.SequencerState.TimedOut:
                    return SequencerState.TimedOut;
                default:
                    log.Error("Unexpected sequencer state: " + sequencerStateIn.ToString());
                    throw new ArgumentException("Unexpected enum value");                    
            }            
        }

        /// <summary>
        /// Convert this V3 <see cref="V3_0.Types.LogEventSeverity"/> instance to its corresponding L2 instance.
        /// </summary>
        /// <param name="severityIn"> <see cref="V3_0.Types.LogEventSeverity"/> instance. </param>
        /// <returns> Corresponding <see cref="LogEventSeverity"/> instance. </returns>
        static LogEventSeverity Convert(V3_0.Types.LogEventSeverity severityIn)
        {
            // Unmapped severities throw. When this is reached from ReadLogEntries, the exception
            // is logged and that batch is dropped.
            switch (severityIn)
            {
                case V3_0.Types.LogEventSeverity.Fatal:
                    return LogEventSeverity.Fatal;
                case V3_0.Types.LogEventSeverity.Error:
                    return LogEventSeverity.Error;
                case V3_0.Types.LogEventSeverity.Warn:
                    return LogEventSeverity.Warn;
                case V3_0.Types.LogEventSeverity.Info:
                    return LogEventSeverity.Info;
                case V3_0.Types.LogEventSeverity.Debug:
                    return LogEventSeverity.Debug;
                case V3_0.Types.LogEventSeverity.Trace:
                    return LogEventSeverity.Trace;
                default:
                    log.Error("Unexpected log severity: " + severityIn.ToString());
                    throw new ArgumentException("Unexpected enum value");
            }
        }

        /// <summary>
        /// Conver this V3 <see cref="V3_0.Types.ValueType"/> instance to its corresponding L2 instance.
        /// </summary>
        /// <param name="valueType"> <see cref="V3_0.Types.ValueType"/> instance. </param>
        /// <returns> Corresponding <see cref="ValueType"/> instance. </returns>
        static MivetixNET.ValueType Convert (V3_0.Types.ValueType valueType)
        {
            // Only Void, Boolean, Number and String are mapped. This is used for tool return
            // types, argument types and evaluate result values.
            switch (valueType)
            {
                case V3_0.Types.ValueType.Void:
                    return MivetixNET.ValueType.Void;
                case V3_0.Types.ValueType.Boolean:
                    return MivetixNET.ValueType.Boolean;
                case V3_0.Types.ValueType.Number:
                    return MivetixNET.ValueType.Number;
                case V3_0.Types.ValueType.String:
                    return MivetixNET.ValueType.String;
                default:
                    log.Error("Unexpected value type: " + valueType.ToString());
                    throw new ArgumentException("Unexpected enum value");
            }
        }

        /// <summary>
        /// Convert this V3 <see cref="V3_0.Types.EvaluateResultType"/> instance to its corresponding L2 instance.
        /// </summary>
        /// <param name="evaluateResultType"> <see cref="V3_0.Types.EvaluateResultType"/> instance. </param>
        /// <returns> Corresponding <see cref="EvaluateResultType"/> instance. </returns>
        static EvaluateResultType Convert (V3_0.Types.EvaluateResultType evaluateResultType)
        {
            switch (evaluateResultType)
            {
                case V3_0.Types.EvaluateResultType.OK:
                    return EvaluateResultType.OK;
                case V3_0.Types.EvaluateResultType.Invalid:
                    return EvaluateResultType.Invalid;
                case V3_0.Types.EvaluateResultType.HasSideEffects:
                    return EvaluateResultType.HasSideEffects;
                case V3_0.Types.EvaluateResultType.NotRunning:
                    return EvaluateResultType.NotRunning;
                default:
                    log.Error("Unexpected evaluate result: " + evaluateResultType.ToString());
                    throw new ArgumentException("Unexpected enum value");
            }
        }

        /// <summary>
        /// Convert this V3 <see cref="V3_0.Types.StoreExpressionResultType"/> instance to its corresponding L2 instance.
        /// </summary>
        /// <param name="storeResultType"> <see cref="V3_0.Types.StoreExpressionResultType"/> instance. </param>
        /// <returns> Corresponding <see cref="StoreExpressionResultType"/> instance. </returns>
        static StoreExpressionResultType Convert (V3_0.Types.StoreExpressionResultType storeResultType)
        {
            switch (storeResultType)
            {
                case V3_0.Types.StoreExpressionResultType.OK:
                    return StoreExpressionResultType.OK;
                case V3_0.Types.StoreExpressionResultType.Invalid:
                    return StoreExpressionResultType.Invalid;
                case V3_0.Types.StoreExpressionResultType.HasSideEffects:
                    return StoreExpressionResultType.HasSideEffects;
                default:
                    log.Error("Unexpected value type: " + storeResultType.ToString());
                    throw new ArgumentException("Unexpected enum value");
            }
        }

        /// <summary>
        /// Convert this V3 <see cref="V3_0.Types.EvaluateResult"/> instance to its corresponding L2 instance.
        /// </summary>
        /// <param name="evaluateResult"> <see cref="V3_0.Types.EvaluateResult"/> instance. </param>
        /// <returns> Corresponding <see cref="EvaluateResult"/> instance. </returns>
        static EvaluateResult Convert (V3_0.Types.EvaluateResult evaluateResult)
        {
            // value stays null for every result other than OK; only then is the wire value read
            // and parsed.
            EvaluateResultType type = Convert (evaluateResult.result);
            MivetixNET.Value value = null;

            if (type == EvaluateResultType.OK)
            {
                MivetixNET.ValueType valueType = Convert(evaluateResult.value.type);
                string rawValue = evaluateResult.value.value;

                Tuple<bool, MivetixNET.Value> val = TypeSystem.ValueFromString(
                    evaluateResult.value.value, valueType);

                // A value that does not parse as its declared type throws ConnectionException,
                // which the evaluate methods catch and rethrow.
                if (!val.Item1) {
                    log.Error("Received evaluate result value with invalid default value string: " + rawValue);
                    throw new ConnectionException("Invalid evaluate result");
                }

                value = val.Item2;
            }

            return new EvaluateResult (type, value);
        }

        /// <summary>
        /// Gets config schema from a remote client.
        /// </summary>
        /// <param name="client"> <see cref="Client"/> to query. </param>
        /// <returns> <see cref="IConfigSchema"/> instance. </returns>
        IConfigSchema GetConfigSchema(Client client)
        {
            // Any exception from the request itself is wrapped here; Connect then closes the
            // client.
            V3_0.Types.ConfigSchema configSchemaV3 = null;
            try
            {
                configSchemaV3 = client.Service.GetConfigSchema().Execute(operationTimeout);
            } 
            catch (Exception e)
            {
                log.Error("Failed getting config shema", e);
                throw new ConnectionException("Failed to get config schema");
            }
            
            IList<IConfigSettingGroup> groups = new List<IConfigSettingGroup>();
            // Group and setting order follow the wire lists.
            foreach (V3_0.Types.ConfigSettingGroup csgV3 in configSchemaV3.groups)
            {
                var settings = new List<IConfigSetting>();
                foreach (V3_0.Types.ConfigSetting csV3 in csgV3.settings)
                {
                    String friendlyName = csV3.friendlyName;
                    String description = csV3.description;

                    // Empty friendlyName or description are stored as null, so consumers see one
                    // form of absent value.
                    if (friendlyName == "") friendlyName = null;
                    if (description == "") description = null;

                    IConfigSetting setting;
                    switch (csV3.type)
                    {

                        case V3_0.Types.ConfigSettingType.String:
                            setting = new ConfigStringSetting(csV3.name, csV3.defaultValue, friendlyName, description);
                            break;
                        case V3_0.Types.ConfigSettingType.FileLeaf:
                            setting = new ConfigFileLeafSetting(csV3.name, csV3.defaultValue, friendlyName, description);
                            break;
                        // Only Integer and Enum settings receive domain; the other kinds do not
                        // take it.
                        case V3_0.Types.ConfigSettingType.Integer:
                            setting = new ConfigIntegerSetting(csV3.name, csV3.defaultValue, csV3.domain, friendlyName, description);
                            break;
                        case V3_0.Types.ConfigSettingType.Enum:
                            setting = new ConfigEnumSetting(csV3.name, csV3.defaultValue, csV3.domain, friendlyName, description);
                            break;
                        // An unknown setting type fails the whole schema, and with it Connect.
                        default:
                            log.Error("Failed getting config schema. Unexpected setting type: " + csV3.ToString());
                            throw new ConnectionException("Unable to communicate with remote side"); ;
                    }

                    settings.Add(setting);
                }

                groups.Add(new ConfigSettingGroup(csgV3.name, settings));
            }

            return new ConfigSchema(groups);           
        }

        /// <summary>
        /// Construct a set of L2 <see cref="ILogEvent"/> instances from the provided list of V3 <see cref="V3_0.Types.LogEntry"/>
        /// instances. Then raise the <see cref="LogEntriesReceived"/> event passing along the set of L2 instances.
        /// </summary>
        /// <param name="entriesIn">  List of <see cref="V3_0.Types.LogEntry"/> instances. </param>
        /// <param name="hasOverflow"> Flag indicating whether more events than the server was willing to hold on to were in its event queue. </param>
        void HandleLogEntries(IList<V3_0.Types.LogEntry> entriesIn, bool hasOverflow)
        {
            // With no subscriber, the entries are dropped without being converted.
            if (LogEntriesReceived != null)
            {
                IList<ILogEntry> eventsOut = new List<ILogEntry>();
                // timestamp is seconds after 1970-01-01 00:00 UTC, shown in local time.
                foreach (V3_0.Types.LogEntry entryIn in entriesIn)
                {
                    // Convert timestamp to epoch [http://stackoverflow.com/a/7540864]
                    DateTime epoch = UnixEpoch.AddSeconds (entryIn.timestamp).ToLocalTime ();

                    // Convert severity
                    LogEventSeverity severity = Convert(entryIn.severity);

                    // Add event to output
                    ILogEntry entryOut = new LogEntry (epoch, severity, entryIn.context, entryIn.message);
                    eventsOut.Add (entryOut);
                }
                // Hand list to listener(s)
                LogEntriesReceived (eventsOut, hasOverflow);
            }
        }

        /// <summary>
        /// Callback method handling server events.
        /// </summary>
        /// <param name="sender"> Event sender. </param>
        /// <param name="eventArgs"> Event arguments. </param>
        void OnServerEvent (object sender, ServerEventArgs eventArgs)
        {
            // The checks are separate ifs on one event value, so at most one branch acts; the
            // return only skips the log check.
            if (eventArgs.Event == ServerEvent.SequencerStateChanged)
            {
                SequencerStateChanged?.Invoke(this, new EventArgs());
            }
            if (eventArgs.Event == ServerEvent.SequenceMonitoringUpdate)
            {
                SequenceMonitoringUpdated?.Invoke(this, new EventArgs());
                return;
            }
            if (eventArgs.Event == ServerEvent.LogEntryAdded)
            {
                // Log entries are fetched synchronously inside this handler.
                ReadLogEntries ();
            }
        }

        /// <summary>
        /// Reads log entries from remote target and invokes callback method.
        /// </summary>
        void ReadLogEntries()
        {
            // Keeps fetching while the target reports hasMore. An empty window or any error ends
            // the loop.
            bool needResend = false;
            do
            {
                try
                {
                    Console.WriteLine("Before get log");
                    // This uses a fixed 4000 ms timeout rather than operationTimeout.
                    V3_0.Types.LogWindow logWindow = client.Service.GetLogEntries(MAX_LOGENTRY_COUNT).Execute(4000);
                    Console.WriteLine("After get log");
                    if (logWindow.entries.Count != 0)
                    {
                        HandleLogEntries(logWindow.entries, logWindow.hasOverflow);
                        needResend = logWindow.hasMore;
                    }
                    else 
                    {
                        needResend = false;
                    }
                }
                catch (Exception e)
                {
                    log.Error("Unable to get log entries", e);
                    // Errors are logged and end this round; nothing is rethrown to the event
                    // source. This includes a null client after Disconnect and unmapped
                    // severities.
                    needResend = false;
                }

            } while (needResend);
        }

		/// <summary>
		/// Tries to close a connection to the remote target, ignoring potential
		/// exceptions (though those will be logged).
		/// </summary>
		/// <param name="client"> Client whose connection is closed. </param>
		void SilentlyClose (Client client)
		{
			// Used on every failure path of Connect and in Disconnect. An exception here must not
			// replace the error being reported, so it is only logged.
			try {
				client.Disconnect ();
			} catch (Exception e) {
				log.Error ("Error closing connection to target. Error swallowed", e);
			}
		}

		/// <summary>
		/// Notifies subscribers that the sequencer state has changed. Exceptions coming from invalid subscribers will be 
		/// logged and swallowed.
		/// </summary>
		void NotifySequencerStateChanged ()
		{
			// Copying the delegate first means a handler removed between the null check and the
			// call cannot cause a NullReferenceException.
			EventHandler e = SequencerStateChanged;
			if (e != null) {
				// An exception from a handler stops the remaining handlers in the list but is not
				// passed to the caller.
				try {
					e (this, new EventArgs ());
				} catch (Exception error) {
					log.Error ("Unknown exception thrown from sequencer state changed handler. Ignoring", error);
				}
			}
		}
    }

    /// <summary>
    /// Class encapsulating a "log client", which is client dedicated to just the logging functionality specified
    /// by the protocol version.
    /// </summary>
    class LogClient
    {
        /// <summary>
        /// Logger for this class.
        /// </summary>
        static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


        /// <summary>
        /// Base instance of a remote wrapper for the version.
        /// </summary>
        Client client;

        /// <summary>
        /// Entry handler provided during construction.
        /// </summary>
        EntryHandler entryHandler;

        /// <summary>
        /// Worker thread.
        /// </summary>
        Thread workerThread;

        /// <summary>
        /// Abort flag for worker thread.
        /// </summary>
        ManualResetEvent abortEvent;


        /// <summary>
        /// Creates a new log client.
        /// </summary>
        /// <param name="client"> Underlying client. </param>
        /// <param name="handler"> Entry callback method. </param>
        public LogClient(Client client, EntryHandler handler)
        {
            // Checked before the thread starts, so the worker never runs without a handler; client
            // is not checked.
            if (handler == null)
            {
                throw new ArgumentNullException("handler");
            }

            this.client = client;
            this.entryHandler = handler;

            abortEvent = new ManualResetEvent(false);
            workerThread = new Thread(ThreadProc);
            // A background thread lets the process exit while this thread is still polling.
            workerThread.IsBackground = true;
            workerThread.Start();
        }

        /// <summary>
        /// Thread proc that retrieves log entries to be handled by caller.
        /// </summary>
        void ThreadProc()
        {
            // Polls once per second; WaitOne returns true as soon as abortEvent is set, which ends
            // the loop.
            while (!abortEvent.WaitOne(1000))
            {
                bool needResend = false;
                // Within a round, batches are fetched while hasMore is set, and abortEvent is
                // checked before each further batch.
                do
                {
                    try
                    {
                        V3_0.Types.LogWindow logWindow = client.Service.GetLogEntries(Connection.MAX_LOGENTRY_COUNT).Execute(4000);
                        if (logWindow.entries.Count != 0)
                        {
                            entryHandler(logWindow.entries, logWindow.hasOverflow);
                            needResend = logWindow.hasMore;
                        }
                        else 
                        {
                            needResend = false;
                        }
                    }
                    catch (Exception e)
                    {
                        // Since the connection to the target is most likely bad, signal not to retry.
                        log.Error("Unable to get log entries", e);
                        needResend = false;
                    }
                } while (!abortEvent.WaitOne(0) && needResend);
            }
        }

        /// <summary>
        /// Closes the log client. Can be invoked as often as desired.
        /// </summary>
        public void Close()
        {
        }

        /// <summary>
        /// Callback method interface.
        /// </summary>
        /// <param name="entries"> Log entries. </param>
        /// <param name="hasOverflow"> Whether entries were dropped by the server. </param>
        public delegate void EntryHandler(IList<V3_0.Types.LogEntry> entries, bool hasOverflow);
    }
}
