/*
 * Parses a list of tokens with combinators. Each parser takes an immutable ParserInput position
 * and returns either a GoodParserResult holding the advanced position and an AstNode, or an
 * ErrorParserResult (whose subtype marks end of stream). Grammars are built with + for sequences,
 * | for ordered choice, and Many, Until and Opt for repeated and optional parts, and bare tokens
 * are wrapped in MatchParser automatically. Composite parsers pass the input returned by each
 * child on to the next child and collect the child ASTs under a node named after the rule.
 * ReferenceParser resolves names through one static table per token type, so referenced rules must
 * be registered before parsing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ocr.Parser
{
    #region Base Classes
    /// <summary>
    /// Name, when set, labels the AST node built by the Match, Sequence, Choice, Repetition and
    /// RepeatUntil parsers, and it replaces the generated description in NameOrToString.
    /// </summary>
    public abstract class Parser<T>
    {
        public string Name;
        abstract public ParserResult<T> Parse(ParserInput<T> input);

        public virtual string NameOrToString()
        {
            return Name ?? ToString();
        }

        #region Or Sequency Repetition, Others
        /// <summary>
        /// Extends an existing unnamed sequence instead of nesting one: (a + b) + c appends c to
        /// the left SequenceParser in place and returns that same object, which then has three
        /// children. If either side is named, a new two-element sequence is built instead, so the
        /// named rule keeps its own AST node. Because the left object is changed in place, any
        /// other holder of that sequence also sees the added parser.
        /// </summary>
        public static SequenceParser<T> operator +(Parser<T> a, Parser<T> b)
        {
            var asp = a as SequenceParser<T>;
            if (asp != null && a.Name == null && b.Name == null)
            {
                asp.Add(b);
                return asp;
            }
            return new SequenceParser<T>(a, b);
        }
        /// <summary>
        /// Wraps a bare token in a MatchParser, so a grammar can write "(" + expr.
        /// </summary>
        public static SequenceParser<T> operator +(T a, Parser<T> b)
        {
            return new MatchParser<T>(a) + b;
        }
        public static SequenceParser<T> operator +(Parser<T> a, T b)
        {
            return a + new MatchParser<T>(b);
        }

        /// <summary>
        /// Zero or more repetitions by default; min raises the required count, so Many(1) means one
        /// or more.
        /// </summary>
        public Parser<T> Many(int min = 0)
        {
            return new RepetitionParser<T>(this, min);
        }


        public Parser<T> Until(Parser<T> until, int min = 0)
        {
            return new RepeatUntilParser<T>(this, until, min);
        }

        public Parser<T> Opt()
        {
            return new OptionParser<T>(this);
        }


        /// <summary>
        /// Any ChoiceParser on the left, named or not, gets b appended in place and is returned.
        /// This keeps a | b | c as one three-way choice with flat alternative indexes.
        /// </summary>
        public static ChoiceParser<T> operator |(Parser<T> a, Parser<T> b)
        {
            var cpa = a as ChoiceParser<T>;
            if (cpa != null)
            {
                cpa.Add(b);
                return cpa;
            }
            return new ChoiceParser<T>(a, b);
        }
        public static ChoiceParser<T> operator |(T a, Parser<T> b) { return new MatchParser<T>(a) | b; }
        public static ChoiceParser<T> operator |(Parser<T> a, T b) { return a | new MatchParser<T>(b); }
        #endregion
    }
    public class MatchParser<T> : Parser<T>
    {
        public MatchParser(params T[] matches) { _matches = matches; }
        /// <summary>
        /// Accepts the current token when it equals any listed match, using default equality
        /// through Contains.
        /// </summary>
        public override ParserResult<T> Parse(ParserInput<T> input)
        {
            if (!input.HasNext()) return new ErrorEndOfStreamParserResult<T>();
            if (_matches.Contains(input.Peek()))
            {
                var toNext = input.Increment();
                // Peek still reads the matched token because Increment returns a new input and
                // leaves this one at the old position. A named MatchParser labels its node with
                // Name instead of the token.
                return new GoodParserResult<T>(toNext, new AstNode(Name ?? input.Peek().ToString()));
            }
            return new ErrorParserResult<T>();
        }

        public override string ToString()
        {
            if (Name != null) return Name;
            if (_matches.Length == 1) return "'" + _matches[0] + "'";
            return "[" + string.Join(" ", _matches) + "]";
        }
        private T[] _matches;
    }
    #endregion

    #region lexical elements
    public class DigitParser : Parser<string>
    {
        public override ParserResult<string> Parse(ParserInput<string> input)
        {
            if (!input.HasNext()) return new ErrorEndOfStreamParserResult<string>();
            var str = input.Peek();
            // Only single-character tokens qualify, so "1" succeeds and a token "12" fails. The
            // token text becomes the AST value and Name is ignored; LetterParser below follows the
            // same rule using Char.IsLetter.
            if (str.Count() == 1 && Char.IsDigit(str.First()))
            {
                return new GoodParserResult<string>(input.Increment(), new AstNode(str));
            }
            return new ErrorParserResult<string>();
        }
        public override string ToString()
        {
            return Name ?? "{Digit}";
        }
    }
    public class LetterParser : Parser<string>
    {
        public override ParserResult<string> Parse(ParserInput<string> input)
        {
            if (!input.HasNext()) return new ErrorEndOfStreamParserResult<string>();
            var str = input.Peek();
            if (str.Count() == 1 && Char.IsLetter(str.First()))
            {
                return new GoodParserResult<string>(input.Increment(), new AstNode(str));
            }
            return new ErrorParserResult<string>();
        }
        public override string ToString()
        {
            return Name ?? "{Letter}";
        }

    }
    #endregion

    #region Sequence, Choice, Repetition Parsers
    public class SequenceParser<T> : Parser<T>
    {
        public SequenceParser(Parser<T> a, Parser<T> b) { Sequence = new List<Parser<T>> { a, b }; }
        public void Add(Parser<T> p)
        {
            Sequence.Add(p);
        }
        /// <summary>
        /// Runs the children left to right, each on the input the previous child returned. The
        /// first failure is returned unchanged, so an end-of-stream error stays distinguishable
        /// from a plain one and no partial AST is returned. A child that returns a null AST, such
        /// as an empty Opt or a zero-count Many, adds nothing to the node.
        /// </summary>
        public override ParserResult<T> Parse(ParserInput<T> input)
        {
            var ast = new AstNode(Name ?? "Sequence");
            foreach (var p in Sequence)
            {
                var parseResult = p.Parse(input);
                var good = parseResult as GoodParserResult<T>;
                if (good != null)
                {
                    input = good.Input;
                    ast.Add(good.Ast);
                }
                else
                {
                    return parseResult;
                }
            }
            return new GoodParserResult<T>(input, ast);
        }
        public override string ToString()
        {
            return string.Join(" + ", Sequence.Select(x => x.NameOrToString()));
        }
        private List<Parser<T>> Sequence;
    }
    public class ChoiceParser<T> : Parser<T>
    {
        public ChoiceParser(Parser<T> a, Parser<T> b)
        {
            _choices = new List<Parser<T>> { a, b };
        }
        public void Add(Parser<T> p)
        {
            _choices.Add(p);
        }
        /// <summary>
        /// Ordered choice: alternatives are tried in order from the same input and the first
        /// success wins, even if a later alternative could consume more tokens.
        /// </summary>
        public override ParserResult<T> Parse(ParserInput<T> input)
        {
            int i = 0;
            foreach (var p in _choices)
            {
                var parseResult = p.Parse(input);
                var good = parseResult as GoodParserResult<T>;
                if (good != null)
                {
                    // return an ast that preservers the name of this rule but gives us
                    // the parse of the unfolding rule.
                    var newast = new AstNode(Name ?? "Choice", new List<AstNode> { good.Ast }, i);

                    // The child's result object is reused with its AST wrapped in a node that
                    // records which alternative matched; a match by the third alternative gives
                    // Choice = 2.
                    good.Ast = newast;
                    return good;
                }

                i++;
            }
            // A plain error is returned here even when every alternative stopped at end of stream.
            return new ErrorParserResult<T>();
        }
        public override string ToString()
        {
            return string.Join(" | ", _choices.Select(x => x.NameOrToString()));
        }
        private List<Parser<T>> _choices;
    }
    public class RepetitionParser<T> : Parser<T>
    {
        public RepetitionParser(Parser<T> parserToRepeat, int min = 0)
        {
            _parserToRepeat = parserToRepeat;
            _min = min;
        }
        /// <summary>
        /// Applies the child greedily until it fails, the input runs out, or a success consumes
        /// nothing. The last check stops a child that succeeds without advancing, such as Opt(),
        /// from looping forever.
        /// </summary>
        public override ParserResult<T> Parse(ParserInput<T> input)
        {
            var ast = new AstNode(this.Name ?? "Repetition");
            int n = 0;
            ParserResult<T> parseResult;
            bool moved = true;
            do
            {
                parseResult = _parserToRepeat.Parse(input);
                var good = parseResult as GoodParserResult<T>;
                if (good != null)
                {
                    ++n;
                    // Progress is detected by object identity, because a child that consumes
                    // nothing returns the same input object it received.
                    moved = !ReferenceEquals(good.Input, input);
                    input = good.Input;
                    ast.Add(good.Ast);
                }
            } while (input.HasNext() && parseResult is GoodParserResult<T> && moved);
            // Example: Digit.Many(2) on the tokens "1 x" parses one digit and stops at "x". Since
            // n = 1 is less than 2, the child's last result is returned, or an end-of-stream error
            // if the tokens ran out.
            if (n < _min)
            {
                if (!input.HasNext()) return new ErrorEndOfStreamParserResult<T>();
                return parseResult;
            }
            // Zero matches succeed with the untouched input and a null AST, so a parent Sequence
            // adds no child for them.
            if (n == 0) return new GoodParserResult<T>(input, null);
            return new GoodParserResult<T>(input, ast);
        }
        public override string ToString()
        {
            if (_min == 0) return "(" + _parserToRepeat.NameOrToString() + ")*";
            if (_min == 1) return "(" + _parserToRepeat.NameOrToString() + ")+";
            return "(" + _parserToRepeat.NameOrToString() + ").Many(" + _min + ")";
        }

        protected Parser<T> _parserToRepeat;
        private int _min;
    }
    public class RepeatUntilParser<T> : Parser<T>
    {
        public RepeatUntilParser(Parser<T> parserToRepeat, Parser<T> untilParser, int min = 0)
        {
            _parserToRepeat = parserToRepeat;
            _untilParser = untilParser;
            _min = min;
        }
        /// <summary>
        /// Before each repetition the until parser is tried at the current position. Once it
        /// succeeds the loop stops without consuming what it matched. For example, Letter until ';'
        /// on the tokens "a b ;" collects a and b and leaves the input at ";".
        /// </summary>
        public override ParserResult<T> Parse(ParserInput<T> input)
        {
            var ast = new AstNode(Name ?? "RepeatUntil");
            int n = 0;
            ParserResult<T> parseResult = null;
            ParserResult<T> b_result;
            bool moved = true;
            do
            {
                b_result = _untilParser.Parse(input);
                // if until is true, don't parse the thing being repeated until
                if (!(b_result is GoodParserResult<T>))
                {
                    parseResult = _parserToRepeat.Parse(input);
                    var good = parseResult as GoodParserResult<T>;
                    if (good != null)
                    {
                        ++n;
                        moved = !ReferenceEquals(good.Input, input);
                        input = good.Input;
                        ast.Add(good.Ast);
                    }
                }

                // a condition: we want to keep going if the condition is false and we're not at the end
            } while (input.HasNext() && !(b_result is GoodParserResult<T>) && parseResult is GoodParserResult<T> && moved);
            // With too few repetitions, the child's error is passed on if the child failed. If
            // until matched too early, a new plain error is returned instead.
            if (n < _min)
            {
                if (!input.HasNext()) return new ErrorEndOfStreamParserResult<T>();
                if (parseResult is ErrorParserResult<T>) return parseResult;

                return new ErrorParserResult<T>();
            }
            if (n == 0) return new GoodParserResult<T>(input, null);
            return new GoodParserResult<T>(input, ast);
        }
        public override string ToString()
        {
            return "(" + _parserToRepeat.NameOrToString() + ").Until(" + _untilParser.NameOrToString() + "," + _min + ")";
        }

        private Parser<T> _parserToRepeat;
        private Parser<T> _untilParser;
        private int _min;
    }
    public class OptionParser<T> : Parser<T>
    {
        public OptionParser(Parser<T> optionalParser)
        {
            _optionalParser = optionalParser;
        }
        /// <summary>
        /// At end of input the wrapped parser is not tried. Both that case and a failed attempt
        /// succeed with the same input object and a null AST, which the repetition parsers treat as
        /// no progress.
        /// </summary>
        public override ParserResult<T> Parse(ParserInput<T> input)
        {
            if (input.HasNext())
            {
                var parseResult = _optionalParser.Parse(input);
                var good = parseResult as GoodParserResult<T>;
                if (good != null)
                {
                    return good;
                }
            }
            return new GoodParserResult<T>(input, null);
        }
        public override string ToString()
        {
            return "(" + _optionalParser + ")?";
        }

        private Parser<T> _optionalParser;
    }
    public class ReferenceParser<T> : Parser<T>
    {
        /// <summary>
        /// One table per token type T, shared by every ReferenceParser&lt;T&gt;. It lets a rule
        /// refer to a parser defined later, or to itself.
        /// </summary>
        private static Dictionary<string, Parser<T>> _referenceDictionary = new Dictionary<string, Parser<T>>();

        public ReferenceParser(string reference)
        {
            _reference = reference;
        }

        /// <summary>
        /// Registers the parser under r, or under its Name when r is null. Dictionary.Add throws on
        /// a duplicate or null key, so each name can be registered only once and an unnamed parser
        /// needs an explicit r.
        /// </summary>
        public static void Register(Parser<T> p, string r = null)
        {
            if (r == null) r = p.Name;
            _referenceDictionary.Add(r, p);
        }
        public override ParserResult<T> Parse(ParserInput<T> input)
        {
            // Lookup happens at parse time, so registration may come after construction but must
            // come before parsing. An unregistered name throws KeyNotFoundException.
            return _referenceDictionary[_reference].Parse(input);
        }
        public override string ToString()
        {
            Parser<T> p;
            if (_referenceDictionary.TryGetValue(_reference, out p)) return p.ToString();
            return "ref:" + _reference;
        }
        public override string NameOrToString()
        {
            Parser<T> p;
            if (_referenceDictionary.TryGetValue(_reference, out p)) return p.NameOrToString();
            return "ref:" + _reference;
        }
        string _reference;
    }
    #endregion

    #region Parser Results
    public abstract class ParserResult<T> { }
    public class GoodParserResult<T> : ParserResult<T>
    {
        public ParserInput<T> Input;
        public AstNode Ast;
        public GoodParserResult(ParserInput<T> input, AstNode ast) { Input = input; Ast = ast; }
    }
    /// <summary>
    /// Value is the rule name or the token text. Choice is the alternative index set by
    /// ChoiceParser and stays 0 elsewhere.
    /// </summary>
    public class AstNode
    {
        public string Value;
        public List<AstNode> Children;
        public int Choice;

        public AstNode(string value, List<AstNode> children = null, int choice = 0)
        {
            Value = value;
            Children = children;
            Choice = choice;
        }
        /// <summary>
        /// Null nodes are skipped and Children is created on first use, so a leaf keeps Children
        /// null.
        /// </summary>
        public void Add(AstNode n)
        {
            if (n == null) return;
            if (Children == null) { Children = new List<AstNode>(); }
            Children.Add(n);
        }
        public override string ToString()
        {
            return Value;
        }
    }
    public class ErrorParserResult<T> : ParserResult<T> { }
    /// <summary>
    /// Because it derives from ErrorParserResult, every ErrorParserResult type test also matches
    /// end-of-stream failures.
    /// </summary>
    public class ErrorEndOfStreamParserResult<T> : ErrorParserResult<T> { }
    #endregion

    #region Parser Input, Parser Infrastructure for tracing and storing input
    /// <summary>
    /// Immutable cursor over a shared token list. Increment returns a new instance one position
    /// further on, so a parser backtracks simply by reusing an earlier input, and repetition
    /// parsers can compare positions by reference.
    /// </summary>
    public class ParserInput<T>
    {
        private List<T> _TokenList;
        private int _pos;

        public ParserInput(List<T> tokenList, int pos = 0)
        {
            _TokenList = tokenList;
            _pos = pos;
        }
        public ParserInput<T> Increment()
        {
            return new ParserInput<T>(_TokenList, _pos + 1);
        }
        public bool HasNext()
        {
            return _pos < _TokenList.Count();
        }
        /// <summary>
        /// Call only while HasNext is true; the List indexer throws past the end.
        /// </summary>
        public T Peek()
        {
            return _TokenList[_pos];
        }
        public override string ToString()
        {
            if (HasNext())
                return string.Join(" ", _TokenList.Skip(_pos));
            return "<empty>";
        }
        #region debug
        /// <summary>
        /// Checks the tokens from the start through the current one, inclusive. GetRange needs _pos
        /// + 1 to lie within the list, so call this only while HasNext is true.
        /// </summary>
        public bool HistoryHas(T s)
        {
            return _TokenList.GetRange(0, _pos + 1).Contains(s);
        }
        #endregion

    }
    #endregion
}
