using System.Linq;
using Ocr;
using Xunit;

namespace ZalleTo.Tests.Ocr
{
    public class SegmentationTests
    {
        [Fact]
        public void DrawnExpressionIsCutIntoItsGlyphsInReadingOrder()
        {
            var page = new PageImage(DrawnExpression.Draw("2x+3=7"), DrawnExpression.Width, DrawnExpression.Height, Engine.Shared);
            // The cap height of 48 px DejaVu Sans; the spiral needs a scale to sweep with.
            page.CharScale = 35;

            var boxes = page.Label().GetBoxes().ToList();

            Assert.Equal(6, boxes.Count);
            Assert.Equal(new[] { 1, 1, 1, 1, 2, 1 }, boxes.Select(b => b.Count()).ToArray());
            for (int i = 1; i < boxes.Count; i++)
            {
                Assert.True(boxes[i - 1].Right < boxes[i].Left);
            }
            // The two bars of "=" are found as horizontal lines and read as "-" each.
            Assert.All(boxes[4], bar => Assert.Equal(ConnectedComponentBox.CcType.HorizontalLine, bar.Type));
        }
    }
}
