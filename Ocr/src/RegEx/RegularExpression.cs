/*
 * Compiles a small token-level pattern language into a DFA. The pattern is parsed into a node
 * tree, the tree writes an NFA between that NFA's start and final states, and the NFA is converted
 * into this machine's own table. GetNextReg reads the atoms: escapes, braces for groups, brackets
 * for one-character sets, quotes for multi-character tokens, a dot for any token, reserved words
 * for named token classes, and otherwise a single character. Make combines these atoms with |, ?,
 * * and juxtaposition. Static helpers also build patterns from space-separated token lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ocr.RegEx
{
    public class   RegularExpression : DfaMachine
    {
        private readonly RegularExpressionNode _ast;

        public RegularExpression(string regEx, bool optionalWhitespace = true):this(RegularExpression.Make(regEx),optionalWhitespace)
        { }


        /// <summary>
        /// The base DfaMachine constructor has already run, so this machine's start state exists
        /// before MakeDfaMachine pairs the NFA start set with it.
        /// </summary>
        public RegularExpression(RegularExpressionNode regEx, bool optionalWhitespace = true)
        {
            _ast = regEx;
            NfaMachine nfa = new NfaMachine(optionalWhitespace);
            // A fresh NFA's start set and final set each hold exactly one state.
            int nfaStartState = ((NfaState)nfa.GetStartState()).First();
            int nfaFinalState = nfa.GetFinalState().First();

            regEx.MakeTable(nfaStartState, nfaFinalState, nfa);
            nfa.MakeDfaMachine(this);
        }

        


        static RegularExpressionNode Make(string str)
        {
            // Every space is removed, including those inside quotes, so a space is never matched;
            // "start Frac" reads as the token startFrac.
            str = str.Replace(" ", "");
            int start = 0;
            return Make(str, ref start);
        }

        /// <summary>
        /// Parses a sequence until the input ends or a closing brace, which it consumes so a brace
        /// group resumes after it. Atoms are pushed on a stack; ? and * wrap the top, and | joins
        /// the top with only the next atom. For example, ab|c* gives a followed by (b|c)*.
        /// </summary>
        static RegularExpressionNode Make(string str, ref int pos)
        {
            var stack = new Stack<RegularExpressionNode>();

            var next = GetNextReg(str,  ref pos);


            if (next != null)
            {
                stack.Push(next);
            }
            bool done = next == null || pos >= str.Length;
            while (!done && (pos < str.Length))
            {
                switch (str[pos])
                {
                    case '|':
                        pos++;
                        var rhs = GetNextReg(str, ref pos);
                        if (rhs == null)
                        {
                            // A | with nothing after it is a parse error.
                            throw new Exception("Parse error in " + str + " at " + pos + ".");
                        }
                        var lhs = stack.Pop();
                        stack.Push(new UnionRegularExpression(new[] { lhs, rhs }));
                        break;
                    case '}':
                        pos++;
                        done = true;
                        break;
                    case '?':
                        pos++;
                        lhs = stack.Pop();
                        stack.Push(new OptionalRegularExpression(lhs));
                        break;
                    case '*':
                        pos++;
                        lhs = stack.Pop();
                        stack.Push(new KleenStarRegularExpression(lhs));
                        break;
                    default:
                        var toConcat = GetNextReg(str, ref pos);
                        if (toConcat != null)
                        {
                            stack.Push(toConcat);
                        }
                        else
                        {
                            done = true;
                        }
                        break;
                }
            }

            if (stack.Count == 1)
            {
                return stack.First();
            }
            // A stack enumerates from top to bottom, so Reverse restores left-to-right order.
            return new ConcatenationRegularExpression(stack.Reverse());
        }


        /// <summary>
        /// These are the characters that ToString escapes with a backslash when a token starts with
        /// one.
        /// </summary>
        public static SortedSet<char> ReservedChars = new SortedSet<char>
        {
            '\\','"','{','}','[',']','*','?','.',
        };
        /// <summary>
        /// Named token classes; the reserved-word table below hands these shared instances out.
        /// </summary>
        public static Dictionary<string, RegularExpressionNode> Unions = new Dictionary<string, RegularExpressionNode>
        {
            {
                "eps",
                new ConstantRegularExpression("eps")
            },
            {
                "digit",
                new UnionRegularExpression(new[] {"0", "1", "2", "3", "4", "5", "6", "7", "8", "9"}, "digit")
            },
            {
               "alpha",new UnionRegularExpression(new[]
                {
                    "a", "b", "c", "d", "e", "f", "g", "h", "i", "j", "k", "l", "m", "n", "o", "p", "q", "r", "s", "t", "u",
                    "v",
                    "w", "x", "y", "z",
                    "A", "B", "R" //fro Rational number
                }, "alpha")
            },
            {
                "symbol",
                new UnionRegularExpression(new[] {"π", "∫", "θ"}, "symbol")
            },
            {
                "equality",
                new UnionRegularExpression(new[] {"="}, "equality")

            },
{
                "inequality",
                new UnionRegularExpression(new[] {"=","<",">","<=",">="}, "inequality")

            },
            {
                "operator",
                new UnionRegularExpression(new[] {"+", "-", "times", "/"}, "operator")
            },
            {
                "container", new UnionRegularExpression(new[] {"(", ")", "|","[", "]", "{" , "}"}, "container")
            },
            {
                "punct",
                new UnionRegularExpression(new[] {".", ",", ";",":"}, "punct")
            },
            {
                "startMarker",
                new UnionRegularExpression(new[]
                {
                    "startExp", "startFrac", "startRad", "startLowerLimit", "startSystem", "startMatrix"
                }, "startMarker")
            },
            {
                "delimMarker",
                new UnionRegularExpression(new[] {"delimFrac", "delimRad", "delimLimit", "delimElement", "delimRow"},
                    "delimMarker")
            },
            {
                "endMarker",
                new UnionRegularExpression(new[]
                                           { "endExp","endFrac", "endRad", "endLimit", "endSystem", "endMatrix"}, "endMarker")
            },
        };
        /// <summary>
        /// Structure markers other than the exponent ones, used only by box.
        /// </summary>
        static readonly RegularExpressionNode NotExpMarkers =
            new UnionRegularExpression(new[]
            {
                "startFrac", "startRad", "startLowerLimit", "startSystem", "startMatrix", "startExpression",
                "endFrac", "endRad", "endLimit", "endSystem", "endMatrix"
            }, null);
        /// <summary>
        /// Static fields initialize in textual order, so this list must stay below Unions and
        /// NotExpMarkers, which it reads.
        /// </summary>
        private static readonly RegularExpressionNode[] BoxNodes = new RegularExpressionNode[]
        {
            Unions["digit"],Unions["alpha"],Unions["symbol"],Unions["operator"],
            Unions["equality"], Unions["container"],Unions["punct"],Unions["delimMarker"],
            NotExpMarkers,
        }; 
        /// <summary>
        /// GetNextReg tries these keys in sorted order and takes the first case-insensitive prefix
        /// match, so "digits" reads as digit and then s. box builds a new union on every use.
        /// </summary>
        public static SortedDictionary<string, Func<RegularExpressionNode>> ReservedWords = new SortedDictionary<string, Func<RegularExpressionNode>>
        {
           // empty boxes
           { "eps", () => Unions["eps"]},
            { "digit", () => Unions["digit"]},
            { "alpha", () => Unions["alpha"]},
            { "symbol", () => Unions["symbol"]},
            { "equality", () => Unions["equality"]},
            { "operator", () => Unions["operator"]},
            { "container",() => Unions["container"]},
            { "punct", () => Unions["punct"]},
            { "startMarker", () => Unions["startMarker"]},
            { "delimMarker", () => Unions["delimMarker"]},
            { "endMarker", () => Unions["endMarker"]},
           
            // all-inclusive expression boxes
            { "box", () => new UnionRegularExpression(BoxNodes)},
        };
        /// <summary>
        /// Matches any token sequence, including the empty one.
        /// </summary>
        public static RegularExpression AcceptEverything = new RegularExpression(".*");

        /// <summary>
        /// Reads one atom at pos and moves pos past it. It returns null only when pos is already at
        /// the end.
        /// </summary>
        static RegularExpressionNode GetNextReg(string str, ref int pos)
        {
            
            if (pos >= str.Length)
            {
                return null;
            }

            switch (str[pos])
            {
                case '\\':
                    pos += 2;
                    char c = str[pos-1];
                    // \s and \S stay two-character whitespace tokens; any other escaped character
                    // is taken literally, so \* matches the token *.
                    if (c == 's' || c == 'S')
                    {
                        return new ConstantRegularExpression( "\\" + c);
                    }
                    else
                    {
                        return new ConstantRegularExpression( c.ToString());
                    }
                case '{':
                    pos++;
                    return Make(str, ref pos);


                // Each character up to ] becomes a one-character token, and duplicates collapse,
                // so [aba] gives {a, b}. The bracket text itself is passed along too.
                case '[':
                    var start = pos;
                    pos++;

                    SortedSet<string> set = new SortedSet<string>();
                    while (str[pos] != ']')
                    {
                        set.Add(str[pos].ToString());
                        pos++;
                    }
                    pos++;

                    return new UnionRegularExpression(set.ToArray(), str.Substring(start, pos - start));


                case '"':
                    pos++;
                    // The text between quotes is one token, with no escaping inside.
                    var quoteEnd = str.IndexOf("\"", pos, StringComparison.Ordinal);
                    if (quoteEnd < 0)
                    {
                        throw new Exception("Unmatched \" in " + str + " at " + pos + ".");
                    }
                    var start1 = pos;
                    var length = quoteEnd - pos;
                    pos = quoteEnd + 1;
                    return new ConstantRegularExpression( str.Substring(start1, length));


                case '.':
                    pos++;
                    return new UniversalRegularExpression();
                  
            }


            foreach (var kvp in ReservedWords)
            {

                string str1 = kvp.Key;
                if (pos + str1.Length - 1 < str.Length &&
                    str.Substring(pos, str1.Length).Equals(str1, StringComparison.OrdinalIgnoreCase))
                {
                    pos += str1.Length;
                    return kvp.Value();
                }
            }

            // Anything else is a single-character literal.
            pos++;
            return new ConstantRegularExpression(str[pos - 1].ToString());
        }

        public static RegularExpression RegExFromNf(string nf)
        {
            // Each space-separated word becomes one element of a plain concatenation, with no
            // pattern syntax applied to it.
            return new RegularExpression(ConcatenationRegularExpression.ConcatenateEnum(nf.Split(' ')));
        }

        /// <summary>
        /// Quotes each word as a literal token. Any tokens may follow startExpression and may
        /// precede endExpression, so "startExpression x endExpression" builds "startExpression"
        /// .*"x".* "endExpression".
        /// </summary>
        public static RegularExpression RegExFromNfSubstring(string nf)
        {
            var regEx = "";
            foreach (var val in nf.Split(' '))
            {
                if (val == "startExpression")
                {
                    regEx += "\"startExpression\" .*";
                }
                else if (val == "endExpression")
                {
                    regEx += ".* \"endExpression\"";
                }
                else
                {
                    regEx += "\"" + val + "\"";
                }
            }
            return new RegularExpression(regEx);
        }


        public override string ToString()
        {
            // This prints the parsed tree, or an empty string when there is none.
            return _ast != null ? _ast.ToString() : "";
        }
    }
}
