using System;
using System.Xml;

namespace TelvaLio.Services
{
	/// <summary>
	/// The result of an operation on the service. Result is based on a XmlDocument as the actual input/ output format of a service
	/// operation is not restricted.
	/// </summary>
	public class OperationResult
	{
		/// <summary>
		/// A null document is rejected with an ArgumentException.
		/// </summary>
		public OperationResult(IServiceRecord serviceRecord, string operationName, XmlDocument document)
		{
			if (document == null)
			{
				throw new ArgumentException("Argument document may not be null");
			}
			
			this.ServiceRecord = serviceRecord;
			this.OperationName = operationName;
			this.Document = document;
		}
		
		public IServiceRecord ServiceRecord { get; private set; }
		
		public string OperationName { get; private set; }
		
		public XmlDocument Document { get; private set; }
	}
}
