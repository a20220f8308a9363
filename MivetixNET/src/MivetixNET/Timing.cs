/*
 * Estimates how long a parsed script takes to run and how far that estimate can be trusted.
 * TimingModelGenerator walks the statement tree bottom-up: it turns each statement into a node and
 * each call found in expression text into a CallNode child, so children exist before their
 * parent's constructor runs. Every node constructor calls Time or TimeLoop once. That call fixes
 * the node's duration from its parts' durations and raises its validity and reason to those of its
 * worst part. An unknown loop count or an unknown method gives a NaN duration, which spreads
 * through every enclosing sum.
 */
using System;
using System.Collections.Generic;
using System.Linq;

#pragma warning disable 1591

namespace MivetixNET.Timing
{
    /// <summary>
    /// Validity, reason and duration of a node: its own, or that of the worst of its parts. A loop
    /// is valid when its count is known, semi-valid (an upper bound) when it also holds an EXIT or
    /// CONTINUE, and invalid when its count is not known.
    /// </summary>
    internal abstract class Node : INode
    {
        public NodeValidity Validity { get; private set; }
        public int ReasonId { get; private set; }
        public double Duration { get; private set; }

        /// <summary>
        /// Sets this node's own validity, reason and duration, then lets any part with a larger
        /// NodeValidity take over the validity and reason. Parts never change the duration, so
        /// callers must already include the parts' durations in the duration argument. The part
        /// arrays are flattened first, so a worse node in any of them wins.
        /// </summary>
        protected void Time(NodeValidity validity, int reasonId, double duration, params IEnumerable<INode>[] parts)
        {
            Validity = validity;
            ReasonId = reasonId;
            Duration = duration;
            foreach (var node in parts.SelectMany(p => p).Where(n => n.Validity > Validity))
            {
                Validity = node.Validity;
                ReasonId = node.ReasonId;
            }
        }

        protected void TimeLoop(double? count, bool loopControl, INode[] body, params INode[] bounds)
        {
            // A null count is Invalid whatever loopControl is, while a known count with
            // loopControl is SemiValid because the count is then only an upper bound. Example:
            // count 3, body durations 2 and 1, bound expression 0.5 gives 3 × 3 + 0.5 = 9.5; with
            // a null count the product is NaN.
            Time(count == null ? NodeValidity.Invalid : loopControl ? NodeValidity.SemiValid : NodeValidity.Valid,
                !loopControl ? (count == null ? StringIDs.TIMING_INVALID_LOOPINCOMPLETE : 0)
                : count == null ? StringIDs.TIMING_INVALID_LOOPCONTROLSTATEMENTEXISTS : StringIDs.TIMING_SEMIVALID_LOOPCONTROLSTATEMENTEXISTS,
                (count ?? double.NaN) * Sum(body) + Sum(bounds), body, bounds);
        }

        protected static double Sum(IEnumerable<INode> nodes)
        {
            return nodes.Sum(n => n.Duration);
        }

        protected void ReleaseImpl()
        {
        }
    }

    internal partial class TimingModel
    {
        internal TimingModel(INode[] children)
        {
            children_ = children;
        }

        private void ReleaseImpl()
        {
        }
    }

    internal partial class ExpressionNode : Node
    {
        internal readonly double? Value;

        internal ExpressionNode(string text, double? value, INode[] children)
        {
            asString_ = text;
            Value = value;
            children_ = children;
            // An expression costs only the calls inside it and is AlwaysValid itself, so any
            // weaker validity comes from those calls.
            Time(NodeValidity.AlwaysValid, 0, Sum(children), children);
        }
    }

    internal partial class CallNodeArgument
    {
        internal readonly ExpressionNode Expression;

        internal CallNodeArgument(string name, ExpressionNode expression)
        {
            name_ = name;
            asString_ = expression.AsString;
            children_ = expression.Children;
            Expression = expression;
        }

        private void ReleaseImpl()
        {
        }
    }

    /// <summary>The duration is the method's DurationExpression with the constant arguments' values.</summary>
    internal partial class CallNode : Node
    {
        internal CallNode(string[] parts, CallNodeArgument[] arguments, IMethodRecord method)
        {
            isCoreCall_ = parts.Length == 1;
            toolName_ = isCoreCall_ ? null : parts[0];
            methodName_ = parts.Last();
            arguments_ = arguments;
            // Only arguments whose expression has a constant value reach the method's duration
            // formula; ToDictionary throws if two arguments share a name.
            var values = arguments.Where(a => a.Expression.Value != null).ToDictionary(a => a.Name, a => a.Expression.Value.Value);
            List<Parser.Call> calls;
            // A method that was not found, or a formula for which Parser.Evaluate returns null,
            // leaves the call Invalid with a NaN duration.
            var duration = method == null ? null : Parser.Evaluate(method.DurationExpression, values, out calls);
            Time(duration == null ? NodeValidity.Invalid : NodeValidity.Valid, duration == null ? StringIDs.TIMING_INVALID_CALLDURATIOINDETERMINATE : 0,
                (duration ?? double.NaN) + Sum(arguments.Select(a => a.Expression)), arguments.Select(a => a.Expression));
        }
    }

    internal partial class AssignmentNode : Node
    {
        internal AssignmentNode(string title, ExpressionNode expression)
        {
            title_ = title;
            expression_ = expression;
            Time(NodeValidity.AlwaysValid, 0, expression.Duration, new[] { expression });
        }
    }

