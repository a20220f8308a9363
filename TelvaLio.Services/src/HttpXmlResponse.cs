using System.Net;
using System.Xml;

namespace TelvaLio.Services
{
	/// <summary>
	/// Small structure returning HTTP response in a more explicit manner
	/// than WebResponse allows
	/// </summary>
	internal class HttpXmlResponse
	{
		/// <summary>
		/// Empty response for no reply at all or an unparsable body; status is set to
		/// InternalServerError so callers checking for OK treat it as failure.
		/// </summary>
		public HttpXmlResponse()
		{
			IsEmpty = true;
			Status = HttpStatusCode.InternalServerError;
		}
		
		/// <summary>
		/// Error status with no body; Document stays null.
		/// </summary>
		public HttpXmlResponse(HttpStatusCode status)
		{
			IsEmpty = false;
			Status = status;
		}
		
		public HttpXmlResponse(HttpStatusCode status, XmlDocument document)
		{
			IsEmpty = false;
			Status = status;
			Document = document;
		}
		
		/// <summary>
		/// True only for the parameterless constructor.
		/// </summary>
		public bool IsEmpty { get; private set; }
		
		public HttpStatusCode Status { get; private set; }
		
		public XmlDocument Document { get; private set; }
	}
}
