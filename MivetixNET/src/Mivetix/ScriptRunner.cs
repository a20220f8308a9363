/*
 * Runs a parsed Mivetix script one top-level statement at a time, with pause, resume and cancel
 * controls for another thread. ScriptRunner owns the statement list and the pause and cancel
 * state. It hands each statement to ScriptRunVisitor, which carries out lets, ifs, loops and tool
 * calls. Expressions are parsed with the ANTLR-generated lexer and parser and turned into values
 * by MivetixAST. Visit methods return PostPauseAction flags, which tell enclosing loops and Start
 * to skip the rest of a loop body, leave a loop, or stop the script. Variables live in the static
 * VariableManager, not in the runner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivetix.Tools;
using Mivetix.Variables;
using Mivetix.AST;
using Mivetix.Exceptions;
using Mivetix.Utilities;
using System.Threading;

namespace Mivetix
{
    /// <summary>
    /// Flags a statement returns to say how control should leave it; None means carry on with the
    /// next statement.
    /// </summary>
    [Flags]
    enum PostPauseAction
    {
        None = 0,
        Continue = 1,
        Exit = 2
    }

    /// <summary>
    /// Carries out each kind of statement through Accept and passes Continue or Exit outward
    /// through its return value.
    /// </summary>
    class ScriptRunVisitor
    {
        public ScriptRunVisitor(ScriptRunner runner)
        {
            _runner = runner;
            PostPause = PostPauseAction.None;
        }

        /// <summary>
        /// Records, by OR, every Continue and Exit the visitor has run; the return values, not this
        /// field, drive control flow.
        /// </summary>
        public PostPauseAction PostPause;

        public static bool IsTruthy(double n)
        {
            return n != 0.0d;
        }

        public static bool IsTruthy(string s)
        {
            // Only the first character counts, so "yes" and "True" are true, while "no", "1" and
            // the empty string are false.
            return !string.IsNullOrEmpty(s) && (s[0] == 'Y' || s[0] == 'y' || s[0] == 'T' || s[0] == 't');
        }

        public static bool IsTruthy(bool b)
        {
            return b;
        }

        public PostPauseAction Visit(ToolCallStatement c)
        {
            _runner.CallTool(c);

            return PostPauseAction.None;
        }

        public PostPauseAction Visit(LetStatement l)
        {
            // When the value's type matches the variable's, the Value is stored as it is;
            // otherwise its raw value is converted, e.g. a string "3.5" becomes 3.5 for a double
            // variable, and anything else becomes text.
            if (l.Value.TypeCode == l.Name.TypeCode)
                VariableManager.SetVariable(l.Name, l.Value);
            else if (l.Name.TypeCode == TypeCode.Double)
                VariableManager.SetVariable(l.Name, Convert.ToDouble(l.Value.Value));
            else
                VariableManager.SetVariable(l.Name, Convert.ToString(l.Value.Value));

            return PostPauseAction.None;
        }

        public PostPauseAction Visit(IfStatement i)
        {
            Object condition = _runner.EvaluateExpression(i.Condition);

            // Numbers are true when nonzero, strings by IsTruthy, and bools as they are; any other
            // result type takes the false branch.
            if ((condition is double && IsTruthy((double)condition)) || (condition is string && IsTruthy((string)condition)) || (condition is bool && (bool)condition))
            {
                foreach (Statement stmt in i.TrueStatements)
                {
                    PostPauseAction p = stmt.Accept(this);

                    // Passes Continue or Exit up to the enclosing loop, or to Start, without
                    // running the rest of the branch.
                    if (p != PostPauseAction.None)
                        return p;
                }
            }

            else
            {
                foreach (Statement stmt in i.FalseStatements)
                {
                    PostPauseAction p = stmt.Accept(this);

                    if (p != PostPauseAction.None)
                        return p;
                }
            }

            return PostPauseAction.None;
        }

        public PostPauseAction Visit(CallStatement c)
        {
            return c.Value.Accept(this);
        }

        public PostPauseAction Visit(ForStatement f)
        {
            // Both bounds are evaluated once before the loop, and the unboxing casts require the
            // expression to yield a double.
            double start = (double)_runner.EvaluateExpression(f.Start);
            double end = (double)_runner.EvaluateExpression(f.End);

            // Steps by 1 up to and including end, so start 1 and end 3 runs 1, 2, 3, while start 4
            // and end 3 runs nothing; the variable is re-read each time, so the body can change
            // it.
            for (VariableManager.SetVariable(f.Variable, start); (double)VariableManager.GetVariable(f.Variable) <= end; VariableManager.SetVariable(f.Variable, (double)VariableManager.GetVariable(f.Variable) + 1.0d))
            {
                foreach (Value stmt in f.Statements)
                {
                    PostPauseAction p = stmt.Accept(this);
                    
                    // Continue leaves only the foreach, which skips the rest of the body; the loop
                    // then goes on with its next pass.
                    if ((p & PostPauseAction.Continue) == PostPauseAction.Continue)
                    {
                        p -= PostPauseAction.Continue;
                        break;
                    }
                    else if ((p & PostPauseAction.Exit) == PostPauseAction.Exit)
                    {
                        p -= PostPauseAction.Exit;
                        return p;
                    }
                }
            }

            return PostPauseAction.None;
        }

        public PostPauseAction Visit(DoUntilStatement d)
        {
            // The body always runs at least once, and the loop repeats while the condition
            // converts to 0.
            do
            {
                foreach (Value stmt in d.Statements)
                {
                    PostPauseAction p = stmt.Accept(this);

                    if ((p & PostPauseAction.Continue) == PostPauseAction.Continue)
                    {
                        p -= PostPauseAction.Continue;
                        break;
                    }
                    else if ((p & PostPauseAction.Exit) == PostPauseAction.Exit)
                    {
                        p -= PostPauseAction.Exit;
                        return p;
                    }
                }
            }
            while (Convert.ToDouble(_runner.EvaluateExpression(d.Condition)) == 0.0d);

            return PostPauseAction.None;
        }

        public PostPauseAction Visit(DoWhileStatement d)
        {
            do
            {
                foreach (Value stmt in d.Statements)
                {
                    PostPauseAction p = stmt.Accept(this);

                    if ((p & PostPauseAction.Continue) == PostPauseAction.Continue)
                    {
                        p -= PostPauseAction.Continue;
                        break;
                    }
                    else if ((p & PostPauseAction.Exit) == PostPauseAction.Exit)
                    {
                        p -= PostPauseAction.Exit;
                        return p;
                    }
                }
            }
            while (Convert.ToDouble(_runner.EvaluateExpression(d.Condition)) != 0.0d);

            return PostPauseAction.None;
        }

        public PostPauseAction Visit(WhileWendStatement w)
        {
            // The condition is checked before each pass, so the body may not run at all.
            while (Convert.ToDouble(_runner.EvaluateExpression(w.Condition)) != 0.0d)
            {
                foreach (Value stmt in w.Statements)
                {
                    PostPauseAction p = stmt.Accept(this);

                    if ((p & PostPauseAction.Continue) == PostPauseAction.Continue)
                    {
                        p -= PostPauseAction.Continue;
                        break;
                    }
                    else if ((p & PostPauseAction.Exit) == PostPauseAction.Exit)
                    {
                        p -= PostPauseAction.Exit;
                        return p;
                    }
                }
            }

            return PostPauseAction.None;
        }

        public PostPauseAction Visit(RepeatStatement r)
        {
            // The count is truncated through the uint cast, so 2.7 repeats the body twice.
            uint count = (uint)Convert.ToDouble(_runner.EvaluateExpression(r.Count));

            for (uint i = 0; i < count; ++i)
                foreach (Value stmt in r.Statements)
                {
                    PostPauseAction p = stmt.Accept(this);

                    if ((p & PostPauseAction.Continue) == PostPauseAction.Continue)
                    {
                        p -= PostPauseAction.Continue;
                        break;
                    }
                    else if ((p & PostPauseAction.Exit) == PostPauseAction.Exit)
                    {
                        p -= PostPauseAction.Exit;
                        return p;
                    }
                }


            return PostPauseAction.None;
        }

        public PostPauseAction Visit(ContinueStatement c)
        {
            PostPause |= PostPauseAction.Continue;
            // The enclosing loop reads this return value and skips the rest of its body.
            return PostPauseAction.Continue;
        }

        public PostPauseAction Visit(ExitStatement e)
        {
            PostPause |= PostPauseAction.Exit;
            // The enclosing loop reads this return value and ends; at top level, Start stops the
            // script.
            return PostPauseAction.Exit;
        }

        private ScriptRunner _runner;
    }

    /// <summary>
    /// Holds one script's statements, tools and run state, and exposes thread controls around
    /// Start's loop.
    /// </summary>
    public class ScriptRunner
    {
        public ScriptRunner(List<Statement> statements)
        {
            _statements = statements;
            _cancel = new CancellationTokenSource();
            _running = false;
            // The runner begins paused, but Start clears this flag, so only a Pause call made
            // during the run makes it wait.
            _paused = true;
            _finished = false;
            Console = null;
            _id = General.GenerateId();
            _visitor = new ScriptRunVisitor(this);
        }

        public void Start()
        {
            _running = true;
            _paused = false;
            _finished = false;

            // Pause, resume and cancel are checked only between top-level statements, so a long
            // loop keeps running until it finishes.
            foreach (Statement stmt in _statements)
            {
                if (_cancel.Token.IsCancellationRequested)
                    break;

                // Blocks until Resume or Cancel signals the handle.
                if (_paused)
                    _pauseHandle.WaitOne(Timeout.Infinite);

                // Checked again after the wait, because Cancel signals the handle to wake a paused
                // Start.
                if (_cancel.Token.IsCancellationRequested)
                    break;

                Change(ScriptState.Running);
                PostPauseAction p = stmt.Accept(_visitor);

                // A Continue or Exit that reaches top level, i.e. one outside any loop, stops the
                // whole script.
                if (p != PostPauseAction.None)
                    break;
            }

            _finished = true;
            _running = false;
        }

        public void Resume()
        {
            lock (_locker)
            {
                // The Running event fires even when the script was not paused.
                Change(ScriptState.Running);
                if (!_paused)
                    return;

                _paused = false;
                // Signalling the handle releases Start if it is blocked in WaitOne.
                _pauseHandle.Set();
            }
        }

        public void Cancel()
        {
            lock (_locker)
            {
                Change(ScriptState.Canceled);
                _running = false;
                _finished = true;
                _cancel.Cancel();
                // Setting the handle wakes a paused Start, so it can see the cancellation and
                // leave.
                _pauseHandle.Set();
            }
        }

        public void Pause()
        {
            lock (_locker)
            {
                Change(ScriptState.Paused);
                if (_paused)
                    return;

                _paused = true;
                // Resetting the handle makes Start block before its next top-level statement.
                _pauseHandle.Reset();
            }
        }

        public Object QueryData(string field)
        {
            // Field names are compared without case; an unknown name returns null, and a null
            // field throws on ToLower.
            if (field.ToLower() == "script")
                return _statements;

            if (field.ToLower() == "finished")
                return _finished;

            if (field.ToLower() == "running")
                return _running;

            if (field.ToLower() == "paused")
                return _paused;

            if (field.ToLower() == "variables")
                return VariableManager.VariableDump();

            return null;
        }

        public Object EvaluateExpression(string sExpression)
        {
            // Parses the text fresh on each call, with no caching, so loop conditions are
            // re-parsed on every pass.
            MivetixParser.ExpressionContext ctx = parseExpressionContext(sExpression);
            Value result = MivetixAST.ExpressionMaker(ctx);
            return result.Value;
        }

        public void UpdateVariable(string var, Object val)
        {
            VariableManager.SetVariable(var, val);
        }

        public bool AddTool(Tool t)
        {
            // Rejects a tool whose name is already registered and returns false; AddToolInstance
            // does no such check.
            if (_tools.Exists(tool => tool.GetName() == t.GetName()))
                return false;

            _tools.Add(t);

            return true;
        }

        public void AddToolInstance(string name, Tool t)
        {
            _tools.Add(t);

            // Maps the name to the tool's index in _tools; Dictionary.Add throws if the name is
            // already in use.
            ToolDictionary.Add(name, _tools.Count - 1);
        }

        public bool CallTool(ToolCallStatement tcStmt)
        {
            List<Value> resolved = new List<Value>();
            // Variable arguments are replaced by their current values, so tools receive values
            // rather than variable references.
            foreach (Value v in tcStmt.Arguments)
            {
                if (v is Variable)
                {
                    Values.Value val;
                    if (VariableManager.GetValue(((Variables.Variable)v).Identifier, out val))
                        resolved.Add(val);
                    else
                        throw new UninitializedOrMissingVariableException(((Variables.Variable)v).Identifier);
                }
                else
                    resolved.Add(v);
            }

            ConsoleWrapper cw = new ConsoleWrapper();
            // resolve tool by name here
            if (cw.IsCommand(tcStmt.Name))
            {
                Tools.Tool ct = cw as Tools.Tool;
                if (ct == null)
                    MainWindow.AddMessage("Internal ConsoleWrapper is broken!  Beep jdoe and report issue!");
                else
                {
                    // The command writes to the console of whichever pane has focus, the view pane
                    // or the script pane.
                    if (MainWindow.FocusState == FocusState.ViewPane)
                        ct.Console = MainWindow.MWInstance.View.Console;

                    else
                        ct.Console = MainWindow.MWInstance.Script.Console;

                    cw.DoCommand(tcStmt.Name, resolved.ToArray());
                }
                return true;
            }


            // FindLast means the most recently added tool with a matching name wins.
            Tool tool = _tools.FindLast(t => t.GetName() == tcStmt.Name);

            if (tool == null)
                return false;

            // The runner's id is passed along so the tool can tell which script called it.
            return tool.RunTool(tcStmt.Name, resolved.ToArray(), _id);
        }

        ///Event Handlers

        /// <summary>
        /// Arguments:
        ///     ScriptState: new state of script
        /// </summary>
        public event System.EventHandler OnStateChanged;

        //Functions
        public void Change(ScriptState state)
        {
            // The new state is sent as the sender argument, with null event args.
            OnStateChanged?.Invoke(state, null);
        }

        internal ScriptRunVisitor Visitor
        {
            get { return _visitor; }
        }

        public Guid Id
        {
            get { return _id; }
        }

        //Variables
        private List<Statement> _statements;
        private CancellationTokenSource _cancel;
        /// <summary>
        /// Serializes Pause, Resume and Cancel so the flags and the handle change together.
        /// </summary>
        private Object _locker = new Object();
        private Boolean _paused;
        private Boolean _running;
        private Boolean _finished;
        private Guid _id;
        private ScriptRunVisitor _visitor;

        public ConsoleWrapper Console;
        public List<Tool> _tools = new List<Tool>();
        public Dictionary<string, int> ToolDictionary = new Dictionary<string, int>();

        /// <summary>
        /// Starts unsignalled; Pause resets it and Resume or Cancel sets it.
        /// </summary>
        public ManualResetEvent _pauseHandle = new ManualResetEvent(false);

        //Functions
        private MivetixParser.ExpressionContext parseExpressionContext(string sExpression)
        {
            var input = new Antlr4.Runtime.AntlrInputStream(sExpression);

            var lexer = new MivetixLexer(input);

            var stream = new Antlr4.Runtime.CommonTokenStream(lexer);

            MivetixParser parser = new MivetixParser(stream);

            // Parses only the expression rule; any trailing text after a complete expression is
            // not checked here.
            return parser.expression();
        }
    }
}
