/*
 * A pattern leaf that matches exactly one whole token, added as a single NFA edge from the start
 * state to the final state.
 */
using System;

namespace Ocr.RegEx
{
    class ConstantRegularExpression : RegularExpressionNode
    {
        private readonly string _constStr;
        internal ConstantRegularExpression(string constStr)
        {
            _constStr = constStr;
        }
        public override void MakeTable(int startState, int finalState, NfaMachine nfa)
        {
            nfa.Add(startState, _constStr, finalState);
        }

        public override string ToString()
        {
            // A multi-character token that is not a reserved word prints quoted, so startFrac
            // becomes "startFrac". A token whose first character is reserved, such as *, prints
            // escaped as \*.
            if (_constStr.Length > 1 && !RegularExpression.ReservedWords.ContainsKey(_constStr))
            {
                return "\"" + _constStr + "\"";
            }
            else if (RegularExpression.ReservedChars.Contains(_constStr[0]))
            {
                return "\\" + _constStr;
            }
            return _constStr;
        }

       
    }
}
