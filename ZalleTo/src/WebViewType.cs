/*
 * View kinds with implicit values, so NotSet (0) is the default.
 */
namespace ZalleTo {
	public enum WebViewType {
		NotSet,
		Viewport,
		Graph,
		Chat,
		Editor
}
}
