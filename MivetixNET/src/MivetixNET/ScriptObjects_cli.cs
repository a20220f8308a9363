/*
 * Gives read-only access to a parsed script and its derived data. ScriptError pairs a message with
 * a line and column. ScriptObject exposes its errors. The statement classes expose the text of
 * conditions and counts, tool call targets, and implementation data. The Timing namespace builds a
 * tree in which loop, repeat, if, for, call and expression nodes hold their sub-nodes in arrays.
 * Every disposable class here uses the same pattern: the public Dispose calls Dispose(true), which
 * runs ReleaseImpl, then suppresses finalization; Dispose(false) releases nothing.
 */
using System.Runtime.CompilerServices;
using System;
using System.Collections.Generic;

#pragma warning disable 1591

namespace MivetixNET
{
    /// <summary>
    /// Holds one script error. The message, line and column are fixed at construction and only read
    /// afterwards.
    /// </summary>
    public class ScriptError : IScriptError
    {
        private string message_;
        private int line_;
        private int column_;

        public ScriptError(string message, int line, int column)
        {
            message_ = message;
            line_ = line;
            column_ = column;
        }

        public virtual string ErrorMessage { get { return message_; } }
        public virtual int Line { get { return line_; } }
        public virtual int Column {  get { return column_; } }
    }

    public partial class ScriptObject : IScriptObject, IDisposable
    {
        private IScriptError[] errors_;

        /// <summary>
        /// Returns the stored array itself, so changes a caller makes to its elements are visible
        /// through this object.
        /// </summary>
        public virtual IScriptError[] Errors { get { return errors_; } }

        /// <summary>
        /// Only the disposing path calls ReleaseImpl. A call with false does nothing here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                ReleaseImpl();
        }

        /// <summary>
        /// Releases resources at once and then suppresses finalization, so the object is not handed
        /// to a finalizer afterwards.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// This class provides access to implementation data stored along with an implementation node.
    /// </summary>
    public partial class SimpleStatement : IStatement
    {
        private ImplData implData_;

        /// <summary>
        /// Returns the implementation data stored for this node.
        /// </summary>
        public virtual ImplData GetImplData() { return implData_; }
    }

    /// <summary>
    /// This class gives access to the then or else branch of an IfStatement.
    /// </summary>
    public partial class StatementBranch : IStatementBranch, IDisposable
    {
        /// <summary>
        /// Same dispose pattern as ScriptObject: ReleaseImpl runs only when disposing is true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                ReleaseImpl();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// This class provides access to statements that wait for a condition to become true.
    /// </summary>
    internal partial class WhileWendStatement : ILoopStatement
    {
        private ImplData implData_;
        private string condition_;

        /// <summary>
        /// The condition is exposed as a string, not as an evaluated value.
        /// </summary>
        public virtual string Condition { get { return condition_; } }
        public virtual ImplData GetImplData() { return implData_; }
    }

    /// <summary>
    /// This class provides access to Statements to iterate a given number of times.
    /// </summary>
    internal partial class RepeatStatement : IRepeatStatement
    {
        private ImplData implData_;
        private string count_;

        /// <summary>
        /// Count is a string, not a number, so a caller needing a numeric count must parse or
        /// evaluate it.
        /// </summary>
        public virtual string Count { get { return count_; } }
        public virtual ImplData GetImplData() { return implData_; }
    }

    /// <summary>
    /// This class provides access to the statements that conditionally execute other statements.
    /// </summary>
    internal partial class IfStatement : IIfStatement
    {
        private ImplData implData_;
        private string condition_;

        /// <summary>
        /// Holds the condition as a string. The branches are reached through StatementBranch.
        /// </summary>
        public virtual string Condition { get { return condition_; } }
        public virtual ImplData GetImplData() { return implData_; }
    }

    /// <summary>
    /// This class provides access to statements calls on tools.
    /// </summary>
    internal partial class ToolCallStatement : IToolCallStatement
    {
        private ImplData implData_;
        private string toolName_;
        private string methodName_;
        /// <summary>
        /// Each entry is one ArgumentBinding of the call.
        /// </summary>
        private List<IToolCallStatement.ArgumentBinding> arguments_;

        public virtual string ToolName { get { return toolName_; } }
        public virtual string MethodName { get { return methodName_; } }
        /// <summary>
        /// Returns the stored list itself, so adding or removing entries changes this statement's
        /// bindings.
        /// </summary>
        public virtual List<IToolCallStatement.ArgumentBinding> Arguments { get { return arguments_; } }

