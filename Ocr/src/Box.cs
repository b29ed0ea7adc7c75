using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Ocr.Graph;

namespace Ocr
{
    /// <summary>
    /// A rectangle of the page holding a glyph or a group of glyphs. Bounds are inclusive pixel
    /// coordinates. A box enumerates its connected components, and boxes sort left to right.
    /// </summary>
    public abstract class Box : IEnumerable<ConnectedComponentBox>, INeighborFormatItem, IComparable<Box>
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public Dictionary<string, double> ProbabilityDictionary { get; set; }
        public string BestString { get; set; }
        public double Contrast { get; set; }

        private string _label;

        /// <summary>
        /// Exponent-net scores towards each following box, kept by reference: start, end, none.
        /// </summary>
        private readonly Dictionary<Box, double[]> _exponentProbabilities = new Dictionary<Box, double[]>();

        private static long _nextId;
        private readonly long _id = System.Threading.Interlocked.Increment(ref _nextId);

        /// <summary>
        /// Top and bottom of each label in units of the cap height, measured from the cap line
        /// (0) to the baseline (1) on DejaVu Sans. A label not listed spans cap line to baseline.
        /// </summary>
        private static readonly Dictionary<string, Tuple<double, double>> LabelExtents = new Dictionary<string, Tuple<double, double>>
        {
            {"a", Tuple.Create(0.22, 1.01)}, {"c", Tuple.Create(0.22, 1.01)}, {"e", Tuple.Create(0.22, 1.01)}, {"m", Tuple.Create(0.22, 1.0)},
            {"n", Tuple.Create(0.22, 1.0)}, {"o", Tuple.Create(0.22, 1.01)}, {"r", Tuple.Create(0.22, 1.0)}, {"s", Tuple.Create(0.22, 1.01)},
            {"u", Tuple.Create(0.22, 1.01)}, {"v", Tuple.Create(0.25, 1.0)}, {"w", Tuple.Create(0.25, 1.0)}, {"x", Tuple.Create(0.25, 1.0)},
            {"z", Tuple.Create(0.25, 1.0)}, {"π", Tuple.Create(0.25, 1.01)}, {"g", Tuple.Create(0.22, 1.29)}, {"p", Tuple.Create(0.22, 1.29)},
            {"q", Tuple.Create(0.22, 1.29)}, {"y", Tuple.Create(0.25, 1.29)}, {"j", Tuple.Create(-0.04, 1.29)}, {"b", Tuple.Create(-0.04, 1.01)},
            {"d", Tuple.Create(-0.04, 1.01)}, {"f", Tuple.Create(-0.04, 1.0)}, {"h", Tuple.Create(-0.04, 1.0)}, {"i", Tuple.Create(-0.04, 1.0)},
            {"k", Tuple.Create(-0.04, 1.0)}, {"l", Tuple.Create(-0.04, 1.0)}, {"t", Tuple.Create(0.03, 1.0)}, {"θ", Tuple.Create(-0.04, 1.01)},
            {"(", Tuple.Create(-0.04, 1.18)}, {")", Tuple.Create(-0.04, 1.18)}, {"[", Tuple.Create(-0.04, 1.18)}, {"]", Tuple.Create(-0.04, 1.18)},
            {"{", Tuple.Create(-0.04, 1.22)}, {"}", Tuple.Create(-0.04, 1.22)}, {"|", Tuple.Create(-0.04, 1.33)}, {"/", Tuple.Create(0.0, 1.12)},
            {"∫", Tuple.Create(-0.04, 1.3)}, {"+", Tuple.Create(0.15, 1.0)}, {"=", Tuple.Create(0.38, 0.77)}, {"-", Tuple.Create(0.58, 0.68)},
            {"times", Tuple.Create(0.18, 0.96)}, {"<", Tuple.Create(0.21, 0.95)}, {">", Tuple.Create(0.21, 0.95)}, {"<=", Tuple.Create(0.21, 1.0)},
            {">=", Tuple.Create(0.21, 1.0)}, {"÷", Tuple.Create(0.25, 0.9)}, {".", Tuple.Create(0.84, 1.0)}, {",", Tuple.Create(0.84, 1.16)},
            {";", Tuple.Create(0.29, 1.16)}, {"centerDot", Tuple.Create(0.44, 0.6)}
        };

