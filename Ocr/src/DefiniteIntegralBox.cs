/*
 * Groups an integral sign with its two limit expressions into one box whose bounds cover all their
 * ink. Enumerating it yields the sign's components, then the lower limit's, then the upper
 * limit's. Its neighbor format wraps the limits in markers so a later reader can tell which
 * expression is which.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ocr
{
    /// <summary>
    /// An integral sign with its lower and upper limits.
    /// A compound box has no reading of its own: its dictionary is empty, not null.
    /// </summary>
    public class DefiniteIntegralBox : Box
    {
        public readonly Box IntegralSign;
        public readonly ExpressionBox LowerLimitBox;
        public readonly ExpressionBox UpperLimitBox;

        public DefiniteIntegralBox(Box integralSign, ExpressionBox lower, ExpressionBox upper)
            : base(GetBounds(integralSign, lower, upper))
        {
            IntegralSign = integralSign;
            LowerLimitBox = lower;
            UpperLimitBox = upper;
            ProbabilityDictionary = new Dictionary<string, double>();
        }

        private static Tuple<int, int, int, int> GetBounds(Box integralSign, ExpressionBox lower, ExpressionBox upper)
        {
            // An empty limit has no shapes, so its zero bounds are left out.
            var boxes = new List<Box> { integralSign };
            boxes.AddRange(new[] { lower, upper }.Where(x => x.Any()));
            // The sign is always in the list, so Min and Max never meet an empty sequence, and a
            // sign with both limits empty gets exactly the sign's bounds.
            return Tuple.Create(boxes.Min(x => x.Left), boxes.Min(x => x.Top), boxes.Max(x => x.Right), boxes.Max(x => x.Bottom));
        }

        public override IEnumerator<ConnectedComponentBox> GetEnumerator()
        {
            return IntegralSign.Concat(LowerLimitBox).Concat(UpperLimitBox).GetEnumerator();
        }

        public override IEnumerable<INeighborFormatItem> EnumerateNeighborFormat()
        {
            foreach (var item in IntegralSign.EnumerateNeighborFormat())
            {
                yield return item;
            }
            // The stream runs: sign items, StartLowerLimit, lower items, DelimLimit, upper items,
            // EndUpperLimit. The start marker carries the lower limit's left edge and the end
            // marker this box's right edge; the delimiter carries no position.
            yield return new Marker(Marker.StartLowerLimit, LowerLimitBox.Left, LowerLimitBox);
            foreach (var item in LowerLimitBox.EnumerateNeighborFormat())
            {
                yield return item;
            }
            yield return new Marker(Marker.DelimLimit);
            foreach (var item in UpperLimitBox.EnumerateNeighborFormat())
            {
                yield return item;
            }
            yield return new Marker(Marker.EndUpperLimit, Right, this);
        }
    }
}
