/*
 * Checks that opening and closing tokens are balanced and properly nested, using a map from each
 * opener to its closer. The state is an immutable linked stack of expected closers. An opener
 * pushes its closer, a closer that matches the top pops it, a closer that does not match gives the
 * fail state, and any other token leaves the state unchanged. The machine is final only when the
 * stack is empty. For example, with ( mapped to ), the tokens ( a ) push ), skip a, then pop back
 * to the empty root.
 */
using System.Collections.Generic;
using System.Linq;

namespace Ocr.RegEx
{
    public class MatchMachine : Machine
    {
        private Dictionary<string, string> StartToEnd;
        /// <summary>
        /// These are all closers, collected so that a closer appearing where it was not expected
        /// can be recognised.
        /// </summary>
        private HashSet<string> EndStrings;

        public MatchMachine(Dictionary<string, string> matchingPairs)
        {
            StartToEnd = matchingPairs;
            EndStrings = new HashSet<string>();
            foreach (var pair in StartToEnd)
            {
                EndStrings.Add(pair.Value);
            }
        }

        public override IMachineState GetStartState()
        {
            return new MatchMachineState();
        }

        public override IMachineState Transition(IMachineState state, string token)
        {
            var s = state as MatchMachineState;
            if (s != null)
            {
                string end;
                // Openers are checked before closers, so a token that is both, such as | mapped to
                // |, always pushes.
                if (StartToEnd.TryGetValue(token, out end))
                {
                    return s.Push(end);
                }

                if (EndStrings.Contains(token))
                {
                    // On the empty root, Peek returns null, so a leading ) fails.
                    if (token.Equals(s.Peek()))
                    {
                        return s.Pop();
                    }
                    return new MatchFailState();
                }
                //others, don't care
            }

            return state;
        }

        public override bool InFinal(IMachineState state)
        {
            MatchMachineState s = state as MatchMachineState;
            return s != null && s.Parent == null;
        }

        public override bool InFailedState(IMachineState state)
        {
            return state is MatchFailState;
        }

        private class MatchFailState : IMachineState
        {
        }

        private class MatchMachineState : IMachineState
        {
            public MatchMachineState()
            {
            }

            private MatchMachineState(string str, MatchMachineState parent)
            {
                Value = str;
                Parent = parent;
            }

            /// <summary>
            /// A null Parent marks the empty root; every pushed level has a non-null Parent and
            /// Value.
            /// </summary>
            public readonly MatchMachineState Parent = null;
            public readonly string Value = null;

            public MatchMachineState Push(string str)
            {
                return new MatchMachineState(str, this);
            }

            public MatchMachineState Pop()
            {
                return Parent;
            }

            public string Peek()
            {
                return Value;
            }

            /// <summary>
            /// Compares the whole stack level by level, and two empty roots are equal.
            /// </summary>
            public override bool Equals(object obj)
            {
                var that = obj as MatchMachineState;
                if (that != null)
                {
                    if (this.Parent == null && that.Parent == null)
                    {
                        return true;
                    }
                    if (this.Parent == null && that.Parent != null)
                    {
                        return false;
                    }
                    if (this.Parent != null && that.Parent == null)
                    {
                        return false;
                    }


                    return Value.Equals(that.Value) && Parent.Equals(that.Parent);

                }

                return false;
            }

            /// <summary>
            /// Each level folds its Value hash into the parent's hash times 397; the empty root
            /// hashes to 1.
            /// </summary>
            public override int GetHashCode()
            {
                if (Parent == null)
                {
                    return 1;
                }
                return Parent.GetHashCode() * 397 ^
                       Value.GetHashCode();
            }
        }
    }
}
