/*
 * Client side of a remote call interface. Client connects through the PririNix base class and
 * exposes a Service built over its implementation object. Each internal call class packages one
 * operation: it passes its own number and the shared exception factory to its base, writes its
 * arguments into a byte array in Serialize and, if it has a result, reads that result back in
 * Deserialize. Events pushed by the server arrive through NotifyServerEvent and are raised as the
 * ServerEvent event.
 */
using PririNix;
using MivetixClientEnv.LPI.V3_0.Types;
using MivetixNET;
using System;
using System.Collections.Generic;
using System.IO;

namespace MivetixClientEnv.LPI.V3_0
{
    public class Client : PririNix.Client
    {
        /// <summary>
        /// The string is handed to the base constructor as given. Service is built in the body,
        /// after the base has run, from the object GetImpl returns.
        /// </summary>
        public Client() : base("CF34F653CE4E3E1F7C13BD317D623492")
        {
            Service = new ServiceStub(GetImpl());
        }

        /// <summary>
        /// Set only in the constructor.
        /// </summary>
        public IService Service { get; private set; }

        //Server events
        public event ServerEventHandler ServerEvent;

        /// <summary>
        /// The base class calls this with a numeric ordinal, which Serialization.Convert maps to a
        /// ServerEvent before subscribers are notified.
        /// </summary>
        protected override void NotifyServerEvent(uint eventIdOrdinal)
        {
            ServerEvent eventId = Serialization.Convert(eventIdOrdinal);

            // Copying the delegate to a local first means a handler removed on another thread
            // between the null check and the call cannot cause a null invocation.
            ServerEventHandler handler = ServerEvent;
            if (handler != null)
            {
                handler(this, new ServerEventArgs(eventId));
            }
        }

    }

    /// <summary>
    /// Turns error replies into exceptions: type id 1 becomes InvalidConfigException with the given
    /// message, and any other id yields null. The stream argument is not read.
    /// </summary>
    internal class ExceptionFactory : IApplicationExceptionFactory
    {       
        public ApplicationException CreateExceptionInstance(int typeId, string message, MemoryStream stream)
        {
            ApplicationException exception = null;
            if (typeId == 1) exception = CreateExceptionInstance_InvalidConfigException(message, stream);
            return exception;
        }

        private ApplicationException CreateExceptionInstance_InvalidConfigException(string message, MemoryStream stream)
        {
            return new MivetixClientEnv.LPI.V3_0.Types.InvalidConfigException(message);
        }
    }


    /// <summary>
    /// Calls with no result, such as this one, ReleaseCall and EndMonitorCall, derive from ACall
    /// and only supply their number and serialized arguments.
    /// </summary>
    internal class LockCall : ACall
    {
        public LockCall(ClientImpl clientImpl, IApplicationExceptionFactory exceptionFactory)
            : base(clientImpl, 1, exceptionFactory)

        {
        }

        protected override byte[] Serialize()
        {
            // No arguments are sent, so ToArray on the untouched stream returns a zero-length
            // array.
            MemoryStream stream = new MemoryStream();

            return stream.ToArray();
        }
    }

    internal class ReleaseCall : ACall
    {
        public ReleaseCall(ClientImpl clientImpl, IApplicationExceptionFactory exceptionFactory)
            : base(clientImpl, 2, exceptionFactory)

        {
        }

        protected override byte[] Serialize()
        {
            MemoryStream stream = new MemoryStream();

            return stream.ToArray();
        }
    }


    /// <summary>
    /// Calls that return a result derive from ACallWithResult&lt;T&gt;, where T is the type
    /// Deserialize produces from the reply stream.
    /// </summary>
    internal class GetSequencerStateCall : ACallWithResult<MivetixClientEnv.LPI.V3_0.Types.SequencerState>
    {
        public GetSequencerStateCall(ClientImpl clientImpl, IApplicationExceptionFactory exceptionFactory)
            : base(clientImpl, 3, exceptionFactory)

