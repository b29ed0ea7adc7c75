/*
 * Splits a fraction's components into numerator and denominator expressions around the bar, and
 * keeps the bar components apart. Enumeration yields numerator, bar and denominator components in
 * that order. The neighbor format wraps the two expressions in start, delimiter and end fraction
 * markers, so a graph builder sees the fraction's structure. MergeWith folds another fraction into
 * this one.
 */
using System.Collections.Generic;
using System.Linq;

namespace Ocr
{
    public class FractionBox : Box
    {
        public readonly ExpressionBox Numerator;
        public readonly ExpressionBox Denominator;
        private List<ConnectedComponentBox> _lines;
        public readonly Box LineBox;


        /// <summary>
        /// With y growing downward, a component ending above the bar's bottom joins the numerator;
        /// otherwise one starting below the bar's top joins the denominator. A component spanning
        /// the bar's full height is dropped. Numerator and Denominator use Add, so overlapping
        /// parts merge.
        /// </summary>
        public FractionBox(CharacterBox mBox, ConnectedComponentBox line, int charScale)
            : base(mBox.Left, mBox.Top, mBox.Right, mBox.Bottom)
        {
            Numerator = new ExpressionBox();
            Denominator = new ExpressionBox();
            _lines = new List<ConnectedComponentBox>(line);

            foreach (ConnectedComponentBox box in mBox)
            {
                if (box == line) continue;

                if (box.Bottom < line.Bottom)
                {
                    Numerator.Add(box);
                }
                else if (box.Top > line.Top)
                {
                    Denominator.Add(box);
                }
            }

            LineBox = line;
        }

        public ExpressionBox GetLineBox()
        {
            var lineBox = new ExpressionBox();

            foreach (var line in _lines)
            {
                lineBox.Add(line);
            }

            return lineBox;
        }

        public override IEnumerator<ConnectedComponentBox> GetEnumerator()
        {
            return Numerator.Concat(_lines).Concat(Denominator).GetEnumerator();
        }

        public override IEnumerable<INeighborFormatItem> EnumerateNeighborFormat()
        {
            // The start and end markers carry the fraction's left and right edges and the fraction
            // itself.
            yield return new Marker(Marker.StartFraction, Left, this);

            foreach (var iter in Numerator.EnumerateNeighborFormat())
            {
                yield return iter;
            }

            // The delimiter has no x position and carries the bar box.
            yield return new Marker(Marker.DelimFraction, null, LineBox);

            foreach (var iter in Denominator.EnumerateNeighborFormat())
            {
                yield return iter;
            }

            yield return new Marker(Marker.EndFraction, Right, this);
        }

        /// <summary>
        /// Takes the union of the bounds and appends the other fraction's parts with AddBox, so
        /// they are not overlap-merged. LineBox keeps this fraction's bar.
        /// </summary>
        public void MergeWith(FractionBox fBox)
        {
            Left = System.Math.Min(Left, fBox.Left);
            Top = System.Math.Min(Top, fBox.Top);
            Right = System.Math.Max(Right, fBox.Right);
            Bottom = System.Math.Max(Bottom, fBox.Bottom);

            foreach (var num in fBox.Numerator)
            {
                Numerator.AddBox(num);
            }

            foreach (var den in fBox.Denominator)
            {
                Denominator.AddBox(den);
            }

            foreach (var line in fBox._lines)
            {
                _lines.Add(line);
            }
        }
    }
}
