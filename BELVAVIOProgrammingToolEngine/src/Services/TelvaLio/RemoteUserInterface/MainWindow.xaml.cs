/*
 * Hosts a VncSharp RemoteDesktop viewer in a window that connects to one address when it loads,
 * and closes itself when the connection fails or is lost. Viewer events are queued onto the
 * window's dispatcher. The isClosed flag, which is set while the window closes, stops a late
 * ConnectionLost from closing the window a second time.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using VncSharp;

namespace SequenceTool.Services.TelvaLio.RemoteUserInterface
{
   public partial class MainWindow : Window
   {
      private string address;
      private RemoteDesktop viewer;
      private TextBox tb;
      /// <summary>
      /// Set in OnClosing and read by the queued ConnectionLost handler.
      /// </summary>
      private bool isClosed;

      public MainWindow(string address)
      {
         InitializeComponent();
         this.address = address;
         viewer = new RemoteDesktop();
         viewer.ConnectComplete += OnConnectComplete;
         viewer.ConnectionLost += OnConnectionLost;
         viewer.PreviewKeyDown += viewer_PreviewKeyDown;
      }

      private void viewer_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
      {
         // Marking every key as an input key makes Windows Forms pass keys such as arrows and Tab
         // to the viewer instead of using them to move focus.
         e.IsInputKey = true;
      }

      private void OnConnectComplete(object sender, ConnectEventArgs e)
      {
         Dispatcher.BeginInvoke((Action) (() =>
         {
            viewer.Focus();
         }), null);
      }

      private void OnConnectionLost(object sender, EventArgs e)
      {
         Dispatcher.BeginInvoke((Action) (() =>
         {
            if (!isClosed)
            {
               Close();
            }
         }), null);
      }

      private void OnLoaded(object sender, RoutedEventArgs e)
      {      
         viewerHost.Child = viewer;
         viewer.SetConnectedCursor = System.Windows.Forms.Cursors.No;
         try
         {
            viewer.Connect(address, false, false);
         }
         catch (Exception)
         {
            System.Windows.MessageBox.Show("Could not connect at this time");
            Close();
         }
      }

      private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
      {
         if (viewer.IsConnected)
         {
            viewer.Disconnect();
         }
         isClosed = true;
      }
   }
}
