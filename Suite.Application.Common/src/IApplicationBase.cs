/*
 * Contract for pane and window management: activating, creating and opening panes, opening
 * windows, and saving or restoring the docking layout as a string.
 */
using Suite.Infrastructure.Messages;
using Telerik.Windows.Controls;

namespace Suite.Application.Common {
	public interface IApplicationBase {
		void ActivatePane( RadPane pane );
		void ActivatePane( MsgActivatePane message );
		RadPane CreatePane( string paneName, string header, object content );
		void OpenWindow( MsgOpenWindow message );
		void OpenPane( MsgOpenPane message );
		string GetLayout();
		void LoadLayout( string layout );

	}
}
