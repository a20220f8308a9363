using System;

namespace SequenceTool.ViewModels
{
    /// <summary>
    /// Extends ViewModels.Property and adds validation of Mivetix identifiers.
    /// </summary>
    class IdentifierProperty : Property
    {
        /// <summary>
        /// Constructor. Creates a property with the specified name and value.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public IdentifierProperty(string name, string value)
            : base(name, value)
        {
            // Validation runs after the base constructor has already stored the value, so an
            // invalid identifier aborts construction instead of yielding a property with an error
            // set.
            if (!IsValidValue(value))
            {
                throw new ArgumentException("Argument 'value' must be a valid Mivetix identifier");
            }
        }

        /// <summary>
        /// Verifies whether the proposed new value is valid and can be committed.
        /// Sets the Error property accordingly.
        /// </summary>
        protected override void OnValueCommit()
        {
            // Only sets Error when invalid; it never clears it here, so any reset must happen
            // before this hook is called.
            if (!IsValidValue(Value))
            {
                Error = "Invalid identifier";
            }
        }

        /// <summary>
        /// Verifies whether the specified value is a valid Mivetix identifier.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static bool IsValidValue(string value)
        {
            // Shared by the constructor and the commit hook so both apply the same identifier
            // rule.
            return MivetixNET.Builder.IsValidIdentifier(value);
        }
    }
}
