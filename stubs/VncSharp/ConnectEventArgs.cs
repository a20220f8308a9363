// Stand-in for VncSharp's ConnectEventArgs, passed with RemoteDesktop.ConnectComplete.
using System;

namespace VncSharp
{
    public class ConnectEventArgs : EventArgs
    {
    }
}
