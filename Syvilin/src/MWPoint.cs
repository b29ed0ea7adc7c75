namespace Syvilin
{
    /// <summary>
    /// A whole-pixel point, as System.Drawing.Point. clsFprint also keeps sizes in it
    /// (ObjectDimensions, the width and height fControl returns).
    /// </summary>
    public struct MWPoint
    {
        public int X;
        public int Y;

        public MWPoint(int x, int y)
        {
            X = x;
            Y = y;
        }
    }

    /// <summary>
    /// The size MWGraphics.MeasureString returns, as System.Drawing.SizeF.
    /// </summary>
    public struct MWSizeF
    {
        public float Width;
        public float Height;

        public MWSizeF(float width, float height)
        {
            Width = width;
            Height = height;
        }
    }
}
