/*
 * Tests the MivetixNET script builder, parser, timing model and value-text conversions against an
 * Interpreter that knows a test tool, Pump, besides its core tool. Scripts are either built with
 * Builder and parsed back, or given as text whose expected errors carry a 1-based line and column.
 * The timing test turns a parse result into one node per top-level statement and checks each
 * node's validity, reason and duration. The TypeSystem tests check that value text and expression
 * text convert both ways.
 */
using System.Collections.Generic;
using System.Linq;
using MivetixNET;
using MivetixNET.Timing;
using Xunit;

namespace MivetixNET.Tests
{
    public class ScriptTests
    {
        /// <summary>A tool as the target describes it: Pump.Set(rate) taking rate seconds, Pump.Level().</summary>
        private class PumpTool : Tool
        {
            public PumpTool() : base("Pump")
            {
            }

            public override void OnRegister(IMethodRegistrar methodRegistrar)
            {
                // Set's duration expression is its argument "rate", so a call lasts as long as the
                // rate it is given; Level's duration is the constant "0.5".
                var rate = new ToolMethodArgument(ValueType.Number, "rate", TypeSystem.DefaultValueOf(ValueType.Number), "");
                methodRegistrar.RegisterMethod(a => 0, "Set", "", 5, new IToolMethodArgument[] { rate }, "rate", ToolMethodType.Setter, ValueType.Void);
                methodRegistrar.RegisterMethod(a => 0, "Level", "", 5, new IToolMethodArgument[0], "0.5", ToolMethodType.Getter, ValueType.Number);
            }
        }

        private static Interpreter CreateInterpreter()
        {
            var interpreter = new Interpreter();
            interpreter.RegisterTool(new PumpTool());
            return interpreter;
        }

        private static IStatementBranch Branch(params IStatement[] statements)
        {
            var branch = Builder.CreateStamentBranch();
            foreach (var statement in statements)
                branch.Add(statement);
            return branch;
        }

        /// <summary>
        /// Binds the core tool's "seconds" argument, as the error cases also name it.
        /// </summary>
        private static List<ICallStatement.ArgumentBinding> Sleep(string seconds)
        {
            return new List<ICallStatement.ArgumentBinding> { new ICallStatement.ArgumentBinding { name = "seconds", value = seconds } };
        }

        [Fact]
        public void ScriptWithEveryStatementKindParsesBackWithItsStepIds()
        {
            var interpreter = CreateInterpreter();
            // rate is bound to an expression that calls another tool method, which the parser must
            // accept as an argument value.
            var pump = new List<IToolCallStatement.ArgumentBinding> { new IToolCallStatement.ArgumentBinding { name = "rate", value = "Pump.Level() * 2" } };
            // Kept in a variable so its step id can be read after Build has numbered the
            // statements.
            var exit = Builder.CreateExitStatement();
            var builder = new Builder();
            builder.Main().Add(Builder.CreateAssignment("i", "0"));
            builder.Main().Add(Builder.CreateIfStatement(TypeSystem.BooleanTrue,
                Branch(Builder.CreateToolCallStatement("Pump", "Set", pump)),
                Branch(Builder.CreateCallStatement(interpreter.GetCoreTool().Methods[0].Name, Sleep("1.5")))));
            builder.Main().Add(Builder.CreateForStatement("k", "1", "10", Branch(Builder.CreateContinueStatement())));
            builder.Main().Add(Builder.CreateWhileWendStatement("i < 3", Branch(Builder.CreateAssignment("i", "i + 1"))));
            builder.Main().Add(Builder.CreateDoWhileStatement("i > 0", Branch(exit)));
            builder.Main().Add(Builder.CreateDoUntilStatement("NOT (i = 0) AND \"a\" <> \"b\"", Branch(Builder.CreateExitStatement())));
            builder.Main().Add(Builder.CreateRepeatStatement("3", Branch(Builder.CreateRepeatStatement("2", Branch()))));

            var script = builder.Build();
            var result = interpreter.Parse(script);

            // The failure message lists every error and the whole script, so a failing run shows
            // where parsing stopped.
            Assert.True(result.Success, string.Join("\n", result.Errors.Select(e => e.Line + ":" + e.Column + " " + e.ErrorMessage)) + "\n" + script);
            Assert.StartsWith("1 LET i = 0", script);
            // Step ids follow the statements in order, branches included: LET 1, IF 2, Set 3, core
            // call 4, FOR 5, CONTINUE 6, WHILE 7, LET 8, DO WHILE 9, EXIT 10; the script text
            // shows 10 indented inside its DO.
            Assert.Equal(10, exit.GetImplData().StepId);
            Assert.Contains("\n10   EXIT", script);
        }

