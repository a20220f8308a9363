/*
 * Internal contract that extends the public monitored expressions model with connection session
 * control, an activity flag and a script model.
 */
namespace SequenceTool.Models {
	using MivetixClientEnv.LPI.V3_0;

	
	internal interface IInternalMonitoredExpressionsModel : IMonitoredExpressionsModel {
		bool HasSession { get; }
		bool IsActive { get; set; }
		void SetScriptModel(IScriptInterpreterModel scriptModel);
		void BeginConnectionSession(IConnection connection);
		void EndConnectionSession();
	}
}
