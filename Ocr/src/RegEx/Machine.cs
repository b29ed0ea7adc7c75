/*
 * Base for token-driven state machines. Subclasses supply the start state, the transition, and the
 * final and failed tests, and the two drivers here run a token sequence through them.
 */
using System.Collections.Generic;

namespace Ocr.RegEx
{
    public abstract class Machine
    {
        /// <summary>
        /// Stops at the first failed state. Otherwise the sequence is accepted only if the state
        /// after the last token is final; an empty sequence is accepted exactly when the start
        /// state is final.
        /// </summary>
        public bool IsAccepted(IEnumerable<string> tokens)
        {
            var state = GetStartState();
            foreach (var token in tokens)
            {
                state = Transition(state, token);
                if (InFailedState(state))
                {
                    return false;
                }
            }

            return InFinal(state);
        }

        /// <summary>
        /// Returns true as soon as any prefix, including the empty one, ends in a final state. It
        /// returns false on failure or when the tokens run out.
        /// </summary>
        public bool StartsWithMatch(IEnumerable<string> tokens)
        {
            var state = GetStartState();
            if (InFinal(state))
            {
                return true;
            }
            foreach (var token in tokens)
            {
                state = Transition(state, token);
                if (InFinal(state))
                {
                    return true;
                }
                if (InFailedState(state))
                {
                    return false;
                }
            }

            return false;
        }

        public abstract IMachineState GetStartState();
        public abstract IMachineState Transition(IMachineState state, string token);

        public abstract bool InFinal(IMachineState state);
        public abstract bool InFailedState(IMachineState state);
    }
}
