/*
 * Builds the NFA fragment for a sequence of regular expressions by chaining each part's fragment
 * through freshly claimed intermediate states. Nested concatenations are flattened, so the parts
 * form one list.
 */
using System.Collections.Generic;
using System.Linq;
using Ocr.Parser;

namespace Ocr.RegEx
{
    public class ConcatenationRegularExpression : RegularExpressionNode
    {
        private readonly List<RegularExpressionNode> _regs = new List<RegularExpressionNode>();
        private readonly string _displayName;

        public ConcatenationRegularExpression(string[] strings, string displayName = null)
            : this(strings.Select(x => new ConstantRegularExpression(x)), displayName)
        {
        }
        /// <summary>
        /// A nested concatenation contributes its parts directly: concatenating (ab) with c stores
        /// a, b and c.
        /// </summary>
        public ConcatenationRegularExpression(IEnumerable<RegularExpressionNode> regs, string displayName = null)
        {
            _displayName = displayName;
            foreach (var r in regs)
            {
                if (r is ConcatenationRegularExpression)
                {
                    _regs.AddRange(((ConcatenationRegularExpression)r)._regs);
                }
                else
                {
                    _regs.Add(r);
                }
            }
        }
        #region Implementation of RegularExpression

        /// <summary>
        /// With k parts, k - 1 states are claimed; three parts give start -&gt; s1 -&gt; s2 -&gt;
        /// final. At least one part is required, because Last() throws on an empty list.
        /// </summary>
        public override void MakeTable(int startState, int finalState, NfaMachine nfa)
        {
            int currentState = startState;
            for (int i = 0; i < _regs.Count - 1; i++)
            {
                int nextState = nfa.ClaimState();
                _regs[i].MakeTable(currentState, nextState, nfa);
                currentState = nextState;
            }
            _regs.Last().MakeTable(currentState, finalState, nfa);
        }

        #endregion

        public override string ToString()
        {
            return _displayName ?? string.Join("", _regs.Select(r => r.GroupString()));
        }

        /// <summary>
        /// A single string returns the constant itself rather than a one-element concatenation.
        /// </summary>
        public static RegularExpressionNode ConcatenateEnum(IEnumerable<string> strings)
        {
            List<ConstantRegularExpression> cons = strings.Select(x => new ConstantRegularExpression(x)).ToList();
            if (cons.Count == 1) return cons.First();
            return new ConcatenationRegularExpression(cons);
        }
    }
}
