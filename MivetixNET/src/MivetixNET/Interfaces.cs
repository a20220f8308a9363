/*
 * Declares the contracts shared by the script library's parts: records describing tools and their
 * methods, the registrar that tools fill, parse results and their errors, the statement and branch
 * types Builder produces, and the nodes of the timing model built from a parsed script.
 */
using System.Collections.Generic;

#pragma warning disable 1591

namespace MivetixNET
{
    /// <summary>Types of script values, in the order the target sends them.</summary>
    public enum ValueType
    {
        Void,
        Boolean,
        Number,
        String
    }

    /// <summary>
    /// How a tool method is used; CoreTool's Sleep is registered as a Setter returning Void.
    /// </summary>
    public enum ToolMethodType
    {
        Getter,
        Setter,
        GetterAndSetter
    }

    public interface IToolMethodArgument
    {
        ValueType Type { get; }
        string Name { get; }
        Value DefaultValue { get; }
        string Description { get; }
    }

    public interface IMethodRecord
    {
        string Name { get; }
        ToolMethodType Type { get; }
        ValueType ReturnType { get; }
        IToolMethodArgument[] Arguments { get; }
        string Description { get; }
        int ToolSet { get; }
        /// <summary>
        /// Names what the call's duration is computed from; Sleep gives "seconds", the name of its
        /// own argument.
        /// </summary>
        string DurationExpression { get; }
    }

    public interface IToolRecord
    {
        string Name { get; }
        IMethodRecord[] Methods { get; }
    }

    public interface IMethodRegistrar
    {
        /// <summary>
        /// Arguments arrive as numbers in declared order and a number comes back; Sleep returns 0
        /// for its Void result.
        /// </summary>
        delegate double MethodDelegate(IList<double> arguments);

        void RegisterMethod(MethodDelegate methodDelegate,
            string name,
            string description,
            int toolSet,
            IToolMethodArgument[] arguments,
            string durationExpression,
            ToolMethodType methodType,
            ValueType returnType);
    }

    public interface IScriptError
    {
        string ErrorMessage { get; }
        /// <summary>
        /// Counted from 1, as the parser reports them.
        /// </summary>
        int Line { get; }
        int Column { get; }
    }

    public interface IScriptObject
    {
        /// <summary>
        /// In ScriptObject, true exactly when Errors is empty.
        /// </summary>
        bool Success { get; }
        IScriptError[] Errors { get; }
    }

    public interface IStatement
    {
        /// <summary>
        /// Gives Builder and the parser the statement's kind, texts, branches and step number; both
        /// write StepId through it.
        /// </summary>
        ImplData GetImplData();
    }

    public interface IStatementBranch
    {
        /// <summary>
        /// Appends, so statements run and are written in the order added.
        /// </summary>
        void Add(IStatement statement);
    }

    public interface ILoopStatement : IStatement
    {
    }

    public interface IRepeatStatement : IStatement
    {
    }

    public interface IIfStatement : IStatement
    {
    }

    public interface IToolCallStatement : IStatement
    {
        /// <summary>
        /// Same fields as the ICallStatement binding; Builder turns either into name and value
        /// pairs.
        /// </summary>
        public struct ArgumentBinding
        {
            public string name;
            public string value;
        }
    }

    public interface ICallStatement : IStatement
    {
        public struct ArgumentBinding
        {
            public string name;
            public string value;
        }
    }
}

namespace MivetixNET.Timing
{
    public enum NodeValidity
    {
        AlwaysValid,
        Valid,
        SemiValid,
        Invalid
    }

    public interface ITimingModel
    {
        INode[] Children { get; }
    }

    /// <summary>
    /// A node of the timing model: how far its duration can be trusted, why not (a StringIDs
    /// value, 0 when nothing is wrong), and the duration in seconds (NaN when unknown).
    /// </summary>
    public interface INode
    {
        NodeValidity Validity { get; }
        int ReasonId { get; }
        double Duration { get; }
    }

    public interface ICallNodeArgument
    {
        string Name { get; }
        string AsString { get; }
        INode[] Children { get; }
    }

    public interface ICallNode : INode
    {
        bool IsCoreCall { get; }
        string ToolName { get; }
        string MethodName { get; }
        ICallNodeArgument[] Arguments { get; }
    }

    public interface IExpressionNode : INode
    {
        string AsString { get; }
        INode[] Children { get; }
    }

    public interface IAssignmentNode : INode
    {
        string Title { get; }
        IExpressionNode Expression { get; }
    }

    public interface ILoopNode : INode
    {
        string Type { get; }
        IExpressionNode Condition { get; }
        INode[] Children { get; }
    }

    public interface IRepeatNode : INode
    {
        IExpressionNode CountExpression { get; }
        INode[] Children { get; }
    }

    public interface IIfNode : INode
    {
        IExpressionNode Condition { get; }
        INode[] TrueBranch { get; }
        INode[] FalseBranch { get; }
    }

    public interface IForNode : INode
    {
        string Symbol { get; }
        IExpressionNode FromExpression { get; }
        IExpressionNode ToExpression { get; }
        INode[] Children { get; }
    }
}

#pragma warning restore 1591
