/*
 * View model contract for the main window. It exposes project, document, error and service
 * collections, connection, editing and following flags, and one ICommand for each user action. It
 * extends INotifyPropertyChanged so that bindings can observe its state, and it adds events for
 * changes to documents, the document context and the loaded project.
 */
namespace SequenceTool.ViewModels {
	using System;
	using System.ComponentModel;
	using System.Collections.Generic;
	using System.Windows.Input;
	using SequenceTool.ViewModels.Properties;
	using MivetixClientEnv;

	
	
	public interface IMainViewModel : INotifyPropertyChanged {
		void RemoveDocument(DocumentViewModel document);
		SequenceViewModel FindSequence(string name);
		/// <summary>
		/// Generic lookup constrained to DocumentViewModel subtypes, so the caller picks the
		/// document type and gets a typed result.
		/// </summary>
		DocType FindDocumentOfType<DocType>(string name) where DocType : DocumentViewModel;
		void RemoveSequence(SequenceViewModel sequence);
		/// <summary>
		/// Returns a bool result that callers must check, because closing can end without the
		/// project being closed.
		/// </summary>
		bool CloseProject();
		void SelectErrorItem(ErrorItemViewModel errorItem);
		
		IEnumerable<string> RecentProjectPaths { get; }
		/// <summary>
		/// The only settable property here, while ActiveDocumentChanged signals changes to it.
		/// </summary>
		DocumentViewModel ActiveDocument { get; set; }
		/// <summary>
		/// Typed as object, so consumers must cast it to the type they expect.
		/// </summary>
		object DocumentContext { get; }		
		IEnumerable<DocumentViewModel> Documents { get; }
		IEnumerable<SequenceViewModel> Sequences { get; }
		IEnumerable<ErrorItemViewModel> Errors { get; }
		IEnumerable<ServiceViewModel> Services { get; }
		
		bool IsConnected { get; }
		bool IsEditing { get; }
		bool IsFollowing { get; }
		SequencerState TargetSequencerState { get; }
		bool IsProjectModified { get; }
		string ProjectName { get; }
		
		ICommand NewProjectCommand { get; }
		ICommand OpenProjectCommand { get; }
		ICommand OpenRecentProjectCommand { get; }
		ICommand SaveProjectCommand { get; }
		ICommand SaveProjectAsCommand { get; }
		ICommand CheckSequenceCommand { get; }
		ICommand RunOnTargetCommand { get; }
		ICommand StopTargetCommand { get; }
		ICommand DeployToTargetCommand { get; }
		ICommand BlankTargetCommand { get; }
		ICommand ConnectCommand { get; }
		ICommand DisconnectCommand { get; }
		ICommand ActivateDeploymentTimingCommand { get; }
		ICommand ActivateManualControlCommand { get; }
		ICommand ManageDeployedSequencesCommand { get; }
		ICommand FollowSequenceCommand { get; }
		ICommand SaveFollowedProjectCommand { get; }
		ICommand StartServiceCommand { get; }
		
		event EventHandler ActiveDocumentChanged;
		event EventHandler ProjectLoaded;
		event EventHandler ProjectUnloaded;
		event EventHandler DocumentContextChanged;
		event DocumentAddedHandler DocumentAdded;
		event DocumentRemovedHandler DocumentRemoved;
	}
}
