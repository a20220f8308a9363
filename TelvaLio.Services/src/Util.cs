using System;
using System.Globalization;
using System.Xml;

namespace TelvaLio.Services
{
	/// <summary>
	/// Utility for available for service implementations. The methods are available to ease decoding of operation results.
	/// </summary>
	internal class Util
	{
		/// <summary>
		/// Returns null for a null or malformed string. Example: "1.2" gives 1.2, "abc" gives null.
		/// </summary>
		public static Version ParseVersionString(string s)
		{
			Version version = null;
			
			bool isVersionString = s != null ? Version.TryParse(s, out version) : false;
			
			if (!isVersionString)
			{
				return null;
			}
			
			return version;
		}
		
		/// <summary>
		/// Gets a named attribute value, or otherwise fails.
		/// </summary>
		/// <param name="node">The XML Node.</param>
		/// <param name="name">The attribute name.</param>
		/// <returns>The attribute's value</returns>
		/// <exception cref="OperationLogicException">If the attribute does not exist</exception>
		public static string RequireNamedAttribute(OperationResult response, XmlNode node, string name)
		{
			
			// Throws NullReferenceException when node has no attribute collection, as with
			// non-element nodes.
			XmlNode key = node.Attributes.GetNamedItem(name);
			if (key == null)
			{
				throw new OperationLogicException(response.ServiceRecord, response.OperationName, "Missing attribute value");
			}
			
			return key.Value;
		}
		
		/// <summary>
		/// Gets a named Int32 attribute value, or otherwise fails.
		/// </summary>
		/// <param name="node">The XML Node.</param>
		/// <param name="name">The attribute name.</param>
		/// <returns>The attribute's value</returns>
		/// <exception cref="OperationLogicException">If the attribute does not exist</exception>
		public static int RequireNamedInt32Attribute(OperationResult response, XmlNode node, string name)
		{
			// Values outside the Int32 range throw OverflowException, which is not converted.
			try
			{
				return Int32.Parse(RequireNamedAttribute(response, node, name));
			}
			catch (FormatException)
			{
				throw new OperationLogicException(response.ServiceRecord, response.OperationName, "Illegal int32 attribute value");
			}
		}
		
		/// <summary>
		/// Gets a named child node of a node, or otherwise fails.
		/// </summary>
		/// <param name="parentNode">The XML Node whose child to get.</param>
		/// <param name="name">The name of the child.</param>
		/// <returns>The child node.</returns>
		/// <exception cref="OperationLogicException">If the child does not exist</exception>
		public static XmlNode RequireSingleNode(OperationResult response, XmlNode parentNode, string name)
		{
			// name is an XPath expression relative to parentNode, and only the first match is
			// used.
			XmlNode node = parentNode.SelectSingleNode(name);
			if (node == null)
			{
				throw new OperationLogicException(response.ServiceRecord, response.OperationName, "Missing child value");
			}
			
			return node;
		}
		
		/// <summary>
		/// Gets the value of a named child node of a node, or otherwise fails.
		/// </summary>
		/// <param name="parentNode">The XML Node whose child to get.</param>
		/// <param name="name">The name of the child.</param>
		/// <returns>The value of the child node.</returns>
		/// <exception cref="OperationLogicException">If the child does not exist</exception>
		public static string RequireSingleNodeValue(OperationResult response, XmlNode parentNode, string name)
		{
			return RequireSingleNode(response, parentNode, name).InnerText;
		}
		
		/// <summary>
		/// Gets the value of a named child node of a node, or otherwise fails.
		/// </summary>
		/// <param name="parentNode">The XML Node whose child to get.</param>
		/// <param name="name">The name of the child.</param>
		/// <returns>The value of the child node.</returns>
		/// <exception cref="OperationLogicException">If the child does not exist</exception>
		public static int RequireSingleInt32NodeValue(OperationResult response, XmlNode parentNode, string name)
		{
			XmlNode node = RequireSingleNode(response, parentNode, name);
			int value;
			if (!Int32.TryParse(node.InnerText, out value))
			{
				throw new OperationLogicException(response.ServiceRecord, response.OperationName, "Illegal integer node value");
			}
			
			return value;
		}
		
		/// <summary>
		/// Gets the value of a named child node of a node as Double, or otherwise fails.
		/// </summary>
		/// <param name="parentNode">The XML Node whose child to get.</param>
		/// <param name="name">The name of the child.</param>
		/// <returns>The value of the child node.</returns>
		/// <exception cref="OperationLogicException">If the child does not exist or cannot be parsed</exception>
		public static double RequireSingleDoubleNodeValue(OperationResult response, XmlNode parentNode, string name)
		{
			XmlNode node = RequireSingleNode(response, parentNode, name);
			double value;
			if (!Double.TryParse(node.InnerText, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value))
			{
				throw new OperationLogicException(response.ServiceRecord, response.OperationName, "Illegal double node value");
			}
			
			return value;
		}
		
		/// <summary>
		/// Gets the value of a named child node of a node as a boolean value, or otherwise fails.
		/// </summary>
		/// <param name="parentNode">The XML Node whose child to get.</param>
		/// <param name="name">The name of the child.</param>
		/// <returns>The value of the child node.</returns>
		/// <exception cref="OperationLogicException">If the child does not exist or cannot be parsed</exception>
		public static bool RequireSingleBoolNodeValue(OperationResult response, XmlNode parentNode, string name)
		{
			XmlNode node = RequireSingleNode(response, parentNode, name);
			bool value;
			
			// Exact, case-sensitive match; "True" or "1" is rejected.
			if (node.InnerText == "true")
			{
				value = true;
			}
			else if (node.InnerText == "false")
			{
				value = false;
			}
			else
			{
				throw new OperationLogicException(response.ServiceRecord, response.OperationName, "Illegal boole node value");
			}
			
			return value;
		}
	}
}
