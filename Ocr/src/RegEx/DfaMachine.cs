/*
 * A deterministic machine whose states are integer indices into a list of per-token transition
 * maps, with index -1 as the shared fail state. Each state also has a fallback target, used when a
 * token has no explicit entry; that target starts as the fail state. Builders call ClaimState for
 * new indices, Add for token edges, AddUniversal for fallback edges and AddFinal for accepting
 * states. Transition tries the explicit map first and the fallback second, and stays put once the
 * fail state is reached.
 */
using System.Collections.Generic;

namespace Ocr.RegEx
{
    public class DfaMachine : Machine
    {
        private DfaState startState;

        private HashSet<DfaState> finalStates = new HashSet<DfaState>();

        private List<Dictionary<string, DfaState>> table = new List<Dictionary<string, DfaState>>();

        private List<DfaState> universalTable = new List<DfaState>();

        public DfaMachine()
        {
            startState = ClaimStatePrivate();
        }

        public IMachineState ClaimState()
        {
            return ClaimStatePrivate();
        }

        private DfaState ClaimStatePrivate()
        {
            var ret = table.Count;
            table.Add(new Dictionary<string, DfaState>());
            // The fallback list is kept index-aligned with the table, so a new state fails on any
            // unlisted token until AddUniversal is called for it.
            universalTable.Add(_failState);

            return new DfaState(ret);
        }

        public void Add(IMachineState start, string token, IMachineState end)
        {
            var s = (DfaState)start;
            var e = (DfaState)end;

            // Dictionary.Add throws on a second edge with the same token from the same state, so
            // each state has one target per token.
            table[s.State].Add(token, e);
        }

        public void AddUniversal(IMachineState startState, IMachineState endState)
        {
            var start = ((DfaState)startState).State;
            var end = (DfaState)endState;

            universalTable[start] = end;

            // The whitespace tokens \S and \s are pinned to the fail state so the fallback never
            // consumes them. Entries already added for them are left as they are.
            if (!table[start].ContainsKey("\\S"))
            {
                table[start].Add("\\S", _failState);
            }
            if (!table[start].ContainsKey("\\s"))
            {
                table[start].Add("\\s", _failState);
            }
        }

        public override IMachineState GetStartState()
        {
            return startState;
        }

        /// <summary>
        /// -1 is never a table index; Transition checks for it before indexing.
        /// </summary>
        private static DfaState _failState = new DfaState(-1);

        public override IMachineState Transition(IMachineState state, string token)
        {
            if (InFailedState(state))
            {
                return state;
            }

            var s = (DfaState) state;
            int start = s.State;
            DfaState end;
            if (!table[start].TryGetValue(token, out end))
            {
                return universalTable[start];
            }

            return end;
        }

        public bool AddFinal(IMachineState state)
        {
            return finalStates.Add((DfaState)state);
        }

        public override bool InFinal(IMachineState state)
        {
            return finalStates.Contains((DfaState)state);
        }

        public override bool InFailedState(IMachineState state)
        {
            var s = (DfaState)state;
            var st = s.State;
            return _failState.State == st;
        }

        /// <summary>
        /// A value type that compares and hashes by index alone, so copies of it find each other in
        /// finalStates.
        /// </summary>
        private struct DfaState : IMachineState
        {
            public readonly int State;
            public DfaState(int state)
            {
                State = state;
            }

            public override bool Equals(object obj)
            {
                if (obj is DfaState)
                {
                    return State == ((DfaState) obj).State;
                }
                return false;
            }

            public override int GetHashCode()
            {
                return State.GetHashCode();
            }

            public override string ToString()
            {
                return State.ToString();
            }
        }
    }
}
