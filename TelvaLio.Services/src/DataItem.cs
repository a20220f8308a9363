using System;
using System.Linq;

namespace TelvaLio.Services
{
	/// <summary>
	/// Identifies a file the client wishes to retrieve from the service and specifies how to retrieve it
	/// and how to store it once it is retrieved.
	/// </summary>
	public class DataItem
	{
		/// <summary>
		/// Parameters may be an empty array but not null, because the URI builder iterates over it.
		/// </summary>
		public DataItem(string title, string localFilename, params Parameter[] parameters)
		{
			if (title == null)
			{
				throw new ArgumentNullException("title");
			}
			if (localFilename == null)
			{
				throw new ArgumentNullException("localFilename");
			}
			if (parameters == null)
			{
				throw new ArgumentNullException("parameters");
			}
			
			this.Title = title;
			this.LocalFilename = localFilename;
			this.Parameters = parameters;
		}
		
		public string Title { get; private set; }
		
		public string LocalFilename { get; private set; }
		
		public Parameter[] Parameters { get; private set; }
	}
}
