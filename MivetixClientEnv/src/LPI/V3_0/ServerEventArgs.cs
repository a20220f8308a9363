/*
 * Wraps one ServerEvent as standard .NET event data, set once at construction and read-only
 * afterwards.
 */
using System;

namespace MivetixClientEnv.LPI.V3_0
{
    public class ServerEventArgs : EventArgs
    {
        public ServerEventArgs(ServerEvent serverEvent)
        {
            Event = serverEvent;
        }

        public ServerEvent Event  { get; private set; }
    }
}
