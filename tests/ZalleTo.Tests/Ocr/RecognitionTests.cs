/*
 * Draws expressions with DrawnExpression, runs PageImage.FindMath on the pixels with the shared
 * engine, and checks the recognized tokens and their AsciiMath. Each found item gives a label, and
 * the labels are joined into the space-separated token string that NeighborFormatParser reads.
 */
using System.Linq;
using Ocr;
using Ocr.Parser;
using Xunit;

namespace ZalleTo.Tests.Ocr
{
    public class RecognitionTests
    {
        private static string Read(string text)
        {
            var page = new PageImage(DrawnExpression.Draw(text), DrawnExpression.Width, DrawnExpression.Height, Engine.Shared);
            // Single spaces between labels give the same form the parser and the regex tests take.
            return string.Join(" ", page.FindMath().Select(x => x.GetLabel()));
        }

        [Fact]
        public void DrawnLinearEquationReadsAsItsAsciiMath()
        {
            var tokens = Read("2x+3=7");

            Assert.Equal("startExpression 2 x + 3 = 7 endExpression", tokens);
            Assert.Equal("2x+3=7", NeighborFormatParser.AsciiMath(tokens));
        }

        [Fact]
        public void RaisedSmallerDigitReadsAsAnExponent()
        {
            var tokens = Read("x^2+1");

            Assert.Equal("startExpression x startExp 2 endExp + 1 endExpression", tokens);
            Assert.Equal("x^{2}+1", NeighborFormatParser.AsciiMath(tokens));
        }

        [Fact]
        public void AnInstructionWordBeforeTheEquationIsLeftOut()
        {
            var tokens = Read("find y=2x");

            // The word "find" yields no tokens; only the equation after it is wrapped.
            Assert.Equal("startExpression y = 2 x endExpression", tokens);
            Assert.Equal("y=2x", NeighborFormatParser.AsciiMath(tokens));
        }

        [Fact]
        public void BlankPageReadsAsNothing()
        {
            // An empty string draws a plain white page, on which FindMath finds nothing.
            var page = new PageImage(DrawnExpression.Draw(""), DrawnExpression.Width, DrawnExpression.Height, Engine.Shared);

            Assert.Empty(page.FindMath());
        }
    }
}
