/*
 * Signs a user in or up with email and password, Google or Facebook, inside a dialog-styled
 * activity. OnCreate reads the mode and extras, builds the Google client and registers a
 * FacebookCallback with a callback manager. Init then inflates the form, maps server message ids
 * to error labels and wires the buttons. Each route ends either in HandleFailure with a message id
 * or in AuthSuccess, which refreshes local user state, returns OK and closes. OnActivityResult
 * sends request code 9001 to the Google handling and forwards every other code to the Facebook
 * callback manager.
 */
using System;
using Newtonsoft.Json;
using Plugin.InAppBilling;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Views.InputMethods;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Media;
using Android.Graphics;
using Android.Support.V7.App;
using Android.Support.Design.Widget;
using Android.Gms.Auth.Api.SignIn;
using Android.Gms.Auth.Api;
using Android.Gms.Common.Apis;
using Android.Gms.Common;
using Android.Runtime;
using Java.IO;
using Xamarin.Facebook;
using Xamarin.Facebook.Login;
using Xamarin.Facebook.Login.Widget;
using Plugin.Connectivity;
using ZalleTo.Droid.Classes;

namespace ZalleTo.Droid
{
      [Activity (Label = "@string/app_name", Icon = "@mipmap/ic_launcher", ConfigurationChanges=ConfigChanges.Orientation | ConfigChanges.ScreenSize, Theme="@style/Theme.Syvilin.Overlay", WindowSoftInputMode=SoftInput.StateUnchanged)]
	public class SignInUpActivity : FormActivity, GoogleApiClient.IOnConnectionFailedListener
    {
        public const int activityId = 2;
        public const int activityIdForUpgrade = 20;
        /// <summary>
        /// Request code for the Google sign-in intent; OnActivityResult uses it to tell Google
        /// results apart from Facebook ones.
        /// </summary>
        public const int RC_SIGN_IN = 9001;
        /// <summary>
        /// Passed to RequestIdToken so the returned Google account carries an ID token, which
        /// GoogleLoggedIn sends to the server.
        /// </summary>
        public const string GoogleOAuthClientId_WebAndroid = "YOUR_GOOGLE_OAUTH_WEB_CLIENT_ID.apps.googleusercontent.com";

        private EditText txtEmail;
        private EditText txtPassword;
        private TextView errorEmailInvalid;
        private TextView errorEmailTaken;
        private TextView errorPasswordInvalid;
        private TextView errorPasswordSimple;
        private TextView errorUserNotFound;
        private TextView errorSubscriptionUsed;
	    private TextView txtForgot;
        private LinearLayout layCreateWrapper;
        private TextView txtLegal;
        private TextView txtAccountLink;
        private Button btnSignInUp;
        bool DeniedEmailPermission = false;
        GoogleButtonView btnGoogleSignInUp;
        GoogleApiClient googleClient = null;
        ICallbackManager callbackManager;
        /// <summary>
        /// Expected to be "signin" or "signup". ToggleMode turns any other value into "signin",
        /// while SignInUp treats anything but "signin" as sign-up.
        /// </summary>
        string mode = "signin";
        bool showUpgrade = false;
        /// <summary>
        /// Root of the inflated form; every field lookup in Init goes through it.
        /// </summary>
        View imported_stub = null;

        private string ViewStepsData;
 
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Without extras the activity opens in sign-in mode with empty step data. With extras
            // but no mode, mode stays "signin", and showUpgrade is false when absent.
            if(Intent.Extras != null)
            {
                string _mode = Intent.Extras.GetString("mode");
                if(_mode != null)
                {
                    this.mode = _mode;
                }
                this.showUpgrade = Intent.Extras.GetBoolean("showUpgrade");
                this.ViewStepsData = Intent.Extras.GetString("viewStepsData");
            }
            else
            {
                ViewStepsData = string.Empty;
            }

            var gso = new GoogleSignInOptions.Builder(GoogleSignInOptions.DefaultSignIn)
                .RequestIdToken(GoogleOAuthClientId_WebAndroid)
                .RequestEmail()
                .Build();
            // EnableAutoManage ties the client's connect and disconnect to this activity and
            // routes connection failures to OnConnectionFailed.
            googleClient = new GoogleApiClient.Builder(this)
                .EnableAutoManage(this, this)
                .AddApi(Auth.GOOGLE_SIGN_IN_API, gso)
                .Build();

