/*
 * Contract for the main application object: registering message handlers, loading modules for an
 * AppMode and the layout, and handlers for window, experiment and docking events with standard
 * event-handler signatures.
 */
using System.ComponentModel;
using Suite.Infrastructure.Enums;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Docking;

namespace Suite.Application.Common {
	public interface IApplication {
		void RegisterEventsMessages();
		void LoadModules( AppMode appMode );
		void LoadLayout();
		void WindowInitialized( object sender, System.EventArgs e );
		void OnExperimentStarted( object sender, System.EventArgs eventArgs );
		void OnExperimentUpdated( object sender, System.EventArgs eventArgs );
		void WindowClosing( object sender, CancelEventArgs e );
		void Docking_OnActivePaneChanged( object sender, ActivePangeChangedEventArgs e );
		void DockingElementLoaded( object sender, LayoutSerializationEventArgs e );

	}
}
