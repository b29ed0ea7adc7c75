/*
 * Holds one node of a directed graph whose edges carry recognised page items, with graph-walking
 * helpers and a Viterbi search that scores label sequences along edges against a state machine and
 * a neighbor table. AddOutEdge, RemoveOutEdge and CoalesceWith keep a node's OutEdges and the
 * other end's InEdges in step, and both the traversals and the Viterbi eligibility test rely on
 * that. Viterbi first resets trellises and flags over the reachable graph. It then processes each
 * node once all of its in-edges are visited, with CalcViterbi pushing scored entries into each
 * destination's trellis, and finally backtracks from the best final entries. AddProblemLabelEdge
 * runs that search with a fixed problem-label pattern and adds a start-expression marker edge
 * where a label appears to end. Defining DEBUG here keeps the Debug.Assert in CoalesceWith active
 * in every build.
 */
#define DEBUG

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Ocr.Algorithms;
using Ocr.RegEx;

namespace Ocr.Graph
{
    /// <summary>
    /// Nodes are compared by reference in the hash sets below, and the graph is read through
    /// OutEdges, so most methods only see what lies downstream of the node they are called on.
    /// </summary>
    public class Node
    {
        /// <summary>
        /// Pattern used by AddProblemLabelEdge: a startExpression token followed by exactly one of
        /// seven alternatives built from digit and alpha tokens, a class of ')', '.', centerDot,
        /// ':' and ';', and literal '.' and ')' tokens.
        /// </summary>
        private static readonly RegularExpression Re = new RegularExpression(
            "{\"startExpression\"}" + "{" +

            "{" +
            "digit " +
            "digit? " +
            "digit? " +
            "[)\\.\"centerDot\":;]?" +
            "}" +

            "|{" +
            "alpha " +
            "[)\\.\"centerDot\":;]?" +
            "}" +

            "|{" +
            "digit " +
            "digit? " +
            "\\. " +
            ")" +
            "}" +

            "|{" +
            "alpha " +
            "\\. " +
            ")" +
            "}" +

            "|{" +
            "(digit " +
            "digit?)" +
            "}" +

            "|{" +
            "(alpha)" +
            "}" +

            "|{" +
            "[)\\.\"centerDot\":;]" +
            "}" +
            "}", true);

        /// <summary>
        /// Maps each machine state to the scored entries for edges arriving at this node. Viterbi
        /// replaces it with a fresh dictionary on every reachable node before a run, and
        /// UpdateTrellisEntry fills it on the destination side.
        /// </summary>
        private Dictionary<IMachineState, ViterbiTrellis> _viterbiTrellisesByState =
            new Dictionary<IMachineState, ViterbiTrellis>();

        /// <summary>
        /// Stays in step with the other end's InEdges only when changed through AddOutEdge and
        /// RemoveOutEdge; adding to the set directly leaves InEdges stale.
        /// </summary>
        public HashSet<Edge> OutEdges = new HashSet<Edge>();
        public HashSet<Edge> InEdges = new HashSet<Edge>();
        /// <summary>
        /// Set when the node is queued during a Viterbi run, so that it is queued only once.
        /// </summary>
        public bool ViterbiVisited;
        /// <summary>
        /// Marks the node Viterbi started from: its in-edges are ignored when choosing the next
        /// node, and its entries start from the machine's start state.
        /// </summary>
        public bool IsViterbiHead;
        /// <summary>
        /// Upper bound on entries kept per destination node, machine state and label; once a list
        /// is full, a new entry must beat the lowest score to get in.
        /// </summary>
        public const int MaxViterbiIterations = 10;

        /// <summary>
        /// Registers the edge at both ends; the edge's DstNode must already be set, and its SrcNode
        /// is not checked against this node.
        /// </summary>
        public void AddOutEdge(Edge edge)
        {
            OutEdges.Add(edge);
            edge.DstNode.InEdges.Add(edge);
        }

        /// <summary>
        /// Unlinks the edge at both ends; an edge that is not present leaves both sets unchanged.
        /// </summary>
        public void RemoveOutEdge(Edge edge)
        {
            OutEdges.Remove(edge);
            edge.DstNode.InEdges.Remove(edge);
        }

        /// <summary>
        /// Breadth-first walk that prunes each edge reachable from this node exactly once with
        /// minProb. The visited set means shared descendants and cycles are expanded only once.
        /// </summary>
        internal void PruneProbabilityDictionaries(double minProb)
        {
            var visited = new HashSet<Node>();
            var curr = new Queue<Node>();
            visited.Add(this);
            curr.Enqueue(this);
            while (curr.Any())
            {
                var node = curr.Dequeue();
                foreach (var edge in node.OutEdges)
                {
                    edge.PruneProbabilityDictionary(minProb);
                    if (visited.Add(edge.DstNode))
                    {
                        curr.Enqueue(edge.DstNode);
                    }
                }
            }
        }

