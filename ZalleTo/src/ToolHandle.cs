/*
 * Numbers the corner handles with implicit values, so None (0) is the default.
 */
namespace ZalleTo
{
public enum ToolHandle
{
	None,
	TopLeft,
	TopRight,
	BottomLeft,
	BottomRight
}
}
