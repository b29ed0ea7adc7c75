/*
 * Accepts every token sequence: every transition returns one shared state, which is always final
 * and never failed, so IsAccepted and StartsWithMatch always return true.
 */
namespace Ocr.RegEx
{
    public class AcceptAllMachine : Machine
    {
        public override IMachineState GetStartState()
        {
            return AcceptAllMachineState.State;
        }

        public override IMachineState Transition(IMachineState state, string token)
        {
            return AcceptAllMachineState.State;
        }

        public override bool InFinal(IMachineState state)
        {
            return true;
        }

        public override bool InFailedState(IMachineState state)
        {
            return false;
        }

        private class AcceptAllMachineState : IMachineState
        {
            public readonly static AcceptAllMachineState State = new AcceptAllMachineState();
        }
    }
}
