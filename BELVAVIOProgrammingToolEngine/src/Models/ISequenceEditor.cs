/*
 * Contract for editors that save their state into a given parent persistence section.
 */
namespace SequenceTool.Models {
	using SequenceTool.Models.Persistence;

	public interface ISequenceEditor {
		void SaveState(ISection parentSection);
	}
}
