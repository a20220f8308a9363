using System;
using System.Collections.Generic;

namespace TelvaLio.Foundation
{
	/// <summary>
	/// A class to translate between external identifiers and enum values.
	/// </summary>
	public class EnumBinder<EnumType>
	{
		/// <summary>
		/// Bindings are searched linearly in insertion order; with duplicate identifiers or values
		/// the first one bound wins.
		/// </summary>
		public EnumBinder()
		{
			bindings = new List<Binding>();
		}
		
		/// <summary>
		/// Gets the enum value bound to the identifier.
		/// </summary>
		/// <param name="identifier">The identifier.</param>
		/// <returns>
		/// The enum value bound to the identifier.
		/// </returns>
		/// <exception cref="System.ArgumentException">If there is no enum value bound to that identifier.</exception>
		public EnumType GetEnumValue(string identifier)
		{
			foreach (Binding i in bindings)
			{
				// Comparison is ordinal and case-sensitive; a null identifier never matches and
				// ends in the exception or default.
				if (i.mIdentifier.Equals(identifier))
				{
					return i.mEnumVal;
				}
			}
			
			throw new ArgumentException("Invalid identifier: " + identifier);
		}
		
		/// <summary>
		/// Gets the enum value bound to the identifier.
		/// </summary>
		/// <param name="identifier">The identifier.</param>
		/// <param name="defaultValue">Value to return if identifier is not bound to anything.</param>
		/// <returns>
		/// The enum value bound to the identifier.
		/// </returns>
		public EnumType GetEnumValue(string identifier, EnumType defaultValue)
		{
			foreach (Binding i in bindings)
			{
				if (i.mIdentifier.Equals(identifier))
				{
					return i.mEnumVal;
				}
			}
			
			return defaultValue;
		}
		
		/// <summary>
		/// Gets the identifier bound to the enum value.
		/// </summary>
		/// <param name="enumValue">The enum value.</param>
		/// <returns>
		/// The identifier bound.
		/// </returns>
		/// <exception cref="System.ArgumentException">If there is no identifier bound to that enum value.</exception>
		public string GetIdentifier(EnumType enumValue)
		{
			foreach (Binding i in bindings)
			{
				// Equals on a boxed generic value compares enum values, not references.
				if (i.mEnumVal.Equals(enumValue))
				{
					return i.mIdentifier;
				}
			}
			
			throw new ArgumentException("No identifier registered for enum member " + enumValue.ToString());
		}
		
		/// <summary>
		/// Gets the identifier bound to the enum value.
		/// </summary>
		/// <param name="enumValue">The enum value.</param>
		/// <param name="defaultIdentifier">Value to return if enum value is not bound.</param>
		/// <returns>
		/// The identifier bound.
		/// </returns>
		public string GetIdentifier(EnumType enumValue, string defaultIdentifier)
		{
			foreach (Binding i in bindings)
			{
				if (i.mEnumVal.Equals(enumValue))
				{
					return i.mIdentifier;
				}
			}
			
			return defaultIdentifier;
		}
		
		/// <summary>
		/// Binds an identifier to an enum value.
		/// </summary>
		/// <param name="identifier">The identifier.</param>
		/// <param name="enumVal">The enum value.</param>
		public void Bind(string identifier, EnumType enumVal)
		{
			// No duplicate check; a later duplicate can never be found by lookup.
			Binding binding = new Binding();
			binding.mIdentifier = identifier;
			binding.mEnumVal = enumVal;
			this.bindings.Add(binding);
		}
		
		private class Binding
		{
			public string mIdentifier;
			public EnumType mEnumVal;
		}
		
		private List<Binding> bindings;
	}
}
