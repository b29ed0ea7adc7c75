/*
 * A nondeterministic machine over integer states, whose machine state is a set of them (NfaState).
 * Each integer indexes a map from token to target set. The key "eps" marks empty moves, and
 * "universal" marks a wildcard edge taken on any token except the whitespace tokens \s and \S.
 * When whitespace is optional, every state also loops to itself on \s and \S, so whitespace can be
 * skipped. Pattern nodes fill the table through ClaimState, Add and AddFinalState. MakeDfaMachine
 * then removes the empty moves and builds a DfaMachine by subset construction; Transition can also
 * step the NFA directly.
 */
using System.Collections.Generic;
using System.Linq;

namespace Ocr.RegEx
{
    public class NfaMachine : Machine
    {
        protected readonly NfaState StartState;
        protected readonly NfaState FinalState;
        private readonly List<Dictionary<string, NfaState>> _table = new List<Dictionary<string, NfaState>>();
        private readonly bool _optionalWhitespace;

        public NfaMachine(bool optionalWhitespace = true)
        {
            _optionalWhitespace = optionalWhitespace;
            // The constructor claims states 0 and 1 here, and each is held as a one-element set.
            // FinalState can later grow through AddFinalState and epsilon removal.
            StartState = new NfaState { ClaimState() };
            FinalState = new NfaState { ClaimState() };
        }

        
        /// <summary>
        /// Runs a breadth-first subset construction. Each reached set of NFA states gets one DFA
        /// state, recorded in table, so sets with equal contents share it. A set's merged token
        /// edges become DFA edges, and the union of its members' wildcard targets becomes the DFA
        /// fallback edge.
        /// </summary>
        public void MakeDfaMachine(DfaMachine dfa)
        {
            // This must come first: AllTransitions filters only "universal", so without this step
            // "eps" would be copied as an ordinary token edge.
            RemoveEpsilonTransitions();

           
            Queue<NfaState> queue = new Queue<NfaState>();
            queue.Enqueue((NfaState) GetStartState());

            // The DFA creates its own start state, and that state is paired here with the NFA
            // start set.
            var table = new Dictionary<NfaState, IMachineState>
            {
                {(NfaState) GetStartState(), dfa.GetStartState()}
            };

            while (queue.Any())
            {           
                var state = queue.Dequeue();
                var dfaState = table[state];
               
                // A set that holds any final member makes its DFA state accepting.
                if (InFinal(state))
                {
                    dfa.AddFinal(dfaState);
                }

                var transitions = AllTransitions(state);
                foreach (var transition in transitions)
                {
                    IMachineState nextDfaState;
                    if (!table.TryGetValue(transition.Value, out nextDfaState))
                    {
                        queue.Enqueue(transition.Value);
                        nextDfaState = dfa.ClaimState();

                        table.Add(transition.Value, nextDfaState);
                    }

                    dfa.Add(dfaState, transition.Key, nextDfaState);
                }
                // Asking for the "universal" token returns each member's wildcard targets, and
                // these are merged across all members.
                NfaState universalState = state.Aggregate(new NfaState(),
                        (acc, s) => acc.Union(GetOutTransitions(s, "universal")));
                // Only a set with some wildcard edge gets a DFA fallback; without one, unmatched
                // tokens lead to the fail state.
                if (universalState.Any())
                {
                    IMachineState universalDfaState;
                    if (!table.TryGetValue(universalState, out universalDfaState))
                    {
                        queue.Enqueue(universalState);
                        universalDfaState = dfa.ClaimState();
                        table.Add(universalState, universalDfaState);
                    }
                    dfa.AddUniversal(dfaState, universalDfaState);
                }
            }
        }

        public override bool InFinal(IMachineState state)
        {
            var nfaState = (NfaState)state;
            return nfaState.Intersect(FinalState).Any();
        }

        public override bool InFailedState(IMachineState state)
        {
            return !((NfaState)state).Any();
        }

        public override IMachineState GetStartState()
        {
            return StartState;
        }

        public NfaState GetFinalState()
        {
            return FinalState;
        }

        /// <summary>
        /// Merges the explicit token transitions of all member states. Each non-whitespace token's
        /// target also includes the any-token targets of every member, so "a" or "." both lead
        /// onward.
        /// </summary>
        Dictionary<string, NfaState> AllTransitions(NfaState state)
        {
            Dictionary<string, NfaState> ret = new Dictionary<string, NfaState>();
            var tables = state.Select(x => _table[x]);
            var universalAll = new NfaState();
            foreach (var table in tables)
            {

                // TryGetValue leaves universal null when the state has no wildcard edge.
                NfaState universal;
                table.TryGetValue("universal", out universal);
                var newTransitions = table.Where(kvp => !kvp.Key.Equals("universal"));
                foreach (var t in newTransitions)
                {
                    NfaState total;
                    if (!ret.TryGetValue(t.Key, out total))
                    {
                        total = new NfaState();
                        ret.Add(t.Key, total);
                    }
                    total.UnionWith(t.Value);
                }
                if (universal != null)
                {
                    universalAll.UnionWith(universal);
                }
            }
            // The whitespace tokens are excluded here, as in GetOutTransitions, because wildcard
            // edges never fire on whitespace.
            foreach (var kvp in ret)
            {
                if (!kvp.Key.Equals("\\s") && !kvp.Key.Equals("\\S"))
                {
                    kvp.Value.UnionWith(universalAll);
                }
            }

            // Each whitespace token also keeps every current member, so the set {2, 5} on \s
            // reaches {2, 5} plus any explicit \s targets.
            if (_optionalWhitespace)
            {
                NfaState total;
                if (!ret.TryGetValue("\\S", out total))
                {
                    total = new NfaState();
                    ret.Add("\\S", total);
                }
                total.UnionWith(state);
                if (!ret.TryGetValue("\\s", out total))
                {
                    total = new NfaState();
                    ret.Add("\\s", total);
                }
                total.UnionWith(state);
            }

            return ret;
        }

