/*
 * Turns trees of statements into numbered script text, and defines the statement kinds and line
 * formats the parser uses to read that text back. Callers make statements through the static
 * Create methods, which wrap their texts in ImplData and pick a statement class by kind. They add
 * the statements to branches starting at Main() and then call Build(). Build walks the branches
 * depth first, writing each statement's line, its nested branches two spaces further in and its
 * closing lines. As it goes, it stores each step number in the statement's ImplData. The Formats
 * table and keyword set are shared with the parser and with identifier checks.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

#pragma warning disable 1591

namespace MivetixNET
{
    /// <summary>
    /// One kind per line format in Builder.Formats; Let, For, Exit and Continue have no statement
    /// class of their own and become SimpleStatement.
    /// </summary>
    internal enum StatementKind
    {
        Let,
        Call,
        If,
        For,
        WhileWend,
        DoWhile,
        DoUntil,
        Repeat,
        Exit,
        Continue
    }

    /// <summary>
    /// The syntax node of a statement: its kind, its texts (symbol, expressions, names), the named
    /// arguments of a call, its branches and its step id. Build() numbers the statements 1, 2, 3...
    /// in the order of the script text and writes the number before each statement, as the step
    /// id the target reports while running it; Parse() reads it back.
    /// </summary>
    public class ImplData
    {
        /// <summary>
        /// Selects the entry of Builder.Formats used to write and read this statement.
        /// </summary>
        internal readonly StatementKind Kind;
        /// <summary>
        /// The texts filling the format's placeholders in order, e.g. { "i", "1", "10" } for FOR i
        /// = 1 TO 10; a call holds { tool, method } or just { method }.
        /// </summary>
        internal readonly string[] Parts;
        /// <summary>
        /// Argument name and expression pairs of a call, in written order; null for every other
        /// kind.
        /// </summary>
        internal readonly List<KeyValuePair<string, string>> Arguments;
        /// <summary>
        /// Nested blocks: none for single-line kinds, one for loops, and always two for IF, the
        /// second being the ELSE block even when empty.
        /// </summary>
        internal readonly StatementBranch[] Branches;

        internal ImplData(StatementKind kind, string[] parts, List<KeyValuePair<string, string>> arguments, StatementBranch[] branches)
        {
            Kind = kind;
            Parts = parts;
            Arguments = arguments;
            Branches = branches;
            // -1 marks a statement that has not been numbered by Build or read with a number by
            // the parser.
            StepId = -1;
        }

        public int StepId { get; internal set; }
    }

    public partial class SimpleStatement
    {
        internal SimpleStatement(ImplData implData)
        {
            implData_ = implData;
        }
    }

    internal partial class WhileWendStatement
    {
        /// <summary>
        /// DoWhile and DoUntil statements are made as this class too; their kind stays in ImplData.
        /// </summary>
        internal WhileWendStatement(ImplData implData)
        {
            implData_ = implData;
            // Caches the condition text, the only placeholder of these formats.
            condition_ = implData.Parts[0];
        }
    }

    internal partial class RepeatStatement
    {
        internal RepeatStatement(ImplData implData)
        {
            implData_ = implData;
            count_ = implData.Parts[0];
        }
    }

    internal partial class IfStatement
    {
        internal IfStatement(ImplData implData)
        {
            implData_ = implData;
            condition_ = implData.Parts[0];
        }
    }

    internal partial class ToolCallStatement
    {
        internal ToolCallStatement(ImplData implData)
        {
            implData_ = implData;
            toolName_ = implData.Parts[0];
            methodName_ = implData.Parts[1];
            // Turns the stored pairs back into the binding structs the creation call took.
            arguments_ = implData.Arguments.Select(a => new IToolCallStatement.ArgumentBinding { name = a.Key, value = a.Value }).ToList();
        }
    }

    public partial class StatementBranch
    {
        /// <summary>
        /// In the order the statements run and are written.
        /// </summary>
        internal readonly List<IStatement> Statements = new List<IStatement>();

        public virtual void Add(IStatement statement)
        {
            Statements.Add(statement);
        }

        private void ReleaseImpl()
        {
            // Drops the references only; the statements themselves are left as they are.
            Statements.Clear();
        }
    }

    /// <summary>
    /// Builds script text from statements. Each statement takes one line, block statements add a
    /// line between their branches and a closing line:
    /// <code>
    /// 1 LET i = 0
    /// 2 CALL Tool.Method(name := expression, ...)
    /// 3 CALL Sleep(seconds := 1)
    /// 4 IF condition THEN ... ELSE ... END IF
    /// 5 FOR i = 1 TO 10 ... NEXT
    /// 6 WHILE condition ... WEND
    /// 7 DO ... LOOP WHILE condition
    /// 8 DO ... LOOP UNTIL condition
    /// 9 REPEAT count ... END REPEAT
    /// 10 EXIT
    /// 11 CONTINUE
    /// </code>
    /// </summary>
    public class Builder
    {
        /// <summary>The first line, the line between the branches and the closing line of each kind.</summary>
        internal static readonly Dictionary<StatementKind, string[]> Formats = new Dictionary<StatementKind, string[]>
        {
            { StatementKind.Let, new[] { "LET {0} = {1}" } },
            { StatementKind.Call, new[] { "CALL {0}" } },
            { StatementKind.If, new[] { "IF {0} THEN", "ELSE", "END IF" } },
            { StatementKind.For, new[] { "FOR {0} = {1} TO {2}", null, "NEXT" } },
            { StatementKind.WhileWend, new[] { "WHILE {0}", null, "WEND" } },
            { StatementKind.DoWhile, new[] { "DO", null, "LOOP WHILE {0}" } },
            { StatementKind.DoUntil, new[] { "DO", null, "LOOP UNTIL {0}" } },
            { StatementKind.Repeat, new[] { "REPEAT {0}", null, "END REPEAT" } },
            { StatementKind.Exit, new[] { "EXIT" } },
            { StatementKind.Continue, new[] { "CONTINUE" } },
        };

        /// <summary>
        /// Every word of every format that starts with a letter (LET, THEN, END, LOOP and so on,
        /// but not "=" or "{0}"), plus the operator words and the two boolean literals; none of
        /// these can be used as a name.
        /// </summary>
        private static readonly HashSet<string> keywords_ = new HashSet<string>(
            Formats.Values.SelectMany(f => f).Where(f => f != null).SelectMany(f => f.Split(' ')).Where(w => char.IsLetter(w[0]))
            .Concat(new[] { "AND", "OR", "NOT", "MOD", TypeSystem.BooleanTrue, TypeSystem.BooleanFalse }));

        /// <summary>
        /// Root branch, handed out by Main() for callers to fill before Build.
        /// </summary>
        private StatementBranch main_ = new StatementBranch();

        public IStatementBranch Main()
        {
            return main_;
        }

        public string Build()
        {
            var text = new StringBuilder();
            // One counter passed by reference through all nesting, so numbers follow text order:
            // an IF numbered 1 with a LET in each branch gives them 2 and 3, and the statement
            // after END IF gets 4.
            int stepId = 0;
            Write(text, main_, "", ref stepId);
            return text.ToString();
        }

        private static void Write(StringBuilder text, StatementBranch branch, string indent, ref int stepId)
        {
            foreach (var statement in branch.Statements)
            {
                var data = statement.GetImplData();
                var format = Formats[data.Kind];
                // Written into the statement's own ImplData, so after Build a caller can read each
                // statement's number from it.
                data.StepId = ++stepId;
                // The step number comes first and the indent after it, e.g. "2   LET x = 1" at
                // depth one.
                text.Append(data.StepId).Append(' ').Append(indent).AppendLine(Format(format[0], data));
                for (int i = 0; i < data.Branches.Length; i++)
                {
                    // The middle line goes only between branches, so single-branch loops never
                    // reach their null entry; an IF always writes ELSE because it always has two
                    // branches.
                    if (i > 0)
                        text.Append(indent).AppendLine(format[1]);
                    Write(text, data.Branches[i], indent + "  ", ref stepId);
                }
                // Single-line kinds have one format entry and no closing line; DO loops put their
                // condition in the closing line, filled from Parts like the first line.
                if (format.Length > 2)
                    text.Append(indent).AppendLine(Format(format[2], data));
            }
        }

        private static string Format(string format, ImplData data)
        {
            // A call's format takes one text, the parts joined by dots plus the arguments: Parts {
            // "Tool", "Method" } with x := 1 gives "CALL Tool.Method(x := 1)".
            if (data.Kind == StatementKind.Call)
                return string.Format(format, string.Join(".", data.Parts) + "(" + string.Join(", ", data.Arguments.Select(a => a.Key + " := " + a.Value)) + ")");
            // The string array is passed as the params object array itself, so Parts[0] fills {0},
            // Parts[1] fills {1} and so on.
            return string.Format(format, data.Parts);
        }

        public static bool IsValidIdentifier(string name)
        {
            // ASCII letters, digits and underscores, not starting with a digit, and no keyword in
            // any letter case: "_x1" passes, while "end" and "1a" do not.
            return !string.IsNullOrEmpty(name) && (char.IsLetter(name[0]) || name[0] == '_') && name.All(c => c < 128 && (char.IsLetterOrDigit(c) || c == '_'))
                && !keywords_.Contains(name.ToUpperInvariant());
        }

        /// <summary>
        /// Each branch must be a StatementBranch from this library, since the cast throws
        /// otherwise.
        /// </summary>
        internal static IStatement Create(StatementKind kind, string[] parts, List<KeyValuePair<string, string>> arguments, params IStatementBranch[] branches)
        {
            var data = new ImplData(kind, parts, arguments, branches.Cast<StatementBranch>().ToArray());
            switch (kind)
            {
                case StatementKind.Call:
                    // Two parts mean a tool method; one part is a core method such as Sleep, kept
                    // as a plain statement.
                    return parts.Length == 2 ? new ToolCallStatement(data) : (IStatement)new SimpleStatement(data);
                case StatementKind.If:
                    return new IfStatement(data);
                case StatementKind.WhileWend:
                case StatementKind.DoWhile:
                case StatementKind.DoUntil:
                    return new WhileWendStatement(data);
                case StatementKind.Repeat:
                    return new RepeatStatement(data);
            }
            // Let, For, Exit and Continue fall through to here.
            return new SimpleStatement(data);
        }

        public static IStatementBranch CreateStamentBranch()
        {
            return new StatementBranch();
        }

        public static IStatement CreateAssignment(string symbol, string expression)
        {
            // Arguments stay null for every kind except calls.
            return Create(StatementKind.Let, new[] { symbol, expression }, null);
        }

        public static IStatement CreateToolCallStatement(string toolName, string methodName, List<IToolCallStatement.ArgumentBinding> arguments)
        {
            // The binding list must not be null, since it is enumerated at once.
            return Create(StatementKind.Call, new[] { toolName, methodName }, arguments.Select(a => new KeyValuePair<string, string>(a.name, a.value)).ToList());
        }

        public static IStatement CreateCallStatement(string methodName, List<ICallStatement.ArgumentBinding> arguments)
        {
            return Create(StatementKind.Call, new[] { methodName }, arguments.Select(a => new KeyValuePair<string, string>(a.name, a.value)).ToList());
        }

        public static IStatement CreateIfStatement(string condition, IStatementBranch trueBranch, IStatementBranch falseBranch)
        {
            // Both branches are kept; an empty false branch still yields an ELSE line.
            return Create(StatementKind.If, new[] { condition }, null, trueBranch, falseBranch);
        }

        public static IStatement CreateForStatement(string symbol, string from, string to, IStatementBranch loopBranch)
        {
            return Create(StatementKind.For, new[] { symbol, from, to }, null, loopBranch);
        }

        public static IStatement CreateWhileWendStatement(string condition, IStatementBranch loopBranch)
        {
            return Create(StatementKind.WhileWend, new[] { condition }, null, loopBranch);
        }

        public static IStatement CreateDoWhileStatement(string condition, IStatementBranch loopBranch)
        {
            return Create(StatementKind.DoWhile, new[] { condition }, null, loopBranch);
        }

        public static IStatement CreateDoUntilStatement(string condition, IStatementBranch loopBranch)
        {
            return Create(StatementKind.DoUntil, new[] { condition }, null, loopBranch);
        }

        public static IStatement CreateRepeatStatement(string count, IStatementBranch loopBranch)
        {
            return Create(StatementKind.Repeat, new[] { count }, null, loopBranch);
        }

        public static IStatement CreateExitStatement()
        {
            // No parts, as these formats have no placeholders.
            return Create(StatementKind.Exit, new string[0], null);
        }

        public static IStatement CreateContinueStatement()
        {
            return Create(StatementKind.Continue, new string[0], null);
        }
    }
}

#pragma warning restore 1591
