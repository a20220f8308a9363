/*
 * Maps device voltage ranges to ushort codes and back through one static table filled in the
 * static constructor, from Bipolar1Volt to 1000 up to Bipolar10Volt to 10000. Inputs that have no
 * entry throw ArgumentException.
 */
using System;
using Suite.Device.Enums;
using System.Collections.Generic;
using System.Linq;

namespace Suite.Device.Multimeter.Converter
{
	internal class RangeConverter
	{
		/// <summary>
		/// The codes are all distinct, so a reverse lookup by value finds exactly one key.
		/// </summary>
		private static Dictionary<DeviceRange, ushort> _ranges;

		static RangeConverter()
		{
			_ranges = new Dictionary<DeviceRange, ushort>();
			_ranges.Add (DeviceRange.Bipolar1Volt, 1000);
			_ranges.Add (DeviceRange.Bipolar2Volt, 2000);
			_ranges.Add (DeviceRange.Bipolar5Volt, 5000);
			_ranges.Add (DeviceRange.Bipolar10Volt, 10000);
		}

		#region Public Properties

		public static Dictionary<DeviceRange, ushort> Ranges
		{
			get { return _ranges; }
		}
		#endregion

		public static ushort Convert(DeviceRange range)
		{
			ushort newRange;

			if (Ranges.ContainsKey (range)) {
				newRange = Ranges [range];
			} else {
				throw new ArgumentException ("Unexpected enum value");
			}
			return newRange;
		}

		/// <summary>
		/// Narrows the value to ushort and hands it to the ushort overload.
		/// </summary>
		public static DeviceRange Convert(uint range)
		{
			return Convert ((ushort)range);
		}

		/// <summary>
		/// Reverse lookup: 5000 yields Bipolar5Volt, while a code not in the table, such as 0 or
		/// 3000, throws ArgumentException.
		/// </summary>
		public static DeviceRange Convert(ushort range)
		{
			DeviceRange newRange;

			if (Ranges.ContainsValue (range)) {
				newRange = Ranges.First (x => x.Value == range).Key;
			} else
				throw new ArgumentException ("Unexpected enum value");
			return newRange;
		}
	}
}