        {
        }

        protected override byte[] Serialize()
        {
            MemoryStream stream = new MemoryStream();

            return stream.ToArray();
        }

        /// <summary>
        /// Reads one SequencerState from the reply with this namespace's Serialization helper.
        /// </summary>
        protected override MivetixClientEnv.LPI.V3_0.Types.SequencerState Deserialize(MemoryStream stream)
        {
            return Serialization.Deserialize_SequencerState(stream);
        }
    }

    internal class GetToolsCall : ACallWithResult<IList<MivetixClientEnv.LPI.V3_0.Types.Tool>>
    {
        public GetToolsCall(ClientImpl clientImpl, IApplicationExceptionFactory exceptionFactory)
            : base(clientImpl, 4, exceptionFactory)

        {
        }

        protected override byte[] Serialize()
        {
            MemoryStream stream = new MemoryStream();

            return stream.ToArray();
        }

        /// <summary>
        /// A list reply is a uint count followed by that many Tool records. A count of 0 gives an
        /// empty list, not null.
        /// </summary>
        protected override IList<MivetixClientEnv.LPI.V3_0.Types.Tool> Deserialize(MemoryStream stream)
        {
            uint size0 = PririNix.Serialization.Deserialize_uint(stream);
            IList<MivetixClientEnv.LPI.V3_0.Types.Tool> o = new List<MivetixClientEnv.LPI.V3_0.Types.Tool>();
            for (uint i0 = 0; i0 < size0; i0++)
            {
                o.Add(Serialization.Deserialize_Tool(stream));
            }
            return o;
        }
    }

    internal class RunCall : ACallWithResult<int>
    {
        /// <summary>
        /// Captured by the constructor and written only when Serialize runs.
        /// </summary>
        private MivetixClientEnv.LPI.V3_0.Types.Deployment deployment;
        private bool isManualRun;

        public RunCall(ClientImpl clientImpl,
                       MivetixClientEnv.LPI.V3_0.Types.Deployment deployment,
                       bool isManualRun,
                       IApplicationExceptionFactory exceptionFactory)
            : base(clientImpl, 5, exceptionFactory)
        {
            this.deployment = deployment;
            this.isManualRun = isManualRun;
        }

        /// <summary>
        /// The write order, deployment first and then the flag, fixes the byte layout of the
        /// request; swapping the two changes what the receiver gets.
        /// </summary>
        protected override byte[] Serialize()
        {
            MemoryStream stream = new MemoryStream();
            Serialization.Serialize_Deployment(deployment, stream);
            PririNix.Serialization.Serialize_bool(isManualRun, stream);
            return stream.ToArray();
        }

        protected override int Deserialize(MemoryStream stream)
        {
            return PririNix.Serialization.Deserialize_int(stream);
        }
    }

    internal class GetSequencesCall : ACallWithResult<IList<MivetixClientEnv.LPI.V3_0.Types.SequenceRecord>>
    {
        public GetSequencesCall(ClientImpl clientImpl, IApplicationExceptionFactory exceptionFactory)
            : base(clientImpl, 6, exceptionFactory)

        {
        }

        protected override byte[] Serialize()
        {
            MemoryStream stream = new MemoryStream();

            return stream.ToArray();
        }

        /// <summary>
        /// Same count-then-items layout as GetToolsCall, with SequenceRecord entries.
        /// </summary>
        protected override IList<MivetixClientEnv.LPI.V3_0.Types.SequenceRecord> Deserialize(MemoryStream stream)
        {
            uint size0 = PririNix.Serialization.Deserialize_uint(stream);
            IList<MivetixClientEnv.LPI.V3_0.Types.SequenceRecord> o = new List<MivetixClientEnv.LPI.V3_0.Types.SequenceRecord>();
            for (uint i0 = 0; i0 < size0; i0++)
            {
                o.Add(Serialization.Deserialize_SequenceRecord(stream));
            }
            return o;
        }
    }

