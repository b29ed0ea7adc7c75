/*
 * Checks the parser that turns space-separated recognizer tokens, wrapped in startExpression and
 * endExpression, into AsciiMath and into the app's input notation. In every case shown, IsParsable
 * agrees with whether AsciiMath returns a string or null. Exponents, fractions and matrices each
 * come from their own start, delimiter and end tokens.
 */
using Ocr.Parser;
using Xunit;

namespace ZalleTo.Tests.Ocr
{
    public class NeighborFormatParserTests
    {
        [Theory]
        [InlineData("startExpression 2 x + 3 = 7 endExpression", "2x+3=7")]
        [InlineData("startExpression x startExp 2 endExp + 1 endExpression", "x^{2}+1")]
        [InlineData("startExpression startFrac 1 delimFrac 2 endFrac endExpression", "{1}/{2}")]
        [InlineData("startExpression startMatrix 1 delimElement 2 delimRow 3 delimElement 4 endMatrix endExpression", "[[1,2],[3,4]]")]
        public void TokensBecomeAsciiMath(string tokens, string asciiMath)
        {
            // Exponents and fraction parts come out in braces, and matrix rows in nested brackets.
            Assert.Equal(asciiMath, NeighborFormatParser.AsciiMath(tokens));
            Assert.True(NeighborFormatParser.IsParsable(tokens));
        }

        /// <summary>
        /// The failing inputs lack the expression wrappers, leave an exponent open, or leave a
        /// parenthesis unclosed.
        /// </summary>
        [Theory]
        [InlineData("2 x + 3 = 7")]
        [InlineData("startExpression x startExp 2 + 1 endExpression")]
        [InlineData("startExpression ( x + 1 endExpression")]
        public void TokensThatDoNotParseGiveNull(string tokens)
        {
            Assert.Null(NeighborFormatParser.AsciiMath(tokens));
            Assert.False(NeighborFormatParser.IsParsable(tokens));
        }

        [Fact]
        public void InputFormatWritesMatricesInTheAppsNotation()
        {
            // In the input notation, elements are separated by commas and rows by underscores.
            Assert.Equal("matrix[1,2_3,4]", NeighborFormatParser.InputFormat("startExpression startMatrix 1 delimElement 2 delimRow 3 delimElement 4 endMatrix endExpression"));
        }
    }
}
