/*
 * Client for the system-information service, built on the same PririNix pattern. Client exposes a
 * ServiceStub whose methods each return a fresh, unexecuted call object. The caller executes that
 * object, and its Deserialize reads the reply through this file's Serialization helper. There are
 * three calls, for the LPI version, the application name and the application version, and none of
 * them sends arguments.
 */
using PririNix;
using MivetixClientEnv.SystemInfo.Types;
using System;
using System.IO;

namespace MivetixClientEnv.SystemInfo
{
    public class Client : PririNix.Client
    {
        /// <summary>
        /// The string is passed to the base unchanged; ServiceStub is created from GetImpl() after
        /// the base constructor has run.
        /// </summary>
        public Client() : base("2F54CCC11587369B09EF814CA9DB5DD0")
        {
            Service = new ServiceStub(GetImpl());
        }

        public IService Service { get; private set; }

        //Server events
        public event ServerEventHandler ServerEvent;

        protected override void NotifyServerEvent(uint eventIdOrdinal)
        {
            ServerEvent eventId = Serialization.Convert(eventIdOrdinal);

            // The local copy of the delegate keeps the null check and the call consistent if a
            // handler is removed concurrently.
            ServerEventHandler handler = ServerEvent;
            if (handler != null)
            {
                handler(this, new ServerEventArgs(eventId));
            }
        }

    }

    /// <summary>
    /// This service maps no error type ids, so every error reply yields null here.
    /// </summary>
    internal class ExceptionFactory : IApplicationExceptionFactory
    {       
        public ApplicationException CreateExceptionInstance(int typeId, string message, MemoryStream stream)
        {
            ApplicationException exception = null;
            return exception;
        }
    }


    /// <summary>
    /// Each of the three call classes passes a different number to the base, 1 to 3.
    /// </summary>
    internal class GetLPIVersionCall : ACallWithResult<MivetixClientEnv.SystemInfo.Types.Version>
    {
        public GetLPIVersionCall(ClientImpl clientImpl, IApplicationExceptionFactory exceptionFactory)
            : base(clientImpl, 1, exceptionFactory)

        {
        }

        protected override byte[] Serialize()
        {
            MemoryStream stream = new MemoryStream();

            return stream.ToArray();
        }

        protected override MivetixClientEnv.SystemInfo.Types.Version Deserialize(MemoryStream stream)
        {
            return Serialization.Deserialize_Version(stream);
        }
    }

    internal class GetAppNameCall : ACallWithResult<string>
    {
        public GetAppNameCall(ClientImpl clientImpl, IApplicationExceptionFactory exceptionFactory)
            : base(clientImpl, 2, exceptionFactory)

        {
        }

        protected override byte[] Serialize()
        {
            MemoryStream stream = new MemoryStream();

            return stream.ToArray();
        }

        protected override string Deserialize(MemoryStream stream)
        {
            // Reads the application name as a PririNix-encoded string.
            return PririNix.Serialization.Deserialize_string(stream);
        }
    }

    internal class GetAppVersionCall : ACallWithResult<MivetixClientEnv.SystemInfo.Types.Version>
    {
        public GetAppVersionCall(ClientImpl clientImpl, IApplicationExceptionFactory exceptionFactory)
            : base(clientImpl, 3, exceptionFactory)

        {
        }

        protected override byte[] Serialize()
        {
            MemoryStream stream = new MemoryStream();

            return stream.ToArray();
        }

        protected override MivetixClientEnv.SystemInfo.Types.Version Deserialize(MemoryStream stream)
        {
            return Serialization.Deserialize_Version(stream);
        }
    }

    internal class Serialization : PririNix.Serialization
    {
        /// <summary>
        /// A Version is encoded as three ints in the order major, minor, release.
        /// </summary>
        public static void Serialize_Version(MivetixClientEnv.SystemInfo.Types.Version o, MemoryStream stream)
        {
            Serialize_int(o.major, stream);
            Serialize_int(o.minor, stream);
            Serialize_int(o.release, stream);
        }
        public static MivetixClientEnv.SystemInfo.Types.Version Deserialize_Version(MemoryStream stream)
        {
            // Object initializers assign in written order, so the three ints are read in the same
            // order Serialize_Version writes them.
            return new MivetixClientEnv.SystemInfo.Types.Version
            {
                major = Deserialize_int(stream),
                minor = Deserialize_int(stream),
                release = Deserialize_int(stream)
            };
        }
        public static ServerEvent Convert(uint ordinalValue)
        {
            ServerEvent eventId = ServerEvent.ServerEvent_Error;
            return eventId;
        }
    }

    /// <summary>
    /// Holds the connection implementation and a single ExceptionFactory, both shared by every call
    /// object it creates.
    /// </summary>
    internal class ServiceStub : IService
    {
        private ClientImpl clientImpl;
        private IApplicationExceptionFactory exceptionFactory;

        public ServiceStub(ClientImpl clientImpl)
        {
            this.clientImpl = clientImpl;
            this.exceptionFactory = new ExceptionFactory();
        }

        /// <summary>
        /// Returns the call without executing it; Connection runs it with Execute and a timeout.
        /// </summary>
        public ICallWithResult<MivetixClientEnv.SystemInfo.Types.Version> GetLPIVersion()
        {
            return new GetLPIVersionCall(clientImpl, exceptionFactory);
        }

        public ICallWithResult<string> GetAppName()
        {
            return new GetAppNameCall(clientImpl, exceptionFactory);
        }

        public ICallWithResult<MivetixClientEnv.SystemInfo.Types.Version> GetAppVersion()
        {
            return new GetAppVersionCall(clientImpl, exceptionFactory);
        }
    }

    /// <summary>
    /// Carries the converted ServerEvent to ServerEvent subscribers.
    /// </summary>
    public class ServerEventArgs : EventArgs
    {
        public ServerEventArgs(ServerEvent serverEvent)
        {
            Event = serverEvent;
        }

        public ServerEvent Event { get; private set; }
    }
}
