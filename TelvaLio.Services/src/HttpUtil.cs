/*
 * Builds the request URIs for the HTTP transport and sends XML requests. Failures of HTTP or XML
 * parsing are folded into an HttpXmlResponse instead of being thrown.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace TelvaLio.Services
{
	/// <summary>
	/// Utility class which shares transport implementations for the HTTP transport.
	/// </summary>
	internal static class HttpUtil
	{
		/// <summary>
		/// The default of -1 is Timeout.Infinite, so the request waits with no time limit.
		/// </summary>
		public static HttpXmlResponse SendRequest(Uri uri, int timeout = -1)
		{
			HttpXmlResponse response = null;
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
			request.Credentials = CredentialCache.DefaultCredentials;
			request.Method = "POST";
			request.Proxy = null;
			request.ContentType = "application/xml";
			request.Accept = "application/xml";
			request.Timeout = timeout;
			
			try
			{
				using (WebResponse genericResponse = request.GetResponse())
				{
					HttpWebResponse webResponse = (HttpWebResponse)genericResponse;
					// A non-OK status that arrives without an exception comes back as a
					// status-only response.
					if (webResponse.StatusCode == HttpStatusCode.OK)
					{
						Stream stream = genericResponse.GetResponseStream();
						
						using (TextReader reader = new StreamReader(stream))
						{
							XmlDocument doc = new XmlDocument();
							// With no resolver set, external entities and DTDs referenced by the
							// reply are not fetched.
							doc.XmlResolver = null;
							doc.Load(reader);
							
							response = new HttpXmlResponse(webResponse.StatusCode, doc);
						}
					}
					else
					{
						response = new HttpXmlResponse(webResponse.StatusCode);
					}
				}
			}
			catch (XmlException)
			{
				Trace.TraceWarning("Unable to parse http response");
				// A body that is not well-formed XML yields an empty response with status
				// InternalServerError, which callers checking for OK treat as a failure.
				response = new HttpXmlResponse();
			}
			catch (WebException exc)
			{
				// Error statuses such as 404 arrive as a WebException, and only their status is
				// kept before the response is closed. With no response at all, as on a timeout or
				// a refused connection, an empty response is returned.
				var errorResponse = exc.Response as HttpWebResponse;
				if (errorResponse != null)
				{
					response = new HttpXmlResponse(errorResponse.StatusCode);
					errorResponse.Close();
				}
				else
				{
					response = new HttpXmlResponse();
				}
			}
			
			Trace.Assert(response != null);
			return response;
		}
		
		/// <summary>
		/// Ping and list requests both target the /list path.
		/// </summary>
		private static readonly string PING_URI_FORMAT = "http://{0}:{1}/list";
		private static readonly string LIST_URI_FORMAT = "http://{0}:{1}/list";
		private static readonly string OPERATION_URI_FORMAT = "http://{0}:{1}/service/{2}/{3}";
		
		public static Uri MakePingUri(string host, int port)
		{
			string uri = string.Format(PING_URI_FORMAT, host, port);
			return new Uri(uri);
		}
		
		public static Uri MakeListUri(string host, int port)
		{
			string uri = string.Format(LIST_URI_FORMAT, host, port);
			return new Uri(uri);
		}
		
		public static Uri MakeOperationUri(string host, int port, IServiceRecord serviceRecord, string operationName, params Parameter[] parameters)
		{
			StringBuilder builder = new StringBuilder();
			bool addSeperator = false;
			foreach (var parameter in parameters)
			{
				if (addSeperator)
				{
					builder.Append("&");
				}
				builder.Append(Uri.EscapeDataString(parameter.Key));
				builder.Append('=');
				// IFormattable values are formatted with the invariant culture, so 1.5 becomes
				// "1.5" in any locale; a null Value reaches ToString and throws.
				builder.Append(Uri.EscapeDataString(parameter.Value is IFormattable formattable ? formattable.ToString(null, CultureInfo.InvariantCulture) : parameter.Value.ToString()));
				addSeperator = true;
			}
			string parameterStr = builder.ToString();
			string uri = string.Format(OPERATION_URI_FORMAT, host, port, serviceRecord.Id, operationName);
			
			// if we have parameters add them
			if (!string.IsNullOrEmpty(parameterStr))
			{
				uri = uri + "?" + parameterStr;
			}
			
			return new Uri(uri);
		}
	}
}
