/*
 * Scores character boxes with a neural network and adds context edges to a recognition graph
 * before a neighbor table picks the final characters. FindBestCharsConsideringContext runs Viterbi
 * searches over the graph with several pattern expressions. Each match adds a marker edge for a
 * problem label, a math function name, a word at the start of an expression or a short inner word,
 * and each marker holds one probability entry. ApplyContextInfo on the neighbor table then chooses
 * the result. Separately, FindSplitSeams, SplitCompletely and the TryMerge overloads split a box
 * along vertical seams or join boxes. MakeProbabilityDictionary fills each box's scores only once.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Ocr.Graph;
using Ocr.NeuralNetwork;
using Ocr.RegEx;

namespace Ocr
{
    /// <summary>
    /// Net scores boxes through MakeProbabilityDictionary, and the neighbor table given at
    /// construction is used by FindBestCharsConsideringContext and returned by GetNeighborTable.
    /// </summary>
    public class RecognitionEngine
    {
        /// <summary>
        /// Pattern for problem labels. After a startExpression marker it accepts one of several
        /// forms: one to three digits or a single letter, each optionally followed by one of ) . :
        /// ; or centerDot; the forms built with \. and ); a parenthesized one- or two-digit number
        /// or letter; or the punctuation alone. The path then ends with \S box box, and
        /// EvaluateExpressionClosely reads those final edges.
        /// </summary>
        private static readonly RegularExpression Re2 =
            new RegularExpression(
                @"{""startExpression""}{{digit digit? digit? {[).:;] | ""centerDot""}?}|{alpha {[).:;] | ""centerDot""}?}|{digit digit? \. )}|{alpha \. )}|{( digit digit? )}|{( alpha )}|{[).:;] | ""centerDot""}}{\S box box}", true);

        /// <summary>
        /// Pattern for a word at the start of an expression: a startExpression marker, at least
        /// three letters, an optional period or comma, then \S and one more item. AddStartWordEdges
        /// reads edge 1 as the first letter and the second-to-last edge as the end of the word
        /// region.
        /// </summary>
        private static readonly RegularExpression StartWordReg = new RegularExpression(@"""startExpression"" alpha alpha alpha alpha* [.,]? \S .", true);

        /// <summary>
        /// Matches any path that ends in one of twelve function names spelled letter by letter.
        /// AddMathWordEdges then tests each keyword against the trailing edges, so one path can
        /// yield several keywords: "arcsin" also ends in "sin", "arccos" in "cos" and "arctan" in
        /// "tan".
        /// </summary>
        private static readonly RegularExpression MathWordReg =
            new RegularExpression
            (
                @".*{{l o g}|{l n}|{l i m}|{s i n}|{c o s}|{t a n}|{s e c}|{c s c}|{c o t}|{a r c s i n}|{a r c c o s}|{a r c t a n}}"
                , true
            );

        /// <summary>
        /// Keys are the keywords tried in AddMathWordEdges and values become the marker labels;
        /// every key maps to itself.
        /// </summary>
        private static readonly Dictionary<string, string> SavedMathWords =
            new Dictionary<string, string>
            {
                {"log", "log"}
                , {"ln", "ln"}
                , {"lim", "lim"}
                , {"sin", "sin"}
                , {"cos", "cos"}
                , {"tan", "tan"}
                , {"sec", "sec"}
                , {"csc", "csc"}
                , {"cot", "cot"}
                , {"arcsin", "arcsin"}
                , {"arccos", "arccos"}
                , {"arctan", "arctan"}
            };

        /// <summary>
        /// Matches a short word between separators: any prefix ending in \S, one of nine words,
        /// then \S and one more item. AddInnerWordEdges reads the word's letters backwards starting
        /// from the second-to-last edge.
        /// </summary>
        private static readonly RegularExpression WordReg =
            new RegularExpression
            (
                @"{.* \S}{{f i n d}|{w h e n}|{a n d}|{f o r}|{i s}|{i f}|{o f}|{o r}|{t o}}{\S .}", true
            );

        /// <summary>
        /// Each accepted keyword produces an edge labeled "word", not the keyword itself, so these
        /// strings only drive letter matching.
        /// </summary>
        private static readonly List<string> SavedWords
            = new List<string> {"find", "when", "and", "for", "is", "if", "of", "or", "to"};

        /// <summary>
        /// Built with true and loaded from a file name or byte buffer by the constructors; every
        /// box dictionary in this class comes from its OutputDictionary.
        /// </summary>
        public NeuralNetwork.Network Net;
        /// <summary>
        /// Built with false and loaded through LoadWeights with no argument by both constructors
        /// that take weights.
        /// </summary>
        public NeuralNetwork.Network ExpoNet = new NeuralNetwork.Network(false);
        /// <summary>
        /// Set once by a constructor; the constructors without a table argument create a new
        /// NeighborTable.
        /// </summary>
        private readonly NeighborTable _neighborTable;

        /// <summary>
        /// Passes the file name, or null when none is given, straight through to Net.LoadWeights.
        /// </summary>
        public RecognitionEngine(string weightsFileName = null)
            : this(new NeighborTable(), weightsFileName)
        {
        }

        /// <summary>
        /// Same as the file-name form, but Net reads its weights from the given bytes.
        /// </summary>
        public RecognitionEngine(byte[] buffer)
            : this(new NeighborTable(), buffer)
        {
        }

        /// <summary>
        /// Chains to the file-name constructor with a null name.
        /// </summary>
        public RecognitionEngine(NeighborTable nt)
            : this(nt, (string) null)
        {
        }

        /// <summary>
        /// Net is created and loaded first, then ExpoNet, then the table is stored.
        /// </summary>
        public RecognitionEngine(NeighborTable nt, string weightsFileName)
        {
            Net = new NeuralNetwork.Network(true);
            Net.LoadWeights(weightsFileName);
            ExpoNet.LoadWeights();
            _neighborTable = nt;
        }

        /// <summary>
        /// Same order as the file-name constructor, with Net weights read from the buffer.
        /// </summary>
        public RecognitionEngine(NeighborTable nt, byte[] buffer)
        {
            Net = new NeuralNetwork.Network(true);
            Net.LoadWeights(buffer);
            ExpoNet.LoadWeights();
            _neighborTable = nt;
        }

        /// <summary>
        /// Runs the whole context pass on the graph rooted at fullGraph and returns the items
        /// chosen by ApplyContextInfo. Marker edges are added in a fixed order: problem labels
        /// first, then, when findWords is set, math words, start words and inner words. Math words
        /// must come before start words because AddStartWordEdges drops a start word whose letters
        /// already carry a math-word edge. The graph is changed in place, so a second call on the
        /// same graph sees the edges from the first.
        /// </summary>
        public List<INeighborFormatItem> FindBestCharsConsideringContext(Node fullGraph, PageImage pi, bool prune,
            bool findWords, out bool hadProblemLabel)
        {
            if (_neighborTable != null)
            {
                // Called with threshold 0.05 before any Viterbi search, so the searches and every
                // marker probability below work from the pruned dictionaries.
                fullGraph.PruneProbabilityDictionaries(0.05);
            }

            AddProblemLabelEdge(pi, fullGraph);

            if (findWords)
            {
                AddMathWordEdges(pi, fullGraph);
                AddStartWordEdges(pi, fullGraph);
                AddInnerWordEdges(pi, fullGraph);
            }

            // Its first item is read below, so this result must be non-empty.
            var res = _neighborTable.ApplyContextInfo(fullGraph, pi);

            double pb;
            // TryGetValue leaves pb at 0 when the key is missing, so a first item without a
            // startExpression entry also sets hadProblemLabel. Only a startExpression probability
            // of at least 1 gives false.
            res.First().GetProbabilityDictionary().TryGetValue("startExpression", out pb);
            hadProblemLabel = pb < 1;

            return res;
        }

        /// <summary>
        /// A non-empty dictionary is left as is, so boxes scored earlier keep their scores. The
        /// "split" entry is removed before BestString is picked, so BestString is never "split".
        /// OrderByDescending is stable, so ties go to whichever key the dictionary enumerates
        /// first.
        /// </summary>
        public void MakeProbabilityDictionary(Box box, PageImage pi)
        {
            if (box.ProbabilityDictionary != null && box.ProbabilityDictionary.Any())
            {
                return;
            }

            box.ProbabilityDictionary = Net.OutputDictionary(pi, box);
            box.ProbabilityDictionary.Remove("split");
            box.BestString = box.ProbabilityDictionary.OrderByDescending(x => x.Value).First().Key;
        }

        /// <summary>
        /// For each path matching Re2, asks EvaluateExpressionClosely where the label ends and how
        /// likely its spacing is. It then adds a startExpression marker edge from the start node
        /// directly to that end node. The probability is 0.136 times each edge's chosen-label
        /// probability, times each transition between consecutive edges, times the spacing
        /// probability. Example: four edges, every label 0.9, every transition 1 and spacing 0.5
        /// give 0.136 × 0.9^4 × 0.5 ≈ 0.0446.
        /// </summary>
        internal void AddProblemLabelEdge(PageImage pi, Node startStartNode)
        {
            // Each tuple's Item2 is read as the path's edges in order, and its Item3 as the
            // strings fed to the expression, which are replayed for the log.
            var viterbi = startStartNode.Viterbi(pi, Re2, true, false);
            foreach (var x in viterbi)
            {
                var startNode = startStartNode;
                var endExpr = EvaluateExpressionClosely(pi, x.Item2);
                // A null tuple comes back when the page has no neighbor table or the path has
                // fewer than four edges. A null node means no spacing rule accepted an end point.
                // In both cases no edge is added.
                if (endExpr == null || endExpr.Item1 == null)
                {
                    continue;
                }
                var endingNode = endExpr.Item1;
                // ReSharper disable once LoopCanBeConvertedToQuery
                var alreadyExists = false;
                // Only one startExpression edge is kept per start/end pair here. Any existing one
                // blocks the new edge whatever its probability, unlike the word methods, which
                // compare probabilities.
                foreach (var outEdge in startNode.OutEdges)
                {
                    if (outEdge.DstNode == endingNode && outEdge.NeighborFormatItem.GetLabel() == "startExpression")
                    {
                        alreadyExists = true;
                        break;
                    }
                }
                if (alreadyExists)
                    continue;

                double prob = 0.136;
                // Each item's dictionary must contain its own label, or the indexer throws.
                // Transitions are taken with no exponent type, and the last edge's label
                // probability is multiplied in after the loop.
                for (int i = 0; i < x.Item2.Count - 1; i++)
                {
                    var e1 = x.Item2[i];
                    var e2 = x.Item2[i + 1];

                    prob *= e1.NeighborFormatItem.GetProbabilityDictionary()[e1.NeighborFormatItem.GetLabel()];
                    prob *= e2.GetExponentTransitionProbability(e1, e1.NeighborFormatItem.GetLabel(), e2.NeighborFormatItem.GetLabel(), pi, Edge.ExponentType.None);
                }

                prob *= x.Item2.Last().NeighborFormatItem.GetProbabilityDictionary()[
                    x.Item2.Last().NeighborFormatItem.GetLabel()];

                prob *= endExpr.Item2;

                var expr = new Marker("startExpression")
                {
                    ProbabilityDictionary = new Dictionary<string, double> {{"startExpression", prob}}
                };
                // The edge bypasses the intermediate nodes, so a later path can cover the whole
                // label with this one marker item.
                var edge = new Edge(expr, startNode, endingNode, 1);
                startNode.AddOutEdge(edge);
                {
                    // Logging only; the graph is not changed in this block.
                    var log = pi.Log;
                    if (log != null)
                    {
                        var action = log.Log("Problem Label Graph");

                        action.Info.Add("Prob:\t\t" + prob);
                        action.Info.Add("Space Prob:\t" + endExpr.Item2);
                        for (int i = 0; i < x.Item2.Count; i++)
                        {
                            var n = x.Item2[i];
                            var b = n.NeighborFormatItem as Box;
                            var m = n.NeighborFormatItem as Marker;
                            // Draws each box, or the box a marker wraps. The last two items of the
                            // path are red and the others blue.
                            if (b != null || m != null && m.Box != null)
                            {
                                action.Drawables.Add
                                (new BoxDrawable(b ?? m.Box, i > x.Item2.Count - 3 ?
                                        LineDrawable.ColorType.Red : LineDrawable.ColorType.Blue));
                            }
                        }

                        var state = Re2.GetStartState();
                        // Strings starting with a backslash are indented by two spaces. The
                        // strings are then replayed through Re2 from its start state, and the log
                        // records whether the sequence ends in a final state.
                        action.Info.AddRange(x.Item3.Select(x1 => (x1.StartsWith("\\") ? "  " : "") + x1));
                        state = x.Item3.Aggregate(state, (curr, str) => Re2.Transition(curr, str));
                        action.Info.Add("\nMatches Regex:\t" + (Re2.InFinal(state) ? "True" : "False"));
                    }
                }
            }
        }

        /// <summary>
        /// Decides where a problem label ends and how likely its spacing is, using the last four
        /// edges of a Re2 path. current is the third-from-last edge and next is the
        /// second-from-last; the last edge and the fourth-from-last edge supply comparison gaps. On
        /// acceptance the node after current is returned, otherwise a null node. The second value
        /// is a logistic of the gap, or 1.0 when no gap is measured. Without a neighbor table the
        /// result is (null, 1.0).
        /// </summary>
        private Tuple<Node, double> EvaluateExpressionClosely(PageImage pi, List<Edge> edges)
        {
            Node node = null;
            var spaceProb = 1.0;
            // Multiple spaces means not a label
            // Small spaces before (, ) but not multiple spaces -> label
            // Large space :, MathWords: Look at connectivity -> label
            var nt = pi.GetNeighborTable();
            if (nt != null)
            {
                // Fewer than four edges leaves too few items for the index reads below, so null is
                // returned.
                if (edges.Count < 4)
                    return null;
                // ReSharper disable once PossibleNullReferenceException
                var current = edges[edges.Count - 3];
                var next = edges[edges.Count - 2];
                var fi = current.NeighborFormatItem;
                var si = next.NeighborFormatItem;
                var fb = fi as Box;
                var fm = fi as Marker;
                var sb = si as Box;
                var sm = si as Marker;
                // A marker that wraps a box stands in for that box so the gap can be measured in
                // pixels. A marker without a box leaves fb or sb null.
                if (fb != null && sm != null)
                {
                    if (sm.Box != null)
                        sb = sm.Box;
                }
                else if (sb != null && fm != null)
                {
                    if (fm.Box != null)
                        fb = fm.Box;
                }
                else if (fm != null && sm != null)
                {
                    if (fm.Box != null && sm.Box != null)
                    {
                        fb = fm.Box;
                        sb = sm.Box;
                    }
                }

                // With a box on the label but none after it, the label is accepted only if the
                // following marker is a start marker, and spaceProb stays 1.0. With no box on the
                // label at all, nothing is accepted.
                if (fb != null && sb == null)
                {
                    if (sm != null && Marker.StartMarkers.Contains(sm.GetLabel()))
                    {
                        node = current.DstNode;
                    }
                }
                else if (fb != null)
                {
                    // ReSharper disable once PossibleNullReferenceException
                    double spaceAmt = sb.Left - fb.Right;
                    // spaceAmt is the pixel gap from current's right edge to next's left edge,
                    // negative when they overlap. moveAmt is the gap in CharScale units at which
                    // the spacing probability is exactly 0.5; branches raise it when a wider gap
                    // is wanted.
                    var moveAmt = 0.25;
                    // When a horizontal line follows, the gap before it is compared with the gap
                    // after it. That second gap is measured to the last edge's box, or to the box
                    // wrapped by a start marker.
                    if (sb.IsHorizontalLine())
                    {
                        var hlOrDescenderPeriod = edges[edges.Count - 1].NeighborFormatItem as Box;
                        // ReSharper disable once PossibleNullReferenceException
                        var descenderPeriodWord = edges[edges.Count - 1].NeighborFormatItem as Marker;
                        if (descenderPeriodWord != null
                            && Marker.StartMarkers.Contains(descenderPeriodWord.GetLabel()))
                        {
                            hlOrDescenderPeriod = descenderPeriodWord.Box;
                            // A start marker with no box accepts at once with threshold 0.5 and
                            // skips the gap comparison.
                            if (hlOrDescenderPeriod == null)
                            {
                                moveAmt = 0.5;
                                node = current.DstNode;
                            }
                        }

                        if (hlOrDescenderPeriod != null)
                        {
                            // ReSharper disable once PossibleNullReferenceException
                            var afterSpaceAmt = hlOrDescenderPeriod.Left - sb.Right;
                            // Punctuation or centerDot as the label's last box accepts with the
                            // default 0.25 threshold. Otherwise the gap before must exceed twice
                            // the gap after, and the threshold rises to 1. Example: gaps 12 and 5
                            // accept (12 > 10); gaps 9 and 5 leave node null.
                            if ((fb.GetLabel() == "." || fb.GetLabel() == "," ||
                                 fb.GetLabel() == ";" || fb.GetLabel() == ":") || fb.GetLabel() == "centerDot")
                            {
                                node = current.DstNode;
                            }
                            else if (spaceAmt > 2*afterSpaceAmt)
                            {
                                moveAmt = 1;
                                node = current.DstNode;
                            }
                        }

                    }
                    else if ((sb is FractionBox || sb is RadicalBox)
                             || (sm != null && Marker.MathWordMarkers.Contains(sm.GetLabel()) && sb is ExpressionBox))
                    {
                        // A fraction or radical next, or a math-word marker wrapping an
                        // ExpressionBox, accepts with threshold 1.
                        moveAmt = 1;
                        node = current.DstNode;
                    }
                    // Moving two things into parentheses slammed it, normally wrong
                    else if(edges.Count == 4 && edges[1].NeighborFormatItem.GetLabel().Length == 1 && char.IsLetterOrDigit(edges[1].NeighborFormatItem.GetLabel()[0]))
                    {
                        // Applies only to four-edge paths whose second edge's label is one letter
                        // or digit.
                        moveAmt = 1;
                        node = current.DstNode;
                    }
                    // Large ( [ spaces
                    else if (sb.GetLabel() == "(" || sb.GetLabel() == "[")
                    {
                        // An opening parenthesis or bracket next accepts with threshold 1, so a
                        // wide gap is needed for a high probability.
                        moveAmt = 1;
                        node = current.DstNode;
                    }
                    else
                    {
                        // ReSharper disable once PossibleNullReferenceException
                        var fourthBox = edges[edges.Count - 4].NeighborFormatItem as Box;
                        // This fallback compares the gap after the label with the gap inside it,
                        // from the fourth-from-last box to current's box. A non-box there accepts
                        // at the default threshold.
                        if (fourthBox == null)
                        {
                            node = current.DstNode;
                        }
                        else
                        {
                            // ReSharper disable once PossibleNullReferenceException
                            var afterSpaceAmt = fb.Left - fourthBox.Right;
                            if ((fb.GetLabel() == "." || fb.GetLabel() == "," ||
                                 fb.GetLabel() == ";" || fb.GetLabel() == ":") || fb.GetLabel() == "centerDot")
                            {
                                node = current.DstNode;
                            }
                            else if (spaceAmt > 2 * afterSpaceAmt)
                            {
                                moveAmt = 1;
                                node = current.DstNode;
                            }
                        }
                    }

                    // Converts the gap to CharScale units and passes it through a logistic curve
                    // centred at moveAmt. It is computed even when node stays null; the caller
                    // then ignores it. Example: CharScale 20 and gap 20 give 1.0 unit, so moveAmt
                    // 1 yields 0.5 and moveAmt 0.25 yields about 0.99997. A gap of 0 with moveAmt
                    // 1 yields about 1e-6.
                    var unitSpace = spaceAmt/pi.CharScale;
                    spaceProb = 1/(1 + Math.Pow(Math.E, -13.8135*(unitSpace - moveAmt)));
                }
            }
            return Tuple.Create(node, spaceProb);
        }

        /// <summary>
        /// Adds startExpression edges over words of three or more letters that follow a
        /// startExpression marker. Each edge runs from the node before that marker to the end of
        /// the path's second-to-last edge. Its probability is the product of each box's label
        /// probability divided by 26, so longer words score lower: three boxes at 0.9 give
        /// (0.9/26)^3 ≈ 4.1e-5.
        /// </summary>
        private void AddStartWordEdges(PageImage pi, Node startStartNode)
        {
            HashSet<int> added = new HashSet<int>();
            var viterbi = startStartNode.Viterbi(pi, StartWordReg, true, false);
            foreach (var x in viterbi)
            {
                // Don't allow x or y to be identified as part of a word.
                var box = x.Item2[1].NeighborFormatItem as Box;
                // ReSharper disable once PossibleNullReferenceException
                if (box != null && (box.BestString == "x" || box.BestString == "y"))
                {
                    continue;
                }
                // The same x or y test is applied to the box on the second-to-last edge.
                Box box2 = x.Item2[x.Item2.Count - 2].NeighborFormatItem as Box;
                if (box2 != null && (box2.BestString == "x" || box2.BestString == "y"))
                {
                    continue;
                }
                if (added.Contains(x.Item2.Count))
                {
                    continue;
                }
                double prob = 1;
                bool tooSmall = false;
                // Only box items are scored; marker items leave prob unchanged. Each box's
                // dictionary must contain its own label for the indexer.
                for (int i = 0; i < x.Item2.Count - 1; i++)
                {
                    var edge = x.Item2[i];
                    var box1 = edge.NeighborFormatItem as Box;
                    if (box1 != null)
                    {
                        // If the last box is short then it is allow to be small.
                        // This is to deal with the common letter p in variables, as it goes
                        // below the line enough to be clumped on its own, but leads to some
                        // visually annoying FPs.
                        if (!edge.Equals(x.Item2.Last()) && box1.GetCharScaleValue(pi.CharScale) < 0.2)
                        {
                            tooSmall = true;
                            break;
                        }
                        var p = box1.ProbabilityDictionary[box1.GetLabel()];
                        prob *= p*1.0/26.0;
                    }
                }
                if (tooSmall)
                {
                    continue;
                }
                added.Add(x.Item2.Count - 1);
                var marker = new Marker("startExpression");
                marker.ProbabilityDictionary["startExpression"] = prob;
                // src is where the startExpression marker starts, dst is where the first letter
                // starts, and end is where the second-to-last edge finishes.
                var src = (x.Item2.First().SrcNode);
                var dst = (x.Item2[1].SrcNode);
                var end = (x.Item2[x.Item2.Count - 2].DstNode);

                // Only the first edge from dst to end is checked. If it is a math-word marker, the
                // letters are already a function name and no start word is added. This depends on
                // AddMathWordEdges having run first.
                var edge1 = dst.OutEdges.FirstOrDefault(x1 => x1.DstNode.Equals(end));
                if (edge1 != null)
                {
                    var marker1 = edge1.NeighborFormatItem as Marker;
                    if (marker1 != null && Marker.MathWordMarkers.Contains(marker1.GetLabel()))
                    {
                        continue;
                    }
                }

                // An existing startExpression edge between the same nodes with equal or higher
                // probability blocks the new one. A weaker one does not, and both edges then
                // remain.
                bool alreadyExists = false;
                foreach (var edge in src.OutEdges)
                {
                    if (edge.DstNode == end && edge.NeighborFormatItem.GetLabel() == "startExpression")
                    {
                        double mp;
                        if (edge.NeighborFormatItem.GetProbabilityDictionary().TryGetValue("startExpression", out mp))
                        {
                            if (mp >= prob)
                            {
                                alreadyExists = true;
                                break;
                            }
                        }
                    }
                }
                if (alreadyExists)
                {
                    continue;
                }

                src.AddOutEdge(new Edge(marker, src, end, 1));
                if (pi.Log != null)
                {
                    var action = pi.Log.Log("Word start");
                    action.Info.Add("Prob:" + prob);
                    // Logs the boxes among Item1, the path's items, leaving out the last item.
                    for (int i = 0; i < x.Item1.Count - 1; i++)
                    {
                        INeighborFormatItem f = x.Item1[i];
                        Box box1 = f as Box;
                        if (box1 != null)
                        {
                            action.Drawables.Add(new BoxDrawable(box1));
                            action.Info.Add(f.GetLabel());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each path ending in a function name, tries every keyword against the trailing edges,
        /// read backwards. Edge Count-i must be a box whose dictionary has the keyword's letter at
        /// position length-i and whose size exceeds 0.2 of CharScale. A match adds a marker edge
        /// from the first letter's start node to the path's end node. It carries the keyword as
        /// label, an ExpressionBox of those boxes and the product of their letter probabilities;
        /// "sin" at 0.8, 0.9 and 0.7 gives 0.504.
        /// </summary>
        private void AddMathWordEdges(PageImage pi, Node startStartNode)
        {
            var viterbi = startStartNode.Viterbi(pi, MathWordReg, true, false);
            foreach (var x in viterbi)
            {
                if (x != null)
                {
                    var keywords = SavedMathWords.Keys;
                    foreach (var keyword in keywords)
                    {
                        double prob = 1;
                        // The path must have more edges than the keyword has letters, leaving at
                        // least one edge before the word.
                        if (x.Item2.Count > keyword.Length)
                        {
                            var eb = new ExpressionBox();
                            bool good = true;
                            for (int i = 1; i <= keyword.Length; i++)
                            {
                                Box box = x.Item2[x.Item2.Count - i].NeighborFormatItem as Box;
                                if (box != null)
                                {
                                    string str = keyword[keyword.Length - i].ToString(CultureInfo.InvariantCulture);
                                    // ReSharper disable once PossibleNullReferenceException
                                    if (box.ProbabilityDictionary.ContainsKey(str))
                                    {
                                        if (box.GetCharScaleValue(pi.CharScale) > 0.2)
                                        {
                                            double value = box.ProbabilityDictionary[str];
                                            prob *= value;
                                            // Boxes are added from the last letter back to the
                                            // first.
                                            eb.AddBox(box);
                                        }
                                        else
                                        {
                                            good = false;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        good = false;
                                        break;
                                    }
                                }
                                else
                                {
                                    good = false;
                                    break;
                                }
                            }
                            if (!good)
                            {
                                // continue moves on to the next keyword, so "arcsin" and "sin" can
                                // both add edges from one path, each from a different start node.
                                continue;
                            }
                            // ReSharper disable once PossibleNullReferenceException
                            var n1 = x.Item2[x.Item2.Count - keyword.Length].SrcNode;
                            // ReSharper disable once PossibleNullReferenceException
                            var n2 = x.Item2[x.Item2.Count - 1].DstNode;
                            var marker = new Marker(SavedMathWords[keyword], null, eb);
                            marker.ProbabilityDictionary[SavedMathWords[keyword]] = prob;
                            n1.AddOutEdge(new Edge(marker, n1, n2, 1));
                            if (pi.Log != null)
                            {
                                var action = pi.Log.Log("Math Word");
                                for (int i = 1; i <= keyword.Length; i++)
                                {
                                    Box box = x.Item2[x.Item2.Count - i].NeighborFormatItem as Box;
                                    if (box != null)
                                    {
                                        action.Drawables.Add(new BoxDrawable(box));
                                    }
                                }
                                action.Info.Add(keyword);
                                action.Info.Add("Prob:" + prob);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each path matching WordReg, tries every short keyword against the edges before the
        /// last one, read backwards. A box must have the letter in its dictionary and be larger
        /// than 0.2 of CharScale. A marker rejects the keyword, while an item that is neither
        /// passes without changing prob. A match adds a "word" edge carrying the product of the
        /// letter probabilities; "for" at 0.9, 0.8 and 0.9 gives 0.648.
        /// </summary>
        private void AddInnerWordEdges(PageImage pi, Node startStartNode)
        {
            var viterbi = startStartNode.Viterbi(pi, WordReg, true, false);
            foreach (var x in viterbi)
            {
                if (x != null)
                {
                    foreach (var keyword in SavedWords)
                    {
                        double prob = 1;
                        bool good = true;
                        for (int i = 1; i <= keyword.Length; i++)
                        {
                            if (i <= x.Item2.Count)
                            {
                                Box box = x.Item2[x.Item2.Count - i - 1].NeighborFormatItem as Box;
                                Marker m = x.Item2[x.Item2.Count - i - 1].NeighborFormatItem as Marker;
                                if (box != null)
                                {
                                    string str = keyword[keyword.Length - i].ToString(CultureInfo.InvariantCulture);
                                    double value;
                                    if (box.ProbabilityDictionary.TryGetValue(str, out value))
                                    {
                                        if (box.GetCharScaleValue(pi.CharScale) > 0.2)
                                        {
                                            prob *= value;
                                        }
                                        else
                                        {
                                            good = false;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        good = false;
                                        break;
                                    }
                                }
                                else if (m != null)
                                {
                                    good = false;
                                    break;
                                }
                            }
                        }
                        if (!good)
                        {
                            continue;
                        }
                        // ReSharper disable once PossibleNullReferenceException
                        var n1 = x.Item2[x.Item2.Count - keyword.Length - 1].SrcNode;
                        // ReSharper disable once PossibleNullReferenceException
                        var n2 = x.Item2[x.Item2.Count - 2].DstNode;

                        // ReSharper disable once LoopCanBeConvertedToQuery
                        bool alreadyExists = false;
                        // n1 is the source of the edge holding the first letter and n2 the end of
                        // the second-to-last edge. An existing "word" edge between them with equal
                        // or higher probability blocks the new one.
                        foreach (var edge in n1.OutEdges)
                        {
                            if (edge.DstNode == n2 && edge.NeighborFormatItem.GetLabel() == "word")
                            {
                                double mp;
                                if (edge.NeighborFormatItem.GetProbabilityDictionary().TryGetValue("word", out mp))
                                {
                                    if (mp >= prob)
                                    {
                                        alreadyExists = true;
                                        break;
                                    }
                                }
                            }
                        }
                        if (alreadyExists)
                        {
                            continue;
                        }

                        // Every keyword gets the same label, so two keywords spanning the same
                        // nodes compete only through the probability check above.
                        var marker = new Marker("word");
                        marker.ProbabilityDictionary["word"] = prob;
                        n1.AddOutEdge(new Edge(marker, n1, n2, 1));
                        if (pi.Log != null)
                        {
                            var action = pi.Log.Log("Word");
                            for (int i = 1; i <= keyword.Length; i++)
                            {
                                Box box = x.Item2[x.Item2.Count - i - 1].NeighborFormatItem as Box;
                                if (box != null)
                                {
                                    action.Drawables.Add(new BoxDrawable(box));
                                }
                            }
                            action.Info.Add(keyword);
                            action.Info.Add("Prob:" + prob);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds vertical cut paths through a box for splitting it. Boxes narrower than two thirds
        /// of CharScale get none; with CharScale 30, anything under 20 pixels wide returns an empty
        /// list. From every top-row column not covered by ink a walk runs, and seam[r] holds the
        /// column it occupied at row r. A seam is kept only if no walk leaves through a side. Seams
        /// sharing a column in any row are then thinned by CompareSeams.
        /// </summary>
        public IEnumerable<int[]> FindSplitSeams(Box box, PageImage pi)
        {
            if (3 * box.Width() < 2 * pi.CharScale)
            {
                return new List<int[]>();
            }
            var foreground = new HashSet<PageImage.Point>(box.SelectMany(cc => cc.Points));
            List<int[]> res = new List<int[]>();
            // i stays 1, so i / 2 is integer 0; x starts at box.Left and advances one column at a
            // time.
            for (int i = 1, x = box.Left + i / 2; x <= box.Right; x += i)
            {
                var point = new PageImage.Point(x, box.Top);
                if (foreground.Contains(point))
                {
                    continue; // Connected at top surface.
                }
                var seam = new int[box.Height()];
                bool exitsLeft = false, exitsRight = false;
                // The walk runs downward first (type 1) and, only if that never leaves through the
                // left or right side, upward again (type -1) from the same start point.
                for (int type = 1; type >= -1 && !(exitsRight || exitsLeft); type-=2)
                {
                    // Each pass restarts at the top-row start point with all sideways flags
                    // cleared.
                    int sx = point.X;
                    int sy = point.Y;
                    bool up = false, down = false, left = false, right = false;
                    // The walk prefers the next row straight ahead, then diagonally right, then
                    // diagonally left, then a sideways step right, then left, and otherwise moves
                    // into the ink. The flags limit back-and-forth: after a right step and then a
                    // left step, a further right step is refused and the walk moves vertically
                    // instead. Left then right works the same way, which stops it circling in an
                    // ink pocket.
                    while (sx >= box.Left && sx <= box.Right && sy >= box.Top && sy <= box.Bottom)
                    {
                        seam[sy - box.Top] = sx;
                        if (!foreground.Contains(new PageImage.Point(sx, sy + type)))
                        {
                            sy += type;
                            left = right = up = down = false;
                        }
                        else if (!foreground.Contains(new PageImage.Point(sx + 1, sy + type)))
                        {
                            sx++;
                            // When up gets checked in the while loop, it will be switched when we believe it's making a peninsula.
                            sy += type;
                            left = right = up = down = false;
                        }
                        else if (!foreground.Contains(new PageImage.Point(sx - 1, sy + type)))
                        {
                            sx--;
                            // When up gets checked in the while loop, it will be switched when we believe it's making a peninsula.
                            sy += type;
                            left = right = up = down = false;
                        }
                        else if (!foreground.Contains(new PageImage.Point(sx + 1, sy)))
                        {
                            if (!up || down)
                            {
                                sx++;
                                up = down = true;
                                left = false;
                            }
                            else
                            {
                                sy += type;
                                left = right = up = down = false;
                            }
                        }
                        else if (!foreground.Contains(new PageImage.Point(sx - 1, sy)))
                        {
                            if (!right || left)
                            {
                                sx--;
                                right = left = true;
                                down = false;
                            }
                            else
                            {
                                sy += type;
                                left = right = up = down = false;
                            }
                        }
                        else
                        {
                            sy += type;
                            left = right = up = down = false;
                        }
                    }
                    // Only the final column decides: ending past the left or right border marks
                    // the walk as leaving through a side.
                    if (sx < box.Left)
                    {
                        exitsLeft = true;
                    }
                    else if (sx > box.Right)
                    {
                        exitsRight = true;
                    }
                }
                if (!exitsRight && !exitsLeft)
                {
                    if (pi.Log != null)
                    {
                        var log = pi.Log.Log("FindSplitSeams");
                        log.Drawables.Add(new BoxDrawable(box));
                        for (int j = 0; j < seam.Count(); j++)
                        {
                            log.Drawables.Add(new PointDrawable(seam[j], j + box.Top, LineDrawable.ColorType.Red));
                        }
                        log.Drawables.Add(new PointDrawable(point, LineDrawable.ColorType.Blue));
                    }
                    res.Add(seam);
                }
            }
            // Collisions
            var h = box.Height();
            var w = box.Width();
            // For each row, seams are bucketed by their column offset from box.Left. When a second
            // seam lands in a taken column, CompareSeams decides which stays and the loser is
            // removed from res. seamID then steps back by one so no seam is skipped after the list
            // shifts. A tie removes the seam currently being placed.
            for (int r = 0; r < h; r++)
            {
                int[][] rows = new int[w + 1][];
                for (int seamID = 0; seamID < res.Count(); seamID++)
                {
                    var seam = res[seamID];
                    var k = seam[r] - box.Left;
                    if (rows[k] == null)
                    {
                        rows[k] = seam;
                    }
                    else
                    {
                        // If we fail with this, is it possible to remove the one we want to keep.
                        if (CompareSeams(seam, rows[k], box, foreground) > 0)
                        {
                            LogSeamCollide(pi, box, rows[k], seam);
                            res.Remove(rows[k]);
                            rows[k] = seam;
                        }
                        else
                        {
                            LogSeamCollide(pi, box, seam, rows[k]);
                            res.RemoveAt(seamID);
                        }
                        seamID--;
                    }
                }
            }
            if (pi.Log != null)
            {
                var log = pi.Log.Log("Collide seams");
                foreach (var seam in res)
                {
                    for (int j = 0; j < seam.Length; j++)
                    {
                        log.Drawables.Add(new PointDrawable(seam[j], j + box.Top, LineDrawable.ColorType.Red));
                    }
                }
                log.Info.Add("Resulting seam count: " + res.Count());
            }

            return res;
        }

        /// <summary>
        /// Returns a positive value when aSeam should win and a negative one when bSeam should. The
        /// seam crossing fewer ink pixels wins; on equal counts the straighter seam by ScoreSeam
        /// wins, and 0 means a full tie. Example: if a crosses 3 ink pixels and b crosses 5, the
        /// result is 1 and a wins.
        /// </summary>
        private int CompareSeams(int[] aSeam, int[] bSeam, Box box, HashSet<PageImage.Point> foreground)
        {
            // More foreground separated: Better
            int aFore = aSeam.Where((x, index) => foreground.Contains(new PageImage.Point(x, index + box.Top))).Count();
            int bFore = bSeam.Where((x, index) => foreground.Contains(new PageImage.Point(x, index + box.Top))).Count();
            if (aFore > bFore)
            {
                return -1;
            }
            if (bFore > aFore)
            {
                return 1;
            }

            double aScore = ScoreSeam(aSeam);
            double bScore = ScoreSeam(bSeam);
            if (aScore > bScore)
            {
                return 1;
            }
            if (bScore > aScore)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Returns minus the sum of squared differences between interior entries and the straight
        /// line joining the first and last entries, so 0 is perfectly straight. Seams under two
        /// rows score negative infinity. Example: [10, 13, 14] has slope 2 and expects 12 in the
        /// middle, a deviation of 1, so the score is -1.
        /// </summary>
        private double ScoreSeam(int[] seam)
        {
            if (seam == null || seam.Length < 2)
            {
                return double.NegativeInfinity;
            }
            var b = (seam[seam.Length - 1] - seam[0])/(double) (seam.Length - 1); // Slope
            double res = 0;
            for (int i = 1; i < seam.Length - 1; i++)
            {
                var y = seam[0] + i*b;
                res += Math.Pow(seam[i] - y, 2);
            }
            return -res;
        }

        // A seam won
        private void LogSeamCollide(PageImage pi, Box box, int[] losingSeam, int[] winningSeam)
        {
            // Logs the losing seam in red and the winning seam in blue under one "Seam battle"
            // entry.
            if (pi.Log != null)
            {
                var log = pi.Log.Log("Seam battle");
                for (int j = 0; j < losingSeam.Length; j++)
                {
                    log.Drawables.Add(new PointDrawable(losingSeam[j], j + box.Top, LineDrawable.ColorType.Red));
                }
                for (int j = 0; j < winningSeam.Length; j++)
                {
                    log.Drawables.Add(new PointDrawable(winningSeam[j], j + box.Top, LineDrawable.ColorType.Blue));
                }
            }
        }

        /// <summary>
        /// Splits a box along its seams unless it is a division box, a horizontal-line component,
        /// or already scored above 0.99 for some label; such boxes come back alone in a one-item
        /// list. Pieces from SplitOnSeams are scored only if they lack a dictionary, since
        /// MakeProbabilityDictionary leaves scored boxes alone.
        /// </summary>
        public List<Box> SplitCompletely(Box box, PageImage pi)
        {
            var cc = box as ConnectedComponentBox;
            if (box is DivisionBox || (cc != null && cc.Type == ConnectedComponentBox.CcType.HorizontalLine))
            {
                return new List<Box> { box };
            }
            if (box.ProbabilityDictionary != null && box.ProbabilityDictionary.Any() && box.ProbabilityDictionary.Values.Max() > 0.99)
            {
                return new List<Box> { box };
            }
            var seams = FindSplitSeams(box, pi);
            var res = box.SplitOnSeams(seams);
            // Fix probability dictionaries.
            foreach (var result in res)
            {
                MakeProbabilityDictionary(result, pi);
            }
            if (pi.Log != null && res.Any())
            {
                var log = pi.Log.Log("Split");
                log.Drawables.AddRange(res.Select(b => new BoxDrawable(b, LineDrawable.ColorType.Red)));
                log.Info.AddRange(res.Select(b => b.ProbabilityDictionary.OrderByDescending(kvp => kvp.Value).First()).Select(kvp => kvp.Key + ":" + kvp.Value));
                log.Drawables.Add(new BoxDrawable(box));
            }
            return res;
        }

        /// <summary>
        /// Merges two boxes into one CharacterBox only when that raises the best score. Two dots,
        /// or two boxes each above 0.95, are never merged, and dots count as prior 0. Some pair of
        /// components must be within a quarter of CharScale. Non-dot inputs need scored
        /// dictionaries. Example: priors 0.6 and 0.4 with a merged best of 0.7 return the new box;
        /// 0.55 returns null.
        /// </summary>
        public Box TryMerge(Box a, Box b, PageImage pi)
        {
            // Remove dots
            if (a.IsDot() && b.IsDot())
            {
                return null;
            }
            double prior1 = a.IsDot() ? 0.0 : a.ProbabilityDictionary.Values.Max();
            double prior2 = b.IsDot() ? 0.0 : b.ProbabilityDictionary.Values.Max();
            if (prior1 > 0.95 && prior2 > 0.95)
            {
                return null;
            }

            // Must be close
            bool close = false;
            foreach (ConnectedComponentBox cc1 in a)
            {
                foreach (ConnectedComponentBox cc2 in b)
                {
                    close = close || cc1.IsWithinDistanceOf(cc2, pi.CharScale / 4, pi);
                }
            }
            if (close)
            {
                var newBox = new CharacterBox();
                foreach (ConnectedComponentBox cc1 in a)
                {
                    newBox.Add(cc1);
                }
                foreach (ConnectedComponentBox cc2 in b)
                {
                    newBox.Add(cc2);
                }
                MakeProbabilityDictionary(newBox, pi);
                if (newBox.ProbabilityDictionary.Values.Max() > Math.Max(prior1, prior2))
                {
                    return newBox;
                }
            }

            return null;
        }

        /// <summary>
        /// Three-box variant. At least two of the pairs a–b, b–c and a–c must be within
        /// CharScale/4, and there is no 0.95 cutoff. Priors are read only after the merged box is
        /// scored, and the box is returned only when its best score beats all three priors. Three
        /// dots give null.
        /// </summary>
        public Box TryMerge(Box a, Box b, Box c, PageImage pi)
        {
            // Remove dots
            if (a.IsDot() && b.IsDot() && c.IsDot())
            {
                return null;
            }

            int distance = pi.CharScale / 4;
            bool aClose = false;
            foreach (ConnectedComponentBox cc1 in a)
            {
                foreach (ConnectedComponentBox cc2 in b)
                {
                    aClose = aClose || cc1.IsWithinDistanceOf(cc2, distance, pi);
                }
            }
            bool bClose = false;
            foreach (ConnectedComponentBox cc2 in b)
            {
                foreach (ConnectedComponentBox cc3 in c)
                {
                    bClose = bClose || cc2.IsWithinDistanceOf(cc3, distance, pi);
                }
            }
            bool cClose = false;
            foreach (ConnectedComponentBox cc1 in a)
            {
                foreach (ConnectedComponentBox cc3 in c)
                {
                    cClose = cClose || cc1.IsWithinDistanceOf(cc3, distance, pi);
                }
            }
            if ((aClose && bClose) || (aClose && cClose) || (bClose && cClose))
            {
                var newBox = new CharacterBox();
                foreach (ConnectedComponentBox cc1 in a)
                {
                    newBox.Add(cc1);
                }
                foreach (ConnectedComponentBox cc2 in b)
                {
                    newBox.Add(cc2);
                }
                foreach (ConnectedComponentBox cc3 in c)
                {
                    newBox.Add(cc3);
                }
                MakeProbabilityDictionary(newBox, pi);

                var prior1 = a.IsDot() ? 0.0 : a.ProbabilityDictionary.Values.Max();
                var prior2 = b.IsDot() ? 0.0 : b.ProbabilityDictionary.Values.Max();
                var prior3 = c.IsDot() ? 0.0 : c.ProbabilityDictionary.Values.Max();
                if (newBox.ProbabilityDictionary.Values.Max() > Math.Max(prior1, Math.Max(prior2, prior3)))
                {
                    return newBox;
                }
            }

            return null;
        }

        /// <summary>
        /// Scores the box if it has no scores yet and returns it alone; no splitting or merging
        /// happens here.
        /// </summary>
        public List<Box> Ocr(Box box, PageImage pi)
        {
            if (box.ProbabilityDictionary == null || !box.ProbabilityDictionary.Any())
            {
                MakeProbabilityDictionary(box, pi);
            }

            return new List<Box> { box };
        }

        /// <summary>
        /// Returns the table given at construction, or the one a constructor created.
        /// </summary>
        public NeighborTable GetNeighborTable()
        {
            return _neighborTable;
        }
    }
}
