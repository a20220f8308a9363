using System;
using System.Collections.Generic;

namespace SequenceTool.Models
{
    /// <summary>
    /// Suggestions offered while editing a typed expression or value of a statement.
    /// </summary>
    public interface IExpressionModel
    {
        /// <summary>
        /// Expressions of the type: the values of that type, then the project tools' getters of
        /// that type (with their arguments' default values when withArguments is set).
        /// </summary>
        IEnumerable<string> GetExpressionSuggestions(MivetixNET.ValueType valueType, bool withArguments);

        /// <summary>
        /// Literal values of the type (for a boolean, true and false).
        /// </summary>
        IEnumerable<string> GetValueSuggestions(MivetixNET.ValueType valueType);

        /// <summary>
        /// Raised when the suggestions change, that is when the project's tool set changes.
        /// </summary>
        event EventHandler ExpressionSuggestionsInvalidated;
    }
}