    internal partial class IfNode : Node
    {
        internal IfNode(ExpressionNode condition, INode[] trueBranch, INode[] falseBranch)
        {
            condition_ = condition;
            trueBranch_ = trueBranch;
            falseBranch_ = falseBranch;
            // Counts only the longer branch, since just one branch runs: condition 1, true branch
            // 5 and false branch 3 give 1 + 5 = 6.
            Time(NodeValidity.AlwaysValid, 0, condition.Duration + Math.Max(Sum(trueBranch), Sum(falseBranch)), new[] { condition }, trueBranch, falseBranch);
        }
    }

    internal partial class LoopNode : Node
    {
        internal LoopNode(string type, ExpressionNode condition, INode[] children, bool loopControl)
        {
            type_ = type;
            condition_ = condition;
            children_ = children;
            // WHILE and DO loops never have a count, so they are always Invalid with a NaN
            // duration; the reason depends only on whether the body holds EXIT or CONTINUE.
            TimeLoop(null, loopControl, children, condition);
        }
    }

    internal partial class RepeatNode : Node
    {
        internal RepeatNode(ExpressionNode count, INode[] children, bool loopControl)
        {
            count_ = count;
            children_ = children;
            // The count is truncated and clamped at zero, so 2.7 runs 2 times and -1 runs 0 times.
            TimeLoop(count.Value == null ? null : Math.Max(0, Math.Truncate(count.Value.Value)), loopControl, children, count);
        }
    }

    /// <summary>FOR counts from From to To inclusive in steps of 1.</summary>
    internal partial class ForNode : Node
    {
        internal ForNode(string symbol, ExpressionNode from, ExpressionNode to, INode[] children, bool loopControl)
        {
            symbol_ = symbol;
            from_ = from;
            to_ = to;
            children_ = children;
            // The count is inclusive: from 1 to 3.5 gives Floor(2.5) + 1 = 3 passes, and from 5 to
            // 1 gives -3, clamped to 0.
            TimeLoop(from.Value == null || to.Value == null ? null : Math.Max(0, Math.Floor(to.Value.Value - from.Value.Value) + 1), loopControl, children, from, to);
        }
    }

    /// <summary>Makes the timing nodes of parsed statements. EXIT and CONTINUE make no node of their own.</summary>
    internal class TimingModelGenerator
    {
        private readonly IDictionary<string, IToolRecord> tools_;
        private readonly IToolRecord coreTool_;

        internal TimingModelGenerator(IDictionary<string, IToolRecord> tools, IToolRecord coreTool)
        {
            tools_ = tools;
            coreTool_ = coreTool;
        }

        internal INode[] Nodes(StatementBranch branch)
        {
            // A statement kind with no case in Node, such as EXIT or CONTINUE, returns null and is
            // dropped here.
            return branch.Statements.Select(s => Node(s.GetImplData())).Where(n => n != null).ToArray();
        }

        private INode Node(ImplData data)
        {
            // Every branch is converted before the switch, so nested statements are built first;
            // If uses two branch results and the loops use only the first.
            var children = data.Branches.Select(Nodes).ToArray();
            var loopControl = data.Branches.Length > 0 && HasLoopControl(data.Branches[0]);
            switch (data.Kind)
            {
                case StatementKind.Let:
                    return new AssignmentNode(data.Parts[0], Expression(data.Parts[1]));
                case StatementKind.Call:
                    return Call(new Parser.Call { Parts = data.Parts, Arguments = data.Arguments });
                case StatementKind.If:
                    return new IfNode(Expression(data.Parts[0]), children[0], children[1]);
                case StatementKind.For:
                    return new ForNode(data.Parts[0], Expression(data.Parts[1]), Expression(data.Parts[2]), children[0], loopControl);
                case StatementKind.Repeat:
                    return new RepeatNode(Expression(data.Parts[0]), children[0], loopControl);
                case StatementKind.WhileWend:
                case StatementKind.DoWhile:
                case StatementKind.DoUntil:
                    return new LoopNode(data.Kind.ToString(), Expression(data.Parts[0]), children[0], loopControl);
            }
            return null;
        }

        /// <summary>An EXIT or CONTINUE of this loop: in its body or its IFs, not in inner loops.</summary>
        private static bool HasLoopControl(StatementBranch branch)
        {
            // Recurses only into IF branches, so an EXIT inside an inner loop counts for that loop
            // and not for this one.
            return branch.Statements.Select(s => s.GetImplData()).Any(d => d.Kind == StatementKind.Exit || d.Kind == StatementKind.Continue
                || (d.Kind == StatementKind.If && d.Branches.Any(HasLoopControl)));
        }

        private ExpressionNode Expression(string text)
        {
            List<Parser.Call> calls;
            // The variable table is empty, so the value cannot depend on any script variable; the
            // calls that Parser reports in the text become the node's children.
            var value = Parser.Evaluate(text, new Dictionary<string, double>(), out calls);
            return new ExpressionNode(text, value, calls.Select(Call).ToArray());
        }

        private INode Call(Parser.Call call)
        {
            IToolRecord tool = coreTool_;
            // A two-part name picks a tool by its first part. If no tool has that name,
            // TryGetValue sets tool to null, so the method is null and the CallNode is Invalid.
            // Names of any other length keep the core tool.
            if (call.Parts.Length == 2)
                tools_.TryGetValue(call.Parts[0], out tool);
            var method = tool == null ? null : tool.Methods.FirstOrDefault(m => m.Name == call.Parts.Last());
            return new CallNode(call.Parts, call.Arguments.Select(a => new CallNodeArgument(a.Key, Expression(a.Value))).ToArray(), method);
        }
    }
}

#pragma warning restore 1591
