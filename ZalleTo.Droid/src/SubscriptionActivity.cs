/*
 * Hosts the account and subscription screen, built from a Xamarin.Forms BillingPageForm converted
 * into a native view inside the overlay stub. Form events are wired to handlers that open the
 * email and password activities, restore purchases through BillingHelper, sign out, clear chat
 * history or open a subscription management page. OnActivityResult consumes the email and password
 * results and forwards every other result to the in-app billing plugin. OnResume reloads the
 * stored user state, refreshes the form and reacts once to the userSessionExpired config flag.
 * From OnCreate to OnDestroy an exception handler marks every raised Android throwable as handled.
 */
using System;
using Android.Support.V4.App;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Content;
using Android.Views;
using Android.Support.Design.Widget;
using Android.Widget;
using ZalleTo;
using ZalleTo.Droid.Classes;

namespace ZalleTo.Droid
{
    [Activity(Label = "@string/app_name", Icon = "@mipmap/ic_launcher", Theme = "@style/Theme.Syvilin.Overlay")]
    public class SubscriptionActivity : DrawerActivity
    {
        public const int activityId = 9;
        private View imported_stub;
        UserStateDTO userState;
        BillingPageForm xform;
        protected BillingHelper billingHelper;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // UnhandledExceptionRaiser is a static event, so the subscription affects the whole
            // app until OnDestroy removes it.
            AndroidEnvironment.UnhandledExceptionRaiser += HandleError;
            Init();
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Results of the two child activities started from this screen are handled here. Any
            // other request code is assumed to belong to a billing flow and is passed to the
            // plugin after base.OnActivityResult.
            bool skipToBilling = true;

            if (requestCode == (int)SubscriptionActivityResults.EmailUpdated)
            {
                if (resultCode == Result.Ok)
                {
                    // The snackbar appears only on Result.Ok. A cancelled EmailActivity still
                    // skips the billing forward.
                    Snackbar.Make(clSnackbar, Resource.String.message_7, Snackbar.LengthLong)
                            .SetAction(GetString(Resource.String.dismiss), (View) => { }).Show();
                }
                skipToBilling = false;
            }
            if (requestCode == (int)SubscriptionActivityResults.PasswordUpdated)
            {
                if (resultCode == Result.Ok)
                {
                    Snackbar.Make(clSnackbar, Resource.String.message_8, Snackbar.LengthLong)
                            .SetAction(GetString(Resource.String.dismiss), (View) => { }).Show();
                }
                skipToBilling = false;
            }
            base.OnActivityResult(requestCode, resultCode, data);
            if (skipToBilling)
            {
                Plugin.InAppBilling.InAppBillingImplementation.HandleActivityResult(requestCode, resultCode, data);
            }
        }

        protected override void OnStop()
        {
            base.OnStop();
        }

        protected override void OnDestroy()
        {
            AndroidEnvironment.UnhandledExceptionRaiser -= HandleError;
            base.OnDestroy();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The helper and its two event subscriptions are created only on the first resume, so
            // later resumes do not attach duplicate handlers. Errors go straight to
            // ShowRestoreResult, while completions pass through HandleRestoreDone.
            if (billingHelper == null)
            {
                billingHelper = new BillingHelper();
                billingHelper.OnUpdateDone += HandleRestoreDone;
                billingHelper.OnError += ShowRestoreResult;
            }
            // Reloaded on every resume because EmailActivity saves the changed email to local
            // state before returning.
            userState = UserStateDTO.getLocal();
            UpdateUI();
            if (Config.Get("userSessionExpired") == "true")
            {
                // The flag is cleared before the dialog is shown, so the expiry message appears
                // only once. Pressing OK closes this screen.
                Config.Set("userSessionExpired", string.Empty);
                ErrorDialogFragment frag = new ErrorDialogFragment(Resources.GetString(Resource.String.error_10), false, "");
                frag.OnOk += () =>
                {
                    Finish();
                };
                frag.Show(SupportFragmentManager, "UserSessionExpiredErrorFragment");
            }
        }

