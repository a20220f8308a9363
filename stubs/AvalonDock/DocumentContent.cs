// Stand-in for AvalonDock's DocumentContent: a document tab of a DocumentPane; a closeable one
// raises Closed when its tab is middle-clicked, in place of a close button.
using System;
using System.Windows.Input;

namespace AvalonDock
{
    public class DocumentContent : ManagedContent
    {
        public bool IsCloseable { get; set; }

        public bool IsFloatingAllowed { get; set; }

        public event EventHandler Closed;

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            if (IsCloseable && e.ChangedButton == MouseButton.Middle)
                Closed?.Invoke(this, EventArgs.Empty);
        }
    }
}
