using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Ocr.Graph
{
    /// <summary>
    /// An edge is an internal data structure that represents a directed
    /// connection between two nodes. Each edge contains an INeighborFormatItem, which is either a Box marker or a Box.
    /// </summary>
    public class Edge
    {
        #region Member Variables

        public INeighborFormatItem NeighborFormatItem;
        public Node DstNode;
        public Node SrcNode;
        public double Multiplicity;
        public bool ViterbiVisited;

        internal Edge(INeighborFormatItem nfi, Node srcNode, Node dstNode, double multiplicity = 1.0)
        {
            // Self-loops are rejected, but only in debug builds.
            Debug.Assert(srcNode != dstNode);

            this.NeighborFormatItem = nfi;
            this.DstNode = dstNode;
            this.SrcNode = srcNode;
            this.Multiplicity = multiplicity;
        }

        /// <summary>
        /// Drops labels below minProb from this item's distribution. The most likely label and its
        /// OCR look-alikes are always kept, so easily confused readings survive. With "1" at 0.6
        /// and "l" at 0.01, "l" is kept even with minProb 0.05. This assumes the dictionary is
        /// non-empty, because First throws when it is empty.
        /// </summary>
        internal void PruneProbabilityDictionary(double minProb)
        {
            var pDict = NeighborFormatItem.GetProbabilityDictionary();

            // identify the most likely transition
            var mostLikelyLabel = pDict.OrderByDescending(kvp => kvp.Value).First().Key;

            // identify all the transitions close to it, and put them in the hashset
            var closeTransitions = new HashSet<string>() { mostLikelyLabel };
            foreach (var equivalenceClass in OcrEquivalenceClasses)
            {
                if (equivalenceClass.Contains(mostLikelyLabel))
                {
                    // The class set is used for lookup only and is not modified.
                    closeTransitions = equivalenceClass;
                    break;
                }
            }

            // remove all the transitions whose probability is less than minProb, unless they are close
            foreach (var label in pDict.Where(kvp => kvp.Value < minProb).Select(kvp => kvp.Key).ToList())
            {
                if (!closeTransitions.Contains(label))
                    pDict.Remove(label);
            }
        }

        /// <summary>
        /// Returns the probability that the supplied edge transitions to this edge, along with this edge transitions to
        /// the supplied destination edge, given the previous ancestor is previousLabel and the
        /// current label is currentLabel while using the probability distribution
        /// specified by expType (a box on a box, box on no, or no on a box).
        /// </summary>
        internal double GetExponentTransitionProbability(Edge previousEdge, string previousLabel, string currentLabel, PageImage pi, ExponentType expType)
        {
            // A marker stands in for its box only when it ends the previous item or is a math-word
            // marker. A start marker there yields no box, and the neutral fallback below applies.
            Box previousBox = previousEdge.NeighborFormatItem as Box;
            var previousMarker = previousEdge.NeighborFormatItem as Marker;
            if (previousMarker != null)
            {
                var box = previousMarker.Box;
                if (Marker.EndMarkers.Contains(previousMarker.Label)
                        || Marker.MathWordMarkers.Contains(previousMarker.Label))
                {
                    previousBox = box;
                }
            }

            Box currentBox = NeighborFormatItem as Box;
            var currentMarker = NeighborFormatItem as Marker;
            if (currentMarker != null)
            {
                var box = currentMarker.Box;
                if (Marker.StartMarkers.Contains(currentMarker.Label)
                        || Marker.MathWordMarkers.Contains(currentMarker.Label))
                {
                    currentBox = box;
                }
            }

            // Exponent scores are only taken when the earlier box is a character, component,
            // fraction or radical. An expression box also qualifies when it comes from a math-word
            // marker.
            if (previousBox != null
                    && (previousBox is CharacterBox
                     || previousBox is ConnectedComponentBox
                     || previousBox is FractionBox
                     || previousBox is RadicalBox
                     || (previousMarker != null && Marker.MathWordMarkers.Contains(previousMarker.Label) && previousBox is ExpressionBox))
                    && currentBox != null)
            {
                double p;
                switch (expType)
                {
                    case ExponentType.Start:
                        p = previousBox.GetStartExpProbability(currentBox);
                        break;
                    case ExponentType.End:
                        p = previousBox.GetEndExpProbability(currentBox);
                        break;
                    case ExponentType.None:
                        p = previousBox.GetNoExpProbability(currentBox);
                        break;
                    default:
                        p = double.NaN;
                        break;
                }
                // NaN means this pair was never scored. Exponent processing on a two-box
                // expression is expected to fill in the score, and the lookup is then repeated
                // once.
                if (double.IsNaN(p)) // process the pair's exponent relationship and try again
                {
                    var expr = new ExpressionBox();
                    expr.AddBox(previousBox);
                    expr.AddBox(currentBox);
                    pi.ProccesExponents(expr);
                    switch (expType)
                    {
                        case ExponentType.Start:
                            p = previousBox.GetStartExpProbability(currentBox);
                            break;
                        case ExponentType.End:
                            p = previousBox.GetEndExpProbability(currentBox);
                            break;
                        case ExponentType.None:
                            p = previousBox.GetNoExpProbability(currentBox);
                            break;
                        default:
                            p = double.NaN;
                            break;
                    }
                }

                if (!double.IsNaN(p)) return p;
            }//else
            // With no usable score, an exponent start or end gets probability 0 and no exponent
            // gets 1, so unscored pairs never favor an exponent.
            if(expType == ExponentType.Start || expType == ExponentType.End) // there is no chance that
                                                                             // a Box-on-No or a No-on-Box
                                                                             // transition has an exponent
            {
                return 0.0;
            }//else
            return 1.0;
        }

        #endregion

        #region Equivalence Classes

        /// <summary>
        /// Labels OCR tends to confuse with each other; see PruneProbabilityDictionary.
        /// </summary>
        internal static HashSet<HashSet<string>> OcrEquivalenceClasses = new HashSet<HashSet<string>>
        {
            new HashSet<string> { "x", "times" },
            new HashSet<string> { "1", "l", "i", "|" },
            new HashSet<string> { "0", "o" }
        };

        #endregion // Equivalence Classes

        public enum ExponentType 
        {
            Start,
            End,
            None
        }

    }
}
