/*
 * Builds an error alert from a message passed to the constructor, using a custom title layout and
 * a content layout that holds the message, an OK button and an optional Cancel button. Callers
 * show it through a fragment manager and may subscribe to OnOk or OnCancel. Each button dismisses
 * the dialog first and then raises its event if anything is subscribed.
 */
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using System;

using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace ZalleTo.Droid
{
    public class ErrorDialogFragment : MWDialogFragment
    {
        public const int activityId = 22;
        private string msg;
        private string title;
        private TextView txtMessage, txtTitle;
        private bool showCancelButton;

        protected Button btnOk, btnCancel;

        /// <summary>
        /// _title defaults to empty, which leaves the title text defined by the ErrorTitleStub
        /// layout untouched.
        /// </summary>
        public ErrorDialogFragment(string message, bool cancelButton = false, string _title = "")
        {
            msg = message;
            showCancelButton = cancelButton;
            title = _title;
        }

        public delegate void OnOkEventHandler();

        /// <summary>
        /// Raised after OK has dismissed the dialog; with no subscriber, a tap on OK only closes
        /// the dialog.
        /// </summary>
        public event OnOkEventHandler OnOk;

        public delegate void OnCancelEventHandler();

        public event OnCancelEventHandler OnCancel;

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Get the layout inflater
            var inflater = (LayoutInflater)Activity.GetSystemService(Android.Content.Context.LayoutInflaterService);

            var titleStub = inflater.Inflate(Resource.Layout.ErrorTitleStub, null);
            var contentView = inflater.Inflate(Resource.Layout.ErrorDialog, null);

            txtMessage = contentView.FindViewById<TextView>(Resource.Id.txtMessage);
            btnOk = contentView.FindViewById<Button>(Resource.Id.btnOk);
            btnCancel = contentView.FindViewById<Button>(Resource.Id.btnCancel);
            txtTitle = titleStub.FindViewById<TextView>(Resource.Id.txtTitle);

            if (!string.IsNullOrEmpty(title))
            {
                txtTitle.Text = title;
            }

            // Dismiss is requested before the handler runs, so any follow-up a handler starts
            // happens while this dialog is already closing.
            btnOk.Click += (object sender, EventArgs e) =>
            { Dismiss(); if (OnOk != null)OnOk(); };

            // Cancel is made visible and wired only when the constructor asked for it; otherwise
            // it keeps whatever visibility the layout gives it.
            if (showCancelButton)
            {
                btnCancel.Visibility = Android.Views.ViewStates.Visible;
                btnCancel.Click += (object sender, EventArgs e) =>
                { Dismiss(); if (OnCancel != null)OnCancel(); };
            }

            txtMessage.Text = msg;

            // Use the Builder class for convenient dialog construction
            var builder = new AlertDialog.Builder(Activity);

            // Inflate and set the layout for the dialog
            // Pass null as the parent view because its going in the dialog layout            
            builder.SetCustomTitle(titleStub)
                // Add action buttons
                .SetView(contentView)
                .SetIcon(Android.Resource.Drawable.IcDialogAlert);
            return builder.Create();
        }
    }
}
