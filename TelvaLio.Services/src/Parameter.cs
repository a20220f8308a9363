using System;

namespace TelvaLio.Services
{
	/// <summary>
	/// Represents a key and a value to a service operation
	/// </summary>
	public struct Parameter
	{
		/// <summary>
		/// The chained this() call is required so the auto-property backing fields are assigned
		/// before the setters run.
		/// </summary>
		public Parameter(string key, object aValue)
			: this()
		{
			Key = key;
			Value = aValue;
		}
		
		public string Key { get; private set; }
		
		/// <summary>
		/// Sent on the query string by calling ToString, so it must not be null.
		/// </summary>
		public Object Value { get; private set; }
	}
}
