/*
 * Shows a dialog-styled form for changing the account email. Init inflates the email layout into
 * the overlay stub, binds the fields, and registers each error view against a server message id so
 * HandleFailure can reveal the matching one. It also wires the update button. UpdateEmail checks
 * connectivity, calls the API off the UI thread, and on success saves the new email locally and
 * finishes with Result.Ok. SubscriptionActivity reads that result to show its confirmation.
 */
using Android.Support.V4.App;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using ZalleTo;

namespace ZalleTo.Droid
{
    [Activity(Label = "@string/app_name", Icon = "@mipmap/ic_launcher", Theme = "@style/Theme.Syvilin.Overlay", WindowSoftInputMode = SoftInput.StateUnchanged)]
    public class EmailActivity : FormActivity
    {
        public const int activityId = 11;

        TextView txtCurEmail;
        EditText txtNewEmail;
        EditText txtCurPassword;
        TextView errorEmailInvalid;
        TextView errorEmailUnchanged;
        TextView errorEmailTaken;
        TextView errorPasswordInvalid;
        Button btnUpdateEmail;
        FormHelper emailHelper;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Init();
        }

        protected override void Init()
        {
            // SetupDialog runs before base.Init, the same order SubscriptionActivity.Init uses.
            SetupDialog();
            base.Init();
            UpdateDrawerToBackButton();

            // The shared overlay stub takes the email layout. The inflated root gets a
            // KeyboardHideListener so touches on it go through that listener.
            ViewStub stub = (ViewStub)FindViewById(Resource.Id.layMlpOverlay);
            stub.LayoutResource = Resource.Layout.MlpOverlayEmail;
            stub.Inflate().SetOnTouchListener(new KeyboardHideListener(this));

            txtCurEmail = FindViewById<TextView>(Resource.Id.formEmailCurEmailText);
            txtNewEmail = FindViewById<EditText>(Resource.Id.formEmailNewEmailText);
            txtCurPassword = FindViewById<EditText>(Resource.Id.formEmailCurPasswordText);
            errorEmailInvalid = FindViewById<TextView>(Resource.Id.formErrorEmailInvalid);
            errorEmailUnchanged = FindViewById<TextView>(Resource.Id.formErrorEmailUnchanged);
            errorEmailTaken = FindViewById<TextView>(Resource.Id.formErrorEmailTaken);
            errorPasswordInvalid = FindViewById<TextView>(Resource.Id.formErrorPasswordInvalid);
            btnUpdateEmail = FindViewById<Button>(Resource.Id.formEmailBtnPay);

            // Each pair links a server message id to the error view that HandleFailure shows when
            // a failed response carries that id.
            AddError(MessageId.E011_108, errorEmailInvalid);
            AddError(MessageId.E012_110, errorEmailUnchanged);
            AddError(MessageId.E011_107, errorEmailTaken);
            AddError(MessageId.E021_105, errorPasswordInvalid);

            AddAction(btnUpdateEmail);

            // The current email comes from the locally stored user state and is only displayed
            // here. The new value is typed into txtNewEmail.
            UserStateDTO state = UserStateDTO.getLocal();
            txtCurEmail.Text = state.email;

            btnUpdateEmail.Click += (a, b) => { UpdateEmail(); };

            SetDialogSize(0);
        }

        protected async void UpdateEmail()
        {
            // Connectivity is checked before ShowLoading, so an offline attempt shows the dialog
            // without leaving a loading indicator up.
            if (!DataSvcHelper.IsConnected())
            {
                Globals_Android.NoConnectivityDialog(this);
                return;
            }

            ShowLoading();

            // The state is loaded here so its userId can be sent, and the same object is later
            // updated and saved on success.
            UserStateDTO state = UserStateDTO.getLocal();
            // The call runs on a background thread and is awaited, so the UI thread stays free and
            // the loading indicator stays visible until it returns.
            string email = txtNewEmail.Text, password = txtCurPassword.Text;
            UserStateResponse response = await System.Threading.Tasks.Task.Run(() => API.updateEmailSettings(new updateEmailSettingsData()
            {
                userid = state.userId.ToString(),
                email = email,
                password = password
            }));

            // Loading is hidden before the status check, so both outcomes clear it.
            HideLoading();

            if (response.status == ResponseStatuses.Ok)
            {
                // Only after the server answers Ok is the local copy changed and saved.
                // SubscriptionActivity reloads it in OnResume to show the new address.
                state.email = txtNewEmail.Text;
                state.saveLocal();
                // SubscriptionActivity shows its email-updated snackbar only when it receives
                // Result.Ok for the EmailUpdated request.
                SetResult(Result.Ok);
                Finish();
            }
            else
            {
                // The failure's messageId selects one of the error views registered in Init.
                HandleFailure(response.messageId);
            }
        }
    }
}
