/*
 * Runs the forgot-password dialog. OnCreateDialog inflates the form, registers email validation
 * with FormHelper and wires the submit button. Submit checks connectivity and local validation,
 * swaps the form for a loader, and awaits the request on a background task. It then either
 * replaces this dialog with a check-your-email dialog or shows the error label chosen by
 * HandleError. ShowLoading, HideLoading and HandleError post their view changes through the
 * hosting SignInUpActivity, so the fragment must be shown from that activity.
 */
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.OS;
using Android.App;

namespace ZalleTo.Droid
{
    public class ForgotPasswordFragment : MWDialogFragment
    {
        public const int  activityId = 15;

        protected bool activeSubmit = false;

        protected FormHelper formHelper;
        protected EditText txtEmail;
        protected Button btnSubmit;
        protected TextView lblErrorEmailInvalid;
        protected TextView lblErrorEmailNotFound;
        protected TextView lblErrorEmailIsFacebook;
        protected TextView lblErrorGeneric;
        protected LinearLayout layForm;
        protected RelativeLayout layLoader;

        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var inflater = (LayoutInflater)Activity.GetSystemService(Context.LayoutInflaterService);
            var customTitle = inflater.Inflate(Resource.Layout.dialog_custom_title, null);

            View dialog = inflater.Inflate(Resource.Layout.dialog_forgot_password, null);
            dialog.SetOnTouchListener(new KeyboardHideListener(this.Context));

            layForm = dialog.FindViewById<LinearLayout>(Resource.Id.lay_form);
            txtEmail = dialog.FindViewById<EditText>(Resource.Id.txt_email);
            btnSubmit = dialog.FindViewById<Button>(Resource.Id.btn_submit);
            lblErrorEmailInvalid = dialog.FindViewById<TextView>(Resource.Id.err_email_invalid);
            lblErrorEmailNotFound = dialog.FindViewById<TextView>(Resource.Id.err_email_not_found);
            lblErrorEmailIsFacebook = dialog.FindViewById<TextView>(Resource.Id.err_email_facebook);
            lblErrorGeneric = dialog.FindViewById<TextView>(Resource.Id.err_generic);
            layLoader = dialog.FindViewById<RelativeLayout>(Resource.Id.lay_loader);

            // The email field carries the Email rule plus two NotSet rules. Those two attach the
            // not-found and Facebook labels, which HandleError shows for server responses, to the
            // same field.
            formHelper = new FormHelper(
                new System.Collections.Generic.List<FormField>
                {
                    new FormField(txtEmail, new System.Collections.Generic.List<ValidationRule>
                    {
                        new ValidationRule(ValidationType.Email, lblErrorEmailInvalid),
                        new ValidationRule(ValidationType.NotSet, lblErrorEmailNotFound),
                        new ValidationRule(ValidationType.NotSet, lblErrorEmailIsFacebook)
                    })
                }
            );

            /* Button Listeners */
            btnSubmit.Click += (a,b) => {
                this.Submit();
            };

            var alert = new global::Android.Support.V7.App.AlertDialog.Builder(Activity);
            alert.SetCustomTitle(customTitle).SetView(dialog);
            return alert.Create();
        }

        protected async void Submit()
        {
            // When offline, Submit returns before validation, so no loader is shown.
            if(!DataSvcHelper.IsConnected())
            {
                Globals_Android.NoConnectivityDialog(this.Context as ProblemActivity);
                return;
            }

            // Nothing is sent unless FormHelper accepts the input.
            if(formHelper.Validate())
            { 
                ShowLoading();
				// The call runs on a background thread and is awaited, so the UI thread stays
				// free.
				string email = txtEmail.Text;
				// email is read on the UI thread just above because this lambda runs on a pool
				// thread and must not touch views.
				BaseResponse result = await System.Threading.Tasks.Task.Run(() => API.forgotPassword(new forgotPasswordData{ email = email }));
                // Hidden before the switch so the form comes back on every status, including ones
                // neither case handles.
                HideLoading();

				switch(result.status)
				{
					case ResponseStatuses.Success:

                        // The form dialog is dismissed, and a separate confirmation AlertDialog is
                        // built in its place.
                        this.Dismiss();
                        
                        LayoutInflater inflater = (LayoutInflater)Activity.GetSystemService(Context.LayoutInflaterService);
                        var customTitle = inflater.Inflate(Resource.Layout.dialog_custom_title, null);
                        var dialog = inflater.Inflate(Resource.Layout.dialog_forgot_password_check_email, null);

                        var alert = new global::Android.Support.V7.App.AlertDialog.Builder(Activity);
                        alert.SetCustomTitle(customTitle).SetView(dialog);
                        var alertDialog = alert.Create();
                        alertDialog.Show();

                        var btnDone = dialog.FindViewById<Button>(Resource.Id.btn_done);
                
                        // Done only closes the confirmation; no other state changes.
                        btnDone.Click += (c,d) => alertDialog.Dismiss();

						break;

					case ResponseStatuses.Error:

						this.HandleError(result.messageId);
						break;
				}
            }
        }

        /// <summary>
        /// Restores the form and removes the loader, the reverse of ShowLoading.
        /// </summary>
        protected void HideLoading()
        {
            (this.Context as SignInUpActivity).RunOnUiThread(() => 
            {
                layForm.Visibility = ViewStates.Visible;
                layLoader.Visibility = ViewStates.Gone;
            });
        }

        /// <summary>
        /// The loader takes the form's measured height before the swap, so the dialog keeps its
        /// size; a 420-pixel form yields a 420-pixel loader instead of the dialog collapsing.
        /// </summary>
        protected void ShowLoading()
        {
            (this.Context as SignInUpActivity).RunOnUiThread(() => 
            {
                LinearLayout.LayoutParams layoutParams = (LinearLayout.LayoutParams) layLoader.LayoutParameters;
                layoutParams.Height = layForm.MeasuredHeight;
                layLoader.LayoutParameters = layoutParams;

                layForm.Visibility = ViewStates.Gone;
                layLoader.Visibility = ViewStates.Visible;
            });
        }

        /// <summary>
        /// Maps the server message id to one label. userNotFound and EmailNotFound share a label,
        /// and any unlisted id falls back to the generic label, so error is never null when it is
        /// shown.
        /// </summary>
        private void HandleError(int messageId)
		{
			MessageId type = (MessageId)messageId;

			TextView error = null;

			switch(type)
			{
				case MessageId.InvalidEmail:
					error = lblErrorEmailInvalid;
					break;

                case MessageId.userNotFound:
                case MessageId.EmailNotFound:
                    error = lblErrorEmailNotFound;
                    break;

                case MessageId.forgotPasswordSignInUsingFB:
                    error = lblErrorEmailIsFacebook;
                    break;

				default:
					error = lblErrorGeneric;
					break;
			}

            (this.Context as SignInUpActivity).RunOnUiThread(() =>
			{
                error.Visibility = ViewStates.Visible;
                (error.Parent as View).Visibility = ViewStates.Visible;
			});
		}
    }
}
