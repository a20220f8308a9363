/*
 * Holds a MivetixNET interpreter whose registered tools mirror a caller-supplied set of tool
 * records, and exposes parsing, timing-model creation and the core tool through it. Update
 * replaces the interpreter with a fresh one that carries a ProjectTool per record. Parse,
 * CreateTimingModel and CoreTool then act on whichever interpreter the latest Update installed.
 * Parse converts the parser's errors into IErrorItem objects and keeps them for the Errors
 * property until the next parse.
 */
using System;
using System.Collections.Generic;

namespace SequenceTool.Models
{
    /// <summary>
    /// Provides access to the MivetixScript interpreter.
    /// </summary>
    public sealed class ScriptInterpreterModel : IScriptInterpreterModel
    {
        #region Constructors

        public ScriptInterpreterModel()
        {
            this.interpreter = new MivetixNET.Interpreter();
            this.currentTools = new List<MivetixNET.Tool>();
            this.toolCallback = OnToolCallback;
            // Starts empty so Errors returns an empty sequence, not null, before the first Parse.
            this.errors = new List<IErrorItem>();
        }

        #endregion

        #region Public Methods

        public void Update(IEnumerable<MivetixNET.IToolRecord> toolRecords)
        {
            // Reinitialize the interpreter and tools before registering any tools to make sure that the most current set of methods (plus their sets) is available to the script parser.
            MivetixNET.Interpreter newInterpreter = new MivetixNET.Interpreter();

            // A null sequence leaves the new interpreter with no project tools registered, and it
            // still replaces the previous interpreter.
            if (toolRecords != null)
            {
                foreach (MivetixNET.IToolRecord tr in toolRecords)
                {
                    ProjectTool tool = new ProjectTool(tr, toolCallback);

                    newInterpreter.RegisterTool(tool);
                }
            }

            // The swap happens only after every tool is registered, so an exception thrown during
            // registration leaves the old interpreter in place.
            this.interpreter = newInterpreter;
        }

        public MivetixNET.IScriptObject Parse(string script, out IEnumerable<IErrorItem> errors)
        {
            MivetixNET.IScriptObject scriptObject = interpreter.Parse(script);

            // The same collection is handed to the caller and stored for Errors, replacing the
            // result of the previous parse.
            errors = this.errors = ConvertScriptObjectErrors(scriptObject);

            return scriptObject;
        }

        public MivetixNET.Timing.ITimingModel CreateTimingModel(MivetixNET.IScriptObject scriptObject)
        {
            // Only a successful parse result can be turned into a timing model.
            if (!scriptObject.Success)
                throw new ArgumentException("Provided script has errors");

            return interpreter.CreateTimingModel(scriptObject);
        }

        #endregion

        #region Public Properties

        public MivetixNET.IToolRecord CoreTool {
            get {
                return interpreter.GetCoreTool();
            }
        }

        /// <summary>
        /// Messages containing information from the MivetixScript interpreter.
        /// </summary>
        public IEnumerable<IErrorItem> Errors
        {
            get
            {
                return errors;
            }
        }
    
        #endregion

        
        #region Private Methods

        /// <summary>
        /// Converts from the MivetixScript interpreter's error message model to our domain type.
        /// </summary>
        /// <param name="scriptObject">Script object.</param>
        /// <returns>Script error items.</returns>
        private static ICollection<IErrorItem> ConvertScriptObjectErrors(MivetixNET.IScriptObject scriptObject)
        {
            ICollection<IErrorItem> errors = new List<IErrorItem>();

            // A successful parse yields an empty collection, so no error items are created.
            if (!scriptObject.Success)
            {
                foreach (MivetixNET.IScriptError error in scriptObject.Errors)
                {
                    errors.Add(new ScriptErrorItem(error.ErrorMessage, error.Line, error.Column, ""));
                }
            }

            return errors;
        }

        private void OnToolCallback(MivetixNET.IToolRecord tool, MivetixNET.IMethodRecord method, IList<double> arguments)
        {
        }

        #endregion

        #region Fields

        private ProjectTool.ToolCallbackHandler toolCallback;

        private IList<MivetixNET.Tool> currentTools;
        private MivetixNET.Interpreter interpreter;

        private ICollection<IErrorItem> errors;

        #endregion
    }
}
