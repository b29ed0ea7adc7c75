// Stand-in of the Android host: Android.Graphics (Paint, RectF) for what 001 and 004 name.
namespace Android.Graphics
{
    public class Paint
    {
    }

    public class RectF
    {
        public float Left, Top, Right, Bottom;

        public RectF() { }

        public RectF(float left, float top, float right, float bottom)
        {
            Left = left; Top = top; Right = right; Bottom = bottom;
        }

        public float Width() { return Right - Left; }

        public float Height() { return Bottom - Top; }
    }
}
