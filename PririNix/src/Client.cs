/*
 * Subclasses receive server events through NotifyServerEvent, which ClientImpl invokes on its
 * event dispatch thread via RelayServerEvent.
 */
namespace PririNix
{
    /// <summary>
    /// This is the base class for all specific RPC client instances.
    /// </summary>
    /// <remarks>
    /// Client implements general lifecycle methods (Connect(),
    /// Disconnect()) as well as the notification device.
    /// </remarks>
    public abstract class Client
    {
        private ClientImpl impl;

        protected abstract void NotifyServerEvent(uint eventIdOrdinal);

        protected Client(string serviceFingerPrint)
        {
            // The fingerprint must equal the one the server sends in its handshake, or Connect
            // fails.
            impl = new ClientImpl(serviceFingerPrint, new ServerEventHandler(RelayServerEvent));
        }

        /// <summary>
        /// Connects to a server.
        /// </summary>
        public void Connect(string hostname, int port)
        {
            // Checked before touching the connection, so Connect and Disconnect are refused from
            // inside a server event handler.
            impl.CheckAccess();

            impl.Connect(hostname, port);
        }

        /// <summary>
        /// Disconnects from a server.
        /// </summary>
        public void Disconnect()
        {
            impl.CheckAccess();

            impl.Disconnect();
        }

        /// <summary>
        /// Handlers are stored on ClientImpl. They are raised from its receive callback when the
        /// peer closes the socket or sends a disconnect frame.
        /// </summary>
        public event DisconnectedByPeerHandler DisconnectedByPeer
        {
            add { impl.DisconnectedByPeer += value; }
            remove { impl.DisconnectedByPeer -= value; }
        }

        /// <summary>
        /// This is called by ClientImpl. It passes the event notification to descendants.
        /// </summary>
        protected void RelayServerEvent(uint eventIdOrdinal)
        {
            NotifyServerEvent(eventIdOrdinal);
        }

        /// <summary>
        /// Return the implementation object
        /// </summary>
        protected ClientImpl GetImpl()
        {
            // The call classes' constructors take a ClientImpl, and this is how a subclass reaches
            // the one it owns.
            return impl;
        }
    }
}
