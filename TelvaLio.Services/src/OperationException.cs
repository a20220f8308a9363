namespace TelvaLio.Services
{
	/// <summary>
	/// Carries the service record and operation name so handlers can report which remote call
	/// failed without parsing the message.
	/// </summary>
	public class OperationExceptionBase : ServiceException
	{
		/// <summary>
		/// Protected so only the runtime and logic variants can be created; either may be given a
		/// null service when the failing call had none.
		/// </summary>
		protected OperationExceptionBase(IServiceRecord service, string operationName, string message = null)
			: base(message)
		{
			this.Service = service;
			this.OperationName = operationName;
		}
		
		public IServiceRecord Service { get; private set; }
		public string OperationName { get; private set; }
	}
	
	/// <summary>
	/// A runtime error occured when executing a service operation. This could be anything
	/// from communication problems to assumptions violations on the service side.
	/// </summary>
	public class OperationRuntimeException : OperationExceptionBase
	{
		/// <summary>
		/// Takes the service and operation from the result, so result must not be null.
		/// </summary>
		public OperationRuntimeException(OperationResult result, string message = null)
			: this(result.ServiceRecord, result.OperationName, message)
		{
		}
		
		public OperationRuntimeException(IServiceRecord service, string operationName, string message = null)
			: base(service, operationName, message)
		{
		}
	}
	
	/// <summary>
	/// An operation failed to execute because logic operands were missing or invalid
	/// </summary>
	public class OperationLogicException : OperationExceptionBase
	{
		/// <summary>
		/// Used when the reply parsed but lacked an expected node or held an unparsable value.
		/// </summary>
		public OperationLogicException(OperationResult result, string message = null)
			: this(result.ServiceRecord, result.OperationName, message)
		{
		}
		
		public OperationLogicException(IServiceRecord service, string operationName, string message = null)
			: base(service, operationName, message)
		{
		}
	}
}