            // Facebook results arriving in OnActivityResult are forwarded to this manager, which
            // invokes the callback registered below.
            callbackManager = CallbackManagerFactory.Create();

            var callback = new FacebookCallback<LoginResult>
            {
                HandleSuccess = LoginResult =>
                {
                    // The token comes from the SDK's current session rather than the LoginResult
                    // parameter, and the Graph request below returns the response body directly as
                    // a string.
                    var accessToken = AccessToken.CurrentAccessToken.Token;
                    // get profile by request:
                    ApiClient apiClient = new ApiClient(ApiClient.Service.FacebookGraph, ApiClient.Endpoint.RequestFbProfileSimple);
                    apiClient.AddQueryParam("accesstoken", accessToken);
                    string resultFacebookProfile = apiClient.Invoke(true, 0);
                    FacebookProfile facebookProfile = JsonConvert.DeserializeObject<FacebookProfile>(resultFacebookProfile);

                    FacebookProfileAcquired(facebookProfile);
                    return;
                },
                HandleCancel = () =>
                {                
                    // Cancelling leaves the form as it is and shows no message.
                    return;
                },
                HandleError = loginError =>
                {
                    // Every Facebook error shows this same snackbar; its action only dismisses it.
                    Snackbar.Make(clSnackbar, Resource.String.EducatorActivationErrorHub, Snackbar.LengthLong)
                        .SetAction(GetString(Resource.String.DismissButton), View => { return; })
                        .Show();
                }
            };

            LoginManager.Instance.RegisterCallback(callbackManager, callback);

            Init();
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if(requestCode == RC_SIGN_IN)
            {
                // A failed or cancelled Google flow hides the loader that the Google button showed
                // and reports the failure.
                var result = Auth.GoogleSignInApi.GetSignInResultFromIntent(data);
                if(result.IsSuccess)
                {
                    GoogleLoggedIn (result.SignInAccount);
                }
                else
                {
                    HideLoading();
                    Snackbar.Make(clSnackbar, Resource.String.ErrorFailedToSignIn, Snackbar.LengthLong)
                        .SetAction(GetString(Resource.String.DismissButton), View => { return; })
                        .Show();
                }
            }
            else
            {
                // The result code is passed as an int because the Facebook manager takes the raw
                // Android code.
                callbackManager.OnActivityResult(requestCode, (int)resultCode, data);
            }
        }

