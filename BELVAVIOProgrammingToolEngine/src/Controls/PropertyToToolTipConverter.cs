/*
 * Turns a Property into tooltip text: first a header chosen by its subtype, then its description
 * after a blank line if it has one. Conversion works in one direction only.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Data;

using SequenceTool.ViewModels;

namespace SequenceTool.Controls
{
    public class PropertyToToolTipConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            System.Diagnostics.Trace.Assert(value is Property);

            Property property = value as Property;

            StringBuilder data = new StringBuilder();

            // An ExpressionProperty whose ValueType holds a value V gives "V expression"; with no
            // ValueType it gives just "Expression".
            if (property is ExpressionProperty)
            {
                ExpressionProperty expressionProperty = property as ExpressionProperty;
                if (expressionProperty.ValueType.HasValue)
                {
                    data.Append(string.Format("{0} expression", expressionProperty.ValueType.ToString()));
                }
                else
                {
                    data.Append("Expression");
                }
            }
            else if (property is IdentifierProperty)
            {
                data.Append("Identifier property\n");
                data.Append("Expected value is a valid identifier");
            }
            else if (property is ListProperty)
            {
                data.Append("List property\nType value or choose from drop down list");
            }

            // Subtypes not listed above add no header, so their tooltip starts with two line
            // breaks before the description, and it is empty if there is no description either.
            // For an IdentifierProperty with description D, the result is the two header lines,
            // two line breaks, then D.
            if (property.Description != null && property.Description != string.Empty)
            {
                data.AppendLine();
                data.AppendLine();
                data.Append(property.Description);
            }

            return data.ToString();
        }

        /// <summary>
        /// Always throws, so this converter fits only one-way bindings.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
