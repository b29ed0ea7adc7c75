using System.Collections.Generic;

namespace Ocr
{
    /// <summary>
    /// The division sign: a bar with one dot above and one below. It reads as "÷".
    /// </summary>
    public class DivisionBox : Box
    {
        private readonly List<ConnectedComponentBox> _parts;

        public DivisionBox(CharacterBox box, ConnectedComponentBox line, ConnectedComponentBox dotAbove, ConnectedComponentBox dotBelow)
            : base(box.Left, box.Top, box.Right, box.Bottom)
        {
            _parts = new List<ConnectedComponentBox> { dotAbove, line, dotBelow };
            ForceCharacter("÷");
        }

        public override IEnumerator<ConnectedComponentBox> GetEnumerator()
        {
            return _parts.GetEnumerator();
        }

        public override IEnumerable<INeighborFormatItem> EnumerateNeighborFormat()
        {
            yield return this;
        }
    }
}
