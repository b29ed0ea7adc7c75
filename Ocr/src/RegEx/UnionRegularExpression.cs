/*
 * Builds an alternation by giving every alternative the same start and final states, so the NFA
 * can follow any of them. Nested unions are flattened into one list.
 */
using System.Collections.Generic;
using System.Linq;

namespace Ocr.RegEx
{
    public class UnionRegularExpression : RegularExpressionNode
    {
        private readonly List<RegularExpressionNode> _regs = new List<RegularExpressionNode>();
        private readonly string _displayName;

        public UnionRegularExpression(string[] strings, string displayName = null)
            : this(strings.Select(x => new ConstantRegularExpression(x)), displayName)
        {
        }

        public UnionRegularExpression(params RegularExpressionNode[] regs)
            : this(regs.ToList())
        {
        }
        public UnionRegularExpression(IEnumerable<RegularExpressionNode> regs, string displayName = null)
        {
            _displayName = displayName;
            foreach (var r in regs)
            {
                // An OptionalRegularExpression is also a union, but it is kept whole so it still
                // prints as x? instead of being spliced into its parts.
                if (r is UnionRegularExpression && !(r is OptionalRegularExpression))
                {
                    _regs.AddRange(((UnionRegularExpression)r)._regs);
                }
                else
                {
                    _regs.Add(r);
                }
            }
        }

        #region Implementation of RegularExpression

        public override void MakeTable(int startState, int finalState, NfaMachine nfa)
        {
            foreach (var reg in _regs)
            {
                reg.MakeTable(startState, finalState, nfa);
            }
        }

        #endregion

        public override string ToString()
        {
            return _displayName ?? string.Join("|", _regs.Select(r => r.GroupString()));
        }
    }
}
