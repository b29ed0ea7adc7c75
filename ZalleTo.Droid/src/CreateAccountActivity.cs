/*
 * Lets an anonymous subscriber attach sign-in credentials to their existing local user id, using
 * email and password, Facebook or Google. Each path ends in API.updateAnonymousSubscriber with
 * UserStateDTO.getLocal().userId. CreateAccount calls it directly. Google sign-in returns through
 * OnActivityResult to GoogleLoggedIn. Facebook results go to the callback manager, whose success
 * handler fetches a profile for FacebookProfileAcquired. On success, AuthSuccess picks the next
 * screen from the flags that OnCreate reads out of the launching intent. Failures pass the server
 * message id to HandleFailure.
 */
using System;
using Android;
using Android.OS;
using Android.App;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using Android.Support.V4.Util;
using Android.Gms.Common.Apis;
using Android.Gms.Common;
using Android.Gms.Auth.Api;
using Android.Gms.Auth.Api.SignIn;
using Xamarin.Facebook;
using Xamarin.Facebook.Login.Widget;
using Xamarin.Facebook.Login;
using Newtonsoft.Json;

namespace ZalleTo.Droid
{
	[Activity(Label = "@string/app_name", Icon = "@mipmap/ic_launcher", ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation, Theme = "@style/Theme.Syvilin.Overlay", WindowSoftInputMode = Android.Views.SoftInput.StateUnchanged)]
	public class CreateAccountActivity : FormActivity, GoogleApiClient.IOnConnectionFailedListener
	{
		/// <summary>
		/// Request code that pairs the Google sign-in intent started from btnGoogleSignInUp with
		/// its result in OnActivityResult.
		/// </summary>
		public const int RC_SIGN_IN = 9001;
		/// <summary>
		/// Web client id passed to RequestIdToken, so the returned account carries an IdToken that
		/// GoogleLoggedIn sends as googleIdToken.
		/// </summary>
		public const string GoogleOAuthClientId_WebAndroid = "YOUR_GOOGLE_OAUTH_CLIENT_ID.apps.googleusercontent.com";

		EditText txtEmail;
		EditText txtPassword;

		TextView errorEmailInvalid;
		TextView errorEmailTaken;
		TextView errorEmailEmpty;

		TextView errorPasswordInvalid;
		TextView errorPasswordSimple;
		TextView errorUserNotFound;
		TextView errorPasswordEmpty;
		TextView errorSubscriptionUsed;

		Button btnCreate;
		bool DeniedEmailPermission;
		GoogleButtonView btnGoogleSignInUp;
		GoogleApiClient googleClient;
		ICallbackManager callbackManager;
		/// <summary>
		/// AuthSuccess checks showAccount, then showUpgrade, then showViewSteps, and only the first
		/// flag that is true decides the destination.
		/// </summary>
		bool showUpgrade;
		bool showAccount;
		bool showViewSteps;
		bool showTutorInvite;
		/// <summary>
		/// Steps data passed back to StepsActivity under the "data" extra; a non-empty value is
		/// what turns showViewSteps on.
		/// </summary>
		string ViewStepsData;
		string TutorInviteData;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			DeniedEmailPermission = false;
			showUpgrade = false;
			showAccount = false;
			ViewStepsData = string.Empty;

			// Without extras, every flag keeps its default of false and ViewStepsData stays empty,
			// so AuthSuccess only finishes the activity.
			if (Intent.Extras != null)
			{
				showUpgrade = Intent.Extras.GetBoolean("showUpgrade");
				showAccount = Intent.Extras.GetBoolean("showAccount");
				ViewStepsData = Intent.Extras.GetString("viewStepsData");
				showViewSteps = !string.IsNullOrEmpty(ViewStepsData);
				TutorInviteData = Config.Get("TutorInvite");
				showTutorInvite = !string.IsNullOrEmpty(ViewStepsData);
			}

			// Google sign-in configuration

			GoogleSignInOptions gso = new GoogleSignInOptions.Builder(GoogleSignInOptions.DefaultSignIn)
				.RequestIdToken(GoogleOAuthClientId_WebAndroid)
				.RequestEmail()
				.Build();

