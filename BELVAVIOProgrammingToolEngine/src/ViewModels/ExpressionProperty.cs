using MivetixNET;
using SequenceTool.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using ValueType = MivetixNET.ValueType;

namespace SequenceTool.ViewModels
{
    /// <summary>
    /// Essentially (as its name implies), this class is used to allow us to set/get properties pertaining to Expressions
    /// </summary>
    public class ExpressionProperty : Property, IWeakEventListener
    {
        /// <summary>
        /// A Model that encapsulates expression logic
        /// </summary>
        private IExpressionModel expressionModel;

        /// <summary>
        /// Indicates whether the value is an expression
        /// </summary>
        private bool isExpressionValue;

        /// <summary>
        /// The type of the value
        /// </summary>
        private ValueType? valueType;

        /// <summary>
        /// A list of sugggested values for this property
        /// </summary>
        /// <remarks>These are currently only used for checksums</remarks>
        private IEnumerable<string> valueSuggestions;


        /// <summary>
        /// Creates a new ExpressionProperty
        /// </summary>
        /// <remarks>Client should not use this ctr in a call to ViewServices.Services.CreateControl, as the table cell will throw</remarks>
        /// <param name="name">The name of this property</param>
        /// <param name="value">The initial value of this property</param>
        /// <param name="isExpression">Indicates whether the value is an expression</param>
        public ExpressionProperty(string name, string value, bool isExpressionValue) : this(name, value, isExpressionValue, "")
        {            
        }

        /// <summary>
        /// Creates a new ExpressionProperty
        /// </summary>
        /// <remarks>Client should not use this ctr in a call to ViewServices.Services.CreateControl, as the table cell will throw</remarks>
        /// <param name="name">The name of this property</param>
        /// <param name="value">The initial value of this property</param>
        /// <param name="isExpression">Indicates whether the value is an expression</param>
        /// <param name="description">The description of this property</param>
        public ExpressionProperty(string name, string value, bool isExpressionValue, string description) : base(name, value, description)
        {
            // The base constructor has already received name, value and description before these
            // checks run.
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            if (description == null)
            {
                throw new ArgumentNullException(nameof(description));
            }

            this.isExpressionValue = isExpressionValue;
            // With no value type, UpdateValueSuggestions does nothing, so this instance never
            // fetches suggestions or touches the expression model.
            valueType = null;

            // Given how this constructor is called, we always expected the value to be valid
            Trace.Assert(Validate().errorMessage.Equals(string.Empty));
        }


        /// <summary>
        /// Creates a new Expression Property.
        /// </summary>
        /// <remarks>The given value can be initially in an invalid state (i.e. appear invalid to Validate()) as regardless, the error model is in charge of validation</remarks>
        /// <param name="valueType">The type of the value (such that any value construction is valid)</param>
        /// <param name="name">The name of this property</param>
        /// <param name="value">The value of this property</param>
        public ExpressionProperty(ValueType valueType, string name, string value) : this(valueType, name, value, string.Empty)
        {
        }


        /// <summary>
        /// Creates a new Expression Property
        /// </summary>
        /// <remarks>The given value can be initially in an invalid state (i.e. appear invalid to Validate()) as regardless, the error model is in charge of validation</remarks>
        /// <param name="valueType">The type of the value (which can only be used iff the value does not represent an expression)</param>
        /// <param name="name">The name of this property</param>
        /// <param name="value">The value of this property</param>
        /// <param name="description">The description of this property</param>
        public ExpressionProperty(ValueType valueType, string name, string value, string description) : base(name, value, description)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            if (description == null)
            {
                throw new ArgumentNullException(nameof(description));
            }

            this.valueType = valueType;

            // Resolved before the listener is added and before suggestions are fetched, since both
            // use it. Validate does not need it.
            expressionModel = GlobalsHost.Instance.DependencyResolver.Get<IExpressionModel>();

            // The value is tried as a literal of valueType first. Text that parses both ways is
            // therefore kept as a literal, not an expression.
            this.isExpressionValue = false;

