/*
 * Checks script text and pulls values out of expressions by recursive descent over a token list
 * made in one pass before parsing starts. ParseScript reads blocks and statements, using
 * Builder.Formats to know each statement's words, and returns the statement tree with its errors.
 * The first syntax error ends parsing. Unknown names, wrong argument counts and EXIT or CONTINUE
 * outside a loop are only recorded, and parsing goes on. Expressions are read for their exact
 * source text and, where they are numeric constants, for their value. A Parser instance is used
 * once, because its tokens, position and errors are never reset.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

#pragma warning disable 1591

namespace MivetixNET
{
    /// <summary>
    /// Reads the script text that Builder writes (see there): statements, and expressions of
    /// numbers, "strings", TRUE/FALSE, variables, calls with named arguments, parentheses and the
    /// operators OR, AND, NOT, = &lt;&gt; &lt; &lt;= &gt; &gt;=, + - &amp;, * / MOD. Numeric
    /// constants are folded, with the values given for variables, for the timing model.
    /// </summary>
    internal class Parser
    {
        /// <summary>
        /// End is always the last token, produced at the end of the text.
        /// </summary>
        private enum TokenKind { Number, String, Word, Symbol, EndOfLine, End }

        private class Token
        {
            public TokenKind Kind;
            public string Text;
            /// <summary>
            /// Line and Column count from 1; Start and End are offsets in the text, used to cut out
            /// the exact source of an expression.
            /// </summary>
            public int Line, Column, Start, End;
        }

        /// <summary>A call: tool and method names (or the core method name) and named argument texts.</summary>
        internal class Call
        {
            public string[] Parts;
            /// <summary>
            /// Pairs of argument name and the argument's source text.
            /// </summary>
            public List<KeyValuePair<string, string>> Arguments = new List<KeyValuePair<string, string>>();
        }

        private class SyntaxException : Exception
        {
            public readonly Token Token;

            public SyntaxException(Token token, string message) : base(message)
            {
                Token = token;
            }
        }

        /// <summary>
        /// \G ties each match to where the last one ended, so no character can be skipped. Spaces,
        /// tabs and carriage returns before a token are dropped, and a newline is a token of its
        /// own. Numbers take forms like 12, 1.5, .5 and 2e-3. A string may hold "" for a quote but
        /// no newline. Two-character symbols are tried first, so "&lt;=" is not read as "&lt;" and
        /// "=".
        /// </summary>
        private static readonly Regex tokenPattern_ = new Regex(@"\G[ \t\r]*(?:(?<EndOfLine>\n)|(?<Number>(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?)"
            + @"|(?<String>""([^""\n]|"""")*"")|(?<Word>[A-Za-z_]\w*)|(?<Symbol>:=|<>|<=|>=|[()=<>+\-*/&,.])|(?<End>\z))");

        /// <summary>
        /// Precedence rows from weakest to strongest; Expression(level) handles one row and leaves
        /// stronger rows to the next level.
        /// </summary>
        private static readonly string[][] operators_ =
        {
            new[] { "OR" }, new[] { "AND" }, new[] { "=", "<>", "<", "<=", ">", ">=" }, new[] { "+", "-", "&" }, new[] { "*", "/", "MOD" }
        };

        private readonly string text_;
        private readonly List<Token> tokens_ = new List<Token>();
        /// <summary>
        /// Index of the next unread token.
        /// </summary>
        private int position_;
        /// <summary>
        /// The token most recently consumed; its End closes an expression's source text, and it
        /// places several errors.
        /// </summary>
        private Token last_;
        private readonly IDictionary<string, IToolRecord> tools_;
        private readonly IToolRecord coreTool_;
        private readonly List<IScriptError> errors_ = new List<IScriptError>();
        /// <summary>
        /// How many loops enclose the current line; IF does not count.
        /// </summary>
        private int loopDepth_;
        /// <summary>
        /// Values Evaluate knows for names; empty for parsing, so no name folds to a value there.
        /// </summary>
        private IDictionary<string, double> variables_ = new Dictionary<string, double>();

        /// <summary>
        /// Calls met at the current expression level; ParseCall puts a fresh list in place while
        /// reading arguments, so calls nested in arguments are left out.
        /// </summary>
        private List<Call> calls_ = new List<Call>();

        /// <summary>Tools are null when names are not to be checked.</summary>
        internal Parser(string text, IDictionary<string, IToolRecord> tools, IToolRecord coreTool)
        {
            // Null text is read as empty, which gives just an End token.
            text_ = text ?? string.Empty;
            tools_ = tools;
            coreTool_ = coreTool;
        }

        internal static bool IsValidExpression(string text)
        {
            double? value;
            // The whole text must be one expression; with no tools, call names are not checked.
            return new Parser(text, null, null).ReadExpression(out value);
        }

        /// <summary>
        /// The value of a numeric expression, null when it is not a constant; the calls in it
        /// (not those inside their arguments) are given out.
        /// </summary>
        internal static double? Evaluate(string text, IDictionary<string, double> variables, out List<Call> calls)
        {
            // "2 * x + 1" with x = 3 gives 7; with x unknown, or with a string, call or comparison
            // in the expression, the value is null.
            var parser = new Parser(text, null, null) { variables_ = variables };
            double? value;
            parser.ReadExpression(out value);
            calls = parser.calls_;
            return value;
        }

        private bool ReadExpression(out double? value)
        {
            value = null;
            try
            {
                Tokenize();
                value = Expression();
                // A trailing token, such as the 2 in "1 2", makes this throw, so the text is not a
                // valid expression.
                Expect(TokenKind.End);
                return true;
            }
            catch (SyntaxException)
            {
                return false;
            }
        }

        internal ScriptObject ParseScript()
        {
            var main = new StatementBranch();
            try
            {
                Tokenize();
                // Statements read before a syntax error stay in main and are returned with the
                // errors.
                ParseBlock(main);
            }
            catch (SyntaxException e)
            {
                // Only one syntax error is ever reported, since the exception ends parsing.
                errors_.Add(new ScriptError(e.Message, e.Token.Line, e.Token.Column));
            }
            return new ScriptObject(main, errors_.ToArray());
        }

        private void Tokenize()
        {
            int line = 1, lineStart = 0, position = 0;
            while (true)
            {
                var match = tokenPattern_.Match(text_, position);
                if (!match.Success)
                {
                    // Finds the first character after blanks, which is the one no token pattern
                    // accepts, such as ';' or an unclosed '"'.
                    var at = text_.Length - text_.Substring(position).TrimStart(' ', '\t', '\r').Length;
                    throw new SyntaxException(new Token { Line = line, Column = at - lineStart + 1 }, "Unexpected character '" + text_[at] + "'");
                }
                // Group names equal TokenKind names, so the first kind whose group matched names
                // the token.
                var kind = Enum.GetValues(typeof(TokenKind)).Cast<TokenKind>().First(k => match.Groups[k.ToString()].Success);
                var group = match.Groups[kind.ToString()];
                // Column and offsets point at the token itself, not at the blanks before it.
                tokens_.Add(new Token { Kind = kind, Text = group.Value, Line = line, Column = group.Index - lineStart + 1, Start = group.Index, End = group.Index + group.Length });
                position = match.Index + match.Length;
                if (kind == TokenKind.End)
                    return;
                // The line count moves on after the newline token, so that token keeps the line it
                // ends.
                if (kind == TokenKind.EndOfLine)
                {
                    line++;
                    lineStart = position;
                }
            }
        }

        private Token Peek(int ahead = 0)
        {
            // Reading past the end returns the End token again rather than throwing.
            return tokens_[Math.Min(position_ + ahead, tokens_.Count - 1)];
        }

        /// <summary>Keywords and symbols in upper case, for comparison.</summary>
        private static string Word(Token token)
        {
            // Case-insensitive, so "let" and "LET" compare the same; numbers, strings and line
            // ends give null, so they never equal a keyword.
            return token.Kind == TokenKind.Word || token.Kind == TokenKind.Symbol ? token.Text.ToUpperInvariant() : null;
        }

        private Token Next()
        {
            last_ = Peek();
            // The position stays on the End token once reached.
            if (position_ < tokens_.Count - 1)
                position_++;
            return last_;
        }

        private Token Expect(TokenKind kind)
        {
            // End of text also ends a line, so the last line needs no newline.
            if (Peek().Kind != kind && !(kind == TokenKind.EndOfLine && Peek().Kind == TokenKind.End))
                throw new SyntaxException(Peek(), kind == TokenKind.Word ? "Name expected" : kind == TokenKind.End ? "End of text expected" : "End of line expected");
            return Next();
        }

        private void Expect(string word)
        {
            if (Word(Peek()) != word)
                throw new SyntaxException(Peek(), "'" + word + "' expected");
            Next();
        }

        private string Identifier()
        {
            // Keywords are words too; this gives them the same error as any non-name, e.g. the IF
            // in "LET IF = 1".
            if (Peek().Kind == TokenKind.Word && !Builder.IsValidIdentifier(Peek().Text))
                throw new SyntaxException(Peek(), "Name expected");
            return Expect(TokenKind.Word).Text;
        }

        /// <summary>Reads statements until the end of the text or a line starting with one of the words.</summary>
        private void ParseBlock(StatementBranch branch, params string[] enders)
        {
            while (true)
            {
                // Blank lines are skipped.
                while (Peek().Kind == TokenKind.EndOfLine)
                    Next();
                // Text ending inside a block reports the last ender; an IF without END IF gives
                // "'END' expected".
                if (Peek().Kind == TokenKind.End && enders.Length > 0)
                    throw new SyntaxException(Peek(), "'" + enders.Last() + "' expected");
                // Enders are matched on the first word only; the rest of a closing line such as
                // END IF is checked by ParseStatement.
                if (Peek().Kind == TokenKind.End || enders.Contains(Word(Peek())))
                    return;
                int stepId = -1;
                // The leading step number is optional and stays -1 when missing; "1.5" or a number
                // too big for int gives an error.
                if (Peek().Kind == TokenKind.Number && !int.TryParse(Next().Text, out stepId))
                    throw new SyntaxException(last_, "Step number expected");
                var statement = ParseStatement();
                // Overwrites the -1 that Create set, tying the statement to the number written
                // before it.
                statement.GetImplData().StepId = stepId;
                branch.Add(statement);
            }
        }

        private IStatement ParseStatement()
        {
            var first = Peek();
            // A call is handled apart because its single placeholder holds a whole call, with
            // names and arguments, not one expression.
            if (Word(first) == "CALL")
            {
                Next();
                var call = ParseCall(Identifier());
                Expect(TokenKind.EndOfLine);
                return Builder.Create(StatementKind.Call, call.Parts, call.Arguments);
            }
            // All kinds whose first line begins with this word; only DO yields two, DoWhile and
            // DoUntil, decided at the closing line.
            var kinds = Builder.Formats.Where(f => f.Value[0].Split(' ')[0] == Word(first)).Select(f => f.Key).ToList();
            if (kinds.Count == 0)
                throw new SyntaxException(first, "Statement expected");
            var format = Builder.Formats[kinds[0]];
            // One slot per placeholder over all lines of the format: 3 for FOR, and 1 for DO ...
            // LOOP WHILE, whose condition is in the closing line.
            var parts = new string[format.Where(f => f != null).Sum(f => f.Count(c => c == '{'))];
            ParseLine(format[0], parts);
            // Only recorded; the statement is still built and parsing goes on.
            if ((kinds[0] == StatementKind.Exit || kinds[0] == StatementKind.Continue) && loopDepth_ == 0)
                errors_.Add(new ScriptError(first.Text.ToUpperInvariant() + " outside a loop", first.Line, first.Column));
            if (format.Length == 1)
                return Builder.Create(kinds[0], parts, null);

            // The first branch always exists; a second is added only for formats with a middle
            // line, which is IF.
            var branches = new List<StatementBranch> { new StatementBranch() };
            var end = format[2].Split(' ');
            // Every block kind but IF is a loop, so EXIT inside an IF inside a loop is accepted.
            var loop = kinds[0] != StatementKind.If ? 1 : 0;
            loopDepth_ += loop;
            // The first block ends at the middle word or the closing word: ELSE or END for IF,
            // WEND for WHILE.
            ParseBlock(branches[0], format[1] ?? end[0], end[0]);
            if (format[1] != null)
            {
                branches.Add(new StatementBranch());
                // ELSE is optional; without it the second branch stays empty.
                if (Word(Peek()) == format[1])
                {
                    ParseLine(format[1], parts);
                    ParseBlock(branches[1], end[0]);
                }
            }
            loopDepth_ -= loop;
            // DO ... LOOP WHILE and DO ... LOOP UNTIL differ in their closing line only.
            var kind = kinds.Where(k => Builder.Formats[k][2].Split(' ')[1 % end.Length] == Word(Peek(1 % end.Length))).DefaultIfEmpty(kinds[0]).First();
            // Fills the closing line's placeholders, such as the DO loop condition, into the same
            // parts array.
            ParseLine(Builder.Formats[kind][2], parts);
            return Builder.Create(kind, parts, null, branches.ToArray());
        }

        /// <summary>
        /// Reads one line of the given format: its words, and for each {n} a name (before '=') or
        /// an expression into parts[n].
        /// </summary>
        private void ParseLine(string format, string[] parts)
        {
            var words = format.Split(' ');
            for (int i = 0; i < words.Length; i++)
            {
                // Placeholders are written as {n}; every other word must appear as written.
                if (words[i][0] != '{')
                {
                    Expect(words[i]);
                    continue;
                }
                // Only one digit is read, so formats use at most ten placeholders.
                int index = words[i][1] - '0';
                // A placeholder followed by "=" is the target name of LET or FOR and must be an
                // identifier.
                if (i + 1 < words.Length && words[i + 1] == "=")
                {
                    parts[index] = Identifier();
                    continue;
                }
                var start = Peek();
                Expression();
                // Keeps the source text from the first to the last token of the expression,
                // spacing included, so "x+ 1" stays "x+ 1".
                parts[index] = text_.Substring(start.Start, last_.End - start.Start);
            }
            Expect(TokenKind.EndOfLine);
        }

        private double? Expression(int level = 0)
        {
            // Past the strongest operator row comes a single operand.
            if (level == operators_.Length)
                return Unary();
            var value = Expression(level + 1);
            // Loops rather than recursing on the right, so operators of a row group from the left:
            // "8 - 2 - 1" gives 5.
            while (operators_[level].Contains(Word(Peek())))
            {
                var op = Word(Next());
                var right = Expression(level + 1);
                // Only + - * / fold; comparisons, &, MOD, AND and OR are parsed but give null, as
                // does any null operand. For "1 + 2 * 3", 2 * 3 becomes 6 at the stronger level,
                // then 7 here.
                value = value == null || right == null ? null
                    : op == "+" ? value + right
                    : op == "-" ? value - right
                    : op == "*" ? value * right
                    : op == "/" ? value / right
                    : (double?)null;
            }
            return value;
        }

        private double? Unary()
        {
            var word = Word(Peek());
            // Prefix operators repeat, so "- - 2" is 2; NOT reads its operand but never folds.
            if (word == "-" || word == "NOT")
            {
                Next();
                var value = Unary();
                return word == "-" ? -value : null;
            }
            var token = Next();
            double number;
            switch (token.Kind)
            {
                case TokenKind.Number:
                    // Invariant culture, so "1.5" means one and a half in every locale.
                    if (!double.TryParse(token.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                        throw new SyntaxException(token, "Invalid number");
                    return number;
                case TokenKind.String:
                    return null;
                case TokenKind.Word:
                    // The boolean literals are not numbers, so they fold to null.
                    if (word == TypeSystem.BooleanTrue || word == TypeSystem.BooleanFalse)
                        return null;
                    // Steps back so Identifier sees the word again and rejects keywords such as
                    // THEN in place of an operand.
                    position_--;
                    var name = Identifier();
                    // A name followed by "(" or "." starts a call, whose value is unknown.
                    if (Word(Peek()) == "(" || Word(Peek()) == ".")
                    {
                        calls_.Add(ParseCall(name));
                        return null;
                    }
                    // A name with no given value is not constant.
                    return variables_.TryGetValue(name, out number) ? number : (double?)null;
            }
            // The "(" was already consumed by Next above.
            if (word == "(")
            {
                var value = Expression();
                Expect(")");
                return value;
            }
            // Reached for a line end, ")" or "," where an operand should be.
            throw new SyntaxException(token, "Expression expected");
        }

        /// <summary>
        /// Reads the rest of a call, "[.method](name := expression, ...)", and checks the names and
        /// the number of arguments against the registered tools; each argument is named once.
        /// </summary>
        private Call ParseCall(string name)
        {
            // Callers read the name just before, so last_ is its token, used to place an
            // unknown-tool error.
            var nameToken = last_;
            var call = new Call { Parts = new[] { name } };
            if (Word(Peek()) == ".")
            {
                Next();
                call.Parts = new[] { name, Identifier() };
            }
            // The method name token, or the name token again for a core call.
            var methodToken = last_;
            var arguments = new List<Token>();
            var outer = calls_;
            Expect("(");
            // Arguments after the first need a comma; "()" is allowed, and anything else stops the
            // loop for Expect(")") to report.
            while (Word(Peek()) != ")" && (arguments.Count == 0 || Word(Peek()) == ","))
            {
                if (arguments.Count > 0)
                    Next();
                var argumentName = Identifier();
                arguments.Add(last_);
                Expect(":=");
                var start = Peek();
                // A fresh list per argument, so calls inside arguments are dropped rather than
                // handed to Evaluate's caller.
                calls_ = new List<Call>();
                Expression();
                call.Arguments.Add(new KeyValuePair<string, string>(argumentName, text_.Substring(start.Start, last_.End - start.Start)));
            }
            Expect(")");
            // Restored after the closing parenthesis, so the caller's list collects this call.
            calls_ = outer;
            // Without tools, as for IsValidExpression and Evaluate, names are not checked.
            if (tools_ == null)
                return call;

            IToolRecord tool = coreTool_;
            // A dotted name must be a registered tool; a single name is looked up among the core
            // tool's methods.
            if (call.Parts.Length == 2 && !tools_.TryGetValue(name, out tool))
            {
                errors_.Add(new ScriptError("Unknown tool: " + name, nameToken.Line, nameToken.Column));
                return call;
            }
            // Method names compare case-sensitively, unlike keywords.
            var method = tool.Methods.FirstOrDefault(m => m.Name == call.Parts.Last());
            if (method == null)
            {
                errors_.Add(new ScriptError("Unknown method: " + string.Join(".", call.Parts), methodToken.Line, methodToken.Column));
                return call;
            }
            foreach (var argument in arguments.Where(a => !method.Arguments.Any(m => m.Name == a.Text)))
                errors_.Add(new ScriptError("Unknown argument: " + argument.Text, argument.Line, argument.Column));
            // An argument counts as given twice when its name first occurred at a lower index, so
            // only the later copies are reported.
            foreach (var argument in arguments.Where((a, i) => arguments.FindIndex(b => b.Text == a.Text) < i))
                errors_.Add(new ScriptError("Argument given twice: " + argument.Text, argument.Line, argument.Column));
            // Every declared argument must be given. The count includes unknown and repeated ones,
            // so "Sleep(seconds := 1, seconds := 2)" reports both the repeat and "Sleep takes 1
            // arguments, not 2".
            if (arguments.Count != method.Arguments.Length)
                errors_.Add(new ScriptError(string.Format("{0} takes {1} arguments, not {2}", method.Name, method.Arguments.Length, arguments.Count), methodToken.Line, methodToken.Column));
            return call;
        }
    }
}

#pragma warning restore 1591
