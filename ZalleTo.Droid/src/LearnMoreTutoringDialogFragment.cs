using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using System;

using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace ZalleTo.Droid
{
    /// <summary>
    /// Informational dialog with a single button that only closes it.
    /// </summary>
    public class LearnMoreTutoringDialogFragment : MWDialogFragment
    {
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Get the layout inflater
            var inflater = (LayoutInflater)Activity.GetSystemService(Android.Content.Context.LayoutInflaterService);

            var contentView = inflater.Inflate(Resource.Layout.LearnMoreTutoringDialog, null);
            // Touching outside the fields hides the soft keyboard.
            contentView.SetOnTouchListener(new KeyboardHideListener(this.Context));
            var btnOk = contentView.FindViewById<Button>(Resource.Id.btnOk);

            btnOk.Click += (object sender, EventArgs e) =>
            { Dismiss(); };

            // Use the Builder class for convenient dialog construction
            var builder = new AlertDialog.Builder(Activity);

            // Inflate and set the layout for the dialog
            // Pass null as the parent view because its going in the dialog layout
            builder.SetView(contentView);

            return builder.Create();
        }
    }
}
