/*
 * Groups the letter boxes of a log word with its argument expression so later stages see one box.
 * The bounds start at the letters' left edge and stretch to take in the argument only when the
 * argument holds ink.
 */
using System.Collections.Generic;
using System.Linq;

namespace Ocr
{
    /// <summary>
    /// The letters of "log" and the argument that follows them.
    /// A compound box has no reading of its own: its dictionary is empty, not null.
    /// </summary>
    public class LogBox : Box
    {
        public readonly Box[] LogBoxes;
        private readonly ExpressionBox _argument;

        /// <summary>
        /// Left always comes from the letters alone; an empty argument has no shapes, so its bounds
        /// play no part.
        /// </summary>
        public LogBox(Box[] letters, ExpressionBox argument)
            : base(letters.Min(x => x.Left), argument.Any() ? System.Math.Min(letters.Min(x => x.Top), argument.Top) : letters.Min(x => x.Top),
                   argument.Any() ? System.Math.Max(letters.Max(x => x.Right), argument.Right) : letters.Max(x => x.Right),
                   argument.Any() ? System.Math.Max(letters.Max(x => x.Bottom), argument.Bottom) : letters.Max(x => x.Bottom))
        {
            LogBoxes = letters;
            _argument = argument;
            ProbabilityDictionary = new Dictionary<string, double>();
        }

        public override IEnumerator<ConnectedComponentBox> GetEnumerator()
        {
            return LogBoxes.SelectMany(x => x).Concat(_argument).GetEnumerator();
        }

        public override IEnumerable<INeighborFormatItem> EnumerateNeighborFormat()
        {
            // The letters are gathered into a fresh expression on each run and carried by a
            // LogWord marker with no position, and the argument's items follow.
            var letters = new ExpressionBox();
            foreach (var letter in LogBoxes)
            {
                letters.AddBox(letter);
            }
            yield return new Marker(Marker.LogWord, null, letters);
            foreach (var item in _argument.EnumerateNeighborFormat())
            {
                yield return item;
            }
        }
    }
}
