using System;
using System.Collections.Generic;

namespace TelvaLio.Foundation
{
	/// <summary>
	/// Type info and properties for a column of a CSV file.
	/// </summary>
	public struct CsvColumnData
	{
		/// <summary>
		/// properties is stored as given, not copied.
		/// </summary>
		public CsvColumnData(string type, IDictionary<string, string> properties)
		{
			this.type = type;
			this.properties = properties;
		}
		
		public string Type
		{
			get
			{
				return this.type;
			}
		}
		
		public IDictionary<string, string> Properties
		{
			get
			{
				return this.properties;
			}
		}
		
		private string type;
		private IDictionary<string, string> properties;
	}
	
	/// <summary>
	/// Metadata (per column) for a CSV file.
	/// </summary>
	public class CsvMetaData
	{
		/// <summary>
		/// The array is kept and returned as given, so callers share and can change it.
		/// </summary>
		public CsvMetaData(CsvColumnData[] columns)
		{
			this.columns = columns;
		}
		
		/// <summary>
		/// Gets the metadata for each column (by zero-based index)
		/// </summary>
		public CsvColumnData[] Columns
		{
			get
			{
				return this.columns;
			}
		}
		
		private CsvColumnData[] columns;
	}
}
