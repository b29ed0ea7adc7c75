/*
 * Checks clsFprint. Its fPrint lays out tagged markup: exponents, stacked fractions and figure
 * tokens. The other members form a chain of input checks that mark problems in the text and
 * collect messages in Explanation. A recording subclass of MWGraphics captures every string and
 * line drawn, so the tests can read back positions, sizes and order.
 */
using System.Collections.Generic;
using System.Linq;
using Syvilin;
using Xunit;

namespace ZalleTo.Tests.Syvilin
{
    public class FprintTests
    {
        /// <summary>
        /// The base draw is called after each record, so later measuring on the same surface
        /// behaves as if nothing were intercepted.
        /// </summary>
        private class Recorder : MWGraphics
        {
            public List<(string Text, float Size, float X, float Y)> Strings = new List<(string, float, float, float)>();
            public List<(float X1, float Y1, float X2, float Y2)> Lines = new List<(float, float, float, float)>();

            /// <summary>
            /// A 200×100 24-bit bitmap serves as the drawing surface.
            /// </summary>
            public Recorder() : base(new MWBitmap(200, 100, MWPixelFormat.Format24bppRgb)) { }

            public override void DrawString(string text, MWFont font, MWBrush brush, float x, float y)
            {
                Strings.Add((text, font.Size, x, y));
                base.DrawString(text, font, brush, x, y);
            }

            public override void DrawLine(MWPen pen, float x1, float y1, float x2, float y2)
            {
                Lines.Add((x1, y1, x2, y2));
                base.DrawLine(pen, x1, y1, x2, y2);
            }
        }

        [Fact]
        public void FPrintRaisesTheExponentAndStacksTheFractionOnItsBar()
        {
            Recorder g = new Recorder();
            clsFprint f = new clsFprint { X = 10, Y = 10 };
            // In this markup, E and e enclose an exponent, and F and f enclose a fraction written
            // with a slash.
            MWPoint end = f.fPrint("x<E>2<e>+<F>1/2<f>", g);

            Assert.Equal(new[] { "x", "2", "+", "1", "2" }, g.Strings.Select(s => s.Text));
            var (x, exp, plus, num, den) = (g.Strings[0], g.Strings[1], g.Strings[2], g.Strings[3], g.Strings[4]);
            // The exponent is drawn at 0.65 size from the same top, so it sits raised after the x.
            Assert.Equal((12F, 10F, 10F), (x.Size, x.X, x.Y));
            // The exponent size is 12 × 0.65 = 7.8.
            Assert.Equal(7.8F, exp.Size, 3);
            Assert.True(exp.X > x.X && exp.Y == 10 && plus.X > exp.X && plus.Y == 10);
            // The numerator goes up half a line, the bar sits 0.8 of a line below its top
            // (GalmevexFont), and the denominator one line below it, centred alike.
            float line = g.MeasureString("1", f.Font).Height;
            Assert.Equal(10 - line / 2, num.Y, 3);
            Assert.Equal(num.Y + line, den.Y, 3);
            Assert.Equal(num.X, den.X);
            var bar = Assert.Single(g.Lines);
            Assert.Equal(num.Y + line * 0.8F, bar.Y1, 3);
            Assert.Equal(bar.Y1, bar.Y2);
            // The bar begins after the plus and reaches past the numerator's left edge.
            Assert.True(bar.X1 > plus.X && bar.X2 > num.X);
            // The returned cursor is where the last glyph, the denominator, ended: at the bar's
            // right end, on the denominator's line, which is also the bottom reached.
            Assert.Equal((int)System.Math.Round(den.Y), end.Y);
            Assert.InRange(end.X, bar.X2 - 1, bar.X2 + 1);
            Assert.Equal(bar.X2, f.MaxX, 3);
            Assert.Equal(den.Y, f.saveBottomY, 3);
        }