    /// <summary>
    /// Sends one int id but still reads a counted list, so an empty list is a possible reply.
    /// </summary>
    internal class GetSequenceByIdCall : ACallWithResult<IList<MivetixClientEnv.LPI.V3_0.Types.SequenceRecord>>
    {
        private int id;

        public GetSequenceByIdCall(ClientImpl clientImpl,
                       int id,
                       IApplicationExceptionFactory exceptionFactory)

            : base(clientImpl, 7, exceptionFactory)
        {
            this.id = id;
        }

        protected override byte[] Serialize()
        {
            MemoryStream stream = new MemoryStream();
            PririNix.Serialization.Serialize_int(id, stream);
            return stream.ToArray();
        }

        protected override IList<MivetixClientEnv.LPI.V3_0.Types.SequenceRecord> Deserialize(MemoryStream stream)
        {
            uint size0 = PririNix.Serialization.Deserialize_uint(stream);
            IList<MivetixClientEnv.LPI.V3_0.Types.SequenceRecord> o = new List<MivetixClientEnv.LPI.V3_0.Types.SequenceRecord>();
            for (uint i0 = 0; i0 < size0; i0++)
            {
                o.Add(Serialization.Deserialize_SequenceRecord(stream));
            }
            return o;
        }
    }

    /// <summary>
    /// Carries all five arguments of a deploy request and returns a DeployResult.
    /// </summary>
    internal class DeployCall : ACallWithResult<MivetixClientEnv.LPI.V3_0.Types.DeployResult>
    {
        private string name;
        private MivetixClientEnv.LPI.V3_0.Types.Deployment deployment;
        private int durationEstimate;
        private bool setActive;
        private bool replace;

        public DeployCall(ClientImpl clientImpl,
                       string name,
                       MivetixClientEnv.LPI.V3_0.Types.Deployment deployment,
                       int durationEstimate,
                       bool setActive,
                       bool replace,
                       IApplicationExceptionFactory exceptionFactory)

            : base(clientImpl, 8, exceptionFactory)
        {
            this.name = name;
            this.deployment = deployment;
            this.durationEstimate = durationEstimate;
            this.setActive = setActive;
            this.replace = replace;
        }

        /// <summary>
        /// Writes the arguments in constructor order: name, deployment, duration estimate,
        /// setActive, replace. Reordering them changes the byte layout.
        /// </summary>
        protected override byte[] Serialize()
        {
            MemoryStream stream = new MemoryStream();
            PririNix.Serialization.Serialize_string(name, stream);
            Serialization.Serialize_Deployment(deployment, stream);
            PririNix.Serialization.Serialize_int(durationEstimate, stream);
            PririNix.Serialization.Serialize_bool(setActive, stream);
            PririNix.Serialization.Serialize_bool(replace, stream);
            return stream.ToArray();
        }

        protected override MivetixClientEnv.LPI.V3_0.Types.DeployResult Deserialize(MemoryStream stream)
        {
            return Serialization.Deserialize_DeployResult(stream);
        }
    }

    /// <summary>
    /// Sends an id and reads back a single bool.
    /// </summary>
    internal class RunDeployedCall : ACallWithResult<bool>
    {
        private int id;

        public RunDeployedCall(ClientImpl clientImpl,
                       int id,
                       IApplicationExceptionFactory exceptionFactory)
            : base(clientImpl, 9, exceptionFactory)
        {
            this.id = id;
        }

        protected override byte[] Serialize()
        {
            MemoryStream stream = new MemoryStream();
            PririNix.Serialization.Serialize_int(id, stream);
            return stream.ToArray();
        }

        protected override bool Deserialize(MemoryStream stream)
        {
            return PririNix.Serialization.Deserialize_bool(stream);
        }
    }