			// EnableAutoManage ties the client connection to this activity's lifecycle and
			// registers this activity as the failure listener, so connection errors reach
			// OnConnectionFailed.
			googleClient = new GoogleApiClient.Builder(this)
				.EnableAutoManage(this, this)
				.AddApi(Auth.GOOGLE_SIGN_IN_API, gso)
				.Build();

			// Facebook request callbacks handling

			callbackManager = CallbackManagerFactory.Create();

			// Runs when callbackManager.OnActivityResult, fed from OnActivityResult, delivers the
			// Facebook login outcome; cancel and error only hide the loading indicator that
			// FacebookClicked showed.
			var FBCallback = new FacebookCallback<LoginResult>
			{
				HandleSuccess = (LoginResult) =>
				{
					// The email is not read from the login result: the current access token goes
					// to a server endpoint that returns the profile as JSON, which is deserialized
					// and passed on.
					var accessToken = AccessToken.CurrentAccessToken.Token;
					ApiClient apiClient = new ApiClient(ApiClient.Service.Mwscript, ApiClient.Endpoint.RequestFbProfileSimple);

					apiClient.AddQueryParam("accesstoken", accessToken);

					FacebookProfile fbProfile = JsonConvert.DeserializeObject<FacebookProfile>(apiClient.Invoke());
					FacebookProfileAcquired(fbProfile);
				},
				HandleCancel = () =>
				{
					HideLoading();
				},
				HandleError = (loginError) =>
				{
					HideLoading();
					Snackbar.Make(clSnackbar, Resource.String.FacebookError, Snackbar.LengthLong)
						.SetAction(GetString(Resource.String.OK), (View) =>
						{

						})
						.Show();
				}
			};

			// Without this registration, the results forwarded in OnActivityResult would reach no
			// handler.
			LoginManager.Instance.RegisterCallback(callbackManager, FBCallback);

