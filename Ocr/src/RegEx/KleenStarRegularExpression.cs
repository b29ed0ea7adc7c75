/*
 * Builds the Kleene-star NFA fragment. The inner expression runs between two fresh states, joined
 * by eps edges that enter it, leave it, skip it and loop back.
 */
namespace Ocr.RegEx
{
    public class KleenStarRegularExpression : RegularExpressionNode
    {
        private readonly RegularExpressionNode _re;
        public KleenStarRegularExpression(RegularExpressionNode re)
        {
            _re = re;
        }
        #region Implementation of RegularExpression

        public override void MakeTable(int startState, int finalState, NfaMachine nfa)
        {
            int s1 = nfa.ClaimState();
            int s2 = nfa.ClaimState();
            nfa.Add(startState, "eps", s1);
            nfa.Add(s2, "eps", finalState);
            _re.MakeTable(s1, s2, nfa);
            // The start -> final edge allows zero repetitions, and the s2 -> s1 edge allows
            // another pass.
            nfa.Add(startState, "eps", finalState);
            nfa.Add(s2, "eps", s1);
        }

        #endregion

        public override string ToString()
        {
            return _re.GroupString() + "*";
        }
    }
}