        /// <summary>
        /// A one-member set returns that member's targets directly; a larger set unions the targets
        /// of every member.
        /// </summary>
        public override IMachineState Transition(IMachineState state, string token)
        {
            var nfastate = ((NfaState) state);
            if (nfastate.Count == 1)
            {
                return GetOutTransitions(nfastate.First(), token);
            }
            return nfastate.Aggregate(new NfaState(),
                (acc, curState) =>
                {
                    acc.UnionWith(GetOutTransitions(curState, token));
                    return acc;
                });
        }

        /// <summary>
        /// States beyond the table have no edges. For example, if state 3 has a → {4} and a
        /// wildcard edge to {5}, token a gives {4, 5} and token b gives {5}.
        /// </summary>
        NfaState GetOutTransitions(int state, string token)
        {
            if (state >= _table.Count)
            {
                return new NfaState();
            }
            NfaState ret;
            if (!_table[state].TryGetValue(token, out ret))
            {
                ret = new NfaState();
            }


            if (token.Equals("\\s") || token.Equals("\\S"))
            {
                //whitespace is optional
                if (_optionalWhitespace)
                {
                    ret.Add(state);
                }
            }
            else
            {
                //handle universal shenanigans
                NfaState universal;
                if (_table[state].TryGetValue("universal", out universal))
                {
                    return ret.Union(universal);
                }
            }

            return ret;
        }

        /// <summary>
        /// Adds one edge. The table grows first, so any state index can be used; skipped indices
        /// get empty maps.
        /// </summary>
        public void Add(int state, string transition, int toState)
        {
            if (transition.Equals("eps") && state == toState)
            {
                return;
                //if you have an epsilon transition to yourself you're going to be in an infinite loop
            }
            Dictionary<string, NfaState> t;

            while (_table.Count <= state)
            {
                t = new Dictionary<string, NfaState>();
                _table.Add(t);
            }

            t = _table[state];

            NfaState other;
            if (!t.TryGetValue(transition, out other))
            {
                other = new NfaState();
                t.Add(transition, other);
            }

            // Repeated edges collapse, because the target collection is a set.
            other.Add(toState);
        }

        /// <summary>
        /// Returns the next free index and reserves an empty map for it.
        /// </summary>
        public int ClaimState()
        {
            var ret = _table.Count;
            _table.Add(new Dictionary<string, NfaState>());
            return ret;
        }

        IEnumerable<int> EnumerateStates()
        {
            return Enumerable.Range(0, _table.Count);
        }

        public bool AddFinalState(int s)
        {
            return FinalState.Add(s);
        }

        /// <summary>
        /// For each state, copies onto it every non-epsilon edge of each other state in its epsilon
        /// closure, wildcard edges included. The state is marked final if its closure reaches a
        /// final state. All eps entries are then dropped. For example, 0 -eps-&gt; 2 and 2 -a-&gt;
        /// 3 leave 0 -a-&gt; 3.
        /// </summary>
        public void RemoveEpsilonTransitions()
        {
            foreach (var state in EnumerateStates())
            {
                var closures = EpsilonClosures(state);

                // A closure of size one is just the state itself, so there is nothing to copy.
                if (closures.Count > 1)
                {
                    if (FinalState.Intersect(closures).Any())
                    {
                        FinalState.Add(state);
                    }
                    //for each one add the epsilon transition
                    foreach (var epsilonClosure in closures.Where(x => x != state))
                    {
                        var nonEpsilonMap = NonEpsilonTransitions(epsilonClosure);
                        //reset transitions to non epsilon transitions
                        foreach (var pair in nonEpsilonMap)
                        {
                            foreach (var outState in pair.Value)
                                Add(state, pair.Key, outState);
                        }

                    }
                }
            }
            //remove epsilon transitions
            foreach (var table in _table)
            {
                table.Remove("eps");
            }
        }
        /// <summary>
        /// Breadth-first walk over eps edges; the result always contains the starting state. A
        /// state is marked visited when it is dequeued, so it may be queued twice but is counted
        /// once.
        /// </summary>
        public SortedSet<int> EpsilonClosures(int state)
        {
            var queue = new Queue<int>();
            queue.Enqueue(state);
            var visited = new SortedSet<int>();
            while (queue.Any())
            {
                var cur = queue.Dequeue();
                visited.Add(cur);

                NfaState outs;
                if (_table[cur].TryGetValue("eps", out outs))
                {
                    foreach (var outState in outs.Where(x => !visited.Contains(x)))
                    {
                        queue.Enqueue(outState);
                    }
                }
            }
            return visited;
        }



        public IEnumerable<KeyValuePair<string, NfaState>> NonEpsilonTransitions(int state)
        {
            return _table[state].Where((kvp => !kvp.Key.Equals("eps")));
        }
    }
}
