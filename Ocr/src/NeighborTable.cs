using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Ocr.Graph;
using Ocr.RegEx;

namespace Ocr
{
    /// <summary>
    /// Probabilities of one label following another, by the spacing between them, read from the
    /// NeighborTable resource, and the context search that picks the likeliest reading with them.
    /// </summary>
    public class NeighborTable
    {
        public class Context
        {
            public enum Layout
            {
                Unknown
            }

            public enum Spacing
            {
                Unknown,
                Small,
                Big
            }
        }

        public const string Any = "*";
        public const double DefaultProbability = 0.01;

        /// <summary>
        /// Brackets and exponents that a reading must close in order.
        /// </summary>
        private static readonly MatchMachine Balanced = new MatchMachine(new Dictionary<string, string>
        {
            {"(", ")"}, {"[", "]"}, {"{", "}"}, {Marker.StartExponent, Marker.EndExponent}
        });

        private readonly Dictionary<string, double> _table = new Dictionary<string, double>();

        public NeighborTable()
            : this(Properties.Resources.NeighborTable)
        {
        }

        /// <summary>
        /// One entry a line: previous label, spacing (Unknown, Small, Big or *), next label and the
        /// probability, separated by tabs; a label may be * for any label. Lines starting with #
        /// are comments.
        /// </summary>
        public NeighborTable(string table)
        {
            foreach (var line in table.Split('\n').Select(x => x.TrimEnd('\r')))
            {
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                var fields = line.Split('\t');
                _table[Key(fields[0], fields[1], fields[2])] = double.Parse(fields[3], CultureInfo.InvariantCulture);
            }
        }

        private static string Key(string prev, string spacing, string next)
        {
            return prev + "\t" + spacing + "\t" + next;
        }

        /// <summary>
        /// The most specific entry wins: the pair at this spacing, the pair at any spacing, then
        /// any label before the next one, the previous one before any label, and any pair.
        /// </summary>
        public double GetProbFor(string prevLabel, Context.Layout layout, Context.Spacing spacing, string nextLabel)
        {
            var keys = new[]
            {
                Key(prevLabel, spacing.ToString(), nextLabel),
                Key(prevLabel, Any, nextLabel),
                Key(Any, spacing.ToString(), nextLabel),
                Key(Any, Any, nextLabel),
                Key(prevLabel, Any, Any),
                Key(Any, Any, Any)
            };
            foreach (var key in keys)
            {
                double p;
                if (_table.TryGetValue(key, out p))
                {
                    return p;
                }
            }
            return DefaultProbability;
        }

        /// <summary>
        /// The best full path through the graph with brackets and exponents closed, or the best
        /// full path at all when none closes them. Its items carry the chosen labels, starting
        /// with the startExpression marker.
        /// </summary>
        public List<INeighborFormatItem> ApplyContextInfo(Node fullGraph, PageImage pi)
        {
            pi.ViterbiAttempts = 0;
            foreach (var machine in new Machine[] { Balanced, RegularExpression.AcceptEverything })
            {
                pi.ViterbiAttempts++;
                var best = fullGraph.Viterbi(pi, machine, setLabels: true, onlyFullPath: true).FirstOrDefault();
                if (best != null)
                {
                    return best.Item1;
                }
            }
            return new List<INeighborFormatItem>();
        }
    }
}