        protected override void Init()
        {
            SetupDialog();
            base.Init();
            UpdateDrawerToBackButton();
            userState = UserStateDTO.getLocal();

            //----------------------------------------------------------------------
            // Xamarin Forms UI
            //----------------------------------------------------------------------
            xform = new BillingPageForm(true, (int)(LayoutHelper.ConvertPixelsToDp(Resources.DisplayMetrics.WidthPixels) - 25));
            // The form is created and its events subscribed once per Init. The labels below are
            // filled from Android string resources rather than from the form itself.
            xform.updateEmail += HandleUpdateEmail;
            xform.updatePassword += HandleUpdatePassword;
            xform.manageBilling += HandleManageBilling;
            xform.restoreSubscription += HandleRestoreSubscription;
            xform.signout += HandleSignout;
            xform.clearHistory += HandleClearHistory;
            xform.stepByStep.Text = GetString(Resource.String.label_24);
            xform.subscriptionLabel.Text = GetString(Resource.String.label_22);
            xform.updateEmailButton.Text = GetString(Resource.String.button_7);
            xform.updateAccountLabel.Text = GetString(Resource.String.label_12);
            xform.updatePasswordButton.Text = GetString(Resource.String.button_8);
            xform.updatePasswordLabel.Text = GetString(Resource.String.label_13);
            xform.manageBillingButton.Text = GetString(Resource.String.label_11);
            xform.manageBillingLabel.Text = GetString(Resource.String.label_7);
            xform.signoutButton.Text = GetString(Resource.String.button_9);
            xform.chatLabel.Text = GetString(Resource.String.chat_history);
            xform.clearHistoryButton.Text = GetString(Resource.String.clear_history);

            ViewStub stub = (ViewStub)FindViewById(Resource.Id.layMlpOverlay);
            stub.LayoutResource = Resource.Layout.MlpOverlay;
            imported_stub = stub.Inflate();

            // Define the Rectangle View is presented in and convert from pixels to dp
            Xamarin.Forms.Rectangle rect = new Xamarin.Forms.Rectangle(0, 0, LayoutHelper.ConvertPixelsToDp(Resources.DisplayMetrics.WidthPixels), LayoutHelper.ConvertPixelsToDp(Resources.DisplayMetrics.HeightPixels));
            // Width follows the screen, but the height is fixed at 730 dp whatever the device
            // height.
            rect.Height = 730;
            LinearLayout billingContainer = FindViewById<LinearLayout>(Resource.Id.layoutBillingPageBuilder);
            // The form is laid out in the rectangle and scaled by the display density, then added
            // natively to the billing container.
            View billingView = XForms.ConvertFormsToNative(xform, rect, Resources.DisplayMetrics.Density);
            billingContainer.AddView(billingView);

            SetDialogSize(0);
        }

        void UpdateUI()
        {
            UserStateDTO user = UserStateDTO.getLocal();
            // Password login is assumed only when both fbid is 0 and GoogleId is null or empty.
            // For example, fbid 0 with GoogleId "" shows the email and password controls, while
            // any nonzero fbid hides them.
            bool hasPasswordLogin = ((user.fbid == 0) && (string.IsNullOrEmpty(user.GoogleId)));
            xform.updatePasswordLabel.IsVisible = hasPasswordLogin;
            xform.updatePasswordButton.IsVisible = hasPasswordLogin;
            xform.updateEmailButton.IsVisible = hasPasswordLogin;
            // The label reads the userState field, which OnResume refreshes just before calling
            // UpdateUI.
            xform.emailLabel.Text = userState.email;
        }

        void HandleClearHistory(object sender, EventArgs e)
        {
            // The variable is declared null first so both button lambdas can capture it. It is
            // assigned by Create before Show, so it is set by the time either button fires.
            Android.App.AlertDialog dialog = null;
            AlertDialog.Builder builder = new AlertDialog.Builder(this, Resource.Style.Theme_Syvilin_Dialog_Phone);
            builder.SetTitle(Resource.String.chat_history);
            builder.SetMessage(Resource.String.clear_history_prompt);
            builder.SetNegativeButton(Resource.String.button_cancel, (sender2, EventArgs) =>
            {
                dialog.Dismiss();
            });
            builder.SetPositiveButton(Resource.String.button_ok, (sender2, EventArgs) =>
            {
                // Clears history on the server and sets the global ShouldClearChat flag before
                // dismissing.
                API.clearMessageHistory();
                Globals.ShouldClearChat = true;
                dialog.Dismiss();
            });
            dialog = builder.Create();
            dialog.Show();
        }

