/*
 * Visitor over timing nodes, with one Visit overload for each of the six node kinds.
 */
namespace SequenceTool.ViewModels {
	using MivetixNET.Timing;

	internal interface TimingNodeVisitor {
		void Visit(IAssignmentNode node);
		void Visit(ICallNode node);
		void Visit(IForNode node);
		void Visit(IIfNode node);
		void Visit(ILoopNode node);
		void Visit(IRepeatNode node);
	}
}
