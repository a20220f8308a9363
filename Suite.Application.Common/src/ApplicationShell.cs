using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Suite.Application.Common.Enums;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.Messages;
using Suite.Utilities;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Docking;

namespace Suite.Application.Common {
	/// <summary>
	/// The main window of an application: the menu above a docking whose panes hold the modules of
	/// the application's experiment type. It opens, activates and closes panes and windows on the
	/// modules' messages through ApplicationBase, and shows itself once it is built.
	/// </summary>
	public abstract class ApplicationShell : Window, IApplication {
		protected readonly IAppInfrastructure AppInfrastructure;
		private ApplicationBase _applicationBase;
		private ModuleLoader _moduleLoader;
		private RadPaneGroup _hostPaneGroup;

		protected ApplicationShell( IAppInfrastructure appInfrastructure ) {
			AppInfrastructure = appInfrastructure;
		}

		/// <summary>
		/// The pane that sets up a new experiment: its name (its DockingPaneType) and the module it
		/// shows.
		/// </summary>
		protected abstract KeyValuePair<Enum, ModuleType> SetUpPane { get; }

		/// <summary>
		/// The panes of the application's experiment, in their order.
		/// </summary>
		protected abstract IEnumerable<KeyValuePair<Enum, ModuleType>> ExperimentPanes { get; }

		protected static KeyValuePair<Enum, ModuleType> Pane( Enum pane, ModuleType module ) {
			return new KeyValuePair<Enum, ModuleType>( pane, module );
		}

		/// <summary>
		/// Called by the window's constructor after InitializeComponent with its menu host, docking
		/// and pane group.
		/// </summary>
		protected void Open( ContentControl menuHost, RadDocking docking, RadPaneGroup hostPaneGroup ) {
			_hostPaneGroup = hostPaneGroup;
			_applicationBase = new ApplicationBase( AppInfrastructure, docking ) { HostPaneGroup = hostPaneGroup };
			_moduleLoader = new ModuleLoader( AppInfrastructure );
			menuHost.Content = _moduleLoader.GetContent( ModuleType.CommonMenu );
			Title = AppInfrastructure.GetApplicationTitle();
			Icon = AppInfrastructure.GetApplicationIcon();

			RegisterEventsMessages();
			LoadModules( AppInfrastructure.AppMode );
			LoadLayout();

			// The application's window is the dialogs' fallback owner, and takes the place of the
			// start's splash screen.
			MainWindowHolder.Value = this;
			System.Windows.Application.Current.MainWindow = this;
			SafeDialog.EnsureSplashClosed();
			Show();
		}

		public void RegisterEventsMessages() {
			AppInfrastructure.Messenger.Register<MsgOpenPane>( this, _applicationBase.OpenPane );
			AppInfrastructure.Messenger.Register<MsgActivatePane>( this, _applicationBase.ActivatePane );
			AppInfrastructure.Messenger.Register<MsgOpenWindow>( this, _applicationBase.OpenWindow );
			AppInfrastructure.Messenger.Register<MsgCloseApplication>( this, message => Close() );
			AppInfrastructure.ExperimentStarted += OnExperimentStarted;
			AppInfrastructure.ExperimentUpdated += OnExperimentUpdated;
			AppInfrastructure.ApplicationTitleChanged += ( sender, e ) => Title = AppInfrastructure.GetApplicationTitle();
		}

		/// <summary>
		/// Adds a pane for each module of the mode, named by its DockingPaneType and headed by the
		/// words of that name ("liveDataPane" is "Live data"); the set-up pane comes first, read-only in
		/// an opened experiment, whose settings it loads. A module without content gets none.
		/// </summary>
		public void LoadModules( AppMode appMode ) {
			var panes = new[] { SetUpPane }.Concat( ExperimentPanes );
			foreach ( var pane in panes ) {
				object content = _moduleLoader.GetContent( pane.Value );
				if ( content != null ) {
					string header = Regex.Replace( pane.Key.ToString().Replace( "Pane", "" ), "(?<=[a-z])([A-Z])", " $1" ).ToLowerInvariant();
					_applicationBase.AddPaneToHost( _applicationBase.CreatePane( pane.Key.ToString(), char.ToUpperInvariant( header[0] ) + header.Substring( 1 ), content ) );
				}
			}

			_hostPaneGroup.SelectedIndex = 0;
		}

		/// <summary>
		/// No layout is stored, so the panes stay as they were opened; the docking's layout is kept
		/// as the default.
		/// </summary>
		public void LoadLayout() {
			_applicationBase.LoadLayout( string.Empty );
		}

		public void WindowInitialized( object sender, EventArgs e ) {
		}

		public void OnExperimentStarted( object sender, EventArgs eventArgs ) {
			Title = AppInfrastructure.GetApplicationTitle();
			_applicationBase.ActivatePane( new MsgActivatePane { Name = "experimentPane" } );
		}

		public void OnExperimentUpdated( object sender, EventArgs eventArgs ) {
			Title = AppInfrastructure.GetApplicationTitle();
		}

		public void WindowClosing( object sender, CancelEventArgs e ) {
			_applicationBase.WindowClosing( sender, e );
		}

		public void Docking_OnActivePaneChanged( object sender, ActivePangeChangedEventArgs e ) {
		}

		public void DockingElementLoaded( object sender, LayoutSerializationEventArgs e ) {
		}
	}
}
