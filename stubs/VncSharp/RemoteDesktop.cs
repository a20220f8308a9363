// Stand-in for VncSharp's RemoteDesktop viewer control. It speaks no VNC protocol, so it connects
// to nothing: Connect fails and the control stays disconnected.
using System;
using System.Windows.Forms;

namespace VncSharp
{
    public class RemoteDesktop : Panel
    {
        public event EventHandler<ConnectEventArgs> ConnectComplete;

        public event EventHandler ConnectionLost;

        public Cursor SetConnectedCursor { get; set; }

        public bool IsConnected { get; private set; }

        public void Connect(string host, bool viewOnly, bool scaled)
        {
            throw new InvalidOperationException("This viewer cannot connect to " + host + ".");
        }

        public void Disconnect()
        {
            IsConnected = false;
            ConnectionLost?.Invoke(this, EventArgs.Empty);
        }
    }
}
