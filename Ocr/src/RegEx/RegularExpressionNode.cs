/*
 * Base for pattern tree nodes: each one writes its NFA fragment between given start and final
 * states. GroupString wraps the printed form in braces unless it is a single character, a reserved
 * word, an escape or a bracket set.
 */
using System;
namespace Ocr.RegEx
{
    public abstract class RegularExpressionNode
    {
        public abstract void MakeTable(int startState, int finalState, NfaMachine nfa);

        protected internal string GroupString()
        {
            var str = ToString();
            if (str.Length > 1 && !RegularExpression.ReservedWords.ContainsKey(str) &&
                !(str.Length == 2 && str[0] == '\\') &&
                !(str.StartsWith("[") && str.EndsWith("]")))
            {
                return "{" + str + "}";
            }

            return str;
        }
    }
}
