/*
 * Gives dialog fragments one rule: the dialog lasts through its first resume only. Any later
 * OnResume, such as coming back from another screen, dismisses it.
 */
using Android.App;
using Android.Views;
using Android.Support.V4.App;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using Android.Widget;
using Java.Lang;
using Android.Graphics;
using Android.Content.Res;
using Android.Runtime;
using Java.Interop;

namespace ZalleTo.Droid {
	public class MWDialogFragment : AppCompatDialogFragment {
		public override Dialog OnCreateDialog(Bundle savedInstanceState) {
			return base.OnCreateDialog(savedInstanceState);
		}

		private bool firstLoad = true;

		public override void OnResume() {
			base.OnResume();
			if(!firstLoad) {
				Dismiss();
			}
			firstLoad = false;
		}
	}
}
