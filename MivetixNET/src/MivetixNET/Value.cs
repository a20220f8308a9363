/*
 * Represents script values and converts them to and from text. Value holds a ValueType tag and a
 * boxed datum and compares by both. TypeSystem parses text for a requested type, guesses a type
 * from untyped text, formats values back in invariant culture and supplies a default for each
 * type.
 */
using System;
using System.Globalization;

#pragma warning disable 1591

namespace MivetixNET
{
    /// <summary>
    /// A script value: void, a boolean, a number or a string. Two values are equal when they have
    /// the same type and the same content.
    /// </summary>
    public class Value
    {
        private readonly ValueType type_;
        private readonly object data_;

        internal Value(ValueType type, object data)
        {
            type_ = type;
            data_ = data;
        }

        public ValueType Type { get { return type_; } }
        public bool AsBool { get { return (bool)data_; } }
        public double AsNumber { get { return (double)data_; } }
        public string AsString { get { return (string)data_; } }

        public override bool Equals(object o)
        {
            var v = o as Value;
            // The data are compared with object.Equals, so boxed doubles compare by value (a NaN
            // equals another NaN here) and the null data of two Void values are equal.
            return v != null && type_ == v.type_ && Equals(data_, v.data_);
        }

        public override int GetHashCode()
        {
            return (int)type_ ^ (data_ == null ? 0 : data_.GetHashCode());
        }

        public static bool operator ==(Value a, Value b)
        {
            // Checks the left operand for null, so null == null is true and null == value is false
            // without calling Equals on null.
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(Value a, Value b)
        {
            return !(a == b);
        }
    }

    /// <summary>
    /// Raw text of a value (stored defaults, wire values): booleans as BooleanTrue/BooleanFalse,
    /// numbers in invariant culture, strings as they are. Expression text quotes strings.
    /// </summary>
    public partial class TypeSystem
    {
        static TypeSystem()
        {
            // Runs before any static member of TypeSystem is first used.
            booleanTrue_ = "TRUE";
            booleanFalse_ = "FALSE";
        }

        public static Tuple<bool, Value> ValueFromString(string s, ValueType type)
        {
            double number;
            switch (type)
            {
                case ValueType.Void:
                    // Void accepts only null or empty text.
                    if (string.IsNullOrEmpty(s))
                        return Tuple.Create(true, DefaultValueOf(type));
                    break;
                case ValueType.Boolean:
                    // Booleans match case-insensitively: "true" and "False" parse, but "yes" does
                    // not.
                    if (string.Equals(s, BooleanTrue, StringComparison.OrdinalIgnoreCase) || string.Equals(s, BooleanFalse, StringComparison.OrdinalIgnoreCase))
                        return Tuple.Create(true, new Value(type, string.Equals(s, BooleanTrue, StringComparison.OrdinalIgnoreCase)));
                    break;
                case ValueType.Number:
                    // The Float style with invariant culture accepts "1.5" and "1e3" but rejects
                    // "1,000", because thousands separators are not allowed.
                    if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                        return Tuple.Create(true, new Value(type, number));
                    break;
                case ValueType.String:
                    // Any non-null text is a valid string, including empty text.
                    if (s != null)
                        return Tuple.Create(true, new Value(type, s));
                    break;
            }
            // A failed parse returns false with a null value.
            return Tuple.Create(false, (Value)null);
        }

        /// <summary>The first of Boolean, Number and String that the text parses as.</summary>
        public static Value ValueFromString(string s)
        {
            var parsed = ValueFromString(s, ValueType.Boolean);
            if (!parsed.Item1)
                parsed = ValueFromString(s, ValueType.Number);
            // Example: "TRUE" becomes a Boolean, "12" a Number and "abc" a String; null text fails
            // all three checks and returns null.
            return parsed.Item1 ? parsed.Item2 : ValueFromString(s, ValueType.String).Item2;
        }

        public static string ValueToString(Value value)
        {
            switch (value.Type)
            {
                case ValueType.Boolean:
                    return value.AsBool ? BooleanTrue : BooleanFalse;
                case ValueType.Number:
                    // The "R" format round-trips, so parsing this text back as a Number gives the
                    // same double.
                    return value.AsNumber.ToString("R", CultureInfo.InvariantCulture);
                case ValueType.String:
                    return value.AsString;
            }
            // Void gives empty text, which ValueFromString accepts back as Void.
            return string.Empty;
        }

        public static string ValueToExpressionString(Value value)
        {
            if (value.Type == ValueType.String)
                return "\"" + value.AsString.Replace("\"", "\"\"") + "\"";
            return ValueToString(value);
        }

        public static Value DefaultValueOf(ValueType type)
        {
            switch (type)
            {
                case ValueType.Boolean:
                    return new Value(type, false);
                case ValueType.Number:
                    return new Value(type, 0.0);
                case ValueType.String:
                    return new Value(type, string.Empty);
            }
            // The default Void value carries null data.
            return new Value(type, null);
        }

        public static bool IsValidExpressionString(string s)
        {
            return Parser.IsValidExpression(s);
        }
    }
}

#pragma warning restore 1591
