namespace SequenceTool.Models {
	using System;
	using System.Collections.Generic;
	using MivetixNET;
	using MivetixClientEnv;


	/// <summary>
	/// Describes the project model interface.
	/// </summary>
	public interface IProjectModel {
	
		/// <summary>
		/// Adds a new sequence to the project.
		/// </summary>
		/// <param name="name">Name of the sequence to add</param>
		SequenceModel AddSequence(string name);

		/// <summary>
		/// Removes a sequence from the project.
		/// </summary>
		/// <param name="sequence">The sequence to remove</param>
		void RemoveSequence(SequenceModel sequence);
		
		/// <summary>
		/// Renames a sequence in the project.
		/// </summary>
		/// <param name="name">  Name of the sequence to rename</param>
		/// <param name="newName">New name of the sequence</param>
		/// <exception cref="InvalidOperationException">Project is read-only</exception>
		/// <exception cref="ArgumentException">Name does not specify a known sequence</exception>
		/// <exception cref="ArgumentException">Name is already used by another project item</exception>
		void RenameSequence(string name, string newName);
		
		
		/// <summary>
		/// Gets the name of the project.
		/// </summary>
		string Name { get; }
		
		/// <summary>
		/// Gets the path of the project file.
		/// </summary>
		string Path { get; }
		
		/// <summary>
		/// Determines if the project is new.
		/// </summary>
		bool IsNew { get; }
		
		/// <summary>
		/// Determines if the project has been modified.
		/// </summary>
		bool IsModified { get; }
		
		/// <summary>
		/// Gets or sets a value that determines whether the project is read-only.
		/// </summary>
		/// <remarks>
		/// Read-only projects cannot be modified, saved, checked, or deployed.
		/// </remarks>
		bool IsReadOnly { get; set; }
		
		/// <summary>
		/// Gets the creation timestamp of the loaded project.
		/// </summary>
		DateTime? CreationTimestamp { get; }

		/// <summary>
		/// Gets the core tool of the project.
		/// </summary>
		IToolRecord CoreTool { get; }
		
		/// <summary>
		/// Gets a collection of tool records that belong to the project.
		/// </summary>
		IEnumerable<IToolRecord> Tools { get; }
		
		/// <summary>
		/// Gets a collection of sequences that belong to the project.
		/// </summary>
		IEnumerable<SequenceModel> Sequences { get; }
		
		/// <summary>
		/// Gets the target address of the project.
		/// </summary>
		string TargetAddress { get; }
		
		/// <summary>
		/// Gets the configuration schema of the project.
		/// </summary>
		IConfigSchema ConfigSchema { get; }

		/// <summary>
		/// Gets the maximum time configuration schema key.
		/// </summary>
		string MaxTimeConfigKey { get; }

		/// <summary>
		/// Gets the configuration of the project.
		/// </summary>
		IConfig Config { get; }


		/// <summary>
		/// Occurs when the IsModified property value has changed.
		/// </summary>
		event EventHandler IsModifiedChanged;
		
		/// <summary>
		/// Occurs when the IsReadOnly property value has changed.
		/// </summary>
		event EventHandler IsReadOnlyChanged;
		
		/// <summary>
		/// Occurs when one or more sequences have been modified.
		/// </summary>
		event SequencesChangedHandler SequencesChanged;
		
		/// <summary>
		/// Occurs when a sequence has been added.
		/// </summary>
		event SequenceAddedHandler SequenceAdded;
		
		/// <summary>
		/// Occurs when a sequence has been removed.
		/// </summary>
		event SequenceRemovedHandler SequenceRemoved;
		
		/// <summary>
		/// Occurs when a sequence has been renamed.
		/// </summary>
		event SequenceRenamedHandler SequenceRenamed;
		
		/// <summary>
		/// Occurs when a sequence has been updated.
		/// </summary>
		event SequenceUpdatedHandler SequenceUpdated;
	}
}