            // We are being a little lenient and accepting value expressions as well
            if (Validate().errorMessage != string.Empty)
            {
                // Validate reads isExpressionValue, so the flag must change before the second
                // check. If both checks fail, construction throws and no listener is registered.
                this.isExpressionValue = true;
                if (Validate().errorMessage != string.Empty)
                {
                    throw new ArgumentException("Argument value must be either a string representation of a value or a valid expression string. Value: " + Value);
                }
            }

            // We need to listen to the expression changed event so we can provide updated suggestions
            ExpressionEventManager<ExpressionSuggestionsInvalidatedEventManager>.AddListener(expressionModel, this);

            // This is the first fill of the suggestions. Later fills come through ReceiveWeakEvent
            // when the model invalidates them.
            UpdateValueSuggestions();
        }

        #region Properties

        /// <summary>
        /// Indicates whether the property represents an expression value
        /// </summary>
        public bool IsExpressionValue
        {
            get
            {
                return isExpressionValue;
            }

            /// <remarks>
            /// This will only happen in a call to ViewServices.Services.CreateControl iff:
            ///     1. "IsExpressionValue" was set to "True" in the target fields "element" attribute, and
            ///     2. This ctr has been used
            /// </remarks>
            set
            {                
                // The flag must be set first, because OnValueCommit validates against it and
                // UpdateValueSuggestions chooses the suggestion kind from it.
                isExpressionValue = value;

                // When the value of the property is committed, it will call Validate and then NotifyExpressionChanged with an appropriately formatted string.
                // This value may be invalid, though.  In this case the ValueDecorator used by the TableCell will pick up an error on the command line
                // and NotifyExpressionChanged will not be called.

                OnValueCommit();
                UpdateValueSuggestions();
                OnPropertyChanged(nameof(IsExpressionValue));
                // Value is announced as changed even though the text is untouched, because its
                // meaning switches between literal and expression.
                OnPropertyChanged(nameof(Property.Value));
            }
        }

        /// <summary>
        /// The type of the value.  This value may be null if the condition IsExpressionValue is true
        /// </summary>
        public ValueType? ValueType
        {
            get
            {
                return valueType;
            }
        }

