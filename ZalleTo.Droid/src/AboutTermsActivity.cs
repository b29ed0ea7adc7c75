/*
 * Shows the terms text screen by inflating the aboutTerms layout into the drawer activity's stub,
 * with the drawer toggle turned into a back button.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace ZalleTo.Droid
{
	[Activity (Label = "@string/app_name", Icon = "@drawable/syvilin_icon_chat_rounded", Theme="@style/Theme.Syvilin")]			
	public class AboutTermsActivity : DrawerActivity
	{

		public const int activityId = 5;
		private View imported_stub;
		WebView viewport;


		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			Init ();
		}

		protected override void Init ()
		{
			base.Init ();

			UpdateDrawerToBackButton ();

			ViewStub imported_stub = (ViewStub)FindViewById (Resource.Id.stubvp);
			imported_stub.LayoutResource = Resource.Layout.aboutTerms;
			// Inflate swaps the stub out for the new layout, so a second call would fail; keep the
			// returned view instead.
			this.imported_stub = imported_stub.Inflate ();
		}

	}
}
