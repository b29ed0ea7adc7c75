/*
 * Builds a grammar for NeighborFormat token streams, where structure is spelled with marker tokens
 * such as "startFrac" or "endExp", and converts parsed input into two text notations. The static
 * constructor wires parser combinators into one top rule stored in _expression. Recursion is
 * handled by ReferenceParser placeholders, created by name before their target exists and resolved
 * once the target is registered. Each public method runs _expression over a token list, then
 * either reports success or walks the resulting AST. AstToInputFormat produces a brace-and-"√"
 * syntax and AstToAsciiMath produces backslash commands; both use IsSingleParenGroup to decide
 * whether a function argument needs parentheses.
 */
using System.Collections.Generic;
using System.Linq;

namespace Ocr.Parser
{
    /// <summary>
    /// Recursive descent parser for NeighborFormat.
    /// </summary>
    public class NeighborFormatParser
    {
        /// <summary>
        /// Top-level grammar rule, assigned once at the end of the static constructor and shared by
        /// every public entry point.
        /// </summary>
        private static Parser<string> _expression;

        /// <summary>
        /// Shorthand for building a MatchParser over the listed strings; used below for single
        /// keywords and for sets of alternative operator tokens.
        /// </summary>
        private static MatchParser<string> Match(params string[] strings)
        {
            return new MatchParser<string>(strings);
        }