        public virtual ImplData GetImplData() { return implData_; }
    }
}

namespace MivetixNET.Timing
{
    /// <summary>
    /// This class provides access to the timing model of the script.
    /// </summary>
    internal partial class TimingModel : ITimingModel, IDisposable
    {
        private INode[] children_;

        /// <summary>
        /// The top-level nodes of the timing tree. Each of them may hold its own children.
        /// </summary>
        public virtual INode[] Children { get { return children_; } }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                ReleaseImpl();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>This class provides access to nodes.</summary>
    internal partial class CallNodeArgument : ICallNodeArgument, IDisposable
    {
        private string asString_;
        private INode[] children_;
        private string name_;

        /// <summary>
        /// The argument as a string, next to its child nodes, so the argument can be read either
        /// way.
        /// </summary>
        public virtual string AsString { get { return asString_; } }
        public virtual INode[] Children { get { return children_; } }

        public virtual string Name { get { return name_; } }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                ReleaseImpl();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>This class provides access to nodes.</summary>
    internal partial class CallNode : ICallNode, IDisposable
    {
        /// <summary>
        /// Tells whether the call targets the core tool rather than a named tool. The tool and
        /// method names are still exposed as strings.
        /// </summary>
        private bool isCoreCall_;
        private string toolName_;
        private string methodName_;
        private ICallNodeArgument[] arguments_;

        public virtual bool IsCoreCall { get { return isCoreCall_; } }
        public virtual string ToolName { get { return toolName_; } }
        public virtual string MethodName { get { return methodName_; } }
        /// <summary>
        /// Returns the stored array without copying it.
        /// </summary>
        public virtual ICallNodeArgument[] Arguments { get { return arguments_; } }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                ReleaseImpl();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>This class provides access to nodes.</summary>
    internal partial class ExpressionNode : IExpressionNode, IDisposable
    {
        private string asString_;
        private INode[] children_;

        /// <summary>
        /// AsString gives the whole expression as text, and Children gives its parts as sub-nodes.
        /// </summary>
        public virtual string AsString { get { return asString_; } }
        public virtual INode[] Children { get { return children_; } }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                ReleaseImpl();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>This class provides access to nodes.</summary>
    internal partial class AssignmentNode : IAssignmentNode, IDisposable
    {
        private string title_;
        private IExpressionNode expression_;

        /// <summary>
        /// The title of the assignment, paired with the expression that gives its value.
        /// </summary>
        public virtual string Title { get { return title_; } }
        public virtual IExpressionNode Expression { get { return expression_; } }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                ReleaseImpl();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>This class provides access to nodes.</summary>
    internal partial class LoopNode : ILoopNode, IDisposable
    {
        private string type_;
        private IExpressionNode condition_;
        private INode[] children_;

        /// <summary>
        /// Type is a string, and the loop body is in Children.
        /// </summary>
        public virtual string Type { get { return type_; } }
        public virtual IExpressionNode Condition { get { return condition_; } }
        public virtual INode[] Children { get { return children_; } }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                ReleaseImpl();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>This class provides access to nodes.</summary>
    internal partial class RepeatNode : IRepeatNode, IDisposable
    {
        private string type_;
        private IExpressionNode count_;
        private INode[] children_;

        /// <summary>
        /// The count is an expression node here, unlike RepeatStatement, where it is a plain
        /// string.
        /// </summary>
        public virtual IExpressionNode CountExpression { get { return count_; } }
        public virtual INode[] Children { get { return children_; } }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                ReleaseImpl();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>This class provides access to nodes.</summary>
    internal partial class IfNode : IIfNode, IDisposable
    {
        private IExpressionNode condition_;
        private INode[] trueBranch_;
        private INode[] falseBranch_;

        public virtual IExpressionNode Condition { get { return condition_; } }
        /// <summary>
        /// TrueBranch and FalseBranch are separate arrays of nodes, one for each outcome of
        /// Condition.
        /// </summary>
        public virtual INode[] TrueBranch { get { return trueBranch_; } }
        public virtual INode[] FalseBranch { get { return falseBranch_; } }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                ReleaseImpl();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>This class provides access to nodes.</summary>
    internal partial class ForNode : IForNode, IDisposable
    {
        private string symbol_;
        private IExpressionNode from_;
        private IExpressionNode to_;
        private INode[] children_;

        /// <summary>
        /// Symbol is the loop variable. Its start and end come from FromExpression and
        /// ToExpression, and the body is in Children.
        /// </summary>
        public virtual string Symbol { get { return symbol_; } }
        public virtual IExpressionNode FromExpression { get { return from_; } }
        public virtual IExpressionNode ToExpression { get { return to_; } }
        public virtual INode[] Children { get { return children_; } }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                ReleaseImpl();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

#pragma warning restore 1591
