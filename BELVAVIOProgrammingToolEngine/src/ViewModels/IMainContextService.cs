/*
 * Internal contract that moves focus to the content that belongs to a given main context.
 */
namespace SequenceTool.ViewModels {
	interface IMainContextService {
		void FocusContent(MainContext context);
	}
}
