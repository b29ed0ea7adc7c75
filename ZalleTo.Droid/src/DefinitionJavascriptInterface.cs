/*
 * Exposes one method to page JavaScript that passes inserted definition data on to the glossary
 * fragment that owns this bridge.
 */
using Android.Webkit;
using Java.Interop;

namespace ZalleTo.Droid
{
    public class DefinitionJavascriptInterface : Java.Lang.Object
    {
        protected GlossaryDialogFragment Fragment;

        public DefinitionJavascriptInterface(GlossaryDialogFragment fragment)
        {
            Fragment = fragment;
        }

        [Export]
        [JavascriptInterface]
        public void DefinitionInserted(string data)
        {
            Fragment.DefinitionInserted(data);
        }
    }
}
