using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace TelvaLio.Foundation
{
	public class CsvMetaFileReader
	{
		/// <summary>
		/// Reads a CSV meta file containing type information and structure about columns
		/// of a already stored CSV file.
		/// </summary>
		/// <param name="path">
		/// Path to the CSV meta file.
		/// </param>
		/// <returns>
		/// A <see cref="CsvMetaData"/> containing the meta information.
		/// </returns>
		public static CsvMetaData Read(string path)
		{
			// Returns null if either version attribute is not exactly 1.0.0; a missing attribute
			// throws NullReferenceException instead.
			IList<CsvColumnData> columns = new List<CsvColumnData>();
			XmlDocument document = new XmlDocument();
			// A null resolver stops external entities and DTDs from being fetched while loading.
			document.XmlResolver = null;
			document.Load(path);
			
			string serializerVersionStr = document.DocumentElement.Attributes["serializerVersion"].Value;
			Version serializerVersion;
			if (!Version.TryParse(serializerVersionStr, out serializerVersion))
				return null;
			
			if (serializerVersion.CompareTo(new Version(1, 0, 0)) != 0)
				return null;
			
			string versionStr = document.DocumentElement.Attributes["version"].Value;
			Version version;
			if (!Version.TryParse(versionStr, out version))
				return null;
			
			if (version.CompareTo(new Version(1, 0, 0)) != 0)
				return null;
			
			// Absolute path, so the root element must be section; if not, the result holds no
			// columns.
			XmlNodeList columnNodes = document.DocumentElement.SelectNodes("/section/csvMeta/column");
			foreach (XmlNode columnNode in columnNodes)
			{
				string type = columnNode.Attributes["type"].Value;
				IDictionary<string, string> properties = new Dictionary<string, string>();
				XmlNodeList propertyNodes = columnNode.SelectNodes("property");
				foreach (XmlNode propertyNode in propertyNodes)
				{
					string name = propertyNode.Attributes["name"].Value;
					string value = propertyNode.InnerText;
					// Add throws on a duplicate property name within one column.
					properties.Add(name, value);
				}
				columns.Add(new CsvColumnData(type, properties));
			}
			
			return new CsvMetaData(columns.Cast<CsvColumnData>().ToArray());
		}
	}
}
