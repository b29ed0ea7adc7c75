/*
 * Builds a directed graph of candidate readings for one expression from its member boxes. Members
 * live in a sorted set. Add merges a new component into any stored box it significantly overlaps,
 * while AddBox stores a box as given, and both widen the expression's bounds. CreateFullGraph
 * wraps ToGraph between start and end expression marker edges. ToGraph walks the neighbor-format
 * sequence and splits each box with the recognition engine, adding an edge for every accepted
 * piece and run of pieces; around dot boxes MergeEdges adds edges that span the neighbouring box,
 * and non-box items draw their own edges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ocr.Graph;
using System.Diagnostics;

namespace Ocr
{
    public class ExpressionBox : Box
    {
        /// <summary>
        /// Kept in the order given by Box's own comparison, which is also the order
        /// EnumerateNeighborFormat and ToGraph visit them; a box that compares equal to a member is
        /// not added again.
        /// </summary>
        private SortedSet<Box> _boxes = new SortedSet<Box>();


        /// <summary>
        /// Bounds start at zero and are overwritten by the first added box, so an empty expression
        /// reports a zero-sized box.
        /// </summary>
        public ExpressionBox() : base(0, 0, 0, 0)
        {
        }

        /// <summary>
        /// The first component sets the bounds and is stored as is. Each later one is wrapped in a
        /// new CharacterBox that absorbs every stored box it significantly overlaps; those are
        /// removed and the bounds grow to cover the result. For example, adding component A that
        /// overlaps stored box B leaves one CharacterBox holding both in B's place.
        /// </summary>
        public void Add(ConnectedComponentBox box)
        {
            if (!_boxes.Any())
            {
                Top = box.Top;
                Bottom = box.Bottom;
                Left = box.Left;
                Right = box.Right;
                _boxes.Add(box);
            }
            else
            {
                // Materialized into its own set so that RemoveWhere below does not run over a lazy
                // query on _boxes while _boxes is being changed.
                var overlaps = new SortedSet<Box>(_boxes.Where(x => x.OverlapsSignificantly(box)));
                var newBox = new CharacterBox() {box};

                if (overlaps.Any())
                {
                    foreach (var overlap in overlaps)
                    {
                        newBox.MergeWith(overlap);
                    }

                    _boxes.RemoveWhere(overlaps.Contains);
                }

                _boxes.Add(newBox);

                Top = Math.Min(Top, newBox.Top);
                Bottom = Math.Max(Bottom, newBox.Bottom);
                Left = Math.Min(Left, newBox.Left);
                Right = Math.Max(Right, newBox.Right);
            }
        }

        /// <summary>
        /// Does no overlap merging, so overlapping boxes stay separate members.
        /// </summary>
        public void AddBox(Box box)
        {
            if (!_boxes.Any())
            {
                Top = box.Top;
                Bottom = box.Bottom;
                Left = box.Left;
                Right = box.Right;
            }
            else
            {
                Top = Math.Min(Top, box.Top);
                Bottom = Math.Max(Bottom, box.Bottom);
                Left = Math.Min(Left, box.Left);
                Right = Math.Max(Right, box.Right);
            }

            _boxes.Add(box);
        }

        public IEnumerable<Box> GetBoxes()
        {
            return _boxes;
        }

        public override IEnumerator<ConnectedComponentBox> GetEnumerator()
        {
            // Flattens every member into its connected components, so callers see raw components
            // whatever the grouping.
            return _boxes.SelectMany(box => box).GetEnumerator();
        }

        public override IEnumerable<INeighborFormatItem> EnumerateNeighborFormat()
        {
            // Concatenates the members' sequences in set order, so markers of nested structures
            // such as fractions appear inline.
            return _boxes.SelectMany(box => box.EnumerateNeighborFormat());
        }

        /// <summary>
        /// The frame is start node, startExpression edge, endNode, then the body from ToGraph, then
        /// an endExpression edge from the body's last node to a final node. Both marker edges have
        /// weight 1.0, and the start node is returned.
        /// </summary>
        public Graph.Node CreateFullGraph(RecognitionEngine re, PageImage pi)
        {
            var startNode = new Graph.Node();
            var endNode = new Graph.Node();
            var startEdge = new Graph.Edge(new Marker(Marker.StartExpression), startNode, endNode, 1.0);
            startNode.AddOutEdge(startEdge);

            var lastNode = ToGraph(endNode, re, pi);

            var finalNode = new Graph.Node();
            var finalEdge = new Graph.Edge(new Marker(Marker.EndExpression), lastNode, finalNode,
                1.0);
            lastNode.AddOutEdge(finalEdge);

            Debug.Assert(startNode.CanReach(finalNode), "Unconnected graph");
            return startNode;
        }

        /// <summary>
        /// For a box item, the pieces p0..pn-1 get one new node each; node k means pieces up to k
        /// are consumed. An edge from the node before piece start to node end carries the merge of
        /// pieces start..end, weighted by its piece count. Returns the node after the last item.
        /// </summary>
        public Graph.Node ToGraph(Graph.Node startNode, RecognitionEngine re, PageImage pi)
        {
            var curNode = startNode;
            var edgeList = new List<Edge>();
            bool prevEdgeHasDot = false;
            foreach (var item in EnumerateNeighborFormat())
            {
                var box = item as Box;
                if (box != null)
                {
                    var splitBoxes = re.SplitCompletely(box, pi);

                    var nodeList = new Graph.Node[splitBoxes.Count];
                    for (int i = 0; i < nodeList.Length; i++)
                    {
                        nodeList[i] = new Graph.Node();
                    }

                    var newEdgeList = new List<Edge>();

                    // Recorded so that the merge step below, and the next iteration through
                    // prevEdgeHasDot, can join the dot to a close neighbouring box.
                    bool hasDot = box.IsDot() || box.IsCenterDot();
                    for (int start = 0; start < nodeList.Length; start++)
                    {
                        // Add edge for single letters by themselves
                        var nextNode = nodeList[start];
                        // A lone piece narrower than a quarter of the char scale gets no edge of
                        // its own unless it is the only piece, so it can be read only inside a
                        // longer run.
                        if (ShouldAddToGraph(pi, splitBoxes[start]) || splitBoxes.Count == 1)
                        {
                            var edge = new Edge(splitBoxes[start], curNode, nextNode, 1.0);
                            curNode.AddOutEdge(edge); // Add edge to graph
                            newEdgeList.Add(edge); // Add edge to edgeList
                        }

                        var constituentBoxes = new List<Box>() {splitBoxes[start]};
                        // Add edges for multi-letter combinations
                        for (int end = start + 1; end < nodeList.Length; end++)
                        {
                            constituentBoxes.Add(splitBoxes[end]);
                            // special handling for monograph that was split into 1 box
                            var monographHack = start == 0 && end == nodeList.Length - 1;

                            // The run over all pieces is always kept, even if narrow or unlikely,
                            // so a box that split into pieces can still be read as one symbol.
                            // With three pieces: cur->n0, cur->n1 (pieces 0-1, weight 2), cur->n2
                            // (all three, weight 3); then n0->n1, n0->n2, and n1->n2.
                            if (monographHack || ShouldAddToGraph(pi, constituentBoxes.ToArray()))
                            {
                                // Create box
                                var newBox = CreateMergedBox(constituentBoxes, pi, 1.0);
                                // Any other run needs its best class probability to be at least
                                // 0.5.
                                if (monographHack ||
                                    newBox.ProbabilityDictionary.Max(kvp => kvp.Value) >= (1.0 / 2))
                                {
                                    var edge = new Edge(newBox, curNode, nodeList[end],
                                        end - start + 1);
                                    curNode.AddOutEdge(edge); // Add edge to graph
                                    newEdgeList.Add(edge); // Add edge to edgeList
                                }
                            }
                        }
                        // Edges for the next start piece leave from the node reached after the
                        // previous piece.
                        curNode = nodeList[start];
                    }

                    // The merge is tried both ways: a dot followed by a close box, or a dot
                    // preceded by one. Close means within a sixth of the char scale, e.g.
                    // CharScale 36 allows a 6-pixel gap.
                    if (prevEdgeHasDot && EdgesAreClose(edgeList.Last(), newEdgeList.First(), pi.CharScale / 6, pi))
                    {
                        MergeEdges(edgeList, newEdgeList, pi);
                    }
                    else if (hasDot && edgeList.Any() && EdgesAreClose(edgeList.Last(), newEdgeList.First(),
                                 pi.CharScale / 6, pi))
                    {
                        MergeEdges(edgeList, newEdgeList, pi);
                    }

                    edgeList = newEdgeList;
                    prevEdgeHasDot = hasDot;

                    curNode = nodeList.Last();
                }
                else
                {
                    // A non-box item breaks adjacency, so no dot merge reaches across a marker.
                    edgeList.Clear();
                    prevEdgeHasDot = false;

                    curNode = item.ToGraph(curNode);
                }
            }

            Debug.Assert(!startNode.HasCycle(), "Cycle detected in ExpressionBox.ToGraph");
            // Called with the node after the last item, so the following assert can expect exactly
            // one terminal node.
            startNode.CleanSubgraph(curNode);
            Debug.Assert(startNode.GetTerminalNodes().Count() == 1, "Number of terminal nodes is not 1.");


            return curNode;
        }


        private static bool ShouldAddToGraph(PageImage pi, params Box[] constituentBoxes)
        {
            var left = constituentBoxes.Min(box => box.Left);
            var right = constituentBoxes.Max(box => box.Right);

            // Width counts both edge columns: Left 5 and Right 12 give 8. With CharScale 40 the
            // threshold is 40 / 4 = 10, so this run is rejected.
            var width = right - left + 1;

            return width >= pi.CharScale / 4;
        }

        private static bool EdgesAreClose(Edge leftBoxEdge, Edge rightBoxEdge, int maxDist, PageImage pi)
        {
            // A Marker edge contributes the box it carries; any other item, or a Marker without a
            // box, gives null and makes the check false.
            var leftBox = leftBoxEdge.NeighborFormatItem as Box ?? (leftBoxEdge.NeighborFormatItem as Marker ?? new Marker("")).Box;
            var rightBox = rightBoxEdge.NeighborFormatItem as Box ?? (rightBoxEdge.NeighborFormatItem as Marker ?? new Marker("")).Box;
            
            if (leftBox == null || rightBox == null) return false;
            // True when the boxes overlap or the gap between them is at most maxDist, e.g. Right
            // 100, Left 105 and maxDist 6 give 100 >= 99.
            return leftBox.Right >= rightBox.Left - maxDist;
        }

        /// <summary>
        /// Joins edge run A on the left to edge run B on the right. The forward pass goes from A's
        /// first source node, covering all of A plus B's first i+1 edges, to B[i]'s destination.
        /// The backward pass goes from A[i]'s source, covering A from i onward plus all of B, to
        /// B's last destination. Weights are the number of edges combined.
        /// </summary>
        private void MergeEdges(List<Edge> edgeListA, List<Edge> edgeListB, PageImage pi)
        {
            if (edgeListA.Any() && edgeListB.Any())
            {
                // leftBox is B's first box and rightBox is A's last, so dist is the horizontal gap
                // from the end of A to the start of B.
                var leftBox = edgeListB.Select(edge => edge.NeighborFormatItem).OfType<Box>().FirstOrDefault();
                var rightBox = edgeListA.Select(edge => edge.NeighborFormatItem).OfType<Box>().LastOrDefault();

                if (rightBox == null || leftBox == null) return;

                var dist = Math.Max(0, leftBox.Left - rightBox.Right);
                // The scale falls quadratically to zero at an eighth of the char scale. CharScale
                // 40 gives 5.0, so gap 2 gives (1 - 0.4)^2 = 0.36 and gaps of 5 or more give 0.
                // With the 0.5 cutoff below, only gaps of 0 or 1 can yield edges here.
                var probScale = Math.Pow(Math.Max(0.0, 1.0 - dist / (pi.CharScale / 8.0)), 2);

                var mergeBoxes = new List<Box>();
                var curNode = edgeListA.First().SrcNode;

                // mergeBoxes keeps growing in the loop below, so each candidate includes every box
                // before it.
                for (int j = 0; j < edgeListA.Count; j++)
                {
                    var box = edgeListA[j].NeighborFormatItem as Box;
                    if (box != null)
                        mergeBoxes.Add(box);
                }

                for (int i = 0; i < edgeListB.Count; i++)
                {
                    var box = edgeListB[i].NeighborFormatItem as Box;
                    if (box != null)
                        mergeBoxes.Add(box);
                    var mergedBox = CreateMergedBox(mergeBoxes, pi, probScale);

                    // Any() skips merged boxes that hold no components.
                    if (mergedBox.Any() && mergedBox.ProbabilityDictionary.Max(kvp => kvp.Value) >= (1.0 / 2))
                        curNode.AddOutEdge(new Edge(mergedBox, curNode, edgeListB[i].DstNode,
                            edgeListA.Count + i + 1));
                }

                mergeBoxes = new List<Box>();
                var dstNode = edgeListB.Last().DstNode;

                // The second pass starts afresh and grows leftward from the end of B.
                for (int i = edgeListB.Count - 1; i >= 0; i--)
                {
                    var box = edgeListB[i].NeighborFormatItem as Box;
                    if (box != null)
                        mergeBoxes.Add(box);
                }

                for (int i = edgeListA.Count - 1; i >= 0; i--)
                {
                    var box = edgeListA[i].NeighborFormatItem as Box;
                    if (box != null)
                        mergeBoxes.Add(box);

                    var mergedBox = CreateMergedBox(mergeBoxes, pi, probScale);

                    if (mergedBox.Any() && mergedBox.ProbabilityDictionary.Max(kvp => kvp.Value) >= (1.0 / 2))
                        edgeListA[i].SrcNode.AddOutEdge(new Edge(mergedBox, edgeListA[i].SrcNode, dstNode,
                            edgeListA.Count - i + edgeListB.Count));
                }
            }
        }

        /// <summary>
        /// Merges the components into a new CharacterBox, fills its class probabilities through the
        /// page's recognition engine, then multiplies each probability by the factor; a factor of
        /// 1.0 leaves them unchanged.
        /// </summary>
        private Box CreateMergedBox(IEnumerable<Box> components, PageImage pi, double probabilityScaleFactor)
        {
            var mergedBox = new CharacterBox();

            foreach (var constituentBox in components)
            {
                mergedBox.MergeWith(constituentBox);
            }

            // Lookup in probability dictionary
            pi.RecEngine.MakeProbabilityDictionary(mergedBox, pi);

            // Multiply by scale factor
            var keyList = mergedBox.ProbabilityDictionary.Keys.ToList();

            // Loops over a copied key list so the values can be reassigned without changing the
            // dictionary while its key collection is being enumerated.
            foreach (var key in keyList)
            {
                mergedBox.ProbabilityDictionary[key] *= probabilityScaleFactor;
            }

            // Logs only when the page has a log: the merged box drawn green, the scale factor, and
            // the probabilities from highest to lowest.
            if (pi.Log != null)
            {
                var action = pi.Log.Log("MergeBox");
                action.Drawables.Add(new BoxDrawable(mergedBox, LineDrawable.ColorType.Green));

                action.Info.Add("Probability scale factor: " + probabilityScaleFactor);
                foreach (var kvp in mergedBox.ProbabilityDictionary.OrderByDescending(kvp => kvp.Value))
                {
                    action.Info.Add(kvp.Key + ",\t" + kvp.Value);
                }
            }

            return mergedBox;
        }

        public List<Box> GetBoxList()
        {
            // A copy, so changes to the list do not reach the expression.
            return new List<Box>(_boxes);
        }

        public void SetBoxList(IEnumerable<Box> boxes)
        {
            // Replaces the members without recomputing the bounds; boxes that compare equal
            // collapse into one.
            _boxes = new SortedSet<Box>(boxes);
        }
    }
}
