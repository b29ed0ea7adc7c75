/*
 * Builds the About screen inside the drawer activity's dialog-style frame. Init inflates the About
 * layout into the shared view stub, sizes the logo, and shows the package's version name. It wires
 * each link button to log a tracking event and open an external page through NavigationHelper. The
 * restore button runs Restore, which checks connectivity and then lets BillingHelper restore the
 * subscription, reporting the outcome in a Snackbar.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Runtime;
using Android.Support.Design.Internal;
using Android.Content;

using ZalleTo.Droid.Classes;

namespace ZalleTo.Droid
{
    [Activity(Label = "@string/app_name", Icon = "@mipmap/ic_launcher", Theme = "@style/Theme.Syvilin.Overlay")]
    public class AboutActivity : DrawerActivity 
    {
        /// <summary>
        /// Identifier for this screen among the app's activities; other screens use different
        /// values.
        /// </summary>
        public const int activityId = 3;

        /// <summary>
        /// Root of the About layout once it has been inflated from the stub; most child views are
        /// looked up from here.
        /// </summary>
        private View imported_stub;
        private ImageView logo;
        private TextView versionText;
        private TextView btnRateUs;
        private TextView btnPrivacy;
        private TextView btnTerms;
        private TextView btnHelp;
        private TextView btnRestore;
        private TextView envLabel;
        private Spinner spinEnvironment;
        /// <summary>
        /// Package metadata read in Init; only its version name is used.
        /// </summary>
        private PackageInfo pInfo;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Init();
        }

        protected override void Init()
        {
            // The dialog is set up before the base initialisation runs, and the back button
            // replaces the drawer toggle before the content is inflated.
            this.SetupDialog();
            base.Init();
            UpdateDrawerToBackButton();
            ViewStub stub = FindViewById<ViewStub>(Resource.Id.stub_import);
            stub.LayoutResource = Resource.Layout.About;
            imported_stub = stub.Inflate();

            logo = imported_stub.FindViewById<ImageView>(Resource.Id.imgMW);
            // Caps the logo at 300 dp on screens wider than that. Example: at density 3 a 1080 px
            // screen passes the check if LayoutHelper reports it as 360 dp, so the logo gets 300 ×
            // 3 = 900 px.
            if(LayoutHelper.ConvertPixelsToDp(this.Resources.DisplayMetrics.WidthPixels) > 300){
                logo.LayoutParameters.Width = (int)(300 * this.Resources.DisplayMetrics.Density);
            }
            // Looked up from the activity rather than the stub root; FindViewById searches the
            // whole view tree, which now includes the inflated layout.
            versionText = FindViewById<TextView>(Resource.Id.verDetailTxt);
            // Flag 0 asks only for the basic package details, which include the manifest version
            // name.
            pInfo = this.PackageManager.GetPackageInfo(this.PackageName, 0);
            string version = pInfo.VersionName;
            versionText.Text = GetString(Resource.String.swver)+" "+version;

            btnRateUs = imported_stub.FindViewById<TextView>(Resource.Id.rateUsView);
            btnPrivacy = imported_stub.FindViewById<TextView>(Resource.Id.privacyView);
            btnTerms = imported_stub.FindViewById<TextView>(Resource.Id.termsView);
            btnHelp = imported_stub.FindViewById<TextView>(Resource.Id.helpView);
            btnRestore = imported_stub.FindViewById<TextView>(Resource.Id.restoreView);
            envLabel = imported_stub.FindViewById<TextView>(Resource.Id.envLabel);
            spinEnvironment = imported_stub.FindViewById<Spinner>(Resource.Id.spnEnvironment);

            this.SetDialogSize(500);

            // Each link handler logs a "button"/"touch" event with its own label, then opens its
            // address with a view intent.
            btnRateUs.Click += delegate
            {
                Globals.TrackEvent("button", "touch", "rateus", "");
                var uri = Android.Net.Uri.Parse("market://details?id=com.example.solver.android");
                var intent = new Intent(Intent.ActionView, uri);
                NavigationHelper.StartActivity(this, intent);
            };

            btnPrivacy.Click += delegate
            {
                Globals.TrackEvent("button", "touch", "privacy", "");
                // The privacy and terms pages put the current culture in the path, so the page
                // matches the app's language.
                var uri = Android.Net.Uri.Parse("https://www.solver.example/"+Globals.GetCulture()+"/privacy");
                var intent = new Intent(Intent.ActionView, uri);
                NavigationHelper.StartActivity(this, intent);
            };
            btnTerms.Click += delegate
            {
                Globals.TrackEvent("button", "touch", "terms", "");
                var uri = Android.Net.Uri.Parse("https://www.solver.example/"+Globals.GetCulture()+"/terms");
                var intent = new Intent(Intent.ActionView, uri);
                NavigationHelper.StartActivity(this, intent);
            };
            btnHelp.Click += delegate
            {
                Globals.TrackEvent("button", "touch", "help", "");
                var uri = Android.Net.Uri.Parse("https://help.solver.example");
                var intent = new Intent(Intent.ActionView, uri);
                NavigationHelper.StartActivity(this, intent);
            };
            btnRestore.Click += delegate
            {
               Restore();
            };
        }
        void environment_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            Spinner spinner = (Spinner)sender;
            Config.Set("host", spinner.GetItemAtPosition(e.Position).ToString());
            String environmentSelectedMessage = String.Format("The environment is set to {0}. Restart app to see changes.", Config.Get("host"));
            Toast.MakeText(this, environmentSelectedMessage, ToastLength.Long).Show();
        }

        /// <summary>
        /// Gives feedback whichever way the attempt ends: a no-connection notice, a success
        /// message, or an error with a help action. No loading indicator is shown when offline,
        /// because the method returns before ShowLoading.
        /// </summary>
        protected void Restore()
        {
            BillingHelper bHelper = new BillingHelper();
            if (!DataSvcHelper.IsConnected())
            {
                // The notice is shown for Snackbar's long duration.
                Snackbar noInternetNotice = Snackbar.Make(clSnackbar, Resource.String.noInternetMsg, Snackbar.LengthLong);
                noInternetNotice.SetAction(GetString(Resource.String.cancel), delegate
                {
                    //do nothing
                    ;
                });
                noInternetNotice.Show();
                return;
            }
            ShowLoading();
            Globals.TrackEvent("button", "touch", "restoresubscription", "");
            // Both handlers are attached before RestoreSubscription is called, so a result raised
            // during that call is still caught. Each one hides the loading indicator and shows the
            // message id it receives.
            bHelper.OnUpdateDone += delegate (int msgId) {
                HideLoading();
                Snackbar successNotice = Snackbar.Make(clSnackbar, msgId, Snackbar.LengthLong);
                successNotice.SetAction(GetString(Resource.String.cancel), delegate
                {
                    //do nothing
                    ;
                });
                successNotice.Show();
            };
            bHelper.OnError += delegate (int msgId)
            {
                HideLoading();
                Snackbar noSuccessNotice = Snackbar.Make(clSnackbar, msgId, Snackbar.LengthLong);
                // On failure the Snackbar action is Help rather than Cancel, and it opens the same
                // help site as the Help button.
                noSuccessNotice.SetAction(GetString(Resource.String.help), delegate
                {
                    var uri = Android.Net.Uri.Parse("https://help.solver.example");
                    var intent = new Intent(Intent.ActionView, uri);
                    NavigationHelper.StartActivity(this, intent);
                });
                noSuccessNotice.Show();
            };
            bHelper.RestoreSubscription();
        }
    }
}
