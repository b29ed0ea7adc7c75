/*
 * Base activity for forms. Subclasses register an inline error view for each MessageId and the
 * buttons to lock while work runs. ShowLoading disables the registered actions and HideLoading
 * re-enables them. HandleFailure turns a numeric message id into either an inline error or an
 * ErrorDialogFragment. Init must run before AddError or AddAction, because it creates both
 * collections.
 */
using Android.App;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using System.Collections.Generic;

namespace ZalleTo.Droid
{
    [Activity(Label = "FormActivity")]
    public class FormActivity : DrawerActivity
    {
        protected Dictionary<MessageId, View> errors;
        protected List<View> actions;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
        }

        protected override void Init()
        {
            base.Init();
            errors = new Dictionary<MessageId, View>();
            actions = new List<View>();
        }

        protected void AddError(MessageId msdId, View v)
        {
            // Dictionary.Add throws on a duplicate key, so each MessageId can be registered only
            // once.
            errors.Add(msdId, v);
        }

        protected void AddAction(View b)
        {
            actions.Add(b);
        }

        public override void ShowLoading()
        {
            foreach (View button in actions)
            {
                button.Enabled = false;
            }
            base.ShowLoading();
        }

        public override void HideLoading()
        {
            base.HideLoading();

            if (actions == null || actions.Count == 0)
            {
                return;
            }

            foreach (View button in actions)
            {
                if (button == null)
                {
                    return;
                }
                button.Enabled = true;
            }
        }

        protected void HandleFailure(int messageId)
        {
            var msgId = (MessageId)messageId;
            // authRequired is redirected, so it displays whatever view is registered for google.
            if (msgId == MessageId.authRequired) msgId = MessageId.google;
            // Checked before the lookup, so out-of-solutions always gets the check-back-soon
            // dialog, even if a view is registered for it.
            if (msgId == MessageId.ebooksOutOfSolutions) // Handle generic out of solutions
            {
                var errorDialog1 = new ErrorDialogFragment(GetString(Resource.String.checkBackSoon), false);
                errorDialog1.Show(SupportFragmentManager, "ErrorDialogFragment");
                return;
            }


            View view = null;

            foreach (var item in errors)
            {
                if (item.Key == msgId)
                {
                    view = item.Value;
                    break;
                }
            }

            if (view != null)
            {
                ShowError(view);
                return;
            }

            // Ids with no registered view fall back to the generic server-data error dialog.
            var errorDialog = new ErrorDialogFragment(GetString(Resource.String.serverDataError), false);
            errorDialog.Show(SupportFragmentManager, "ErrorDialogFragment");
        }

        private void ShowError(View v)
        {
            // Clearing first keeps at most one error visible; the parent is shown as well because
            // ClearErrors hides parents too.
            ClearErrors();
            v.Visibility = ViewStates.Visible;
            (v.Parent as View).Visibility = ViewStates.Visible;
        }

        protected void ClearErrors()
        {
            foreach (var item in errors)
            {
                item.Value.Visibility = ViewStates.Gone;
                (item.Value.Parent as View).Visibility = ViewStates.Gone;
            }
        }
    }
}