        protected Box(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        protected Box(Tuple<int, int, int, int> ltrb)
            : this(ltrb.Item1, ltrb.Item2, ltrb.Item3, ltrb.Item4)
        {
        }

        public int Width()
        {
            return Right - Left + 1;
        }

        public int Height()
        {
            return Bottom - Top + 1;
        }

        public double Ratio()
        {
            return (double)Width() / Height();
        }

        public abstract IEnumerator<ConnectedComponentBox> GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public abstract IEnumerable<INeighborFormatItem> EnumerateNeighborFormat();

        /// <summary>
        /// Left to right, then top, right and bottom; the creation order breaks ties, so two
        /// distinct boxes never compare equal in a sorted set.
        /// </summary>
        public int CompareTo(Box other)
        {
            if (ReferenceEquals(this, other)) return 0;
            if (other == null) return 1;
            var c = Left.CompareTo(other.Left);
            if (c == 0) c = Top.CompareTo(other.Top);
            if (c == 0) c = Right.CompareTo(other.Right);
            if (c == 0) c = Bottom.CompareTo(other.Bottom);
            if (c == 0) c = _id.CompareTo(other._id);
            return c;
        }

        public Dictionary<string, double> GetProbabilityDictionary()
        {
            return ProbabilityDictionary;
        }

        public string GetLabel()
        {
            return _label ?? BestString ?? ProbabilityDictionary?.OrderByDescending(x => x.Value).Select(x => x.Key).FirstOrDefault();
        }

        public void SetLabel(string newLabel)
        {
            _label = newLabel;
        }

        public double ProbLetter()
        {
            return SumProbabilities(label => label.Length == 1 && char.IsLetter(label[0]));
        }

        public double ProbDigit()
        {
            return SumProbabilities(label => label.Length == 1 && char.IsDigit(label[0]));
        }

        public double ProbNonLetter()
        {
            return SumProbabilities(label => !(label.Length == 1 && char.IsLetter(label[0])));
        }

        private double SumProbabilities(Func<string, bool> which)
        {
            if (ProbabilityDictionary == null) return 0.0;
            return ProbabilityDictionary.Where(kvp => which(kvp.Key)).Sum(kvp => kvp.Value);
        }

        public Node ToGraph(Node curNode)
        {
            var newNode = new Node();
            curNode.AddOutEdge(new Edge(this, curNode, newNode, 1.0));
            return newNode;
        }

        public bool IsDot()
        {
            return BestString == ".";
        }

        public bool IsCenterDot()
        {
            return BestString == "centerDot" || this.Count() == 1 && this.First().Type == ConnectedComponentBox.CcType.CenterDot;
        }

        public bool IsDotOrComma()
        {
            return BestString == "." || BestString == ",";
        }

        public bool IsHorizontalLine()
        {
            return this.Count() == 1 && this.First().Type == ConnectedComponentBox.CcType.HorizontalLine;
        }

        public bool Overlaps(Box b)
        {
            return Left <= b.Right && b.Left <= Right;
        }

        public bool OverlapsVertically(Box b)
        {
            return Top <= b.Bottom && b.Top <= Bottom;
        }

        /// <summary>
        /// The x-ranges share at least half the width of the narrower box: the bars of "=", a dot
        /// over its stem, a fraction bar over its numerator, a radical over its radicand.
        /// </summary>
        public bool OverlapsSignificantly(Box b)
        {
            var overlap = Math.Min(Right, b.Right) - Math.Max(Left, b.Left) + 1;
            return overlap > 0 && 2 * overlap >= Math.Min(Width(), b.Width());
        }

        public double GetStartExpProbability(Box next)
        {
            return GetExponentProbability(next, 0);
        }

        public double GetEndExpProbability(Box next)
        {
            return GetExponentProbability(next, 1);
        }

        public double GetNoExpProbability(Box next)
        {
            return GetExponentProbability(next, 2);
        }

        private double GetExponentProbability(Box next, int index)
        {
            double[] probs;
            return _exponentProbabilities.TryGetValue(next, out probs) ? probs[index] : double.NaN;
        }

        public void SetExponentProbabilities(Box next, double start, double end, double none)
        {
            _exponentProbabilities[next] = new[] { start, end, none };
        }

        /// <summary>
        /// The cap height this box implies if it shows the label: its height over the label's
        /// extent between cap line and baseline.
        /// </summary>
        private double CapHeightFor(string label, out double top)
        {
            Tuple<double, double> extent;
            if (label == null || !LabelExtents.TryGetValue(label, out extent))
            {
                extent = Tuple.Create(0.0, 1.0);
            }
            top = extent.Item1;
            return Height() / (extent.Item2 - extent.Item1);
        }

        public int FindCapLine(string label)
        {
            double top;
            var capHeight = CapHeightFor(label, out top);
            return (int)Math.Round(Top - top * capHeight);
        }

        public int FindBaseline(string label)
        {
            double top;
            var capHeight = CapHeightFor(label, out top);
            return (int)Math.Round(Top - top * capHeight + capHeight);
        }

        public void ForceCharacter(string label)
        {
            ProbabilityDictionary = new Dictionary<string, double> { { label, 1.0 } };
            BestString = label;
        }

        public double GetCharScaleValue(int charScale)
        {
            return (double)Height() / charScale;
        }

        /// <summary>
        /// The one extra network input: the box's share of width in width plus height.
        /// </summary>
        public double[] GetAltInputs(PageImage pi)
        {
            return new[] { (double)Width() / (Width() + Height()) };
        }

        /// <summary>
        /// Five inputs in 0..1 for the exponent net, from where box b stands against this box when
        /// each shows its label: cap lines, baselines, b's size, the gap and the centres, in this
        /// box's cap heights.
        /// </summary>
        public IEnumerable<double> GetExpoNetInput(string labelA, Box b, string labelB)
        {
            double capA = FindCapLine(labelA), baseA = FindBaseline(labelA);
            double capB = b.FindCapLine(labelB), baseB = b.FindBaseline(labelB);
            var scale = Math.Max(1.0, baseA - capA);
            yield return Squash((capB - capA) / scale);
            yield return Squash((baseB - baseA) / scale);
            yield return Squash(2 * ((baseB - capB) / scale - 1));
            yield return Squash((b.Left - Right) / scale);
            yield return Squash(((b.Top + b.Bottom) - (Top + Bottom)) / (2 * scale));
        }

        private static double Squash(double x)
        {
            return 1.0 / (1.0 + Math.Exp(-2 * x));
        }

        /// <summary>
        /// Cuts the box along the seams (each the cut x for every row from Top down) and returns
        /// the pieces left to right; a pixel on a seam goes to its left. No seams, no cut.
        /// </summary>
        public List<Box> SplitOnSeams(IEnumerable<int[]> seams)
        {
            var seamList = seams.OrderBy(s => s.Average()).ToList();
            if (!seamList.Any())
            {
                return new List<Box> { this };
            }
            var pieces = new SortedDictionary<int, CharacterBox>();
            foreach (var cc in this)
            {
                var parts = new Dictionary<int, HashSet<PageImage.Point>>();
                foreach (var p in cc.Points)
                {
                    var piece = seamList.Count(s => s[p.Y - Top] < p.X);
                    HashSet<PageImage.Point> part;
                    if (!parts.TryGetValue(piece, out part))
                    {
                        part = new HashSet<PageImage.Point>();
                        parts.Add(piece, part);
                    }
                    part.Add(p);
                }
                foreach (var part in parts)
                {
                    CharacterBox pieceBox;
                    if (!pieces.TryGetValue(part.Key, out pieceBox))
                    {
                        pieceBox = new CharacterBox();
                        pieces.Add(part.Key, pieceBox);
                    }
                    pieceBox.Add(part.Value.Count == cc.Points.Count ? cc : new ConnectedComponentBox(part.Value));
                }
            }
            if (pieces.Count < 2)
            {
                return new List<Box> { this };
            }
            return pieces.Values.Select(x => x.Count() == 1 ? (Box)x.First() : x).ToList();
        }

        public override string ToString()
        {
            return "[" + Left + "," + Top + "," + Right + "," + Bottom + "] " + BestString;
        }
    }
}
