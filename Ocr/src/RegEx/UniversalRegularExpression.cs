/*
 * Adds a single edge labelled "universal" from the start state to the final state; the expression
 * prints as ".".
 */
namespace Ocr.RegEx
{
    public class UniversalRegularExpression : RegularExpressionNode
    {
        #region Implementation of RegularExpression

        public override void MakeTable(int startState, int finalState, NfaMachine nfa)
        {
            nfa.Add(startState, "universal", finalState);
        }

        #endregion

        public override string ToString()
        {
            return ".";
        }
    }
}
