/*
 * Keeps the registered tools by name, next to a core tool whose methods need no tool name. It uses
 * both to check scripts in Parse and to build a timing model from a parse result. A tool becomes a
 * record by running its OnRegister against a fresh registrar and collecting the methods it
 * registered.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;

#pragma warning disable 1591

namespace MivetixNET
{
    public partial class Interpreter
    {
        private readonly Dictionary<string, IToolRecord> tools_ = new Dictionary<string, IToolRecord>();

        public Interpreter()
        {
            // Kept apart from tools_, so core methods are found only by calls without a tool name.
            coreTool_ = CreateRecord(new CoreTool());
        }

        public IScriptObject Parse(string script)
        {
            return new Parser(script, tools_, coreTool_).ParseScript();
        }

        public Timing.ITimingModel CreateTimingModel(IScriptObject scriptObject)
        {
            // Only objects returned by Parse work here, since the cast to ScriptObject throws for
            // others.
            return new Timing.TimingModel(new Timing.TimingModelGenerator(tools_, coreTool_).Nodes(((ScriptObject)scriptObject).Main));
        }

        private static IToolRecord CreateRecord(Tool tool)
        {
            var registrar = new MethodRegistrar();
            tool.OnRegister(registrar);
            return new ToolRecord(tool.Name, registrar.GetMethods().ToArray());
        }

        private void RegisterNativeTool(Tool tool)
        {
            // A second tool with the same name replaces the first record.
            tools_[tool.Name] = CreateRecord(tool);
        }

        private void ReleaseImpl()
        {
            tools_.Clear();
        }
    }

    public abstract partial class Tool
    {
        private readonly string name_;

        protected Tool(string name)
        {
            name_ = name;
        }

        internal string Name { get { return name_; } }

        private void ReleaseImpl()
        {
        }
    }

    /// <summary>The methods a script calls without a tool name.</summary>
    internal class CoreTool : Tool
    {
        public CoreTool() : base("Core")
        {
        }

        public override void OnRegister(IMethodRegistrar methodRegistrar)
        {
            methodRegistrar.RegisterMethod(SleepSeconds, "Sleep", "Waits for the given number of seconds.", 0,
                new IToolMethodArgument[] { new ToolMethodArgument(ValueType.Number, "seconds", TypeSystem.DefaultValueOf(ValueType.Number), "Seconds to wait") },
                "seconds", ToolMethodType.Setter, ValueType.Void);
        }

        private static double SleepSeconds(IList<double> arguments)
        {
            // Seconds become whole milliseconds by truncation, e.g. 1.5 gives 1500; the calling
            // thread blocks meanwhile.
            Thread.Sleep((int)(arguments[0] * 1000));
            return 0;
        }
    }

    public partial class ScriptObject
    {
        internal readonly StatementBranch Main;

        internal ScriptObject(StatementBranch main, IScriptError[] errors)
        {
            Main = main;
            errors_ = errors;
        }

        /// <summary>
        /// Errors found after reading, such as unknown names, count too, so a script that parses to
        /// the end can still fail.
        /// </summary>
        public virtual bool Success { get { return errors_.Length == 0; } }

        private void ReleaseImpl()
        {
        }
    }
}

#pragma warning restore 1591
