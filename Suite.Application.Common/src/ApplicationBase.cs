/*
 * Hosts the application's docked panes and windows on a RadDocking. Open and activate messages are
 * matched to existing panes by name, which is the message name plus the content id. A match has
 * its content replaced and is brought to front; otherwise a new pane is created in HostPaneGroup.
 * Layouts are saved to and loaded from strings through a memory stream, and the layout in effect
 * before each load is kept. When panes close or their content is replaced, the old DataContext is
 * cleared and a collection forced; closing the window asks for confirmation outside AppMode 0,
 * then shuts down modules, devices and the application.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using Suite.Infrastructure;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.Messages;
using Suite.Module.Comments.Models;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Docking;

namespace Suite.Application.Common {
	public class ApplicationBase : IApplicationBase {
		/// <summary>
		/// Set by OnClosed from the confirmation dialog and read by WindowClosing; it keeps its
		/// previous value when the dialog reports no result.
		/// </summary>
		private bool _result;
		private readonly IAppInfrastructure _appInfrastructure;
		private readonly RadDocking _docking;
		/// <summary>
		/// Layout captured by LoadLayout just before it applies a new one.
		/// </summary>
		private string _defaultLayout;
		private static readonly log4net.ILog Log = log4net.LogManager.GetLogger( MethodBase.GetCurrentMethod().DeclaringType );

		public ApplicationBase( IAppInfrastructure appInfrastructure, RadDocking docking ) {
			_appInfrastructure = appInfrastructure;
			_docking = docking;
			// Every pane the docking closes has its content's DataContext cleared by this handler.
			_docking.Close += OnDockingPaneClosed;
			// The comments model is the one receiver of MsgAddComment: made here at start, so comments
			// are stored whether or not the Comments pane is open.
			DependencyResolver.Instance.Get<ICommentsModel>();
		}

		public RadPaneGroup HostPaneGroup { get; set; }

		public void ActivatePane( MsgActivatePane obj ) {
			// Activation searches with an empty id, so it only finds a pane whose name is exactly
			// obj.Name.
			RadPane pane = FindPaneByContent( obj.Name, string.Empty );

			if ( pane != null ) {
				ActivatePane( pane );
			}
			else {
				Log.Warn( "Couldn't find pane to activate. Searched for: " + obj.Name );
			}
		}

		public void OpenWindow( MsgOpenWindow message ) {
			RadWindow radWindow = new RadWindow {
				Header = message.Header,
				Content = message.Content
			};

			// The owner is the single active window, or null when no window is active.
			Window activeWindow = System.Windows.Application.Current.Windows.OfType<Window>().SingleOrDefault( x => x.IsActive );

			radWindow.Owner = activeWindow;
			radWindow.Show();
		}


		public void OpenPane( MsgOpenPane message ) {
			// Panes are named by the message name plus the content id's string form, e.g. name
			// "LiveData" with id 3 gives "LiveData3", so opening the same id again reuses that
			// pane.
			RadPane pane = FindPaneByContent( message.Name, message.ContentId.ToString() );

			if ( pane != null ) {
				// Assumes the existing content is a FrameworkElement; its DataContext is cleared
				// before the swap so the old view no longer holds its view model.
				var oldElement = ( FrameworkElement )pane.Content;
				oldElement.DataContext = null;
				GC.Collect();
				pane.Content = message.Content;
				ActivatePane( pane );
			}
			else {
				string paneName = message.Name + message.ContentId.ToString();
				string header = message.Header;

				RadPane newPane = CreatePane( paneName, header, message.Content );
				// If HostPaneGroup is null, nothing is added.
				AddPaneToHost( newPane );
			}
		}


		public void ActivatePane( RadPane pane ) {
			if ( pane != null ) {
				if ( pane.IsHidden ) {
					pane.IsHidden = false;
				}

				// An unpinned pane only needs focus; a pinned pane is made the selected item of
				// its group.
				if ( !pane.IsPinned ) {
					pane.Focus();
					return;
				}

				// A pinned pane's parent must be a RadPaneGroup, or this cast throws.
				var paneGroup = ( RadPaneGroup )( ( FrameworkElement )pane ).Parent;
				paneGroup.SelectedItem = pane;
				paneGroup.Focus();
			}
		}


		public RadPane CreatePane( string paneName, string header, object content ) {
			var pane = new RadPane { Name = paneName, Header = header, Content = content, CanFloat = false, ContextMenuTemplate = null };

			return pane;
		}

		public void AddPaneToHost( RadPane pane ) {
			if ( HostPaneGroup != null ) {
				HostPaneGroup.AddItem( pane, DockPosition.Center );
			}
		}

		public void RemovePaneToHost( RadPane pane ) {
			if ( HostPaneGroup != null ) {
				HostPaneGroup.RemovePane( pane );
			}
		}


		private RadPane FindPaneByContent( string contentName, string contentId ) {
			foreach ( RadPane pane in _docking.Panes ) {
				if ( pane.Name.Equals( contentName + contentId ) ) {
					return pane;
				}
			}

			return null;
		}

		///<summary>
		/// Returns the layout string for the RadDocking
		///</summary>
		///<returns>The layout for the current RadDocking</returns>
		public string GetLayout() {
			// Returned as an empty string if saving the layout fails.
			string layoutString = string.Empty;

			try {
				Stream stream = new MemoryStream();
				_docking.SaveLayout( stream );
				// Rewound so the reader starts at the beginning of what SaveLayout wrote.
				stream.Position = 0;

				var sr = new StreamReader( stream );

				layoutString = sr.ReadToEnd();
			}
			catch ( Exception error ) {
				Log.Warn( "Failed to get default layout", error );
			}

			return layoutString;
		}

		public void LoadLayout( string layout ) {
			if ( layout == null ) {
				throw new ArgumentNullException( nameof( layout ) );
			}

			// The layout before this one is kept as the default.
			_defaultLayout = GetLayout();

			Log.Info( "Loading layout." );

			// An empty layout leaves the docking unchanged, although the current layout has still
			// been captured as the default.
			if ( !string.IsNullOrEmpty( layout ) ) {
				using ( Stream stream = new MemoryStream( Encoding.UTF8.GetBytes( layout ) ) ) {
					stream.Seek( 0, SeekOrigin.Begin );
					_docking.LoadLayout( stream );
				}
			}
		}

		private void OnDockingPaneClosed( object sender, StateChangeEventArgs stateChangeEventArgs ) {
			foreach ( RadPane pane in stateChangeEventArgs.Panes ) {
				var content = ( FrameworkElement )pane.Content;
				content.DataContext = null;
			}

			GC.Collect();
		}

		private void OnClosed( object sender, WindowClosedEventArgs e ) {
			if ( e.DialogResult != null ) _result = e.DialogResult.Value;
		}

		public void WindowClosing( object sender, CancelEventArgs e ) {
			// AppMode 0 closes without asking for confirmation.
			bool flag = _appInfrastructure.AppMode == 0;

			if ( !flag ) {
				RadWindow.Confirm( new DialogParameters {
					Content = "Do you want to close " + _appInfrastructure.ExperimentSettings.Name + " experiment?",
					Header = "Closing application",
					Owner = System.Windows.Application.Current.Windows.OfType<Window>().SingleOrDefault( x => x.IsActive ),
					Closed = OnClosed
				} );

				// Takes whatever OnClosed last stored in _result.
				flag = _result;
			}

			if ( flag ) {
				// Modules are closed and then devices disconnected, only when an experiment device
				// list exists.
				if ( _appInfrastructure.DeviceManager.ExperimentDaqDevices != null ) {
					_appInfrastructure.CloseModules();
					_appInfrastructure.DeviceManager.DisconnectDevices();
				}

				_appInfrastructure.CloseApplication();

				Log.Info( "Closed application (Last log entry)" );
			}
			else {
				// Cancelling the event keeps the window open.
				e.Cancel = true;
			}
		}
	}
}
