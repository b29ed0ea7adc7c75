using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Ocr {

    public class CharacterBox : Box {

        /// <summary>
        /// Maps left position to the connected component box whose left is 
        /// exactly that position (to avoid searching through linked list) 
        /// </summary>
        SortedDictionary<int, List<ConnectedComponentBox>> _boxes = new SortedDictionary<int, List<ConnectedComponentBox>>();

        public CharacterBox() : base(0, 0, 0, 0) {
        }

        public void Add(ConnectedComponentBox box) {
            // The first box sets the bounds outright, since the base starts at zero and Min would
            // keep that zero.
            if (!_boxes.Any()) {
                Top = box.Top;
                Bottom = box.Bottom;
                Left = box.Left;
                Right = box.Right;
            } else {
                Top = Math.Min(Top, box.Top);
                Bottom = Math.Max(Bottom, box.Bottom);
                Left = Math.Min(Left, box.Left);
                Right = Math.Max(Right, box.Right);
            }

            List<ConnectedComponentBox> ccList;
            if (!_boxes.TryGetValue(box.Left, out ccList)) {
                ccList = new List<ConnectedComponentBox>();
                _boxes.Add(box.Left, ccList);
            }
            ccList.Add(box);
        }

        public void MergeWith(Box box) {
            foreach (var b in box) {
                Add(b);
            }
        }

        public override IEnumerator<ConnectedComponentBox> GetEnumerator() {
            // Yields components ordered by left edge, and in insertion order among equal lefts.
            return _boxes.SelectMany(kvp => kvp.Value).GetEnumerator();
        }

        /// <summary>
        /// Make sure characterBox does not contain any subscript, superscript, or correct version of characters
        /// </summary>
        public override IEnumerable<INeighborFormatItem> EnumerateNeighborFormat() {
            yield return this;
        }

        public Box TryMakeFractionOrDivision(int charScale) {
            foreach (var line1 in this.Where(x => x.Type == ConnectedComponentBox.CcType.HorizontalLine)) {
                // the line must be at most 1 charScale shorter than character box itself
                if (Width() <= line1.Width() + charScale) {
                    // Pieces overlapping the line vertically fall in neither group.
                    var cc1s = this.Where(x => x.Bottom < line1.Top).ToList();
                    var cc2s = this.Where(x => x.Top > line1.Bottom).ToList();
                    if (cc1s.Any() && cc2s.Any()) {
                        // One dot above and one dot below the line make a division sign; this is
                        // checked before the fraction case so a dot is never read as a numerator.
                        if ((cc1s.Count() == 1) && cc1s.First().IsDotOrComma() && (cc2s.Count() == 1) && cc2s.First().IsDotOrComma()) {
                            return new DivisionBox(
                                this,
                                line1,
                                cc1s.First(),
                                cc2s.First());
                        } else if (cc1s.Any(x => x.Type != ConnectedComponentBox.CcType.HorizontalLine) &&
                            cc2s.Any(x => x.Type != ConnectedComponentBox.CcType.HorizontalLine)) {
                            return new FractionBox(
                                this, 
                                line1, 
                                charScale);
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// If Radical is found in this character box, decompose it into smaller boxes
        /// </summary>
        public RadicalBox TryMakeRadical(int charScale) {
            // A box no larger than one charScale in either direction is too small to hold a
            // radical with content.
            if (Width() <= charScale || Height() <= charScale) {
                return null;
            }
            // The radical must span the box to within half a charScale; e.g. box width 40 and
            // charScale 10 need a radical wider than 35.
            var radical = this.FirstOrDefault(x => x.Width() + charScale/2 > Width() && x.Type == ConnectedComponentBox.CcType.Radical);
            if (radical == null) {
                return null;
            }
            var root = new ExpressionBox();
            var expr = new ExpressionBox();
            foreach (var x in this) {
                if (x == radical) {
                    continue;
                }
                // Pieces starting within one charScale of the box's left edge are taken as the
                // root index, the rest as the radicand.
                if (x.Left < Left + charScale) {
                    root.Add(x);
                } else {
                    expr.Add(x);
                }
            }
            // A radical with nothing under it is not treated as a root, so the box stays whole.
            if (expr.Any()) {
                return new RadicalBox(root, radical, expr);
            } else {
                return null;
            }
        }

        /// <summary>
        /// Partition a box along y line into two sets of connected components, where the first 
        /// consists of those that are above the line and the second below it.
        /// If any connected component contains the line then return null (no valid partition).
        /// </summary>
        public Tuple<HashSet<ConnectedComponentBox>, HashSet<ConnectedComponentBox>> PartitionOnHorzLine(int y) {
            HashSet<ConnectedComponentBox> up = new HashSet<ConnectedComponentBox>(),
                down = new HashSet<ConnectedComponentBox>();
            foreach (var cc in this) {
                // A component touching y exactly counts as above; one straddling it makes the
                // whole split fail.
                if (cc.Bottom <= y) {
                    up.Add(cc);
                    continue;
                }
                if (y <= cc.Top) {
                    down.Add(cc);
                    continue;
                }
                return null;
            }
            return Tuple.Create(up, down);
        }
    }
}
