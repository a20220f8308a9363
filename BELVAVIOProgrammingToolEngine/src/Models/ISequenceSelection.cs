/*
 * Exposes a sequence selection as two sets, one of statement nodes and one of connections.
 */
namespace SequenceTool.Models {
	using System.Collections.Generic;
	using SequenceTool.Statements;

	public interface ISequenceSelection {
		ISet<StatementNode> Statements { get; }
		ISet<Connection> Connections { get; }
	}
}
