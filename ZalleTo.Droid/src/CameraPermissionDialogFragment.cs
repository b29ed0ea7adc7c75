using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using System;

using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace ZalleTo.Droid
{
    public class CameraPermissionDialogFragment : AppCompatDialogFragment
    {
        public const int activityId = 24;

        protected Button btnSettings;

        /// <summary>
        /// Builds a dialog whose single button sends the user to this app's system settings page to
        /// grant camera access.
        /// </summary>
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // Calls OnCreate rather than OnCreateDialog on the base.
            base.OnCreate(savedInstanceState);

            // Get the layout inflater
            var inflater = (LayoutInflater)Activity.GetSystemService(Context.LayoutInflaterService);

            var titleStub = inflater.Inflate(Resource.Layout.CameraPermissionTitleStub, null);
            var contentView = inflater.Inflate(Resource.Layout.CameraPermissionDialog, null);

            btnSettings = contentView.FindViewById<Button>(Resource.Id.btnSettings);

            btnSettings.Click += (sender, e) =>
            {
                // Dismissed first so the dialog is gone when the user returns from settings.
                Dismiss();
                var act = Xamarin.Forms.Forms.Context as Activity;
                Intent intent = new Intent();
                intent.SetAction(Android.Provider.Settings.ActionApplicationDetailsSettings);
                // The settings screen is chosen by a "package:" URI built from the package name of
                // the activity.
                var uri = Android.Net.Uri.FromParts("package", act.PackageName, null);
                intent.SetData(uri);
                act.StartActivity(intent);
            };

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
