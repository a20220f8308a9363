namespace SequenceTool.Models {	
	
	/// <summary>
	/// Describes a sequence action.
	/// </summary>
	/// <remarks>
	/// This is an internal type that is exclusively by the SequenceActionHistory implementation.
	/// </remarks>
	internal interface ISequenceAction {
		/// <summary>
		/// An undoable edit recorded by the history; TitleStringID names the action shown in undo
		/// and redo captions.
		/// </summary>
		int TitleStringID { get; }
		void Do();
		void Undo();
	}
}