    /// <summary>
    /// The pause, resume and cancel-pause calls share one shape: no arguments and a bool reply.
    /// </summary>
    internal class RequestPauseCall : ACallWithResult<bool>
    {
        public RequestPauseCall(ClientImpl clientImpl, IApplicationExceptionFactory exceptionFactory)
            : base(clientImpl, 10, exceptionFactory)

        {
        }

        protected override byte[] Serialize()
        {
            MemoryStream stream = new MemoryStream();

            return stream.ToArray();
        }

        protected override bool Deserialize(MemoryStream stream)
        {
            return PririNix.Serialization.Deserialize_bool(stream);
        }
    }

    internal class RequestResumeCall : ACallWithResult<bool>
    {
        public RequestResumeCall(ClientImpl clientImpl, IApplicationExceptionFactory exceptionFactory)
            : base(clientImpl, 11, exceptionFactory)

        {
        }

        protected override byte[] Serialize()
        {
            MemoryStream stream = new MemoryStream();

            return stream.ToArray();
        }

        protected override bool Deserialize(MemoryStream stream)
        {
            return PririNix.Serialization.Deserialize_bool(stream);
        }
    }

    internal class CancelPauseRequestCall : ACallWithResult<bool>
    {
        public CancelPauseRequestCall(ClientImpl clientImpl, IApplicationExceptionFactory exceptionFactory)
            : base(clientImpl, 12, exceptionFactory)

        {
        }

        protected override byte[] Serialize()
        {
            MemoryStream stream = new MemoryStream();

            return stream.ToArray();
        }

        protected override bool Deserialize(MemoryStream stream)
        {
            return PririNix.Serialization.Deserialize_bool(stream);
        }
    }

    /// <summary>
    /// Sends no arguments and reads a MonitorSession from the reply.
    /// </summary>
    internal class BeginMonitorCall : ACallWithResult<MivetixClientEnv.LPI.V3_0.Types.MonitorSession>
    {
        public BeginMonitorCall(ClientImpl clientImpl, IApplicationExceptionFactory exceptionFactory)
            : base(clientImpl, 13, exceptionFactory)

        {
        }

        protected override byte[] Serialize()
        {
            MemoryStream stream = new MemoryStream();

            return stream.ToArray();
        }

        protected override MivetixClientEnv.LPI.V3_0.Types.MonitorSession Deserialize(MemoryStream stream)
        {
            return Serialization.Deserialize_MonitorSession(stream);
        }
    }

    /// <summary>
    /// Has no result, like LockCall and ReleaseCall, and sends no arguments.
    /// </summary>
    internal class EndMonitorCall : ACall
    {
        public EndMonitorCall(ClientImpl clientImpl, IApplicationExceptionFactory exceptionFactory)
            : base(clientImpl, 14, exceptionFactory)

        {
        }

        protected override byte[] Serialize()
        {
            MemoryStream stream = new MemoryStream();

            return stream.ToArray();
        }
    }

    /// <summary>
    /// Sends the expression as a single string and reads a Types.EvaluateResult, which is a
    /// different type from the LPI.EvaluateResult struct.
    /// </summary>
    internal class EvaluateExpressionCall : ACallWithResult<MivetixClientEnv.LPI.V3_0.Types.EvaluateResult>
    {
        private string expression;

        public EvaluateExpressionCall(ClientImpl clientImpl,
               string expression,
               IApplicationExceptionFactory exceptionFactory)

            : base(clientImpl, 15, exceptionFactory)
        {
            this.expression = expression;
        }

        protected override byte[] Serialize()
        {
            MemoryStream stream = new MemoryStream();
            PririNix.Serialization.Serialize_string(expression, stream);
            return stream.ToArray();
        }

        protected override MivetixClientEnv.LPI.V3_0.Types.EvaluateResult Deserialize(MemoryStream stream)
        {
            return Serialization.Deserialize_EvaluateResult(stream);
        }
    }
}
