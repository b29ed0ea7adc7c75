using System.Collections.Generic;

namespace Ocr
{
    /// <summary>
    /// The steps a PageImage took, each with what it drew over the page and notes, kept when the
    /// page is made with logging on.
    /// </summary>
    public class OcrDebugLog
    {
        public readonly List<OcrAction> Actions = new List<OcrAction>();
        private readonly PageImage _pageImage;
        private byte[] _data;
        private int _width;
        private int _height;

        public OcrDebugLog(PageImage pageImage)
        {
            _pageImage = pageImage;
            ChangeDataArr(pageImage.Data, pageImage.Width, pageImage.Height);
        }

        public OcrAction Log(string name, params IOcrDrawable[] drawables)
        {
            var action = new OcrAction(name, _data, _width, _height);
            action.Drawables.AddRange(drawables);
            Actions.Add(action);
            return action;
        }

        /// <summary>
        /// The page image that later steps are drawn over.
        /// </summary>
        public void ChangeDataArr(byte[] data, int w, int h)
        {
            _data = data;
            _width = w;
            _height = h;
        }
    }

    public class OcrAction
    {
        public readonly string Name;
        public readonly byte[] Data;
        public readonly int Width;
        public readonly int Height;
        public List<IOcrDrawable> Drawables = new List<IOcrDrawable>();
        public List<string> Info = new List<string>();

        public OcrAction(string name, byte[] data, int width, int height)
        {
            Name = name;
            Data = data;
            Width = width;
            Height = height;
        }

        public override string ToString()
        {
            return Name + (Info.Count > 0 ? ": " + string.Join("; ", Info) : "");
        }
    }
}
