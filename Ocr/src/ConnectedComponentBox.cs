using System;
using System.Collections.Generic;
using System.Linq;

namespace Ocr
{
    /// <summary>
    /// One connected piece of ink, held as its pixels (or, from contour tracing, its outline).
    /// </summary>
    public class ConnectedComponentBox : Box
    {
        public enum CcType
        {
            Unknown,
            HorizontalLine,
            Radical,
            CenterDot
        }

        public readonly HashSet<PageImage.Point> Points;

        public CcType Type { get; set; }

        public ConnectedComponentBox(HashSet<PageImage.Point> points)
            : base(points.Min(p => p.X), points.Min(p => p.Y), points.Max(p => p.X), points.Max(p => p.Y))
        {
            Points = points;
        }

        public override IEnumerator<ConnectedComponentBox> GetEnumerator()
        {
            yield return this;
        }

        public override IEnumerable<INeighborFormatItem> EnumerateNeighborFormat()
        {
            yield return this;
        }

        public int CenterX()
        {
            return (Left + Right) / 2;
        }

        public int Area()
        {
            return Width() * Height();
        }

        public bool IsWithinDistanceOf(ConnectedComponentBox other, int distance, PageImage pi)
        {
            var dx = Math.Max(0, Math.Max(other.Left - Right, Left - other.Right));
            var dy = Math.Max(0, Math.Max(other.Top - Bottom, Top - other.Bottom));
            return dx * dx + dy * dy <= distance * distance;
        }

        /// <summary>
        /// A flat bar is a horizontal line (minus sign, fraction bar, a bar of "="); a piece whose
        /// right part holds ink only along its top while its left part reaches the bottom is a
        /// radical sign. A centre dot is only ever set from outside and stays.
        /// </summary>
        public CcType DetectType(int charScale)
        {
            if (Type == CcType.CenterDot)
            {
                return Type;
            }
            if (Ratio() >= 2.5 && (charScale <= 0 || Height() < charScale / 2))
            {
                return CcType.HorizontalLine;
            }
            if (charScale > 0 && Height() >= charScale && Width() >= Height() / 2 && IsRadicalShape())
            {
                return CcType.Radical;
            }
            return CcType.Unknown;
        }

        private bool IsRadicalShape()
        {
            var lowest = new Dictionary<int, int>();
            foreach (var p in Points)
            {
                int y;
                if (!lowest.TryGetValue(p.X, out y) || y < p.Y)
                {
                    lowest[p.X] = p.Y;
                }
            }
            var rightHalfFlat = lowest.Where(kvp => kvp.Key >= Left + Width() / 2).All(kvp => kvp.Value <= Top + Height() / 5);
            var leftReachesBottom = lowest.Any(kvp => kvp.Key < Left + Width() * 2 / 5 && kvp.Value >= Bottom - Height() / 10);
            return rightHalfFlat && leftReachesBottom;
        }

        /// <summary>
        /// A horizontal line reads as "-" outright, since the network has no such label.
        /// </summary>
        public void DetectAndSetType(int charScale)
        {
            var type = DetectType(charScale);
            if (type == CcType.HorizontalLine)
            {
                ForceCharacter("-");
            }
            else if (Type == CcType.HorizontalLine)
            {
                ProbabilityDictionary = null;
                BestString = null;
            }
            Type = type;
        }
    }
}