        [Fact]
        public void FPrintDrawsTheFigureAndTheGivenFactsOfADrawToken()
        {
            Recorder g = new Recorder();
            // A fractional Y, as after measured text, shifts the points by the rounded amount.
            clsFprint f = new clsFprint { X = 10, Y = 10.5F };
            // With Y = 10.5 shifted by a rounded 10, point (20,0) lands at (20,10) and (60,30) at
            // (60,40). The line runs from the second point to the first. Labels A and B are drawn
            // 5 left of and 5 below their points.
            f.fPrint("<Z>DRAW,20,0:60,30;;;A:B;;;;;;False;;;Line;;;;;;0;;;<<SEP>>AB=50<<SEP>><z>", g);

            Assert.Equal((60F, 40F, 20F, 10F), g.Lines[0]);
            Assert.Equal(new[] { ("A", 15F, 15F), ("B", 55F, 45F) }, g.Strings.Take(2).Select(s => (s.Text, s.X, s.Y)));
            // Below the figure comes the underlined "Given:" heading and then each fact.
            Assert.Equal("Given: AB=50", string.Concat(g.Strings.Skip(2).Select(s => s.Text)));
        }

        private static clsFprint Checker()
        {
            // Only these characters count as valid keys; any other character is flagged as not
            // recognized.
            return new clsFprint { AllowedKeyString = "0123456789x+-*/=<>?()^|." };
        }

        [Fact]
        public void AMissingValueIsMarkedThroughTheInputChain()
        {
            clsFprint f = Checker();
            // A trailing operator passes InsertQMarks unchanged; CheckFinalString then appends the
            // '?', and InsertCTags wraps it and writes the message.
            string s = f.InsertQMarks("2x+");
            Assert.Equal("2x+", s);
            s = f.CheckFinalString(s);
            Assert.Equal("2x+?", s);
            Assert.Equal("2x+<C>?<c>", f.InsertCTags(s));
            Assert.Equal(" - A value is needed at <C>?<c>", f.Explanation);
        }

        [Theory]
        [InlineData("x2", false, "x^2")]
        [InlineData("*3", false, "?*3")]
        [InlineData("3.+1", false, "3.?+1")]
        [InlineData("sin+1", false, "sin?+1")]
        [InlineData("H2O", true, "H[2]O")]
        public void InsertQMarksFillsMissingOperandsAndPowers(string input, bool chemistry, string expected)
        {
            clsFprint f = Checker();
            f.isChemistry = chemistry;
            Assert.Equal(expected, f.InsertQMarks(input));
        }

        [Fact]
        public void CheckFinalStringFlagsUnclosedGroupsPerSegment()
        {
            clsFprint f = Checker();
            // Each underscore-separated segment is checked on its own: its open group gets a '?'
            // before the underscore, and each message goes into Explanation.
            Assert.Equal("(x+1?_|x?_2", f.CheckFinalString("(x+1_|x_2"));
            Assert.Equal(" - The <C>(<c> needs a closing <C>)<c><N> - The <C>|<c> needs a closing <C>|<c><n>", f.Explanation);
        }

        [Fact]
        public void InsertCTagsMarksAStrayCloserAndAnExtraDecimalPoint()
        {
            clsFprint f = Checker();
            // The closer with no opener is wrapped, and so is the second point in "1.2.3"; the
            // messages appear in the order found.
            Assert.Equal("x<C>)<c>+1.2<C>.<c>3", f.InsertCTags("x)+1.2.3"));
            Assert.Equal(" - The <C>)<c> needs an opening <C>(<c><N> - There are too many decimal points in the expression<n>", f.Explanation);
        }

        [Fact]
        public void InsertCTagsMarksKeysOutsideTheAllowedSet()
        {
            clsFprint f = Checker();
            // Spaces are dropped from the output, and the unknown letter is wrapped.
            Assert.Equal("2<C>y<c>+1", f.InsertCTags("2y + 1"));
            Assert.Equal(" - The key <C>y<c> is not recognized in this problem", f.Explanation);
        }

        [Fact]
        public void InsertMTagsTurnsTheMatrixFormIntoItsTag()
        {
            // Rows separated by '_' in the typed form are separated by ':' inside the tag.
            Assert.Equal("<M>1,2:3,4<m>", Checker().InsertMTags("M[1,2_3,4]"));
        }
    }
}