        protected override void Init()
        {
            SetupDialog();

            base.Init();

            UpdateDrawerToBackButton();

            // Import
            ViewStub stub_import = FindViewById<ViewStub>(Resource.Id.viewstub_import);
            stub_import.LayoutResource = Resource.Layout.SignInUpAcitivty_legacy;
            imported_stub = stub_import.Inflate();
            imported_stub.SetOnTouchListener(new KeyboardHideListener(this));
            // end import

            txtEmail = imported_stub.FindViewById<EditText>(Resource.Id.txt_email);
            txtPassword = imported_stub.FindViewById<EditText>(Resource.Id.txt_password);
            errorEmailInvalid= imported_stub.FindViewById<TextView>(Resource.Id.err_email_invalid);
            errorEmailTaken = imported_stub.FindViewById<TextView>(Resource.Id.err_email_taken);      
            errorPasswordInvalid = imported_stub.FindViewById<TextView>(Resource.Id.err_password_invalid);
            errorPasswordSimple = imported_stub.FindViewById<TextView>(Resource.Id.err_password_simple);
            errorUserNotFound = imported_stub.FindViewById<TextView>(Resource.Id.err_user_not_found);
            errorSubscriptionUsed = imported_stub.FindViewById<TextView>(Resource.Id.err_facebook_email_token);
            layCreateWrapper = imported_stub.FindViewById<LinearLayout>(Resource.Id.lay_create_wrapper);
            txtLegal = imported_stub.FindViewById<TextView>(Resource.Id.txt_legal);
            btnSignInUp = imported_stub.FindViewById<Button>(Resource.Id.btn_signinup);

            // Facebook login requests only the email permission; FacebookProfileAcquired needs the
            // email to go on.
            string[] permissions = new string[] { "email" };
            imported_stub.FindViewById<LoginButton>(Resource.Id.btn_facebook_view).SetReadPermissions(permissions);
            btnGoogleSignInUp = imported_stub.FindViewById<GoogleButtonView>(Resource.Id.btn_google_view);
            txtAccountLink = imported_stub.FindViewById<TextView>(Resource.Id.txt_switch);
            txtForgot = imported_stub.FindViewById<TextView>(Resource.Id.txt_forgot);

            // Pairs server message ids with the labels that show them; both password rule ids
            // share errorPasswordInvalid.
            AddError(MessageId.InvalidEmail, errorEmailInvalid);
            AddError(MessageId.EmailAlreadyExists, errorEmailTaken);
            AddError(MessageId.InvalidPassN, errorPasswordInvalid);
            AddError(MessageId.InvalidPassLU, errorPasswordInvalid);
            AddError(MessageId.TooSimplePassword, errorPasswordSimple);
            AddError(MessageId.userNotFound, errorUserNotFound);
            AddError(MessageId.SubscriptionAlreadyUsed, errorSubscriptionUsed);
            
            AddAction(btnSignInUp);

            // Lays out the starting mode and clears any errors and field text.
            Update();

            btnSignInUp.Click += (a,b) => 
		    {
                SignInUp();
		    };
            btnGoogleSignInUp.Click += (a,b) => 
		    {
                // The loader is shown before the Google intent starts; OnActivityResult,
                // GoogleLoggedIn or OnConnectionFailed hides it again.
                ShowLoading();
                var signInIntent = Auth.GoogleSignInApi.GetSignInIntent(googleClient);
                NavigationHelper.StartActivityForResult(this, signInIntent, RC_SIGN_IN);
		    };

            txtForgot.Click += (a, b) => 
            {
                // The fragment casts its context to this activity to post UI changes, so it is
                // shown from here.
                Android.Support.V4.App.DialogFragment dialogFragment = new ForgotPasswordFragment();
                dialogFragment.Show(this.SupportFragmentManager, "ForgotPasswordDialogFragment");
            };
            txtAccountLink.Click += (a,b) => 
		    {
                // Switching modes also wipes the typed email and password through Update.
                ToggleMode();
                Update();
		    };
            txtLegal.Click += (a, b) => 
            {
                Intent intent = new Intent(this, typeof(AboutActivity));
                NavigationHelper.StartActivity(this, intent);
            };

            LinearLayout layKeyboard = FindViewById<LinearLayout>(Resource.Id.lay_keyboard);
            SetDialogSize(650);
        }

        protected void ToggleMode()
        {
            mode = mode == "signin" ? "signup" : "signin";
        }
        protected void Update()
        {
            bool signin = (mode == "signin");
            bool signup = (mode == "signup");

            ClearErrors();

            int title = signin ? Resource.String.SignInText : Resource.String.LetsGetYouSetUp;
            SupportActionBar.SetTitle(title);

            txtPassword.Hint = signin ? GetString(Resource.String.PasswordText) : GetString(Resource.String.PasswordCreate);
            txtForgot.Visibility = signin ? ViewStates.Visible : ViewStates.Gone;
            layCreateWrapper.Visibility = signup ? ViewStates.Visible : ViewStates.Gone;
            txtAccountLink.Text = signup ? GetString(Resource.String.AlreadyHaveAccount) : GetString(Resource.String.CreateAnAccount);
            btnSignInUp.Text = signup ? GetString(Resource.String.StartLearning) : GetString(Resource.String.Login) ;

            // Fields are cleared on every mode change, so credentials typed for one mode are not
            // submitted in the other.
            txtEmail.Text = "";
            txtPassword.Text = "";
        }