        /// <summary>
        /// A list of suggested values for this property
        /// </summary>
        public override IEnumerable<string> ValueSuggestions
        {
            get
            {
                return valueSuggestions;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised only from OnValueCommit, and only with the expression string of a value that
        /// passed Validate.
        /// </summary>
        public event ExpressionPropertyExpressionChangedHandler ExpressionChanged;

        #endregion

        #region Methods

        /// <summary>
        /// A weak event catcher
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // Any other manager type returns false, telling the manager this listener did not
            // handle that event.
            bool handled = true;
            if (managerType == typeof(ExpressionSuggestionsInvalidatedEventManager))
            {
                UpdateValueSuggestions();
            }
            else
            {
                handled = false;
            }

            return handled;
        }

        /// <summary>
        /// Called when the value is changed in the command line
        /// </summary>
        /// <remarks>Will trigger an update to the expression if the value is written correctly</remarks>
        protected override void OnValueCommit()
        {
            // If the value is invalid, then our value decorator will properly handle setting the error in the command line

            ValidationResult result = Validate();

            // Assigned on every commit, so a valid value resets Error to an empty string and
            // clears a previous error.
            Error = result.errorMessage;

            if (result.errorMessage.Equals(string.Empty))
            {
                // A valid result is expected to carry a non-empty expression string.
                Trace.Assert(!result.expressionString.Equals(string.Empty));
                // Listeners hear only about valid values. An invalid commit leaves the last
                // notified expression in place.
                NotifyExpressionChanged(result.expressionString);
            }
        }

        /// <summary>
        /// Indicates whether the value of the expression is valid
        /// </summary>
        /// <remarks>The error model will iff the "errorMessage" is equal to String.Empty on a valid call, implying the returned expressionString is valid/its task.  In ALL other cases, the value can NOT be used</remarks>
        /// <returns>Provides a result which contains/represents the validation output</returns>
        private ValidationResult Validate()
        {
            ValidationResult result;
            result.errorMessage = string.Empty;          
            result.expressionString = string.Empty;
            
            if (isExpressionValue)
            {                      
                // Expression text is passed to listeners unchanged when it is valid.
                if (TypeSystem.IsValidExpressionString(Value))
                {
                    result.expressionString = Value;
                }
                else
                {
                    result.errorMessage = string.Format("Property {0} set to invalid expression string: {1}", Name, Value);
                }
            }
            else
            {
                Value newValue; // The returned value from the constructors below isn't important (only if this value is constructed or not)
                // Because we made a backdoor in setting IsExpressionValue, we will end up here if client wraps some invalid value in a call to ViewServices.Services.CreateControl.
                // Therefore, we need to handle this.
                bool valueConstructed = false;
                // A value type is required for the typed parse. Without one, the untyped parse
                // below is used.
                if (valueType.HasValue)
                {
                    // Use new TypeSystem functionality to guarantee valid type
                    Tuple<bool, Value> valueCheck = TypeSystem.ValueFromString(Value, valueType.Value);
                    // Item1 reports whether the text parsed as valueType. If it is false,
                    // valueConstructed stays false and an error is set below.
                    if (valueCheck.Item1)
                    {
                        // The literal is converted to its expression string form, so listeners
                        // always receive expression text in both modes.
                        result.expressionString = TypeSystem.ValueToExpressionString(valueCheck.Item2);
                        valueConstructed = true;
                    }
                }
                else
                {
                    // The untyped path marks the value as constructed whenever the call returns,
                    // so it never produces an error message here.
                    newValue = TypeSystem.ValueFromString(Value);
                    result.expressionString = TypeSystem.ValueToExpressionString(newValue);
                    valueConstructed = true;
                }

                if (!valueConstructed)
                {
                    result.errorMessage = string.Format("Property {0} set to an invalid value: {1}", Name, Value);
                }
            }

            return result;
        }

        private void NotifyExpressionChanged(string expression)
        {
            // With no subscribers, nothing is raised.
            if (ExpressionChanged != null)
            {
                ExpressionChanged.Invoke(this, new ExpressionPropertyExpressionChangedEventArgs(expression));
            }
        }

        /// <summary>
        /// Updates the value suggestions for this property
        /// </summary>
        private void UpdateValueSuggestions()
        {
            // Suggestions depend on a value type. Without one, the previous suggestions are left
            // as they are and no change is announced.
            if (valueType.HasValue)
            {
                if (IsExpressionValue)
                {
                    // In expression mode, suggestions come from the model's expression suggestions
                    // for the type, not from literal values.
                    this.valueSuggestions = expressionModel.GetExpressionSuggestions(valueType.Value, true);
                }
                else
                {
                    this.valueSuggestions = expressionModel.GetValueSuggestions(valueType.Value);
                }

                // Raised after every refresh, even when the new list equals the old one.
                OnPropertyChanged(nameof(ValueSuggestions));
            }
        }

        #endregion

        #region Structs

        /// <summary>
        /// Describes the validation of this properties value
        /// </summary>
        private struct ValidationResult
        {
            /// <summary>
            /// The error message associated with the validation
            /// </summary>
            public string errorMessage;

            /// <summary>
            /// The expression string associated with the validation
            /// </summary>
            public string expressionString;
        }

        #endregion
    }

    /// <summary>
    /// Event arguments carrying the changed expression of an ExpressionProperty
    /// </summary>
    public class ExpressionPropertyExpressionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Creates a new ExpressionPropertyExpressionChangedEventArgs
        /// </summary>
        /// <param name="expression">The changed expression</param>
        public ExpressionPropertyExpressionChangedEventArgs(string expression)
        {
            // Holds the expression string produced by Validate, either the text of a valid
            // expression or a literal converted to expression form.
            Expression = expression;
        }

        /// <summary>
        /// The changed expression
        /// </summary>
        public string Expression
        {
            get;
            private set;
        }
    }
}
