/*
 * Presents the account screen as a set of text buttons inflated into the drawer activity's stub,
 * whose visibility follows the locally stored user's sign-in state. Each button opens a
 * sub-activity for a result, using that activity's activityId as the request code.
 * OnActivityResult turns an OK result into a confirming snackbar. UpdateUI rereads the local user
 * on every resume and right after sign-out, so the button set switches as soon as the state
 * changes.
 */
using System;

using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Android.Content;
using ZalleTo;
using Android.Graphics;
using Java.Util.Concurrent;
using Android.Util;
using Android.Provider;
using Android.Support.V4.Content;
using Android.Views.InputMethods;
using Java.IO;
using Newtonsoft.Json;
using Android.Support.Design.Widget;

namespace ZalleTo.Droid
{
	[Activity (Label = "@string/app_name", Icon = "@drawable/syvilin_icon_chat_rounded", Theme="@style/Theme.Syvilin")]			
	public class AccountActivity : DrawerActivity
	{

		/// <summary>
		/// Identifier used when other screens start this one for a result; it must differ from the
		/// other activities' IDs.
		/// </summary>
		public const int activityId = 10;
		protected TextView btnSignIn;
		protected TextView btnSignUp;
		protected TextView btnEmail;
		protected TextView btnPassword;
		protected TextView btnSubscription;
		protected TextView btnSignOut;


		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			Init ();
		}

		/// <summary>
		/// Matches requestCode against the activityId each button passed to StartActivityForResult.
		/// A cancel or any other result, or an unknown code, shows nothing.
		/// </summary>
		protected override void OnActivityResult (int requestCode, [GeneratedEnum] Result resultCode, Intent data)
		{
			switch( requestCode ) {
			case EmailActivity.activityId:
				if( resultCode == Result.Ok ) {
					// The empty action only gives the snackbar an OK button that dismisses it.
					Snackbar.Make (clSnackbar, Resource.String.just_now_email_updated, Snackbar.LengthLong).SetAction (GetString (Resource.String.ok), View => {

					}).Show ();
				}
				break;
			case PasswordActivity.activityId:
				if( resultCode == Result.Ok ) {
					Snackbar.Make (clSnackbar, Resource.String.just_now_password_updated, Snackbar.LengthLong).SetAction (GetString (Resource.String.ok), View => {

					}).Show ();
				}
				break;
			// Both sign-in and sign-up use this one request code, so either success shows the
			// logged-in message.
			case SignInUpActivity.activityId:
				if( resultCode == Result.Ok ) {
					Snackbar.Make (clSnackbar, Resource.String.just_now_logged_in, Snackbar.LengthLong).SetAction (GetString (Resource.String.ok), View => {

					}).Show ();
				}
				break;
			default:
				break;
			}


		}


		protected override void Init ()
		{
			base.Init ();

			UpdateDrawerToBackButton ();

			ViewStub imported_stub = (ViewStub)FindViewById (Resource.Id.stubvp);
			imported_stub.LayoutResource = Resource.Layout.account;
			View imported_stub_inner = imported_stub.Inflate ();




			btnSignIn = imported_stub_inner.FindViewById<TextView> (Resource.Id.btnSignIn);
			btnSignUp = imported_stub_inner.FindViewById<TextView> (Resource.Id.btnSignUp);
			btnEmail = imported_stub_inner.FindViewById<TextView> (Resource.Id.btnEmail);
			btnPassword = imported_stub_inner.FindViewById<TextView> (Resource.Id.btnPassword);
			btnSubscription = imported_stub_inner.FindViewById<TextView> (Resource.Id.btnSubscription);
			btnSignOut = imported_stub_inner.FindViewById<TextView> (Resource.Id.btnSignOut);
			// The "mode" extra tells SignInUpActivity which form to show; sign-up below sends
			// "signup".
			btnSignIn.Click += delegate {
				Intent intent = new Intent (this, typeof(SignInUpActivity));
				intent.PutExtra ("mode", "signin");
				StartActivityForResult(intent, SignInUpActivity.activityId );
			};
			btnSignUp.Click += delegate {
				Intent intent = new Intent (this, typeof(SignInUpActivity));
				intent.PutExtra ("mode", "signup");
				StartActivityForResult(intent, SignInUpActivity.activityId );
			};
			btnEmail.Click += delegate {
				StartActivityForResult (new Intent (this, typeof(EmailActivity)), EmailActivity.activityId );
			};
			btnPassword.Click += delegate {
				StartActivityForResult (new Intent (this, typeof(PasswordActivity)), PasswordActivity.activityId );
			};
			btnSubscription.Click += delegate {
				StartActivityForResult (new Intent (this, typeof(SubscriptionActivity)), SubscriptionActivity.activityId );
			};
			btnSignOut.Click += delegate {
				// The local state is cleared first so that UpdateUI reads the user as signed out.
				API.signOut ();
				UpdateUI ();
				Snackbar.Make (clSnackbar, GetString(Resource.String.just_now_logged_out), Snackbar.LengthLong)
					.SetAction(GetString(Resource.String.ok), View => {

				})
					.Show ();
			};
			LinearLayout llRoot = (LinearLayout)FindViewById(Resource.Id.llRoot );
			// Passed by ref, so the helper can adjust the layout it receives.
			LayoutHelper.SetStandardMaxWidthForLinearLayout (ref llRoot);
		}

		protected override void OnResume ()
		{
			base.OnResume ();

			// Runs after every return from a sub-activity, so a sign-in done there is reflected
			// here.
			UpdateUI ();
		}


		protected void UpdateUI ()
		{
			SyvilinUserDTO user = SyvilinUserDTO.getLocal ();
			bool bLoggedIn = user.isSignedIn ();
			// The two states are opposites. Signed out: sign-in and sign-up are Visible, while
			// email, password and sign-out are Gone.
			ViewStates loggedGone = ViewStates.Visible;
			if (bLoggedIn)
				loggedGone = ViewStates.Gone;
			ViewStates loggedVisible = ViewStates.Gone;
			if (bLoggedIn)
				loggedVisible = ViewStates.Visible;
			// Posting to the UI thread lets UpdateUI be called from any thread.
			RunOnUiThread (() => {
				btnSignIn.Visibility = loggedGone;
				btnSignUp.Visibility = loggedGone;
				btnEmail.Visibility = loggedVisible;
				btnPassword.Visibility = loggedVisible;
				btnSignOut.Visibility = loggedVisible;
				// The subscription button never changes visibility; only the rounded bottom
				// background moves. Signed in, it goes on subscription. Signed out, it goes on
				// sign-out. Resource id 0 removes the background.
				if (bLoggedIn) {
					btnSignOut.SetBackgroundResource (0);
					btnSubscription.SetBackgroundResource (Resource.Drawable.account_bottom_nav_round);
				} else {
					btnSignOut.SetBackgroundResource (Resource.Drawable.account_bottom_nav_round);
					btnSubscription.SetBackgroundResource (0);								
				}
			});
		}
	}
}
