/*
 * Represents non-box items in the neighbor-format sequence: structural markers such as fraction
 * start, and math-word labels. Each marker holds a probability dictionary that is certain of its
 * own label. Static sets group the labels, and the start, delimiter and end sets are built from
 * label prefixes. ToGraph adds the marker as an edge; for a math word that edge runs parallel to
 * the letters of its box.
 */
using System.Collections.Generic;
using System.Linq;
using Ocr.Graph;

namespace Ocr
{
    public class Marker : INeighborFormatItem
    {
        /// <summary>
        /// Public and mutable; the constructor seeds it from the label.
        /// </summary>
        public Dictionary<string, double> ProbabilityDictionary;
        public string Label;
        /// <summary>
        /// Optional horizontal position; fraction markers set it to the fraction's left or right
        /// edge.
        /// </summary>
        public readonly int? XPos;

        public const string StartExpression = "startExpression";
        public const string EndExpression = "endExpression";

        public const string StartExponent = "startExp";
        public const string EndExponent = "endExp";

        public const string StartFraction = "startFrac";
        public const string DelimFraction = "delimFrac";
        public const string EndFraction = "endFrac";

        public const string StartRadical = "startRad";
        public const string DelimRadical = "delimRad";
        public const string EndRadical = "endRad";

        public const string StartSubscript = "startSubscript";
        public const string EndSubscript = "endSubscript";

        public const string StartLowerLimit = "startLowerLimit";
        public const string DelimLimit = "delimLimit";
        public const string EndUpperLimit = "endUpperLimit";

        public const string StartSystem = "startSystem";
        public const string EndSystem = "endSystem";

        public const string StartMatrix = "startMatrix";
        public const string DelimElement = "delimElement";
        public const string DelimRow = "delimRow";
        public const string EndMatrix = "endMatrix";

        public const string LogWord = "log";
        public const string LnWord = "ln";
        public const string LimWord = "lim";
        public const string SinWord = "sin";
        public const string CosWord = "cos";
        public const string TanWord = "tan";
        public const string SecWord = "sec";
        public const string CscWord = "csc";
        public const string CotWord = "cot";
        public const string ArcsinWord = "arcsin";
        public const string ArccosWord = "arccos";
        public const string ArctanWord = "arctan";
        public const string Word = "word";
        public const string Nop = "";

        /// <summary>
        /// Lists every label constant; the prefix-based sets below are filtered from it.
        /// </summary>
        public static readonly HashSet<string> MarkerStrings = new HashSet<string>()
        {
            StartExpression, EndExpression,

            StartExponent, EndExponent,

            StartFraction, DelimFraction, EndFraction,

            StartRadical, DelimRadical, EndRadical,

            StartSubscript, EndSubscript,

            StartLowerLimit, DelimLimit, EndUpperLimit,

            StartSystem, EndSystem,

            StartMatrix, DelimElement, DelimRow, EndMatrix,

            LogWord, LnWord, LimWord, SinWord, CosWord, TanWord, SecWord, CscWord, CotWord,
            ArcsinWord, ArccosWord, ArctanWord,

            Word,
            Nop
        };

        public static readonly HashSet<string> TransparentSpacingMarkers = new HashSet<string>()
        {
            StartExponent, StartSubscript, Nop
        };

        public static readonly HashSet<string> SkippableMarkers = new HashSet<string>()
        {
            StartExponent, EndExponent
        };

        public static readonly HashSet<string> MathWordMarkers = new HashSet<string>()
        {
            LogWord, LnWord, LimWord, SinWord, CosWord, TanWord, SecWord, CscWord, CotWord,
            ArcsinWord, ArccosWord, ArctanWord,
        };

        /// <summary>
        /// "startExpression", "startLowerLimit" and the like match here. Nop and the word labels
        /// match no prefix, so they belong to none of the three sets.
        /// </summary>
        public static readonly HashSet<string> StartMarkers = new HashSet<string>(MarkerStrings.Where(x => x.StartsWith("start")));
        public static readonly HashSet<string> DelimMarkers = new HashSet<string>(MarkerStrings.Where(x => x.StartsWith("delim")));
        public static readonly HashSet<string> EndMarkers = new HashSet<string>(MarkerStrings.Where(x => x.StartsWith("end")));

        public readonly Box Box = null;

        public Marker(string label, int? xPos = null, Box box = null)
        {
            Label = label;
            // A null label leaves the dictionary empty.
            ProbabilityDictionary = Label != null ? new Dictionary<string, double> {{Label, 1.0}} : new Dictionary<string, double>();
            XPos = xPos;
            Box = box;
        }

        public Dictionary<string, double> GetProbabilityDictionary()
        {
            return ProbabilityDictionary;
        }

        public string GetLabel()
        {
            // With a null label, entries must be added to ProbabilityDictionary first, because
            // First on an empty sequence throws.
            return Label ?? ProbabilityDictionary.OrderByDescending(x => x.Value).First().Key;
        }

        public void SetLabel(string newLabel)
        {
            // The dictionary is not updated, so the label and the dictionary can disagree
            // afterwards.
            Label = newLabel;
        }

        public IEnumerator<INeighborFormatItem> EnumerateNeighborFormat()
        {
            yield return this;
        }

        public double ProbLetter()
        {
            // Markers always report zero letter probability.
            return 0.0;
        }

        public Node ToGraph(Node curNode)
        {
            // For a math word, the Box's components are chained through their own ToGraph. A
            // marker edge then runs from the starting node to the end of that chain, so the graph
            // offers both the letter-by-letter and the whole-word reading. Box must be set here.
            if (MathWordMarkers.Contains(Label))
            {
                var lastNode = curNode;
                curNode = Box.Aggregate(curNode, (current, box) => box.ToGraph(current));

                lastNode.AddOutEdge(new Edge(this, lastNode, curNode, 1.0));

                return curNode;
            }
            else
            {
                // Every other marker becomes one edge of weight 1.0 to a new node.
                var newNode = new Node();
                var edge = new Edge(this, curNode, newNode, 1.0);
                curNode.AddOutEdge(edge);
                return newNode;
            }
        }
    }
}