        /// <summary>
        /// Runs once before the class is first used. Rules that recurse ("monomial", "add_expr",
        /// "separators", "list") are referenced by name first and registered later in this
        /// constructor, so registration must finish before any parse runs.
        /// </summary>
        static NeighborFormatParser()
        {
            // Placeholder for the sum rule, resolved by the Register call on add_expr_option,
            // whose Name is also "add_expr".
            var add_expr = new ReferenceParser<string>("add_expr");

            // A letter with an optional subscript, e.g. tokens "x startSubscript 1 endSubscript";
            // the subscript body is a monomial reached through a reference, since monomial is
            // defined further down.
            var variable = new LetterParser() + ("startSubscript" + new ReferenceParser<string>("monomial") + "endSubscript").Opt();
            variable.Name = "variable";

            var multichar = new DigitParser().Many(1);
            multichar.Name = "naturalNumber";

            // Either digits with an optional "." fractional part, as in "3 . 5", or a leading dot,
            // as in ". 5".
            var decimalNumber = multichar + ("." + multichar).Opt()
                | "." + multichar;
            decimalNumber.Name = "decimalNumber";

            // Each bracket style must close with its own kind, so "( x ]" does not match this
            // rule.
            var paren = "(" + add_expr + ")"
                | "{" + add_expr + "}"
                | "[" + add_expr + "]";
            paren.Name = "paren";

            var abs = "|" + add_expr + "|";
            abs.Name = "abs";

            var fraction = "startFrac" + add_expr + "delimFrac" + add_expr + "endFrac";
            fraction.Name = "fraction";

            // The root index between startRad and delimRad is optional; both converters tell the
            // two shapes apart by the node's child count.
            var radical = "startRad" + multichar.Opt() + "delimRad" + add_expr + "endRad";
            radical.Name = "radical";

            var integralLimits = "startLowerLimit" + add_expr + "delimLimit" + add_expr + "endUpperLimit";
            integralLimits.Name = "integralLimits";

            // The integrand is followed by the literal "d" and the integration variable;
            // WordParser's "d" fallback lets a monomial inside the integrand stop before that "d".
            var integral = Match("∫") + integralLimits.Opt() + add_expr + "d" + variable;
            integral.Name = "integral";

            var lnFunctionName = Match("ln");
            lnFunctionName.Name = "lnFunctionName";

            var logFunctionName = Match("log");
            logFunctionName.Name = "logFunctionName";

            var trigFunctionName = Match("arcsin") | Match("arccos") | Match("arctan") | Match("sin") | Match("cos") | Match("tan") | Match("csc") | Match("sec") | Match("cot");
            trigFunctionName.Name = "trigFunctionName";

            var monomialRef = new ReferenceParser<string>("monomial");

            // A monomial optionally followed by an empty token, the kind String.Split(' ') yields
            // for consecutive spaces.
            var functionArg = monomialRef + Match("").Opt();
            functionArg.Name = "functionArg";

            // ln takes no modifier, log may take a subscript base, and a trig name may take an
            // exponent, e.g. "sin startExp 2 endExp x".
            var functionStart = lnFunctionName
                | logFunctionName + ("startSubscript" + monomialRef + "endSubscript").Opt()
                | trigFunctionName + ("startExp" + add_expr + "endExp").Opt();
            functionStart.Name = "functionStart";

            var function = functionStart + functionArg;
            function.Name = "function";

            // Alternatives are tried as written; each converter handles these factor kinds by the
            // node's Name.
            var factor = paren | variable | decimalNumber | abs |
                fraction | radical | integral;
            factor.Name = "factor";

            // A factor with an optional exponent group; the converters read the exponent body at
            // Children[1].Children[1].
            var exponentiation = factor + ("startExp" + add_expr + "endExp").Opt();
            exponentiation.Name = "exponentiation";

            var word = new WordParser() {Name = "word"};

            // Consecutive exponentiations form one monomial (implicit multiplication), with a word
            // token or a trig function name given to Until as the stop parser.
            var monomial = exponentiation.Until(word | trigFunctionName, 1);
            monomial.Name = "monomial";
            // Makes "monomial" resolvable for the references held by variable and functionArg.
            ReferenceParser<string>.Register(monomial);

            // One or more functions or monomials in sequence, e.g. "2 x sin x".
            var expression = (function | monomial).Many(1);

            // Allows one leading "-" or "±" in front of a product term.
            var negation = Match("-", "±").Opt() + expression;
            negation.Name = "negation";

            // When an operator is present the node has two children: the first negation and a list
            // of (operator, negation) pairs, which is the shape the mult_expr conversion expects.
            var mult_expr = negation + (Match("*", "centerDot", "times", "÷", "/") + negation).Many(0);
            mult_expr.Name = "mult_expr";

            // Elements are separated by delimElement and rows by delimRow; each element is a
            // negation rather than a full sum.
            var matrix = "startMatrix" + (negation + ("delimElement" + negation).Many(0) + ("delimRow" + (negation + ("delimElement" + negation).Many(0))).Many(0)) + "endMatrix";
            matrix.Name = "matrix";

            // By C# operator precedence, "+" binds tighter than "|", so this is either a chain of
            // "+"/"-" terms or a matrix.
            var add_expr_option = mult_expr + (Match("+", "-") + mult_expr).Many(0) | matrix;
            add_expr_option.Name = "add_expr";
            ReferenceParser<string>.Register(add_expr_option);

            // Relations may chain, so "a < b <= c" is accepted as one equation.
            var equation = add_expr_option + (Match("=", "<", "<=", ">", ">=") + add_expr_option).Many(0);
            equation.Name = "equation";

            // Includes "=", so a trailing "=" just before endExpression is accepted.
            var final_punctuation = Match(".", ";", "?", "=");
            final_punctuation.Name = "final_punctuation";
            // Placeholder for separatorMany; used by the start and end wrappers before that rule
            // is registered.
            var separators = new ReferenceParser<string>("separators");
            var beginEquationExpression = "startExpression" + separators.Opt();
            beginEquationExpression.Name = "startExpression";
            var endEquationExpression = separators.Opt() + "endExpression";
            endEquationExpression.Name = "endExpression";

            // Separators may sit just inside the startExpression and endExpression markers, around
            // the equation and its optional punctuation.
            var equation_expression = beginEquationExpression + equation + final_punctuation.Opt() + endEquationExpression;
            equation_expression.Name = "equation_expression";

            // A system requires at least two bracketed equation_expressions inside
            // startSystem/endSystem.
            var system = "startSystem" + equation_expression.Many(2) + "endSystem";
            system.Name = "system";

            var point = "(" + add_expr_option + "," + add_expr_option + ")";
            point.Name = "point";

            // A separator is a comma, a semicolon or the literal token "word".
            var separator = Match(",", ";") | "word";
            separator.Name = "separator";
            var separatorMany = separator.Many(1);
            separatorMany.Name = "separators";
            ReferenceParser<string>.Register(separatorMany);

            // A list is a run of points, an equation followed by a point, two or more equations,
            // or a braced list, which recurses through the "list" reference.
            var list = point + (separatorMany.Opt() + point).Many(0)
                | equation + separatorMany + point
                | equation + (separatorMany + equation).Many(1)
                | "{" + new ReferenceParser<string>("list") + "}";
            list.Name = "list";
            ReferenceParser<string>.Register(list);

            // Either a plain equation_expression, or a list (with optional punctuation) or a
            // system between the start and end markers.
            _expression = equation_expression | beginEquationExpression + (list + final_punctuation.Opt() | system) + endEquationExpression;
            _expression.Name = "expression";
        }

