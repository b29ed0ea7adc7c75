/*
 * A sorted set of NFA state numbers that doubles as a machine state. Equality and hashing go by
 * contents in sorted order, so equal sets can key dictionaries during subset construction.
 */
using System.Collections.Generic;
using System.Linq;

namespace Ocr.RegEx
{
    public class NfaState : SortedSet<int>, IMachineState
    {
        /// <summary>
        /// Returns an operand itself when the other is empty; otherwise it returns a new set.
        /// </summary>
        public NfaState Union(NfaState other)
        {
            if (!this.Any())
            {
                return other;
            }
            if (!other.Any())
            {
                return this;
            }
            NfaState ret = new NfaState();
            ret.UnionWith(this);
            ret.UnionWith(other);
            return ret;
        }

        public override bool Equals(object obj)
        {
            NfaState other = obj as NfaState;
            if (other != null)
            {
                return Count == other.Count && this.Zip(other, (a, b) => a.Equals(b)).All(x => x);
            }
            return false;
        }

        public override int GetHashCode()
        {
            return this.Aggregate(1, (acc, num) => acc * 397 ^ num);
        }
    }
}
