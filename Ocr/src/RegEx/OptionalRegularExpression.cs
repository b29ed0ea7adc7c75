/*
 * Represents x? as the union of x with a constant built from "eps"; the original expression is
 * kept so that it prints with a trailing ?.
 */
namespace Ocr.RegEx
{
    public class OptionalRegularExpression : UnionRegularExpression
    {
        private readonly RegularExpressionNode _re;
        public OptionalRegularExpression(RegularExpressionNode re)
            : base(new[] { re, new ConstantRegularExpression("eps") })
        {
            _re = re;
        }
        public override string ToString()
        {
            return _re.GroupString() + "?";
        }
    }
}
