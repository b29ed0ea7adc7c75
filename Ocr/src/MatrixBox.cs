/*
 * Holds a matrix as its two enclosing bars and a nested list of rows, cells and character boxes.
 * Its bounds span the bars and every cell box. Its components run left bar, then the cells row by
 * row, then right bar. Its neighbor format rebuilds the grid as a flat stream with markers between
 * cells and rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ocr
{
    /// <summary>
    /// A matrix between two bars: rows of cells, each cell a run of character boxes.
    /// A compound box has no reading of its own: its dictionary is empty, not null.
    /// </summary>
    public class MatrixBox : Box
    {
        private readonly CharacterBox _leftBar;
        private readonly CharacterBox _rightBar;
        private readonly List<List<List<CharacterBox>>> _rows;

        public MatrixBox(CharacterBox leftBar, CharacterBox rightBar, List<List<List<CharacterBox>>> rows)
            : base(GetBounds(leftBar, rightBar, rows))
        {
            _leftBar = leftBar;
            _rightBar = rightBar;
            _rows = rows;
            ProbabilityDictionary = new Dictionary<string, double>();
        }

        private static Tuple<int, int, int, int> GetBounds(Box leftBar, Box rightBar, List<List<List<CharacterBox>>> rows)
        {
            // The two bars keep this list from ever being empty, so Min and Max work even when
            // there are no rows.
            var boxes = rows.SelectMany(r => r).SelectMany(c => c).Cast<Box>().Concat(new[] { leftBar, rightBar }).ToList();
            return Tuple.Create(boxes.Min(x => x.Left), boxes.Min(x => x.Top), boxes.Max(x => x.Right), boxes.Max(x => x.Bottom));
        }

        public override IEnumerator<ConnectedComponentBox> GetEnumerator()
        {
            return _leftBar.Concat(_rows.SelectMany(r => r).SelectMany(c => c).SelectMany(b => b)).Concat(_rightBar).GetEnumerator();
        }

        public override IEnumerable<INeighborFormatItem> EnumerateNeighborFormat()
        {
            // For two rows of two cells the stream is StartMatrix, a, DelimElement, b, DelimRow,
            // c, DelimElement, d, EndMatrix. Delimiters go only between neighbours, and the outer
            // markers carry Left and Right.
            yield return new Marker(Marker.StartMatrix, Left, this);
            for (int r = 0; r < _rows.Count; r++)
            {
                if (r > 0)
                {
                    yield return new Marker(Marker.DelimRow);
                }
                for (int c = 0; c < _rows[r].Count; c++)
                {
                    if (c > 0)
                    {
                        yield return new Marker(Marker.DelimElement);
                    }
                    foreach (var box in _rows[r][c])
                    {
                        foreach (var item in box.EnumerateNeighborFormat())
                        {
                            yield return item;
                        }
                    }
                }
            }
            yield return new Marker(Marker.EndMatrix, Right, this);
        }
    }
}