        public void SignInUp()
        {
            if(!DataSvcHelper.IsConnected())
            {
                Globals_Android.NoConnectivityDialog(this);
                return;
            }

            // ShowLoading and HideLoading bracket the API call, and the response is handled only
            // after it returns.
            ShowLoading();

            txtEmail.Text = txtEmail.Text.Trim();

            signInUpData data = new signInUpData(txtEmail.Text, txtPassword.Text, Globals.GetDeviceName());
            UserStateResponse SignInResponse = null;

            // Only the exact "signin" mode signs in; any other value signs up.
            if (mode == "signin")
            {
                SignInResponse = API.signIn(data);
            }
            else
            {
                SignInResponse = API.signUp(data);
            }

            HideLoading();

            if(SignInResponse.status == ResponseStatuses.Success)
            {
                // A successful response can still carry PlayStoreSubscriptionAlreadyUsed. In that
                // case the error dialog is shown and the activity stays open instead of finishing.
                if (SignInResponse.messageId == (int)MessageId.PlayStoreSubscriptionAlreadyUsed)
                {
                    ErrorDialogFragment errorDialogFragment = new ErrorDialogFragment(GetString(Resource.String.Oops), false, GetString(Resource.String.SignInPlayStoreSubscriptionError));
                    errorDialogFragment.Show(this.SupportFragmentManager, "ErrorDialogFragment");
                }
                else
                {
                    AuthSuccess();
                }
            }
            else
            {
                HandleFailure(SignInResponse.messageId);
            }
        }

        public void FacebookProfileAcquired(FacebookProfile profile)
        {
            // A profile without an email shows a dialog and stops, with no server call made.
            if(string.IsNullOrEmpty(profile.email))
            {
                ErrorDialogFragment errorDialogFragment = new ErrorDialogFragment(GetString(Resource.String.LookingForYourAccount), false, "");
                errorDialogFragment.Show(this.SupportFragmentManager, "ErrorDialogFragment");
                DeniedEmailPermission = true;
            }
            else
            {
                // Only the access_token field of the profile is sent. A status other than Error or
                // Success leaves the screen unchanged.
                UserStateResponse SignInWithFacebookResponse = API.signInFacebook(new signInFacebookData{ userToken = profile.access_token });

                switch(SignInWithFacebookResponse.status)
                {
                    case ResponseStatuses.Error:
                        HandleFailure(SignInWithFacebookResponse.messageId);
                        break;
                    case ResponseStatuses.Success:
                        AuthSuccess();
                        break;
                }
            }
        }

        private void GoogleLoggedIn(GoogleSignInAccount account)
        {
            // Sends both the Google account id and the ID token requested in OnCreate, along with
            // the platform and device name.
            UserStateResponse SignInWithGoogleResponse = API.signInGoogle(new signInGoogleData
            {
                platform = "android",
                googleId = account.Id,
                idToken = account.IdToken,
                device = Globals.GetDeviceName()
            });

            switch(SignInWithGoogleResponse.status)
            {
                case ResponseStatuses.Error:
                    HandleFailure(SignInWithGoogleResponse.messageId);
                    break;
                
                case ResponseStatuses.Success:
                    AuthSuccess();
                    break;
            }

            // HideLoading runs after both outcomes, matching the ShowLoading from the Google
            // button.
            HideLoading();
        }

        /// <summary>
        /// Called by the auto-managed Google client when it cannot connect; it hides any loader and
        /// shows a snackbar.
        /// </summary>
        public void OnConnectionFailed(ConnectionResult result)
        {
            HideLoading();
            Snackbar.Make(clSnackbar, Resource.String.ErrorGoogleSignInFailed, Snackbar.LengthLong)
                .SetAction(GetString(Resource.String.DismissButton), View => { return; })
                .Show();
        }

        public void AuthSuccess()
        {
            // Local user state is refreshed and forceSignUp reset before OK is reported.
            UserStateDTO.getLocal();
            Config.Set("forceSignUp", "false");

            Snackbar.Make(clSnackbar, Resource.String.Welcome, Snackbar.LengthLong)
                .SetAction(GetString(Resource.String.DismissButton), View => { return; })
                .Show();

            // Result.Ok is what the launching screen receives when this activity finishes.
            SetResult(Result.Ok);
            Finish();
        }
	}

    public class RequestLoginData
    {
        public string Uri { get; set; }
    }
}