        [Theory]
        [InlineData("1 CALL Valve.Open()", 1, 8, "Unknown tool: Valve")]
        [InlineData("1 LET x = 1\n2 LET y = Pump.Speed()", 2, 16, "Unknown method: Pump.Speed")]
        [InlineData("1 CALL Sleep(second := 1)", 1, 14, "Unknown argument: second")]
        [InlineData("1 CALL Pump.Set()", 1, 13, "Set takes 1 arguments, not 0")]
        [InlineData("1 CALL Sleep(seconds := 1, seconds := 2)", 1, 28, "Argument given twice: seconds")]
        [InlineData("1 FOR i = 1 TO 2\nNEXT\n2 EXIT", 3, 3, "EXIT outside a loop")]
        [InlineData("1 IF TRUE THEN\n2   CONTINUE\nEND IF", 2, 5, "CONTINUE outside a loop")]
        [InlineData("1 LET x = (1 + \n2 EXIT", 1, 16, "Expression expected")]
        [InlineData("1 WHILE x < 1\n2 LET x = 1", 2, 12, "'WEND' expected")]
        public void ErrorsAreReportedWithTheirLineAndColumn(string script, int line, int column, string message)
        {
            var result = CreateInterpreter().Parse(script);

            Assert.False(result.Success);
            // Contains rather than Equal, so other errors reported alongside the expected one
            // still pass.
            Assert.Contains(System.Tuple.Create(message, line, column), result.Errors.Select(e => System.Tuple.Create(e.ErrorMessage, e.Line, e.Column)));
        }

        [Fact]
        public void TimingOfLoopsFollowsTheirCountAndLoopControl()
        {
            var interpreter = CreateInterpreter();
            var script = "1 FOR i = 1 TO 10\n2 CALL Pump.Set(rate := 2 * 3)\nNEXT\n"
                + "3 REPEAT 4\n4 IF Pump.Level() > 1 THEN\n5 EXIT\nEND IF\nEND REPEAT\n"
                + "6 WHILE TRUE\nWEND\n"
                + "7 CALL Sleep(seconds := i)\n";

            // One child per top-level statement: FOR, REPEAT, WHILE, then the Sleep call.
            var nodes = interpreter.CreateTimingModel(interpreter.Parse(script)).Children;

            // WHILE TRUE has no end, so its loop is incomplete; Sleep takes seconds from the
            // variable i, whose value the timing model cannot fix, so that call's duration is
            // indeterminate.
            Assert.Equal(new[] { NodeValidity.Valid, NodeValidity.SemiValid, NodeValidity.Invalid, NodeValidity.Invalid }, nodes.Select(n => n.Validity).ToArray());
            Assert.Equal(new[] { 0, StringIDs.TIMING_SEMIVALID_LOOPCONTROLSTATEMENTEXISTS, StringIDs.TIMING_INVALID_LOOPINCOMPLETE, StringIDs.TIMING_INVALID_CALLDURATIOINDETERMINATE },
                nodes.Select(n => n.ReasonId).ToArray());
            // Ten iterations of Set with rate 2 * 3 = 6 give 10 × 6 = 60.
            Assert.Equal(60, nodes[0].Duration);
            // Four repeats of Level at 0.5 give 2; the node is only SemiValid because the EXIT
            // inside may end the loop early.
            Assert.Equal(4 * 0.5, nodes[1].Duration);
            // The call node keeps its argument under the declared name rate.
            Assert.Equal("rate", ((IForNode)nodes[0]).Children.Cast<ICallNode>().Single().Arguments.Single().Name);
        }

        /// <summary>
        /// Strings are quoted in expression form, with inner quotes doubled, while Boolean and
        /// Number text stays as it is.
        /// </summary>
        [Theory]
        [InlineData(ValueType.Boolean, "TRUE", "TRUE")]
        [InlineData(ValueType.Number, "-1.25E-05", "-1.25E-05")]
        [InlineData(ValueType.String, "say \"hi\"", "\"say \"\"hi\"\"\"")]
        public void ValueTextRoundTrips(ValueType type, string text, string expression)
        {
            var parsed = TypeSystem.ValueFromString(text, type);

            Assert.True(parsed.Item1);
            Assert.Equal(text, TypeSystem.ValueToString(parsed.Item2));
            Assert.Equal(expression, TypeSystem.ValueToExpressionString(parsed.Item2));
            Assert.True(TypeSystem.IsValidExpressionString(expression));
            Assert.True(TypeSystem.ValueFromString(TypeSystem.ValueToString(parsed.Item2), type).Item2 == parsed.Item2);
            // Only the last constructor argument differs, so equality of ToolMethodArgument does
            // not depend on it.
            Assert.Equal(new ToolMethodArgument(type, "a", parsed.Item2, "x"), new ToolMethodArgument(type, "a", TypeSystem.ValueFromString(text, type).Item2, "y"));
        }

        [Fact]
        public void InvalidValueTextIsRefused()
        {
            // A comma decimal and "yes" are refused, the untyped overload infers Number from
            // "1.5", an incomplete expression is invalid, and the keyword NEXT is not an
            // identifier.
            Assert.False(TypeSystem.ValueFromString("1,5", ValueType.Number).Item1);
            Assert.False(TypeSystem.ValueFromString("yes", ValueType.Boolean).Item1);
            Assert.Equal(ValueType.Number, TypeSystem.ValueFromString("1.5").Type);
            Assert.False(TypeSystem.IsValidExpressionString("1 +"));
            Assert.False(Builder.IsValidIdentifier("NEXT"));
        }
    }
}
