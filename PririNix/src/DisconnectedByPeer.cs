/*
 * Signature of the handler ClientImpl raises when the server ends the connection.
 */
using System;

namespace PririNix
{
    public delegate void DisconnectedByPeerHandler(object sender, EventArgs eventArgs);
}