			// Init runs last because its Google button handler uses the googleClient built above.
			Init();
		}

		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);

			// Only Google results carry RC_SIGN_IN; every other request code is passed to the
			// Facebook callback manager.
			if (requestCode == RC_SIGN_IN)
			{
				GoogleSignInResult result = Auth.GoogleSignInApi.GetSignInResultFromIntent(data);

				// The loading indicator shown by the button click is still up, so the failure
				// branch hides it before showing the error snackbar.
				if (result.IsSuccess)
				{
					GoogleLoggedIn(result.SignInAccount);
				}
				else
				{
					HideLoading();
					Snackbar.Make(clSnackbar, Resource.String.GoogleError, Snackbar.LengthLong)
						.SetAction(GetString(Resource.String.OK), (View) =>
						{

						})
						.Show();
				}
			}
			else
			{
				callbackManager.OnActivityResult(requestCode, (int)resultCode, data);
			}
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			if (item.ItemId == Android.Resource.Id.Home)
			{
				// The toolbar back button returns to StepsActivity with the same data only while
				// the user is still an anonymous subscriber; otherwise the base class handles it.
				if (showViewSteps && UserStateDTO.getLocal().isAnonymousSubscriber())
				{
					Intent intent = new Intent(this, typeof(StepsActivity));
					intent.PutExtra("data", ViewStepsData);
					StartActivity(intent);
					Finish();

					return true;
				}
			}
			return base.OnOptionsItemSelected(item);
		}

		protected override void Init()
		{
			// The stub must be inflated before any of the form views below can be found inside it.
			SetupDialog();
			base.Init();
			UpdateDrawerToBackButton();

			var viewStub = FindViewById<ViewStub>(Resource.Id.stubCreateAccount);
			viewStub.LayoutResource = Resource.Layout.include_new_account;
			imported_stub = viewStub.Inflate();

			imported_stub.SetOnTouchListener(new KeyboardHideListener(this));

			txtEmail = imported_stub.FindViewById<EditText>(Resource.Id.txtEmail);
			txtPassword = imported_stub.FindViewById<EditText>(Resource.Id.txtPassword);

			errorEmailInvalid = imported_stub.FindViewById<TextView>(Resource.Id.errorEmailInvalid);
			errorEmailTaken = imported_stub.FindViewById<TextView>(Resource.Id.errorEmailTaken);
			errorEmailEmpty = imported_stub.FindViewById<TextView>(Resource.Id.errorEmailEmpty);

			errorPasswordInvalid = imported_stub.FindViewById<TextView>(Resource.Id.errorPasswordInvalid);
			errorPasswordSimple = imported_stub.FindViewById<TextView>(Resource.Id.errorPasswordSimple);
			errorPasswordEmpty = imported_stub.FindViewById<TextView>(Resource.Id.errorPasswordEmpty);
			errorUserNotFound = imported_stub.FindViewById<TextView>(Resource.Id.errorUserNotFound);
			errorSubscriptionUsed = imported_stub.FindViewById<TextView>(Resource.Id.errorSubscriptionUsed);

			btnCreate = imported_stub.FindViewById<Button>(Resource.Id.btnNewAccount);

			// Only the email permission is requested, because FacebookProfileAcquired turns away a
			// profile without an email.
			string[] FbPermissions = new string[] { "email" };
			LoginButton loginButton = imported_stub.FindViewById<LoginButton>(Resource.Id.btnFacebookSignInUp);

			// This listener calls FacebookClicked, which only shows the loading indicator.
			loginButton.SetOnClickListener(new FacebookButtonClickListener(this));
			loginButton.SetReadPermissions(FbPermissions);

			btnGoogleSignInUp = imported_stub.FindViewById<GoogleButtonView>(Resource.Id.btnGoogleSignInUp);

			// Pairs each server message id with its TextView. PasswordNewInvalid and
			// AccountInfoInvalid share errorPasswordInvalid. MessageId.EmailInvalid, which
			// InitialValidation sends for an empty email, uses errorEmailEmpty.
			AddError(MessageId.EmailInvalidSimple, errorEmailInvalid);
			AddError(MessageId.EmailTaken, errorEmailTaken);
			AddError(MessageId.PasswordNewInvalid, errorPasswordInvalid);
			AddError(MessageId.EmailInvalid, errorEmailEmpty);
			AddError(MessageId.AccountInfoInvalid, errorPasswordInvalid);
			AddError(MessageId.PasswordEmpty, errorPasswordEmpty);
			AddError(MessageId.PasswordSimple, errorPasswordSimple);
			AddError(MessageId.UserNotFound, errorUserNotFound);
			AddError(MessageId.SubscriptionUsed, errorSubscriptionUsed);

			AddAction(btnCreate);

			SupportActionBar.SetTitle(Resource.String.Account);

			// Clears errors and empties both fields, so the form starts blank.
			Update();

			btnCreate.Click += delegate
			{
				CreateAccount();
			};

			btnGoogleSignInUp.Click += delegate
			{
				// The loading indicator stays up until OnActivityResult or OnConnectionFailed
				// hides it, or until the flow moves on.
				ShowLoading();
				var signInIntent = Auth.GoogleSignInApi.GetSignInIntent(googleClient);
				Classes.NavigationHelper.StartActivityForResult(this, signInIntent, RC_SIGN_IN);
			};

			SetDialogSize(650);
		}

		protected void Update()
		{
			ClearErrors();
			txtEmail.Text = "";
			txtPassword.Text = "";
		}

		public void CreateAccount()
		{
			// Connectivity is checked before the loading indicator is shown, so an offline tap
			// only opens the dialog.
			if (!DataSvcHelper.IsConnected())
			{
				Globals_Android.NoConnectivityDialog(this);
				return;
			}

			ShowLoading();

			// The trimmed email is written back to the field, so validation and the request both
			// see it without surrounding spaces.
			txtEmail.Text = txtEmail.Text.Trim();

			// InitialValidation hides the loading indicator itself when it fails, so a plain
			// return is enough here.
			if (!InitialValidation())
			{
				return;
			}

			UserStateDTO userState = UserStateDTO.getLocal();

			// Attaches the email and password to the locally stored anonymous userId rather than
			// creating a separate user.
			UserStateResponse response = API.updateAnonymousSubscriber(new UpdateAnonymousSubscriberRequest()
			{
				platform = "android",
				userId = userState.userId,
				email = txtEmail.Text,
				password = txtPassword.Text
			});

			if (response.status == ResponseStatuses.Success)
			{
				AuthSuccess();
			}
			else
			{
				HideLoading();
				HandleFailure(response.messageId);
			}
		}

		public void FacebookClicked()
		{
			ShowLoading();
		}

		public void FacebookProfileAcquired(FacebookProfile profile)
		{
			// An empty email ends the flow: a dialog explains it, the loading indicator is hidden
			// and no request is sent.
			if (string.IsNullOrEmpty(profile.email))
			{
				ErrorDialogFragment frag = new ErrorDialogFragment(GetString(Resource.String.FacebookEmailError), false);
				frag.Show(SupportFragmentManager, "ErrorDialogFragment");
				DeniedEmailPermission = true;
				HideLoading();
				return;
			}

			UserStateDTO userState = UserStateDTO.getLocal();

			UserStateResponse response = API.updateAnonymousSubscriber(new UpdateAnonymousSubscriberRequest()
			{
				platform = "android",
				fbId = profile.id,
				email = profile.email,
				userId = userState.userId
			});

			// The switch handles only Error and Success; any other status takes neither branch.
			switch (response.status)
			{
				case ResponseStatuses.Error:
					HandleFailure(response.messageId);
					HideLoading();
					break;
				case ResponseStatuses.Success:
					AuthSuccess();
					break;
			}
		}

		private void GoogleLoggedIn(GoogleSignInAccount account)
		{
			UserStateDTO userState = UserStateDTO.getLocal();

			// Sends the Google account id and ID token together with the local userId; no email or
			// password is included.
			UserStateResponse response = API.updateAnonymousSubscriber(new UpdateAnonymousSubscriberRequest()
			{
				platform = "android",
				googleId = account.Id,
				googleIdToken = account.IdToken,
				userId = userState.userId
			});

			switch (response.status)
			{
				case ResponseStatuses.Error:
					HandleFailure(response.messageId);
					HideLoading();
					break;
				case ResponseStatuses.Success:
					AuthSuccess();
					break;
			}
		}

		public void OnConnectionFailed(ConnectionResult result)
		{
			HideLoading();
			Snackbar.Make(clSnackbar, Resource.String.GoogleConnectionError, Snackbar.LengthLong)
				.SetAction(Resource.String.OK, (View) =>
				{

				})
				.Show();
		}

		public void AuthSuccess()
		{
			// The snackbar is shown before the next activity starts and this one finishes.
			Snackbar.Make(clSnackbar, Resource.String.AccountRegisteredSuccessfully, Snackbar.LengthLong)
				.SetAction(GetString(Resource.String.OK), (View) =>
				{

				})
				.Show();

			Intent intent = null;

			if (showAccount)
			{
				intent = new Intent(this, typeof(SubscriptionActivity));
				StartActivity(intent);
			}
			else if (showUpgrade)
			{
				// Non-English users get no upgrade screen: the activity finishes, a success dialog
				// is shown, and the return skips the second Finish below.
				if (Globals.isEnglish())
				{
					intent = new Intent(this, typeof(UpgradeTutorActivity));
					StartActivity(intent);
				}
				else
				{
					Finish();
					new ErrorDialogFragment(Resources.GetString(Resource.String.AccountCreationSuccessful), false)
						.Show(SupportFragmentManager, "UpgradeErrorFragment");
					return;
				}
			} else if (showViewSteps)
			{
				intent = new Intent(this, typeof(StepsActivity));
				intent.PutExtra("data", ViewStepsData);
				StartActivity(intent);
			}

			// Reached by every branch except the non-English upgrade case; with no flag set, it
			// simply closes the screen.
			Finish();
		}

		bool InitialValidation()
		{
			bool valid = true;

			// An empty email returns at once, so only one error shows. An empty password still
			// runs to the end and returns false.
			if (string.IsNullOrEmpty(txtEmail.Text))
			{
				HideLoading();
				HandleFailure((int)MessageId.EmailInvalid);

				return false;
			}
			if (string.IsNullOrEmpty(txtPassword.Text))
			{
				HideLoading();
				HandleFailure((int)MessageId.PasswordEmpty);

				valid = false;
			}

			return valid;
		}

		#region Member Variables

		View imported_stub;

		#endregion
	}
}
