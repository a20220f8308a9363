namespace SequenceTool.Models {
	using System;
	
	/// <summary>
	/// Describes the sequence action history interface.
	/// </summary>
	/// <remarks>
	/// This type provides undo and redo capability for sequence edits.
	/// </remarks>
	public interface ISequenceActionHistory {		
		/// <summary>
		/// Undo and redo capability for sequence edits; Changed is raised when the undo or redo
		/// state may have moved.
		/// </summary>
		bool IsActive { get; }
		bool CanUndo { get; }
		bool CanRedo { get; }
		/// <summary>
		/// String resource identifiers for the titles of the next undo and redo actions.
		/// </summary>
		int UndoStringId { get; }
		int RedoStringId { get; }

		void Undo();
		void Redo();
		
		event EventHandler Changed;
	}
}
