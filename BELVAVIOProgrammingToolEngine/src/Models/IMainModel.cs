namespace SequenceTool.Models {
	using System;
	using System.Collections.Generic;
	using System.IO;


	/// <summary>
	/// Describes main model interface.
	/// </summary>
	public interface IMainModel {
			
		/// <summary>
		/// Constructs a new project.
		/// </summary>
		void NewProject();
		
		/// <summary>
		/// Imports a SMT toolset into the current project.
		/// </summary>
		void ImportToolSet(string projectPath);
		
		/// <summary>
		/// Loads a project from the specified stream.
		/// </summary>
		void Load(Stream inStream);

		/// <summary>
		/// Loads a project from the specified path.
		/// </summary>
		void Load(string projectPath);
		
		/// <summary>
		/// Saves the current project if it has changed.
		/// </summary>
		void Save();
		
		/// <summary>
		/// Saves the current project to the specified path.
		/// </summary>
		void Save(string projectPath);
		
		/// <summary>
		/// Closes the currently loaded project.
		/// </summary>
		void CloseProject();
		
		/// <summary>
		/// Requests opening the sequence with the given name.
		/// </summary>
		void RequestOpenSequence(string name);
		
		/// <summary>
		/// Checks the current project.
		/// </summary>
		Deployment? Check();
		
		/// <summary>
		/// Validates the project configuration according to the project configuration schema.
		/// </summary>
		MivetixClientEnv.ConfigValidity ValidateConfiguration();

		/// <summary>
		/// Copies a list of log entries to the clipboard.
		/// </summary>
		void CopyLogEntriesToClipboard(IEnumerable<MivetixClientEnv.ILogEntry> entries);


		/// <summary>
		/// Sets the configuration of the current project.
		/// </summary>
		void SetProjectConfig(MivetixClientEnv.IConfig config);

		/// <summary>
		/// Sets the target address of the current project.
		/// </summary>
		void SetProjectTargetAddress(string address);
		

		/// <summary>
		/// Runs the opened project on the target.
		/// </summary>
		void RunOnTarget();
		
		/// <summary>
		/// Runs the opened project on the target while following execution.
		/// </summary>
		FollowResult RunOnTargetAndFollow();
		
		/// <summary>
		/// Follows execution of the currently running sequence on the target.
		/// </summary>
		FollowResult FollowTarget();

		/// <summary>
		/// Saves the followed project to the specified path.
		/// </summary>
		void SaveFollowedProject(string projectPath);


		/// <summary>
		/// Requests pausing execution of the currently following sequence on the target.
		/// </summary>
		bool RequestPauseTarget();
		
		/// <summary>
		/// Requests to resume execution of the currently paused sequence on the target.
		/// </summary>
		bool RequestResumeTarget();

        /// <summary>
        /// Request for stopping the target from pausing.
        /// </summary>
        bool CancelTargetPauseRequest();

		/// <summary>
		/// Stops the target.
		/// </summary>
		void StopTarget();

				
		/// <summary>
		/// Gets the list of sequences that have been deployed to the target.
		/// </summary>
		IEnumerable<MivetixClientEnv.ISequenceRecord> GetDeployedSequences();

		/// <summary>
		/// Gets a deployed sequence by identifier.
		/// </summary>
		MivetixClientEnv.ISequenceRecord GetDeployedSequenceById(int id);
		

		/// <summary>
		/// Gets the identifier of the active sequence on the target.
		/// </summary>
		int GetActiveDeployedSequenceId();

		/// <summary>
		/// Sets the identifier of the active sequence on the target.
		/// </summary>
		/// <remarks>
		/// Only sequences created by the AssemblY SMT are accepted.
		/// </remarks>
		bool SetActiveDeployedSequenceId(int id);
		
		/// <summary>
		/// Finds the identifier of the deployed sequence with the specificed name.
		/// </summary>
		int FindDeployedSequenceIdByName(string name);
		
		/// <summary>
		/// Deletes the deployed sequence with the specified identifier.
		/// </summary>
		/// <returns>true if the sequence was deleted; false if the sequence cannot be deleted because it is in use</returns>.
		bool DeleteSequence(int id);

		/// <summary>
		/// Deploys the current project to the target.
		/// </summary>
		/// <returns>true if the sequence was successfully deployed</returns>
		bool DeployToTarget(string name, Deployment deployment, int durationEstimate, bool setActive, bool replace);

		/// <summary>
		/// Runs the deployed sequence on the target.
		/// </summary>
		/// <returns>true if the sequence was successfully started</returns>
		bool RunDeployedSequenceOnTarget(int id);

		/// <summary>
		/// Invokes a tool method.
		/// </summary>
		void InvokeToolMethod(string toolName, string methodName, IList<MivetixNET.IToolCallStatement.ArgumentBinding> arguments);
		
		/// <summary>
		/// Evaluates the expression.
		/// </summary>
		MivetixClientEnv.LPI.EvaluateResult EvaluateExpression(string expression);

		/// <summary>
		/// Evaluates the expression.
		/// </summary>
		MivetixClientEnv.LPI.EvaluateResult EvaluateExpression(int id);
		
		/// <summary>
		/// Stores an expression on the target for monitoring purposes.
		/// </summary>
		MivetixClientEnv.LPI.StoreExpressionResult StoreExpression(string expression);
		
		/// <summary>
		/// Drop a stored expression on the target.
		/// </summary>
		bool DropExpression(int id);


		/// <summary>
		/// Suggests a sequence name that is not yet in use.
		/// </summary>
		string SuggestDeployedSequenceName();
		
		/// <summary>
		/// Creates a new project model that contains the single specified sequence record.
		/// </summary>
		IMainModel CreateDeployedSequenceModel(MivetixClientEnv.ISequenceRecord sequenceRecord);
		
		/// <summary>
		/// Saves the specified deployed sequence as a new project to the specified path.
		/// </summary>
		/// <returns>true if the project was saved; otherwise, false.</returns>
		bool SaveDeployedProject(MivetixClientEnv.ISequenceRecord sequenceRecord, string projectPath);

		
		/// <summary>
		/// Creates a new timing model.
		/// </summary>
		/// <remarks>
		/// If the current model is not configured for timing then this method returns null.
		/// </remarks>
		MivetixNET.Timing.ITimingModel CreateTimingModel();
		

		/// <summary>
		/// Connect to a target.
		/// </summary>
		ITask Connect();
		
		/// <summary>
		/// Disconnect from the target.
		/// </summary>
		void Disconnect();
		
		
		/// <summary>
		/// Gets the monitored expressions model.
		/// </summary>
		IMonitoredExpressionsModel MonitoredExpressionModel { get; }
		

		/// <summary>
		/// Gets a collection of paths to recently opened projects.
		/// </summary>
		IEnumerable<string> RecentProjectPaths { get; }

		/// <summary>
		/// Determines if a project is open.
		/// </summary>
		bool IsProjectOpen { get; }
		
		
		/// <summary>
		/// Gets the connection state of the model.
		/// </summary>
		ConnectionState ConnectionState { get; }

		/// <summary>
		/// Gets the editing state of the model.
		/// </summary>
		EditingState EditingState { get; }

		/// <summary>
		/// Gets the editing project.
		/// </summary>
		IProjectModel Project { get; }
		
		/// <summary>
		/// Gets the followed project.
		/// </summary>
		IProjectModel FollowedProject { get; }
		
		/// <summary>
		/// Gets the default project file extension.
		/// </summary>
		string DefaultProjectFileExtension { get; }
		
		/// <summary>
		/// Gets the collection of errors in the current project.
		/// </summary>
		/// <remarks>
		/// This property must not be called when no project is open.
		/// </remarks>
		IEnumerable<IErrorItem> Errors { get; }
		
		/// <summary>
		/// Determines if the script of the opened project is compilable.
		/// </summary>
		bool HasValidScript { get; }
		
		/// <summary>
		/// Gets the state of the target sequencer.
		/// </summary>
		MivetixClientEnv.SequencerState TargetSequencerState { get; }

        /// <summary>
        /// Determine if the request to pause has been issued. 
        /// If the value is true then the request has been issued.
        /// </summary>
        bool IsPauseRequestIssued { get; }
        
		/// <summary>
		/// Gets basic system info from the target.
		/// </summary>
		MivetixClientEnv.SystemInfo.IBasicSystemInfo TargetSystemInfo { get; }

        /// <summary>
        /// Provide the DeploymentToolSet
        /// </summary>
        int DeploymentToolSet { get; }

        /// <summary>
        /// Provide the ManualControlToolSet
        /// </summary>
        int ManualControlToolSet { get; }

        

        
		/// <summary>
		/// Occurs when the state of the model has changed.
		/// </summary>
		event EventHandler StateChanged;
		
		/// <summary>
		/// Occurs when the editing state has changed.
		/// </summary>
		event EventHandler EditingStateChanged;
		
		/// <summary>
		/// Occurs when a project has been loaded.
		/// </summary>
		event EventHandler ProjectLoaded;
		
		/// <summary>
		/// Occurs when a new project is about to be unloaded.
		/// </summary>
		event EventHandler ProjectUnloading;

		/// <summary>
		/// Occurs when a new project has been unloaded.
		/// </summary>
		event EventHandler ProjectUnloaded;
		
		/// <summary>
		/// Occurs when the current project has been saved.
		/// </summary>
		event EventHandler ProjectSaved;
		
		/// <summary>
		/// Occurs when the toolset of the opened project has changed.
		/// </summary>
		event EventHandler ToolSetChanged;
		
		/// <summary>
		/// Occurs when the error list has changed.
		/// </summary>
		event EventHandler ErrorListChanged;
		
		/// <summary>
		/// Occurs when the modal needs to open a particular sequence.
		/// </summary>
		/// <remarks>
		/// This event is typically raised when a view has requested to go to a specific sequence.
		/// </remarks>
		event SequenceOpenRequestedHandler SequenceOpenRequested;
		
		/// <summary>
		/// Occurs when the target toolset version or deployment toolset version is different
		/// than the current.
		/// </summary>
		event ToolSetDiffHandler ToolSetDiff;		
		
		/// <summary>
		/// Occurs when log entries have been received from the target.
		/// </summary>
		event MivetixClientEnv.LPI.LogEntryHandler LogEntriesReceived;

		/// <summary>
		/// Occurs when the state of the target sequencer has changed.
		/// </summary>
		event EventHandler TargetSequencerStateChanged;
		
		/// <summary>
		/// Occurs when a followed step has been updated.
		/// </summary>
		event FollowStepUpdatedHandler FollowStepUpdated;

	}
}