        /// <summary>
        /// Given an input (i.e. " x + 1 + 3 "), return whether or not
        /// it is in the syntax of the above grammar. Note that whitespace
        /// delimits individual "tokens", so "1 2" and "12" will return
        /// different results.
        /// </summary>
        /// <param name="list">The input as a list of strings.</param>
        /// <returns>Whether or not that list of strings is parsable.</returns>
        public static bool IsParsable(IEnumerable<string> list)
        {
            // The tokens are used as given, with no splitting on spaces.
            var input = new ParserInput<string>(list.ToList());

            // Any result that is not a GoodParserResult, such as ErrorParserResult, becomes null
            // here and counts as failure.
            var result = _expression.Parse(input) as GoodParserResult<string>;

            return result != null;
        }


        public static bool IsParsable(string input)
        {
            // Splits on single spaces only, so leading, trailing or repeated spaces produce
            // empty-string tokens.
            var tokens = new ParserInput<string>(input.Split(' ').ToList());

            var result = _expression.Parse(tokens) as GoodParserResult<string>;

            return result != null;
        }

        /// <summary>
        /// Returns null when the input does not parse; otherwise converts the AST with
        /// AstToAsciiMath.
        /// </summary>
        public static string AsciiMath(string input)
        {
            var tokens = new ParserInput<string>(input.Split(' ').ToList());

            var result = _expression.Parse(tokens) as GoodParserResult<string>;

            if (result == null)
            {
                return null;
            }

            return AstToAsciiMath(result.Ast);
        }

        /// <summary>
        /// Same parse as AsciiMath, converted with AstToInputFormat instead; null on failure.
        /// </summary>
        public static string InputFormat(string input)
        {
            var tokens = new ParserInput<string>(input.Split(' ').ToList());

            var result = _expression.Parse(tokens) as GoodParserResult<string>;

            if (result == null)
            {
                return null;
            }

            return AstToInputFormat(result.Ast);
        }


