/*
 * Looks up an enum member's Description attribute text by reflection. It falls back to the member
 * name when the member has no such attribute or the name is not a member. The generic and
 * non-generic entry points all end in GetDescription.
 */
using System;
using System.ComponentModel;

namespace Suite.Utilities.Helpers
{
    /// <summary>
    ///     The text of an enum member's Description attribute; the member's name when it has none.
    /// </summary>
    public static class EnumHelper<T> where T : struct, Enum
    {
        public static string GetEnumDescription(string value)
        {
            // A string that names no member comes back unchanged.
            return EnumHelper.GetDescription(typeof(T), value);
        }

        public static string GetEnumDescription(T value)
        {
            return EnumHelper.GetDescription(typeof(T), value.ToString());
        }
    }

    public static class EnumHelper
    {
        public static string GetEnumDescription(Enum value)
        {
            return GetDescription(value.GetType(), value.ToString());
        }

        internal static string GetDescription(Type enumType, string name)
        {
            // Only a single member name finds a field. A combined flags value formats as "A, B",
            // which matches no field, so that text is returned as it is.
            var field = enumType.GetField(name);
            var attributes = field?.GetCustomAttributes(typeof(DescriptionAttribute), false);
            return attributes != null && attributes.Length > 0 ? ((DescriptionAttribute)attributes[0]).Description : name;
        }
    }
}