        void HandleUpdateEmail(object sender, EventArgs e)
        {
            Globals.TrackEvent("account", "touch", "email", "");
            // The EmailUpdated request code routes EmailActivity's result to the matching branch
            // in OnActivityResult.
            NavigationHelper.StartActivityForResult(this, new Intent(this, typeof(EmailActivity)), (int)SubscriptionActivityResults.EmailUpdated);
        }

        void HandleUpdatePassword(object sender, EventArgs e)
        {
            Globals.TrackEvent("account", "touch", "password", "");
            NavigationHelper.StartActivityForResult(this, new Intent(this, typeof(PasswordActivity)), (int)SubscriptionActivityResults.PasswordUpdated);
        }

        private void HandleError(object sender, RaiseThrowableEventArgs e)
        {
            // Marking the event handled keeps the runtime from treating the throwable as fatal
            // while this activity is subscribed.
            e.Handled = true;
        }

        void HandleManageBilling(object sender, EventArgs e)
        {
            CancelSubscription();
        }

        void HandleRestoreSubscription(object sender, EventArgs e)
        {
            // The loading indicator shown here is hidden by ShowRestoreResult, which both the
            // OnUpdateDone and OnError paths reach.
            ShowLoading();
            billingHelper.RestoreSubscription();
        }

        /// <summary>
        /// OnUpdateDone also reports that nothing was found; only a redeemed purchase updates the form.
        /// </summary>
        void HandleRestoreDone(int msgId)
        {
            ShowRestoreResult(msgId);
            if (msgId == Resource.String.SubscriptionPing_NowRedeemed)
            {
                xform.UpdateAfterRestore();
            }
        }

        void ShowRestoreResult(int msgId)
        {
            // Shared by the restore success and error paths, so loading is always cleared before
            // the message appears.
            HideLoading();
            Snackbar.Make(clSnackbar, msgId, Snackbar.LengthLong)
                    .SetAction(GetString(Resource.String.dismiss), (View) => { }).Show();
        }

        private void HandleSignout(object sender, EventArgs e)
        {
            Globals.TrackEvent("account", "touch", "signout", "");
            // Signs out on the server and in the Facebook SDK, then sets Globals.ShouldLogOut
            // before finishing with Result.Ok.
            API.signOut();
            Xamarin.Facebook.Login.LoginManager.Instance.LogOut();
            Globals.ShouldLogOut = true;
            Snackbar.Make(clSnackbar, GetString(Resource.String.label_25), Snackbar.LengthLong)
                            .SetAction(GetString(Resource.String.dismiss), (View) => { }).Show();
            SetResult(Result.Ok);
            Finish();
        }

        protected async void CancelSubscription()
        {
            UserStateDTO state = UserStateDTO.getLocal();
            Intent openLink = new Intent(Intent.ActionView);
            // Opens the subscription management page for the user's subscription source. The
            // default branch covers any other source and builds a settings page address from
            // Globals.GetCulture(), e.g. "en".
            switch (state.MWSubscriptionSource)
            {
                case SubscriptionSources.Android:
                    openLink.SetData(Android.Net.Uri.Parse("market://details?id=com.example.solverapp.android"));
                    NavigationHelper.StartActivity(this, openLink);
                    break;
                case SubscriptionSources.Amazon:
                    openLink.SetData(Android.Net.Uri.Parse("https://www.amazon.com/gp/help/customer/display.html?nodeId=201357590"));
                    NavigationHelper.StartActivity(this, openLink);
                    break;
                case SubscriptionSources.iOS:
                    openLink.SetData(Android.Net.Uri.Parse("https://support.apple.com/HT202039"));
                    NavigationHelper.StartActivity(this, openLink);
                    break;
                default:
                    openLink.SetData(Android.Net.Uri.Parse("https://www.solverapp.example/" + Globals.GetCulture() + "/settings"));
                    NavigationHelper.StartActivity(this, openLink);
                    break;
            }
        }


    }
}
