/*
 * Shows a change-password form as a dialog-sized FormActivity and submits it to the server. Init
 * inflates the form into the base layout's stub and registers each error view against a MessageId,
 * so a failure's message id shows the matching view. The button reads the three fields on the UI
 * thread and sends them from a background task. It then returns to the UI thread to hide the
 * spinner and either show the error or finish with Result.Ok.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using Android.Content.Res;

using ZalleTo.Droid.Helpers;
using Android.Util;
using System.Threading.Tasks;

namespace ZalleTo.Droid
{
    [Activity(Label = "@string/app_name", Icon = "@mipmap/ic_launcher", Theme = "@style/Theme.Syvilin.Overlay", WindowSoftInputMode = SoftInput.AdjustResize)]
    public class PasswordActivity : FormActivity
    {
        public const int activityId = 12;

        TextView errorPasswordIncorrect;
        TextView errorPasswordNewInvalid;
        TextView errorPasswordSimple;
        TextView errorPasswordCheckMismatch;

        EditText txtCurPassword;
        EditText txtNewPassword;
        EditText txtNewPassword2;

        Button btnUpdatePassword;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Init();
        }

        protected override void Init()
        {
            SetupDialog();
            base.Init();

            UpdateDrawerToBackButton();

            ViewStub innerContentHolder = this.FindViewById<ViewStub>(Resource.Id.innerContent);
            innerContentHolder.LayoutResource = Resource.Layout.password;
            // The form views exist only after this inflation, so the lookups below must follow it.
            View innerStub = innerContentHolder.Inflate();

            // Touches on the form area are handled by KeyboardHideListener.
            innerStub.SetOnTouchListener(new KeyboardHideListener(this));

            errorPasswordIncorrect = FindViewById<TextView>(Resource.Id.password_invalid_current);
            errorPasswordNewInvalid = FindViewById<TextView>(Resource.Id.password_invalid_new);
            errorPasswordSimple = FindViewById<TextView>(Resource.Id.password_too_simple);
            errorPasswordCheckMismatch = FindViewById<TextView>(Resource.Id.password_mismatch);

            txtCurPassword = FindViewById<EditText>(Resource.Id.txt_cur_password);
            txtNewPassword = FindViewById<EditText>(Resource.Id.txt_new_password);
            txtNewPassword2 = FindViewById<EditText>(Resource.Id.txt_new_password2);

            btnUpdatePassword = FindViewById<Button>(Resource.Id.btn_update_password);

            // Pairs each server message id with the view HandleFailure can show for it.
            AddError(MessageId.PasswordIncorrect, errorPasswordIncorrect);
            AddError(MessageId.PasswordInvalidNew, errorPasswordNewInvalid);
            AddError(MessageId.PasswordInvalidSimple, errorPasswordSimple);
            AddError(MessageId.PasswordCheckMismatch, errorPasswordCheckMismatch);

            AddAction(btnUpdatePassword);

            btnUpdatePassword.Click += ((a, b) =>
            {
                UpdatePassword();
            });

            SetDialogSize(DialogContentView.DEFAULT);
        }

        protected void UpdatePassword()
        {
            ShowLoading();

            var userId = UserStateDTO.getLocal().userId;
            string userIdStr = userId.ToString();
            // Field text is read here on the UI thread, before the background task starts.
            string curPassword = txtCurPassword.Text;
            string newPassword = txtNewPassword.Text;
            string newPassword2 = txtNewPassword2.Text;

            // The API call runs off the UI thread; its result is handled back on it.
            Task.Run(() =>
            {
                var response = API.updatePasswordSettings(new updatePasswordSettingsData()
                {
                    userid = userIdStr,
                    password = curPassword,
                    newpassword = newPassword,
                    newpasswordcheck = newPassword2
                });

                RunOnUiThread(() =>
                {
                    // Hidden for every status, including ones the switch ignores.
                    HideLoading();

                    switch (response.status)
                    {
                        case ResponseStatuses.Failure:
                            HandleFailure(response.messageId);
                            break;
                        case ResponseStatuses.Success:
                            // Lets the activity that started this one see that the change
                            // succeeded before this one closes.
                            SetResult(Result.Ok);
                            Finish();

                            break;
                        default:
                            break;
                    }
                });
            });
        }
    }
}