        /// <summary>
        /// Trims the graph so that edges between this node and tail lie on some path from this node
        /// to tail. It returns true with no change when this node is tail, and false with no change
        /// when tail is unreachable. The forward pass removes out-edges whose destination cannot
        /// reach tail. The backward pass from tail removes in-edges whose source this node cannot
        /// reach. Edges leaving tail and edges entering this node are left alone, because each pass
        /// skips its end node.
        /// </summary>
        internal bool CleanSubgraph(Node tail)
        {
            if (this == tail)
            {
                return true;
            }

            if (!CanReach(tail))
            {
                return false;
            }

            {
                var visited = new HashSet<Node>();
                var curr = new Queue<Node>();
                visited.Add(this);
                curr.Enqueue(this);
                while (curr.Any())
                {
                    var node = curr.Dequeue();
                    if (node == tail)
                    {
                        continue;
                    }

                    // ToList takes a copy because RemoveOutEdge changes node.OutEdges during the
                    // loop.
                    foreach (var edge in node.OutEdges.ToList())
                    {
                        // Each check runs a fresh depth-first search, so this pass costs one
                        // reachability search per edge examined.
                        if (edge.DstNode.CanReach(tail))
                        {
                            if (visited.Add(edge.DstNode))
                            {
                                curr.Enqueue(edge.DstNode);
                            }
                        }
                        else
                        {
                            node.RemoveOutEdge(edge);
                        }
                    }
                }
            }

            {
                var visited = new HashSet<Node>();
                var curr = new Queue<Node>();
                visited.Add(tail);
                curr.Enqueue(tail);

                while (curr.Any())
                {
                    var node = curr.Dequeue();
                    if (node == this)
                    {
                        continue;
                    }

                    // Copied again, because RemoveOutEdge on the source edits this node's InEdges.
                    foreach (var edge in node.InEdges.ToList())
                    {
                        // Asks whether the start node reaches the edge's source; a side branch
                        // that feeds into the region from outside loses its edge here.
                        if (CanReach(edge.SrcNode))
                        {
                            if (visited.Add(edge.SrcNode))
                            {
                                curr.Enqueue(edge.SrcNode);
                            }
                        }
                        else
                        {
                            edge.SrcNode.RemoveOutEdge(edge);
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Depth-first reachability along out-edges; a node counts as reaching itself.
        /// </summary>
        internal bool CanReach(Node tail)
        {
            return CanReach(tail, new HashSet<Node>());
        }

        /// <summary>
        /// The shared visited set means each node is expanded at most once across the whole search,
        /// so cycles cannot make it loop.
        /// </summary>
        private bool CanReach(Node tail, HashSet<Node> visited)
        {
            visited.Add(this);

            if (this == tail)
            {
                return true;
            }

            foreach (var edge in OutEdges)
            {
                var newNode = edge.DstNode;
                if (visited.Contains(newNode)) continue;
                if (newNode.CanReach(tail, visited))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Detects a directed cycle among the nodes reachable from this one.
        /// </summary>
        internal bool HasCycle()
        {
            return HasCycle(new HashSet<Node>(), new HashSet<Node>());
        }

        /// <summary>
        /// Depth-first search with two sets: exploring holds the current path, and explored holds
        /// finished nodes. Meeting a node still on the path means a back edge and so a cycle.
        /// Finished nodes are skipped because their subgraph has already been searched. Example:
        /// for A→B→A, expanding B finds A in exploring.
        /// </summary>
        private bool HasCycle(HashSet<Node> exploring, HashSet<Node> explored)
        {
            exploring.Add(this);
            foreach (var edge in OutEdges)
            {
                var newNode = edge.DstNode;
                if (exploring.Contains(newNode))
                {
                    return true;
                }

                if (!explored.Contains(newNode))
                {
                    if (newNode.HasCycle(exploring, explored))
                    {
                        return true;
                    }
                }
            }

            exploring.Remove(this);
            explored.Add(this);
            return false;
        }

        /// <summary>
        /// Yields each reachable node that has no out-edges, once each, in depth-first order.
        /// </summary>
        internal IEnumerable<Node> GetTerminalNodes()
        {
            return GetTerminalNodes(new HashSet<Node>());
        }

        /// <summary>
        /// Lazy iterator: the visited set fills as the sequence is enumerated and is shared by
        /// every recursion level, so a node reached by two routes is expanded only once.
        /// </summary>
        private IEnumerable<Node> GetTerminalNodes(HashSet<Node> visited)
        {
            visited.Add(this);

            if (OutEdges.Any())
            {
                foreach (var edge in OutEdges)
                {
                    var newNode = edge.DstNode;
                    if (visited.Contains(newNode)) continue;
                    foreach (var terminalNode in newNode.GetTerminalNodes(visited))
                    {
                        yield return terminalNode;
                    }
                }
            }
            else
            {
                yield return this;
            }
        }

        /// <summary>
        /// Yields this node and every node reachable from it, in depth-first pre-order, each once.
        /// </summary>
        internal IEnumerable<Node> GetAllNodes()
        {
            return GetAllNodes(new HashSet<Node>());
        }

        /// <summary>
        /// The set is created once per outer call, so enumerating the same returned sequence a
        /// second time starts with every node already visited and yields only this node.
        /// </summary>
        private IEnumerable<Node> GetAllNodes(HashSet<Node> visited)
        {
            visited.Add(this);
            yield return this;

            foreach (var edge in OutEdges)
            {
                var newNode = edge.DstNode;
                if (visited.Contains(newNode)) continue;
                foreach (var newNode2 in newNode.GetAllNodes(visited))
                {
                    yield return newNode2;
                }
            }
        }

        /// <summary>
        /// Yields every edge reachable from this node exactly once, in depth-first order.
        /// </summary>
        internal IEnumerable<Edge> GetAllEdges()
        {
            return GetAllEdges(new HashSet<Edge>());
        }

        /// <summary>
        /// Only edges are tracked, not nodes: a node reached by several edges has its OutEdges
        /// scanned again each time, but visited.Add filters out edges already yielded.
        /// </summary>
        private IEnumerable<Edge> GetAllEdges(HashSet<Edge> visited)
        {
            foreach (var edge in OutEdges)
            {
                if (!visited.Add(edge)) continue;
                yield return edge;
                foreach (var newEdge in edge.DstNode.GetAllEdges(visited))
                {
                    yield return newEdge;
                }
            }
        }

        /// <summary>
        /// Looks for where a problem label that starts at this node ends, and adds a
        /// startExpression marker edge from this node to that point. Viterbi runs with Re and
        /// onlyFullPath false, so candidate paths may end at any node in a final state, as long as
        /// the graph has a single terminal node. Each path is scanned edge by edge, comparing each
        /// item with the item after it, until a rule picks bestNode. A path where no rule fires
        /// adds nothing. Each candidate path can add one edge.
        /// </summary>
        internal void AddProblemLabelEdge(PageImage pi)
        {
            // Results are produced lazily, so each pass of the loop below pulls the next best path
            // from the search.
            var results = Viterbi(pi, Re, setLabels: false, onlyFullPath: false);

            foreach (var result in results)
            {
                Node bestNode = null;
                // Set when a '(' with probability above 0.75 is seen, and it stays set for the
                // rest of the path.
                var searchingForLParen = false;
                // True only when that '(' sits on the second edge (i is 1); a later ')' is then
                // sent to EvaluateExpressionClosely.
                var needsInitialCheck = false;
                for (int i = 0; i < result.Item2.Count; i++)
                {
                    var nfiBefore = result.Item2[i].NeighborFormatItem;
                    // A destination at a terminal node has no out edge, so nothing follows it.
                    var nfiAfter = result.Item2[i].DstNode.OutEdges.FirstOrDefault()?.NeighborFormatItem;
                    // A marker that stands for a box is measured through that box; a box is null
                    // when there is no item or no box. nfiAfter comes from the destination's first
                    // out-edge in set order, which need not be the next edge of this path.
                    var boxBefore = nfiBefore as Box ?? ((nfiBefore as Marker)?.Box);
                    var boxAfter = nfiAfter as Box ?? ((nfiAfter as Marker)?.Box);
                    
                    // A following startSystem marker ends the label at once, whatever the spacing.
                    if (boxBefore != null && nfiAfter is Marker && (nfiAfter as Marker).GetLabel() == "startSystem")
                    {
                        bestNode = result.Item2[i].DstNode;
                        break;
                    }

                    // Check for dot.
                    if (boxBefore != null && boxAfter != null)
                    {
                        if (boxAfter.IsCenterDot())
                        {
                            // A centre dot whose bottom lies within CharScale/8 of the previous
                            // box's bottom is relabelled as a period with probability 1, which
                            // changes the box for all later uses. Example: CharScale 40 gives 5,
                            // so bottoms of 120 and 123 qualify.
                            if (Math.Abs(boxBefore.Bottom - boxAfter.Bottom) < pi.CharScale/8)
                            {
                                boxAfter.ProbabilityDictionary = new Dictionary<string, double>()
                                {
                                    {".", 1}
                                };
                            }
                        }

                        // The previous item counts as a dot if it is one, or if its largest-area
                        // element is one.
                        if (boxBefore.IsDot() ||
                            boxBefore.OrderByDescending(x => x.Area()).First().IsDot())
                        {
                            // After a dot, a fraction, a radical, a horizontal line, or a gap
                            // wider than a quarter of CharScale ends the label; with CharScale 40
                            // the gap must exceed 10.
                            if ((boxAfter is FractionBox || boxAfter is RadicalBox || boxAfter.IsHorizontalLine()) ||
                                (boxAfter.Left - boxBefore.Right > pi.CharScale/4))
                            {
                                // Epsilon transition from startExpression.
                                bestNode = result.Item2[i].DstNode;
                                break;
                            }
                        }

                        // Check for Rparen.
                        if (!(boxBefore is ConnectedComponentBox || boxBefore is CharacterBox) ||
                            boxBefore.ProbabilityDictionary == null)
                        {
                            // Only connected-component or character boxes with a probability
                            // dictionary are read for parentheses; any other item stops the scan
                            // of this path, with bestNode still null.
                            break;
                        }

                        double lParenProb;
                        // The first confident '(' switches to searching mode and skips the ')'
                        // checks for this edge.
                        if (!searchingForLParen && 
                            boxBefore.ProbabilityDictionary.TryGetValue("(", out lParenProb) && lParenProb > .75)
                        {
                            searchingForLParen = true;
                            needsInitialCheck = (i == 1);
                        }
                        else
                        {
                            double rParenProb;
                            // A confident ')' does one of two things. If no '(' was seen, it ends
                            // the label when the gap after it is wide. If the label was opened by
                            // a '(' on the second edge, it is checked closely.
                            if (boxBefore.ProbabilityDictionary.TryGetValue(")", out rParenProb) && rParenProb > .75)
                            {
                                // With CharScale 40, a gap of 11 or more after the ')' qualifies.
                                if (!searchingForLParen && (boxAfter.Left - boxBefore.Right > pi.CharScale/4))
                                {
                                    // This is nonstandard formatting, so I'll let it go.
                                    bestNode = result.Item2[i].DstNode;
                                    break;
                                }

                                if (needsInitialCheck)
                                {
                                    bestNode = EvaluateExpressionClosely(pi, boxBefore, boxAfter, result.Item2, i);
                                    if (bestNode != null)
                                    {
                                        break;
                                    }
                                }
                            }
                            else if (!searchingForLParen && i == result.Item2.Count - 1)
                            {
                                // When no '(' was seen, only the last edge of the path is checked
                                // closely.
                                bestNode = EvaluateExpressionClosely(pi, boxBefore, boxAfter, result.Item2, i);
                                if (bestNode != null)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }

                if (bestNode == null)
                {
                    continue;
                }

                // Found a place for a problem label edge.
                var srcNode = this;
                // The new edge runs from this node straight to the chosen node, giving the graph
                // an alternative route over the label's edges.
                var dstNode = bestNode;

                // Add a start problem label.
                var marker = new Marker("")
                {
                    ProbabilityDictionary = new Dictionary<string, double>()
                    {
                        {"startExpression", 0.136}
                    }
                };
                // The marker carries only startExpression at 0.136, so a later search sees a
                // single label on this edge.
                var edge = new Edge(marker, srcNode, dstNode, 1);
                srcNode.AddOutEdge(edge);

                // When logging, every boxed item on the path is drawn in green, including markers
                // through their box.
                var log = pi.Log;
                if (log != null)
                {
                    var action = log.Log("Problem Label Graph");
                    foreach (var edgeInResult in result.Item2)
                    {
                        var mes = edgeInResult.NeighborFormatItem as Marker;
                        var box = edgeInResult.NeighborFormatItem as Box;
                        if (box != null || (mes != null && mes.Box != null))
                            action.Drawables.Add(new BoxDrawable((box ?? mes.Box), LineDrawable.ColorType.Green));
                    }
                }
            }
        }

        /// <summary>
        /// Decides from spacing and the neighbor table whether the label ends after the item at
        /// position i, returning that edge's destination or null. With no neighbor table it returns
        /// null. The branches are tried in order: horizontal line, then fraction or radical, then
        /// any other item with a non-empty best string.
        /// </summary>
        private Node EvaluateExpressionClosely(PageImage pi, Box boxBefore, Box boxAfter, List<Edge> result, int i)
        {
            Node bestNode = null;
            var nt = pi.GetNeighborTable();
            if(nt != null)
            {
                var strBefore = boxBefore.BestString;
                var strAfter = boxAfter.BestString;

                if (boxAfter.IsHorizontalLine())
                {
                    if (i + 2 < result.Count)
                    {
                        // Epsilon transition from startExpression
                        var gap1 = boxAfter.Left - boxBefore.Right;
                        // The gap after the line is taken to the item two edges further along the
                        // path; a non-box item there leaves the result null.
                        var otherBox = result[i + 2].NeighborFormatItem as Box;
                        if (otherBox != null)
                        {
                            var gap2 = otherBox.Left - boxAfter.Right;
                            // Example: a gap of 30 before the line and 10 after it gives 30 > 20,
                            // so the label ends here.
                            if (gap1 > 2*gap2)
                            {
                                bestNode = result[i].DstNode;
                            }
                        }
                    }
                }
                else if (boxAfter is FractionBox || boxAfter is RadicalBox)
                {
                    // A fraction or radical must sit more than half a CharScale away.
                    if (boxAfter.Left - boxBefore.Right > pi.CharScale/2)
                    {
                        bestNode = result[i].DstNode;
                    }
                }
                else if (strAfter != "")
                {
                    // Other items need a gap wider than a full CharScale before the table is
                    // consulted.
                    if (boxAfter.Left - boxBefore.Right > pi.CharScale)
                    {
                        var transProbNormal = nt.GetProbFor(strBefore, NeighborTable.Context.Layout.Unknown,
                            NeighborTable.Context.Spacing.Unknown, strAfter);
                        // The exponent route multiplies the two table steps through startExp, as
                        // in the start-exponent route of CalcViterbi.
                        var transProbExp = nt.GetProbFor(strBefore, NeighborTable.Context.Layout.Unknown,
                            NeighborTable.Context.Spacing.Unknown, "startExp")*
                                 nt.GetProbFor("startExp", NeighborTable.Context.Layout.Unknown,
                            NeighborTable.Context.Spacing.Unknown, strAfter);
                        // The label ends here only if both the direct and the exponent routes
                        // score below 0.01.
                        if (Math.Max(transProbExp, transProbNormal) < 0.01)
                        {
                            bestNode = result[i].DstNode;
                        }

                        // An opening '(' or '[' after such a gap ends the label, whatever the
                        // table says.
                        if (strAfter == "(" || strAfter == "[")
                        {
                            if (boxAfter.Left - boxBefore.Right > pi.CharScale)
                            {
                                bestNode = result[i].DstNode;
                            }
                        }
                    }
                }
            }

            return bestNode;
        }

        /// <summary>
        /// True when the machine accepts at least one full path from this node to the graph's
        /// single terminal node. Any stops after the first result, but the whole trellis is
        /// computed before that result is produced.
        /// </summary>
        public bool HasPath(PageImage pi, Machine machine)
        {
            var results = Viterbi(pi, machine, setLabels: false, onlyFullPath: true);
            return results.Any();
        }

        /// <summary>
        /// Iterator: nothing runs, not even the reset, until the caller starts enumerating. It
        /// yields (items, edges, strings) paths in descending score order, one per final trellis
        /// entry, until those entries run out. With onlyFullPath only entries at the terminal node
        /// count; otherwise entries at every processed node in a final machine state count.
        /// setLabels writes each entry's label into its item during backtracking, so a later path
        /// overwrites labels on items it shares with an earlier one.
        /// </summary>
        public IEnumerable<Tuple<List<INeighborFormatItem>, List<Edge>, List<string>>> Viterbi(PageImage pi, Machine machine,
                                                                            bool setLabels, bool onlyFullPath)
        {
            // Logging counts what is reachable before the run; edge labels are summed over the
            // probability dictionaries.
            if (pi.Log != null)
            {
                var action = pi.Log.Log("Viterbi");

                var reachableNodes = GetAllNodes();
                var reachableEdges = GetAllEdges().ToList();

                action.Info.Add($"{reachableNodes.Count()} nodes");
                action.Info.Add($"{reachableEdges.Count()} edges");

                int edgeLabelCount = 0;
                foreach (var edge in reachableEdges)
                {
                    var probdict = edge.NeighborFormatItem.GetProbabilityDictionary();
                    if (probdict != null)
                    {
                        edgeLabelCount += probdict.Count;
                    }
                }
                action.Info.Add($"{edgeLabelCount} edge labels");
            }

            // Reset stuff.
            {
                // Clears trellises and flags on every reachable node and edge, so entries from an
                // earlier run cannot leak into this one.
                var bfsQueue = new Queue<Node>();
                var bfsVisited = new HashSet<Node>();
                bfsQueue.Enqueue(this);
                while (bfsQueue.Any())
                {
                    var node = bfsQueue.Dequeue();
                    node._viterbiTrellisesByState = new Dictionary<IMachineState, ViterbiTrellis>();
                    node.ViterbiVisited = false;
                    node.IsViterbiHead = false;
                    foreach (var edge in node.OutEdges)
                    {
                        edge.ViterbiVisited = false;
                        if (bfsVisited.Add(edge.DstNode))
                        {
                            bfsQueue.Enqueue(edge.DstNode);
                        }
                    }
                }

            }

            var terminalNodes = new List<Node>();
            var allNodes = new List<Node>();
            var nodesToConsider = new List<Node>() {this};
            IsViterbiHead = true;
            // Kahn-style ordering: a node is processed only after CalcViterbi on its sources has
            // visited all of its in-edges, so every entry arriving at it exists before it pushes
            // its own entries onward.
            while (nodesToConsider.Any())
            {
                // Choose the first node that's eligible, i.e., all of its incoming edges have been visited.
                var n = nodesToConsider.FirstOrDefault(
                    node =>
                        node.IsViterbiHead ||
                        node.InEdges.All(inEdge => inEdge.ViterbiVisited));

                // No eligible node means some in-edge can never be visited, for example an edge
                // from a node this search cannot reach, or a cycle; the run then yields nothing.
                if (n == null)
                {
                    yield break;
                }

                nodesToConsider.Remove(n);

                // CalcViterbi marks n's out-edges as visited, and that is what makes its
                // successors eligible.
                n.CalcViterbi(pi, machine);

                allNodes.Add(n);

                if (!n.OutEdges.Any())
                {
                    terminalNodes.Add(n);
                }

                foreach (var nNext in n.OutEdges.Select(edge => edge.DstNode))
                {
                    // The node flag only stops a node from being queued twice; eligibility is
                    // still decided by its in-edges.
                    if (!nNext.ViterbiVisited)
                    {
                        nNext.ViterbiVisited = true;
                        nodesToConsider.Add(nNext);
                    }
                }
            }

            // Results exist only when exactly one reachable node has no out-edges.
            if (terminalNodes.Count != 1)
            {
                yield break;
            }

            var finalTrellisEntries = new List<TrellisEntry>();
            var finalNodes = onlyFullPath ? terminalNodes : allNodes;
            foreach (var finalNode in finalNodes)
            {
                foreach (var stateAndTrellis in finalNode._viterbiTrellisesByState)
                {
                    var state = stateAndTrellis.Key;
                    var trellis = stateAndTrellis.Value;
                    if (machine.InFinal(state))
                    {
                        finalTrellisEntries.AddRange(trellis.GetTrellisEntries());
                    }
                }
            }

            // Each pass takes the best remaining final entry, so results come best-first and each
            // final entry is used once; the loop ends when the entries run out or the caller stops
            // enumerating.
            for (int triesLeft = int.MaxValue; triesLeft > 0; triesLeft--)
            {
                if (!finalTrellisEntries.Any())
                {
                    yield break;
                }

                // Find the overall top trellis entry from all final ones.
                var trellisEntry = finalTrellisEntries.OrderByDescending(te => te.Score).First();
                finalTrellisEntries.Remove(trellisEntry);

                // Traverse backwards.
                var nfiList = new List<INeighborFormatItem>();
                var edgeList = new List<Edge>();
                var stringList = new List<string>();
                // Backtracking follows PrevTrellisEntry links back to the entry created at the
                // head, whose link is null.
                for (; trellisEntry != null; trellisEntry = trellisEntry.PrevTrellisEntry)
                {
                    var currentNfi = trellisEntry.Edge.NeighborFormatItem;
                    if (setLabels)
                    {
                        currentNfi.SetLabel(trellisEntry.Label);
                    }
                    nfiList.Add(currentNfi);

                    // The exponent marker is added after its item here, so after the reversal
                    // below it comes before the item. Example: a start-exponent entry for item X
                    // gives [X, startExp], which reverses to [startExp, X].
                    trellisEntry.AppendExponentMarker(nfiList);
                    // Each entry's strings are added backwards, so the final reversal restores
                    // them in forward order: space token, exponent marker, space token, label.
                    trellisEntry.AppendStrings(stringList);

                    edgeList.Add(trellisEntry.Edge);
                }
                nfiList.Reverse();
                edgeList.Reverse();
                stringList.Reverse();

                yield return Tuple.Create(nfiList, edgeList, stringList);
            }
        }

        /// <summary>
        /// Feeds a spacing token to the machine before a label: big spacing sends \S, small spacing
        /// sends \s, and unknown spacing leaves both the state and stringList unchanged. Each token
        /// sent is also added to stringList, so that backtracking can report it.
        /// </summary>
        public IMachineState TransitionSpace(IMachineState state, NeighborTable.Context.Spacing space, Machine m, List<string> stringList)
        {
            switch (space)
            {
                case NeighborTable.Context.Spacing.Big:
                    stringList.Add(@"\S");
                    return m.Transition(state, @"\S");

                case NeighborTable.Context.Spacing.Small:
                    stringList.Add(@"\s");
                    return m.Transition(state, @"\s");
            }
            return state;
        }

        /// <summary>
        /// Extends every entry that arrived at this node across each out-edge and each label in the
        /// edge's probability dictionary, writing the results into the destination's trellis. The
        /// head starts from the machine's start state with the emission score alone. Other nodes
        /// try three routes for each earlier entry: the label alone, the label after startExp, and
        /// the label after endExp, each with spacing tokens. A route is kept only if the machine
        /// does not fail. Scores are sums of natural logarithms.
        /// </summary>
        private void CalcViterbi(PageImage pi, Machine machine)
        {
            var nt = pi.GetNeighborTable();
            // For a non-head node, the states come from entries its predecessors already wrote
            // here.
            var allPossibleStates = IsViterbiHead
                ? new List<IMachineState>() {machine.GetStartState()}
                : _viterbiTrellisesByState.Keys.ToList();
            foreach (var edge in OutEdges)
            {
                // Marked before any entry is computed; Viterbi relies on this flag to make
                // destinations eligible.
                edge.ViterbiVisited = true;
                foreach (var state in allPossibleStates)
                {
                    var labels = edge.NeighborFormatItem.GetProbabilityDictionary().Keys;
                    foreach (var label in labels)
                    {
                        // A zero emission probability gives negative infinity, which ranks the
                        // entry last.
                        var emissionProbLog = Math.Log(EstimateEmissionProbability(label, edge.NeighborFormatItem));
                        if (!IsViterbiHead)
                        {
                            var trellis = _viterbiTrellisesByState[state];
                            foreach (var prevLabel in trellis.Trellis.Keys)
                            {
                                var teList = trellis.Trellis[prevLabel];
                                foreach (var te in teList)
                                {
                                    var prevScore = te.Score;

                                    var spacingType = NeighborTable.Context.Spacing.Unknown;
                                    // Spacing is measured between the earlier entry's item and
                                    // this edge's item: 1 means small, 2 means big, and 0 leaves
                                    // it Unknown.
                                    var spaceStatus = GetSpacingId(te.Edge.NeighborFormatItem, edge.NeighborFormatItem, pi.CharScale);
                                    if (spaceStatus == 1)
                                        spacingType = NeighborTable.Context.Spacing.Small;
                                    if (spaceStatus == 2)
                                        spacingType = NeighborTable.Context.Spacing.Big;

                                    // With layout and spacing info.
                                    {
                                        // One minus the table's probabilities that each skippable
                                        // marker follows prevLabel. Example: markers at 0.1 and
                                        // 0.05 give 0.85, whose log is about -0.163. Only the
                                        // normal route adds this term.
                                        double complementProb = 1;
                                        foreach (var skippableMarker in Marker.SkippableMarkers)
                                        {
                                            complementProb -= nt.GetProbFor(prevLabel, 
                                                NeighborTable.Context.Layout.Unknown, 
                                                spacingType, 
                                                skippableMarker);
                                        }
                                        var transitionProbLog = Math.Log(complementProb);

                                        // Normal:
                                        {
                                            var stringList = new List<string>();
                                            var nextState = TransitionSpace(state, spacingType, machine, stringList);
                                            nextState = machine.Transition(nextState, label);
                                            stringList.Add(label);
                                            if (!machine.InFailedState(nextState))
                                            {
                                                // Observation is the table's probability that label
                                                // follows the earlier entry's label at this spacing.
                                                var observeProb = nt.GetProbFor(te.Label,
                                                    NeighborTable.Context.Layout.Unknown, spacingType, label);
                                                var observeProbLog = Math.Log(observeProb);
                                                var exponentProbLog =
                                                    Math.Log(edge.GetExponentTransitionProbability(te.Edge, te.Label, label,
                                                        pi, Edge.ExponentType.None));
                                                var score = prevScore + transitionProbLog + observeProbLog + exponentProbLog +
                                                            emissionProbLog;
                                                // The new entry links back to te so the path can be
                                                // rebuilt, and it keeps the strings fed to the
                                                // machine for this step.
                                                edge.DstNode.UpdateTrellisEntry(nextState, label, score, te, "", edge, stringList);
                                            }
                                        }

                                        // Start exponent path:
                                        {
                                            var stringList = new List<string>();
                                            var nextState = TransitionSpace(state, spacingType, machine, stringList);
                                            nextState = machine.Transition(nextState, "startExp");
                                            stringList.Add("startExp");
                                            nextState = TransitionSpace(nextState, spacingType, machine, stringList);
                                            nextState = machine.Transition(nextState, label);
                                            stringList.Add(label);
                                            if (!machine.InFailedState(nextState))
                                            {
                                                // The exponent marker is scored as an extra step:
                                                // the earlier label to startExp, then startExp to
                                                // label, added in log space.
                                                var observeProbLog =
                                                    Math.Log(nt.GetProbFor(te.Label, NeighborTable.Context.Layout.Unknown, spacingType, "startExp")) +
                                                    Math.Log(nt.GetProbFor("startExp", NeighborTable.Context.Layout.Unknown, spacingType, label));
                                                var exponentProbLog =
                                                    Math.Log(edge.GetExponentTransitionProbability(te.Edge, te.Label, label, pi,
                                                        Edge.ExponentType.Start));
                                                var score = prevScore + observeProbLog + exponentProbLog + emissionProbLog;
                                                edge.DstNode.UpdateTrellisEntry(nextState, label, score, te, "startExp", edge, stringList);
                                            }
                                        }

                                        // End exponent path:
                                        {
                                            // Mirrors the start route with endExp; neither
                                            // exponent route adds the skippable-marker term.
                                            var stringList = new List<string>();
                                            var nextState = TransitionSpace(state, spacingType, machine, stringList);
                                            nextState = machine.Transition(nextState, "endExp");
                                            stringList.Add("endExp");
                                            nextState = TransitionSpace(nextState, spacingType, machine, stringList);
                                            nextState = machine.Transition(nextState, label);
                                            stringList.Add(label);
                                            if (!machine.InFailedState(nextState))
                                            {
                                                var observeProbLog =
                                                    Math.Log(nt.GetProbFor(te.Label, NeighborTable.Context.Layout.Unknown, spacingType, "endExp")) +
                                                    Math.Log(nt.GetProbFor("endExp", NeighborTable.Context.Layout.Unknown, spacingType, label));
                                                var exponentProbLog =
                                                    Math.Log(edge.GetExponentTransitionProbability(te.Edge, te.Label, label, pi,
                                                        Edge.ExponentType.End));
                                                var score = prevScore + observeProbLog + exponentProbLog + emissionProbLog;
                                                edge.DstNode.UpdateTrellisEntry(nextState, label, score, te, "endExp", edge, stringList);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The head has no earlier entry, so there is no spacing, transition or
                            // observation term: the score is the emission log alone, and the
                            // back-link is null.
                            var stringList = new List<string>();
                            var nextState = machine.Transition(state, label);
                            stringList.Add(label);
                            if (!machine.InFailedState(nextState))
                            {
                                edge.DstNode.UpdateTrellisEntry(nextState, label, emissionProbLog, null, "", edge, stringList);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For one machine state at one node, holds entries grouped by label, with each list sorted
        /// best-first and capped at MaxViterbiIterations.
        /// </summary>
        class ViterbiTrellis
        {
            public IEnumerable<TrellisEntry> GetTrellisEntries()
            {
                return Trellis.Values.SelectMany(teList => teList);
            }

            public readonly Dictionary<string, List<TrellisEntry>> Trellis = new Dictionary<string, List<TrellisEntry>>();
        }

        /// <summary>
        /// One step of a scored path: the label chosen for Edge's item, the total log score so far,
        /// and the previous step. StringList holds the tokens this step fed to the machine, and
        /// AppendExponentMarker adds the marker the step inserted, if there was one.
        /// </summary>
        abstract class TrellisEntry
        {
            public string Label;
            public double Score;
            public Edge Edge;
            public TrellisEntry PrevTrellisEntry;
            public List<string> StringList = new List<string>();
            public abstract void AppendExponentMarker(List<INeighborFormatItem> nfiList);

            public void AppendStrings(List<string> stringList)
            {
                List<string> reversedStrings = StringList.ToList();
                reversedStrings.Reverse();
                stringList.AddRange(reversedStrings);
            }

            // These are for debugging.
            public double debugPrevScore;
            public double debugTransitionProbLog;
            public double debugEmissionProbLog;
            public double debugExponentProbLog;
        }

        /// <summary>
        /// A step reached through an inserted startExp; backtracking adds a new startExp marker for
        /// it.
        /// </summary>
        class StartExpTrellisEntry : TrellisEntry
        {
            public override void AppendExponentMarker(List<INeighborFormatItem> nfiList)
            {
                nfiList.Add(new Marker("startExp"));
            }
        }

        /// <summary>
        /// A step reached through an inserted endExp; backtracking adds a new endExp marker for it.
        /// </summary>
        class EndExpTrellisEntry : TrellisEntry
        {
            public override void AppendExponentMarker(List<INeighborFormatItem> nfiList)
            {
                nfiList.Add(new Marker("endExp"));
            }
        }

        /// <summary>
        /// A step with no inserted marker, so backtracking adds nothing for it.
        /// </summary>
        class NoExpTrellisEntry : TrellisEntry
        {
            public override void AppendExponentMarker(List<INeighborFormatItem> nfiList)
            { }
        }

        /// <summary>
        /// Stores a candidate at this node under its machine state and label, creating the trellis
        /// and the list on first use. A full list takes the candidate only if it beats the lowest
        /// score, so a tie with the lowest score is dropped. exponentLabel picks the entry type,
        /// and any value other than startExp or endExp gives a plain entry.
        /// </summary>
        private void UpdateTrellisEntry(IMachineState state, string label, double score, TrellisEntry prevTrellisEntry, string exponentLabel, Edge edge, List<string> stringList)
        {
            ViterbiTrellis trellis;
            if (!_viterbiTrellisesByState.TryGetValue(state, out trellis))
            {
                trellis = new ViterbiTrellis();
                _viterbiTrellisesByState[state] = trellis;
            }

            List<TrellisEntry> teList;
            if (!trellis.Trellis.TryGetValue(label, out teList))
            {
                teList = new List<TrellisEntry>();
                trellis.Trellis[label] = teList;
            }

            if (teList.Count < MaxViterbiIterations || score > teList.Last().Score)
            {
                TrellisEntry teNew;
                switch (exponentLabel)
                {
                    case "startExp":
                        teNew = new StartExpTrellisEntry() {Edge = edge, Label = label, PrevTrellisEntry = prevTrellisEntry, Score = score};
                        break;
                    case "endExp":
                        teNew = new EndExpTrellisEntry() { Edge = edge, Label = label, PrevTrellisEntry = prevTrellisEntry, Score = score };
                        break;
                    default:
                        teNew = new NoExpTrellisEntry() { Edge = edge, Label = label, PrevTrellisEntry = prevTrellisEntry, Score = score };
                        break;
                }
                teNew.StringList = stringList;
                AddTrellisEntryToList(teNew, teList, MaxViterbiIterations);
            }
        }

        /// <summary>
        /// Appends the entry and swaps it up past lower scores, stopping at an equal or higher
        /// score so that earlier entries win ties, then trims the list to maxCount. Example: [-1,
        /// -3, -5] plus -2 becomes [-1, -2, -3, -5]. It returns the lowest kept score when the list
        /// is full, and negative infinity otherwise.
        /// </summary>
        private static double AddTrellisEntryToList(TrellisEntry te, List<TrellisEntry> teList, int maxCount)
        {
            teList.Add(te);
            var newScore = te.Score;
            for (int i = teList.Count - 1; i > 0; i--)
            {
                var oldScore = teList[i - 1].Score;
                if (newScore > oldScore)
                {
                    var temp = teList[i - 1];
                    teList[i - 1] = teList[i];
                    teList[i] = temp;
                }
                else
                {
                    break;
                }
            }

            while (teList.Count > maxCount)
            {
                teList.RemoveAt(teList.Count - 1);
            }

            var newThreshold = Double.NegativeInfinity;
            if (teList.Count >= maxCount)
            {
                newThreshold = teList.Last().Score;
            }
            return newThreshold;
        }

        /// <summary>
        /// Reads the item's probability for label, scoring left| and right| under the plain | key;
        /// a missing key gives 0.
        /// </summary>
        private static double EstimateEmissionProbability(string label, INeighborFormatItem nfi)
        {
            if (label == "left|" || label == "right|")
            {
                label = "|";
            }

            if (nfi.GetProbabilityDictionary().ContainsKey(label))
                return nfi.GetProbabilityDictionary()[label];
            else return 0;
        }
        
        /// <summary>
        /// Gets a '1' if they should be assumed to be spaced small, '2' if spaced big, '0' otherwise.
        /// </summary>
        public static int GetSpacingId(INeighborFormatItem prev, INeighborFormatItem curr, int charScale)
        {
            var boxPrev = prev as Box;
            var markerPrev = prev as Marker;
            var boxCurr = curr as Box;
            var markerCurr = curr as Marker;

            // At least one side must be a box; two markers are never compared.
            if (boxPrev == null && boxCurr == null)
            {
                // Nothing to compare here.
                return 0;
            }

            if ((markerPrev != null && markerPrev.XPos == null) 
                || (markerCurr != null && markerCurr.XPos == null))
            {
                // No valid measure of distance for markers without a box.
                return 0;
            }

            var labelPrev = (markerPrev != null ? markerPrev.Label : null);
            var labelCurr = (markerCurr != null ? markerCurr.Label : null);
            // Spacing right after a start marker, next to a delimiter marker, or before an end
            // marker is treated as unknown.
            if (Marker.StartMarkers.Contains(labelPrev))
            {
                return 0;
            }

            if (Marker.DelimMarkers.Contains(labelPrev) || Marker.DelimMarkers.Contains(labelCurr))
            {
                // We don't really know how they're spaced.
                return 0;
            }

            if (Marker.EndMarkers.Contains(labelCurr))
            {
                return 0;
            }

            var strPrev = (boxPrev != null ? boxPrev.GetLabel() : "");
            var strCurr = (boxCurr != null ? boxCurr.GetLabel() : "");
            // Distance runs from the previous item's right edge, or a marker's XPos, to the
            // current item's left edge or XPos.
            var xCurr = (boxCurr != null ? (int?) boxCurr.Left : markerCurr.XPos);
            var xPrev = (boxPrev != null ? (int?) boxPrev.Right : markerPrev.XPos);

            var dist = (xCurr - xPrev);
            
            // With charScale 20 the threshold is 20/4 = 5 under integer division: a gap of 4 is
            // small, a gap of 5 or more is big, and overlapping items give a negative gap and
            // count as small.
            if (dist < charScale/4)
                return 1; // Consider tightly spaced.

            return 2; // Consider loosely spaced.
        }

        private static void ViterbiLog(PageImage pi, Edge edge)
        {
        }

        /// <summary>
        /// Merges two nodes into a new one by repointing all of their edges at it. The edge objects
        /// themselves move, and the merged node is returned. An edge that joins this node and other
        /// becomes a self-loop, which the cycle assertion reports. This node and other keep their
        /// own edge sets as they were.
        /// </summary>
        internal Node CoalesceWith(Node other)
        {
            var coalesceNode = new Node();
            foreach (var edge in this.InEdges)
            {
                edge.DstNode = coalesceNode;
                coalesceNode.InEdges.Add(edge);
            }
            foreach (var edge in other.InEdges)
            {
                edge.DstNode = coalesceNode;
                coalesceNode.InEdges.Add(edge);
            }
            foreach (var edge in this.OutEdges)
            {
                edge.SrcNode = coalesceNode;
                coalesceNode.OutEdges.Add(edge);
            }
            foreach (var edge in other.OutEdges)
            {
                edge.SrcNode = coalesceNode;
                coalesceNode.OutEdges.Add(edge);
            }

            // HasCycle only looks at what is reachable from the new node.
            Debug.Assert(!coalesceNode.HasCycle(), "Cycle detected in CoalesceWith");

            return coalesceNode;
        }
    }
}
