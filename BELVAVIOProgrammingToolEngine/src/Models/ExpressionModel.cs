/*
 * Builds the expression suggestions offered for a value type and tells listeners when they go
 * stale. The constructor subscribes to the main model's ToolSetChanged and re-raises it as
 * ExpressionSuggestionsInvalidated, so lists are rebuilt whenever the tool set changes. Literal
 * values come first, followed by getter calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MivetixNET;

namespace SequenceTool.Models
{
    /// <summary>
    /// Suggestions from the open project's tool set: values of a type, and calls of the getters
    /// (Getter or GetterAndSetter methods) returning that type.
    /// </summary>
    internal class ExpressionModel : IExpressionModel
    {
        private readonly IMainModel mainModel;

        public ExpressionModel(IMainModel mainModel)
        {
            this.mainModel = mainModel;
            mainModel.ToolSetChanged += (sender, e) =>
            {
                if (ExpressionSuggestionsInvalidated != null)
                    ExpressionSuggestionsInvalidated(this, EventArgs.Empty);
            };
        }

        public event EventHandler ExpressionSuggestionsInvalidated;

        public IEnumerable<string> GetExpressionSuggestions(MivetixNET.ValueType valueType, bool withArguments)
        {
            // With no project open only literals are offered. Setters are excluded by method type.
            // With withArguments, a tool Pump with method Speed taking rate gives "Pump.Speed(rate
            // := d)", where d is the default written by ValueToExpressionString; without it the
            // result is "Pump.Speed()".
            var getters = !mainModel.IsProjectOpen ? Enumerable.Empty<string>() :
                from tool in mainModel.Project.Tools
                from method in tool.Methods
                where method.ReturnType == valueType && method.Type != ToolMethodType.Setter
                select tool.Name + "." + method.Name + "(" +
                    (withArguments ? string.Join(", ", method.Arguments.Select(a => a.Name + " := " + TypeSystem.ValueToExpressionString(a.DefaultValue))) : string.Empty) + ")";
            return GetValueSuggestions(valueType).Concat(getters).ToList();
        }

        public IEnumerable<string> GetValueSuggestions(MivetixNET.ValueType valueType)
        {
            // Only Boolean has literal suggestions, its two keywords. Every other type gets none.
            return valueType == MivetixNET.ValueType.Boolean
                ? new[] { TypeSystem.BooleanTrue, TypeSystem.BooleanFalse }
                : new string[0];
        }
    }
}