        /// <summary>
        /// Named grammar nodes get special output, marker tokens vanish, leaves emit their own
        /// value and all other nodes concatenate their converted children.
        /// </summary>
        private static string AstToInputFormat(AstNode ast)
        {
            // Checked before the marker test, so these two always produce separators whatever
            // MarkerStrings contains.
            if (ast.Value == "delimElement")
            {
                return ",";
            }
            if (ast.Value == "delimRow")
            {
                return "_";
            }
            if (Marker.MarkerStrings.Contains(ast.Value))
            {
                return "";
            }

            switch (ast.Value)
            {
                case "centerDot":
                case "times":
                    return "*";
                case "final_punctuation":
                    return "";
                case "<=":
                    return "≤";
                case ">=":
                    return "≥";
                case "mult_expr":
                    {
                        // Division binds to the run accumulated so far. For "a / b * c": str is
                        // "a", "/" makes str "{a}/{b}", "*" flushes "{a}/{b}*" and sets str to
                        // "c", giving "{a}/{b}*c". For "a * b / c" the result is "a*{b}/{c}".
                        if (ast.Children.Count == 2)
                        {
                            var stringToReturn = "";
                            var str = AstToInputFormat(ast.Children[0]);

                            foreach (var child in ast.Children[1].Children)
                            {
                                if (child.Children[0].Value.Equals("/"))
                                {
                                    str = "{" + str + "}/{" + AstToInputFormat(child.Children[1]) + "}";
                                }
                                else
                                {
                                    stringToReturn = stringToReturn + str + AstToInputFormat(child.Children[0]);
                                    str = AstToInputFormat(child.Children[1]);
                                }
                            }

                            stringToReturn += str;
                            return stringToReturn;
                        }
                    }
                    // A mult_expr with no operators falls through to the generic concatenation
                    // below.
                    break;
                case "exponentiation":
                    {
                        if (ast.Children.Count == 2)
                        {
                            // The exponent o becomes a degree sign, e.g. "90 startExp o endExp"
                            // gives "90°"; other exponents give forms like "x^{2}".
                            var str = AstToInputFormat(ast.Children[0]);
                            var superscript = AstToInputFormat(ast.Children[1].Children[1]);
                            superscript = "{" + superscript + "}";

                            if (superscript == "o" || superscript == "{o}")
                            {
                                return str + "°";
                            }

                            return str + "^" + superscript;
                        }
                    }
                    break;
                case "abs":
                    return "{|" + AstToInputFormat(ast.Children[1]) + "|}";
                case "fraction":
                    return "{" + AstToInputFormat(ast.Children[1]) + "}/{" + AstToInputFormat(ast.Children[3]) + "}";
                case "radical":
                    {
                        // Four children means no index: "√{x}"; with an index the output is
                        // "√3:{x}".
                        if (ast.Children.Count == 4)
                        {
                            return "√{" + AstToInputFormat(ast.Children[2]) + "}";
                        }
                        return "√" + AstToInputFormat(ast.Children[1]) + ":{" + AstToInputFormat(ast.Children[3]) + "}";
                    }
                case "variable":
                    {
                        // A subscripted variable becomes "x[1]"; without a subscript it falls
                        // through to plain concatenation.
                        if (ast.Children.Count == 2)
                        {
                            return ast.Children[0].Value + "[" + AstToInputFormat(ast.Children[1].Children[1]) + "]";
                        }
                    }
                    break;
                case "integral":
                    {
                        // The child count of the first child decides whether two or three
                        // comma-separated parts are written inside "∫[ ]".
                        if (ast.Children[0].Children.Count == 3)
                        {
                            return "∫[" + AstToInputFormat(ast.Children[0].Children[1]) + "," + AstToInputFormat(ast.Children[1]) + "]";
                        }
                        return "∫[" + AstToInputFormat(ast.Children[0].Children[1]) + "," + AstToInputFormat(ast.Children[0].Children[2]) + "," + AstToInputFormat(ast.Children[1]) + "]";
                    }
                case "integralLimits":
                    return AstToInputFormat(ast.Children[1]) + "," + AstToInputFormat(ast.Children[3]);
                case "separators":
                case "separator":
                    return ",";
                case "function":
                    return AstToInputFormat(ast.Children[0]) + AstToInputFormat(ast.Children[1]);
                case "functionStart":
                    // For log and trig forms the name and its optional modifier sit inside a
                    // "Sequence" child, while for ln the node itself is used. For example, "log
                    // startSubscript 2 endSubscript" gives "log[2]" and "sin startExp 2 endExp"
                    // gives "sin^{2}".
                    var f = ast.Children[0].Value == "Sequence" ? ast.Children[0] : ast;
                    var str2 = AstToInputFormat(f.Children[0]);
                    var exp = "";
                    if (f.Children.Count > 1)
                    {
                        switch (f.Children[1].Children[0].Value)
                        {
                            case "startExp":
                                exp = "^{" + AstToInputFormat(f.Children[1].Children[1]) + "}";
                                break;
                            case "startSubscript":
                                exp = "[" + AstToInputFormat(f.Children[1].Children[1]) + "]";
                                break;
                        }
                    }
                    return str2 + exp;
                case "lnFunctionName":
                    return "ln";
                case "logFunctionName":
                    return "log";
                case "trigFunctionName":
                    return ast.Children[0].Value;
                case "functionArg":
                    var arg = AstToInputFormat(ast.Children[0]);
                    // The argument is parenthesized unless it is already a single group opened by
                    // "(" and closed by the matching ")". For example, "(x)(y)" is wrapped.
                    if (!IsSingleParenGroup(arg))
                    {
                        arg = "(" + arg + ")";
                    }
                    return arg;
                case "matrix":
                    // Children are appended in order; delimiters turn into "," and "_" and markers
                    // vanish, so a 2×2 matrix becomes "matrix[1,2_3,4]".
                    var resultMatrix = new System.Text.StringBuilder("matrix[");
                    foreach (var child in ast.Children)
                    {
                        resultMatrix.Append(AstToInputFormat(child));
                    }

                    resultMatrix.Append("]");
                    return resultMatrix.ToString();
                case "system":
                    // Children[1] holds the repeated equation_expressions, which are joined with
                    // "_".
                    var resultSys = string.Join("_", ast.Children[1].Children.Select(AstToInputFormat));
                    
                    return resultSys;
            }
            // Leaf tokens such as digits, letters and operators are emitted unchanged.
            if (ast.Children == null || ast.Children.Count == 0)
            {
                return ast.Value;
            }
            return string.Join("", ast.Children.Select(AstToInputFormat));
        }

