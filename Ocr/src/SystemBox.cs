/*
 * Joins a set of equations and an optional brace into one box whose bounds cover them all. Their
 * parts are kept in reading order: the brace first, then the equations by their Top edge.
 * Enumeration yields the brace's components and then each equation's. The neighbor format puts
 * system markers around the whole and expression markers around each equation's items.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ocr
{
    /// <summary>
    /// A system of equations, top to bottom, optionally opened by a brace.
    /// A compound box has no reading of its own: its dictionary is empty, not null.
    /// </summary>
    public class SystemBox : Box
    {
        public readonly List<ExpressionBox> Equations;
        private readonly ConnectedComponentBox _brace;

        public SystemBox(HashSet<ExpressionBox> equations)
            : this(null, equations)
        {
        }

        public SystemBox(ConnectedComponentBox brace, HashSet<ExpressionBox> equations)
            : base(GetBounds(brace, equations))
        {
            _brace = brace;
            // A HashSet has no fixed order, so sorting by Top sets the order that both the
            // enumerator and the neighbor format follow.
            Equations = equations.OrderBy(x => x.Top).ToList();
            ProbabilityDictionary = new Dictionary<string, double>();
        }

        private static Tuple<int, int, int, int> GetBounds(Box brace, IEnumerable<Box> equations)
        {
            var boxes = equations.ToList();
            if (brace != null)
            {
                boxes.Add(brace);
            }
            // The result is (Left, Top, Right, Bottom) of the union. For example, equations
            // spanning x 10 to 40 with a brace at x 2 to 6 give Left 2 and Right 40. With no
            // equations and no brace, Min throws on the empty list.
            return Tuple.Create(boxes.Min(x => x.Left), boxes.Min(x => x.Top), boxes.Max(x => x.Right), boxes.Max(x => x.Bottom));
        }

        public override IEnumerator<ConnectedComponentBox> GetEnumerator()
        {
            var parts = Equations.SelectMany(x => x);
            // Chaining the brace ahead of the equations keeps it first, matching its place on the
            // page.
            return (_brace != null ? _brace.Concat(parts) : parts).GetEnumerator();
        }

        public override IEnumerable<INeighborFormatItem> EnumerateNeighborFormat()
        {
            yield return new Marker(Marker.StartSystem, Left, this);
            foreach (var equation in Equations)
            {
                // Each expression marker sits at its own equation's Left or Right edge rather than
                // the system's, so the equation's items fall between its two markers.
                yield return new Marker(Marker.StartExpression, equation.Left, equation);
                foreach (var item in equation.EnumerateNeighborFormat())
                {
                    yield return item;
                }
                yield return new Marker(Marker.EndExpression, equation.Right, equation);
            }
            yield return new Marker(Marker.EndSystem, Right, this);
        }
    }
}
