namespace Syvilin
{
    /// <summary>
    /// One object of a "&lt;Z&gt;DRAW" figure, filled by clsFprint.fLoadDrawString from its
    /// ";;;"-separated fields and drawn by fDrawAll: a "Line" through its points, or a "Circle"
    /// centred on one point and passing through the next.
    /// </summary>
    public class clsGeom
    {
        public MWPoint[] Point;
        public string[] PointLabel;
        public string WithinSegment;
        public bool NoDraw;
        public string Type;
        public string Shape;
        public int Radius;
        public string[] OnCircle;
    }
}
