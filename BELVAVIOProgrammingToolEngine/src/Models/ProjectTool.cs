/*
 * Wraps an IToolRecord as a MivetixNET.Tool so that each method it describes becomes callable from
 * script. When the interpreter registers the tool, OnRegister creates one InvocationAdapter per
 * method record. It registers that adapter's delegate together with the method's name,
 * description, tool set, arguments, duration expression and types. When a script invokes the
 * method, the adapter forwards the tool record, the method record and the argument values to the
 * callback given to the constructor.
 */
using System.Collections.Generic;
using System.Linq;

namespace SequenceTool.Models
{
    /// <summary>
    ///     Helper class for transmitting registered tool calls to clients.
    /// </summary>
    internal class ProjectTool : MivetixNET.Tool
    {
        /// <summary>
        /// Receives the tool and method records that identify which registered method was invoked,
        /// together with the argument values passed by the script.
        /// </summary>
        public delegate void ToolCallbackHandler(MivetixNET.IToolRecord tool, MivetixNET.IMethodRecord method, IList<double> arguments);

        /// <summary>
        ///     Binds a tool and one of its methods to the callback that receives the invocation.
        /// </summary>
        private class InvocationAdapter
        {
            private MivetixNET.IToolRecord tool;
            private MivetixNET.IMethodRecord method;
            private ProjectTool.ToolCallbackHandler invocationCallback;

            public InvocationAdapter(MivetixNET.IToolRecord tool, MivetixNET.IMethodRecord method, ProjectTool.ToolCallbackHandler invocationCallback)
            {
                Callable = OnInvocation;
                this.tool = tool;
                this.method = method;
                this.invocationCallback = invocationCallback;
            }

            public MivetixNET.IMethodRegistrar.MethodDelegate Callable { get; private set; }

            /// <summary>
            /// Matches the registrar's delegate shape. The callback's outcome is not reported back,
            /// and the script always sees 0 as the method's return value.
            /// </summary>
            private double OnInvocation(IList<double> arguments)
            {
                invocationCallback(tool, method, arguments);
                return 0;
            }
        }

        private readonly ToolCallbackHandler invocationCallback;
        private readonly MivetixNET.IToolRecord data;

        public ProjectTool(MivetixNET.IToolRecord data, ToolCallbackHandler callback)
            : base(data.Name)
        {
            this.data = data;
            this.invocationCallback = callback;
        }

        public override void OnRegister(MivetixNET.IMethodRegistrar methodRegistrar)
        {
            foreach (var method in data.Methods)
            {
                // A separate adapter per method lets the shared callback tell the methods apart.
                var adapter = new InvocationAdapter(data, method, invocationCallback);
                methodRegistrar.RegisterMethod(
                    adapter.Callable,
                    method.Name,
                    method.Description,
                    method.ToolSet,
                    method.Arguments.ToArray(), method.DurationExpression, method.Type, method.ReturnType);
            }
        }
    }
}