        /// <summary>
        /// The inMatrix flag is passed down every recursive call so that row delimiters know
        /// whether they are inside a matrix.
        /// </summary>
        private static string AstToAsciiMath(AstNode ast, bool inMatrix = false)
        {
            switch (ast.Value)
            {
                case "delimElement":
                    return ",";
                case "delimRow":
                    // Inside a matrix, rows become "],[", giving "[[1,2],[3,4]]"; elsewhere a row
                    // delimiter becomes "↵".
                    return inMatrix ? "],[" : "↵";
                case "centerDot":
                case "times":
                    return "*";
                case "final_punctuation":
                    return "";
                case "exponentiation":
                    {
                        if (ast.Children.Count == 2)
                        {
                            var str = AstToAsciiMath(ast.Children[0], inMatrix);
                            var superscript = AstToAsciiMath(ast.Children[1].Children[1], inMatrix);
                            superscript = "{" + superscript + "}";

                            // Degree exponents become "\deg"; others become "^{...}".
                            if (superscript == "o" || superscript == "{o}")
                            {
                                return str + "\\deg";
                            }
                            else
                            {
                                return str + "^" + superscript;
                            }
                        }
                    }
                    break;

                case "abs":
                    return "|" + AstToAsciiMath(ast.Children[1], inMatrix) + "|";

                case "fraction":
                    return "{" + AstToAsciiMath(ast.Children[1], inMatrix) + "}/{" + AstToAsciiMath(ast.Children[3], inMatrix) + "}";
                case "radical":
                    var result = "";
                    // Four children means a square root, "\sqrt{x}"; otherwise the index comes
                    // first, as in "\root{3}{x}".
                    if (ast.Children.Count == 4) result = "\\sqrt{" + AstToAsciiMath(ast.Children[2], inMatrix) + "}"; else result = "\\root{" + AstToAsciiMath(ast.Children[1], inMatrix) + "}{" + AstToAsciiMath(ast.Children[3], inMatrix) + "}";
                    return result;

                case "variable":
                    {
                        if (ast.Children.Count == 2)
                        {
                            return ast.Children[0].Value + "_{" + AstToAsciiMath(ast.Children[1].Children[1], inMatrix) + "}";
                        }
                    }
                    break;
                case "integral":
                    {
                        // The integrand and variable are joined by "d", with a space before the
                        // second part when three parts are present.
                        if (ast.Children[0].Children.Count == 3)
                            return "\\int" + AstToAsciiMath(ast.Children[0].Children[1], inMatrix) + "d" + AstToAsciiMath(ast.Children[1], inMatrix);
                        else
                            return "\\int" + AstToAsciiMath(ast.Children[0].Children[1], inMatrix) + " " + AstToAsciiMath(ast.Children[0].Children[2], inMatrix) + "d" + AstToAsciiMath(ast.Children[1], inMatrix);
                    }
                case "integralLimits":
                    // Limits become "_(a)^(b)", appended directly after "\int".
                    return "_(" + AstToAsciiMath(ast.Children[1], inMatrix) + ")^(" + AstToAsciiMath(ast.Children[3], inMatrix) + ")";
                case "separators":
                case "separator":
                    return ",";
                case "function":
                    return AstToAsciiMath(ast.Children[0], inMatrix) + AstToAsciiMath(ast.Children[1], inMatrix);

                case "functionStart":
                    var f = ast.Children[0].Value == "Sequence" ? ast.Children[0] : ast;
                    var start = AstToAsciiMath(f.Children[0], inMatrix);
                    var exp = "";
                    if (f.Children.Count > 1)
                    {
                        switch (f.Children[1].Children[0].Value)
                        {
                            case "startExp":
                                exp = "^{" + AstToAsciiMath(f.Children[1].Children[1], inMatrix) + "}";
                                break;
                            case "startSubscript":
                                exp = "_{" + AstToAsciiMath(f.Children[1].Children[1], inMatrix) + "}";
                                break;
                        }
                    }

                    return start + exp;
                case "lnFunctionName":
                    return "ln";
                case "logFunctionName":
                    return "log";
                case "trigFunctionName":
                    return ast.Children[0].Value;
                case "functionArg":
                    var arg = AstToAsciiMath(ast.Children[0], inMatrix);
                    if (!IsSingleParenGroup(arg))
                    {
                        arg = "(" + arg + ")";
                    }
                    return arg;
                case "matrix":
                    // Every child is converted with inMatrix set to true, so nested delimRow nodes
                    // produce row breaks.
                    var resultMatrix = new System.Text.StringBuilder("[[");
                    foreach (var child in ast.Children)
                    {
                        resultMatrix.Append(AstToAsciiMath(child, true));
                    }

                    resultMatrix.Append("]]");
                    return resultMatrix.ToString();
                case "system":
                    // Each equation of a system goes on its own line.
                    var resultSystem = string.Join("\n", ast.Children[1].Children.Select(x => AstToAsciiMath(x, inMatrix)));
                    return resultSystem;
            }
            // Unlike AstToInputFormat, markers are dropped only after the named cases, so named
            // nodes are always handled first.
            if (Marker.MarkerStrings.Contains(ast.Value))
            {
                return "";
            }
            if (ast.Children == null || ast.Children.Count == 0)
            {
                return ast.Value;
            }
            return string.Join("", ast.Children.Select(x => AstToAsciiMath(x, inMatrix)));
        }

