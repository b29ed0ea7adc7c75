/*
 * Combines a radical sign's connected component with an optional index expression and a radicand
 * expression into one box whose bounds enclose all three. Enumeration yields the index components,
 * then the radical, then the radicand components. Neighbor format output wraps the index and
 * radicand in start, delimiter and end markers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ocr {
    public class RadicalBox : Box {
        public readonly ExpressionBox Index;
        public readonly ExpressionBox Radicand;

        private ConnectedComponentBox _radical;

        public RadicalBox(ExpressionBox index, ConnectedComponentBox radical, ExpressionBox radicand) : base(GetBounds(index, radical, radicand)) {
            Index = index;
            _radical = radical;
            Radicand = radicand;
        }

        /// <summary>
        /// Starts from the radical's rectangle and widens it to cover the index only when the index
        /// holds components, so an empty index cannot stretch the box. The radicand is always
        /// included.
        /// </summary>
        private static Tuple<int, int, int, int> GetBounds(ExpressionBox index, ConnectedComponentBox radical, ExpressionBox radicand) {
            int left = radical.Left;
            int right = radical.Right;
            int top = radical.Top;
            int bottom = radical.Bottom;

            if (index.Any()) {
                left = Math.Min(left, index.Left);
                top = Math.Min(top, index.Top);
                right = Math.Max(right, index.Right);
                bottom = Math.Max(bottom, index.Bottom);
            }

            left = Math.Min(left, radicand.Left);
            top = Math.Min(top, radicand.Top);
            right = Math.Max(right, radicand.Right);
            bottom = Math.Max(bottom, radicand.Bottom);

            return Tuple.Create(left, top, right, bottom);
        }

        public ConnectedComponentBox GetRadical() { return _radical; }

        public override IEnumerator<ConnectedComponentBox> GetEnumerator() {
            return Index.Concat(_radical).Concat(Radicand).GetEnumerator();
        }

        /// <summary>
        /// The start and end markers carry this box's Left and Right edges, while the delimiter
        /// carries the radical component and no position.
        /// </summary>
        public override IEnumerable<INeighborFormatItem> EnumerateNeighborFormat() {
            yield return new Marker(Marker.StartRadical, Left, this);
            foreach (INeighborFormatItem iter in Index.EnumerateNeighborFormat())
                yield return iter;
            yield return new Marker(Marker.DelimRadical, null, _radical);
            foreach (INeighborFormatItem iter in Radicand.EnumerateNeighborFormat())
                yield return iter;
            yield return new Marker(Marker.EndRadical, Right, this);
        }
    }

}
