using System.Collections.Generic;
using System.IO;
using SkiaSharp;

namespace Syvilin
{
    public enum MWFontStyle
    {
        Regular = 0,
        Bold = 1,
        Italic = 2
    }

    /// <summary>
    /// A font family, size in pixels and style, as System.Drawing.Font. Name and FontFamily keep
    /// the family asked for, because clsFprint's layout branches on it ("GalmevexFont", "Arial",
    /// "BagatrixFont").
    /// </summary>
    public class MWFont
    {
        // GalmevexFont and BagatrixFont are the project's own fonts and are not on this machine,
        // nor are the other families the code names (Arial, Microsoft Sans Serif, Corporate Mono,
        // MONOSPACE). SkiaSharp's NoDependencies native assets have no fontconfig to find a font
        // by name, so every family falls back to a DejaVu file loaded directly: DejaVu Sans Mono
        // for the monospaced names, DejaVu Sans for the rest (fonts-dejavu-core).
        private const string FontFolder = "/usr/share/fonts/truetype/dejavu/";
        private static readonly Dictionary<string, SKTypeface> Typefaces = new Dictionary<string, SKTypeface>();

        public string Name;
        public float Size;
        public MWFontStyle Style;
        private SKFont skFont;

        public MWFont(string name, float size)
            : this(name, size, MWFontStyle.Regular)
        {
        }

        public MWFont(MWFont prototype, MWFontStyle style)
            : this(prototype.Name, prototype.Size, style)
        {
        }

        public MWFont(string name, float size, MWFontStyle style)
        {
            Name = name;
            Size = size;
            Style = style;
        }

        public string FontFamily
        {
            get { return Name; }
        }

        internal SKFont SKFont
        {
            get
            {
                if (skFont == null)
                {
                    string file = (Name == "Corporate Mono" || Name == "MONOSPACE") ? "DejaVuSansMono" : "DejaVuSans";
                    bool bold = (Style & MWFontStyle.Bold) != 0;
                    SKTypeface face = bold ? LoadTypeface(file + "-Bold.ttf") : null;
                    skFont = new SKFont(face ?? LoadTypeface(file + ".ttf") ?? SKTypeface.Default, Size);
                    skFont.Edging = SKFontEdging.Antialias;
                    // Without a bold file the strokes are thickened; italic is slanted.
                    skFont.Embolden = bold && face == null;
                    if ((Style & MWFontStyle.Italic) != 0) skFont.SkewX = -0.25F;
                }
                return skFont;
            }
        }

        private static SKTypeface LoadTypeface(string file)
        {
            lock (Typefaces)
            {
                SKTypeface face;
                if (!Typefaces.TryGetValue(file, out face))
                {
                    face = File.Exists(FontFolder + file) ? SKTypeface.FromFile(FontFolder + file) : null;
                    Typefaces[file] = face;
                }
                return face;
            }
        }
    }
}