        /// <summary>
        /// True when the whole string is one balanced group opened by "(" and closed by its
        /// matching ")". For "(x)(y)" the depth reaches 0 at index 2 before the end, so the result
        /// is false; "((x))" first reaches 0 at the last character, so it is true. Other characters
        /// do not affect the depth.
        /// </summary>
        private static bool IsSingleParenGroup(string s)
        {
            if (!s.StartsWith("(") || !s.EndsWith(")")) return false;
            var depth = 0;
            for (var i = 0; i < s.Length; i++)
            {
                if (s[i] == '(') depth++;
                else if (s[i] == ')') depth--;
                if (depth == 0 && i < s.Length - 1) return false;
            }
            return true;
        }

        /// <summary>
        /// Parses as many words as possible based on keywords
        /// </summary>
        private class WordParser : Parser<string>
        {
            /// <summary>
            /// Keyword parsers, tried in order; the first good result is returned. The only entry
            /// is the literal token "word".
            /// </summary>
            private static readonly List<Parser<string>> Dictionary = new List<Parser<string>>
            {
                Match("word")
            };

            public override ParserResult<string> Parse(ParserInput<string> input)
            {
                foreach (var dictionaryParser in Dictionary)
                {
                    var pr = dictionaryParser.Parse(input);

                    if (pr is GoodParserResult<string>) return pr;
                }

                // So it would parse differential x as the parser seemed to ignore a string of the format d + variable at the end of an integral but if we hit ∫
                // we should expect to deal with what comes next
                if (input.HistoryHas("∫"))
                {
                    // When "∫" appears earlier in the input, the outcome depends on the next token
                    // being "d". The match result, good or error, is returned as is.
                    return Match("d").Parse(input);
                }

                return new ErrorParserResult<string>();
            }

            public override string ToString()
            {
                return "word";
            }
        }

        // Parsers operators that appear only in math words
        private class MathWordParser : Parser<string>
        {
            private static List<Parser<string>> _dictionary = new List<Parser<string>>();

            public override ParserResult<string> Parse(ParserInput<string> input)
            {
                return new ErrorParserResult<string>();
            }

            public override string ToString()
            {
                return "Math Word";
            }
        }
    }
}
