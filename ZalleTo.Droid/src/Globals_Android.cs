/*
 * Implements the platform side of IGlobals for Android, and the assembly attribute registers it
 * with the Xamarin.Forms DependencyService. Most instance methods get the current activity by
 * casting Forms.Context to an Activity and read the window, resources or package manager from it.
 * GetFontScale instead reads the static ProblemActivity, so that property must be set first. The
 * static dialog helpers share one build-create-show pattern. Logging, OCR image access and event
 * tracking are passed straight to helper classes.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Net;
using Android.App;
using Java.Lang;
using Android.Graphics;
using Xamarin.Forms;
using System.Threading;
using Android.Widget;
using Android.Views;
using Android.Support.V7.App;
using Java.IO;
using AlertDialog = Android.Support.V7.App.AlertDialog;

[assembly: Xamarin.Forms.Dependency(typeof(ZalleTo.Droid.Globals_Android))]

namespace ZalleTo.Droid
{
    /// <summary>
    /// Wherever Forms.Context is not an Activity, the "as" cast yields null and the next member
    /// access throws NullReferenceException.
    /// </summary>
    public class Globals_Android : Java.Lang.Object, IGlobals
    {
        /// <summary>
        /// Only GetFontScale reads this. If it is still null when GetFontScale is called, that call
        /// throws.
        /// </summary>
        public static ProblemActivity ProblemActivity { get; internal set; }
        
        //Subscription IAP unique ID
        public const string MonthlyIAPLegacy = "monthly";
        public const string MonthlyIAP = "monthlysteps";
        public const string MonthlyTutorIAP = "monthly_tutoring";
        public const string AnnualIAPLegacy = "yearly";
        public const string AnnualIAP = "yearlysteps";
        public const string AnnualTutorIAP = "yearly_tutoring";
        
        /// <summary>
        /// The legacy SKUs are still in the list so older subscriptions are still recognised.
        /// </summary>
        public static List<string> SkuList = new List<string>() { MonthlyIAP, MonthlyTutorIAP, AnnualIAP, AnnualTutorIAP, MonthlyIAPLegacy, AnnualIAPLegacy };

        public const string AmazonIAPPrefix = "com.galmevex.syvilin.amazon.";

        public static bool ActivityStarted = false;

        /// <summary>
        /// DependencyService creates the instance through this public parameterless constructor.
        /// </summary>
        public Globals_Android() { }

        public void Navigate(string url)
        {
            // The view intent lets Android choose the app for the URI's scheme. StartActivity
            // throws ActivityNotFoundException if no installed app can handle it.
            Android.App.Activity context = Xamarin.Forms.Forms.Context as Android.App.Activity;
            var uri = Android.Net.Uri.Parse(url);
            var intent = new Android.Content.Intent(Android.Content.Intent.ActionView, uri);
            context.StartActivity(intent);
        }

        public static void NoConnectivityDialog(Context context)
        {
            // The dialog is declared before the builder so the button handler can capture it and
            // dismiss it.
            AlertDialog alert = null;

            // The context must be able to host a dialog, such as an activity. The dialog is shown
            // at once and is closed only by its single neutral button.
            AlertDialog.Builder alertDialogBuilder = new AlertDialog.Builder(context, Resource.Style.AlertDialogStyle);
            alertDialogBuilder.SetTitle(Resource.String.NoConnectionTitle)
                    .SetMessage(Resource.String.NoConnectionMessage)
                    .SetNeutralButton(Resource.String.Okay, (EventHandler<DialogClickEventArgs>)delegate (object sender, DialogClickEventArgs EventArgs)
            {
                alert.Dismiss();
            });
            alert = alertDialogBuilder.Create();
            alert.Show();
        }

        public static void NoGooglePlayDialog(Context context)
        {
            // The same capture-then-dismiss pattern as NoConnectivityDialog.
            AlertDialog alert = null;

            AlertDialog.Builder alertDialogBuilder = new AlertDialog.Builder(context, Resource.Style.AlertDialogStyle);
            alertDialogBuilder.SetTitle(Resource.String.game_problem)
                    .SetMessage(Resource.String.game_problem)
                    .SetNeutralButton(Resource.String.Okay, (EventHandler<DialogClickEventArgs>)delegate (object sender, DialogClickEventArgs EventArgs)
                    {
                        alert.Dismiss();
                    });
            alert = alertDialogBuilder.Create();
            alert.Show();
        }

        public static void AccessAnywhereDialog(Context context)
        {
            AlertDialog alert = null;

            AlertDialog.Builder alertDialogBuilder = new AlertDialog.Builder(context, Resource.Style.AlertDialogStyle);
            alertDialogBuilder.SetTitle(Resource.String.AccessAnywhere)
                    .SetMessage(Resource.String.AccessAnywhereMessage)
                    .SetNeutralButton(Resource.String.Okay, (EventHandler<DialogClickEventArgs>)delegate (object sender, DialogClickEventArgs EventArgs)
                    {
                        alert.Dismiss();
                    });
            alert = alertDialogBuilder.Create();
            alert.Show();
        }

        public void LogMessage(string tag, string msg)
        {
            // These three methods add no logic of their own. They exist so shared code can reach
            // the Android helpers through IGlobals.
            AndroidHelper.LogMessage(tag, msg);
        }

        public void LogException(string tag, System.Exception ex)
        {
            AndroidHelper.LogException(tag, ex);
        }

        public byte[] GetOCRImage()
        {
            return AndroidHelper.GetOCRImage();
        }

        public bool IsForeign()
        {
            // Any UI culture that does not start with "en" counts as foreign, for example "en-GB"
            // is not foreign but "fr-FR" is.
            return !GetCulture().StartsWith("en");
        }
        
        public string GetVersion()
        {
            var context = Forms.Context as Activity;
            string package = context.PackageName;
            // Flags 0 asks for no extra package details. The version name is read from the
            // installed package's manifest data.
            string versionName = context.PackageManager.GetPackageInfo(package, 0).VersionName;
            return versionName;
        }

        public string GetCulture()
        {
            // ToString gives the culture name, such as "en-US" or "fr-FR", and IsForeign tests
            // this string.
            return System.Globalization.CultureInfo.CurrentUICulture.ToString();
        }

        /// <summary>
        /// Parses the price under the UI culture and formats it as currency. This changes
        /// CurrentCulture for the whole calling thread. Input that cannot be parsed gives "N/A".
        /// </summary>
        public string GetLocalizedPrice(string price)
        {
            try
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CurrentUICulture;
                double result = System.Convert.ToDouble(price);
                return result.ToString("C");// Use current culture to format the price
            }
            catch (System.Exception)
            {
                return "N/A";
            }
        }

        public const string DeviceName = "android1";

        public string GetDeviceName()
        {
            return DeviceName;
        }

        /// <summary>
        /// Format: name;WxH;orientation;density, for example "android1;1080x1920;portrait;3.00". It
        /// reads the activity that Forms.Init was given.
        /// </summary>
        public string GetDeviceString()
        {
            string delim = ";";
            Android.App.Activity context = Forms.Context as Android.App.Activity;
            Android.Views.Display display = context.WindowManager.DefaultDisplay;
            Android.Graphics.Point size = new Android.Graphics.Point();
            // GetSize reports the area available to the app, which can be smaller than the
            // physical panel, for example without the navigation bar.
            display.GetSize(size);

            // A square display, where X equals Y, is reported as portrait.
            string orient = size.X > size.Y ? "landscape" : "portrait";
            float density = context.Resources.DisplayMetrics.Density;

            // The density format "n2" uses the current culture, so its decimal separator can be a
            // comma.
            return DeviceName + delim + size.X.ToString() + "x" + size.Y.ToString() + delim + orient + delim + density.ToString("n2");
        }

        public const string PlayStoreURL = "market://details?id=com.galmevex.syvilin.android";

        public void TrackEvent(string category, string action, string label, string value = "")
        {
            AnalyticsHelper.TrackEvent(category, action, label, value);
        }

        public string GetLocalizedString(string key)
        {
            Android.App.Activity context = Forms.Context as Android.App.Activity;
            string package = context.PackageName;
            // GetIdentifier returns 0 when the key is unknown.
            int resourceId = context.Resources.GetIdentifier(key, "string", package);

            // Bad key, return
            if(resourceId == 0)
            {
                return "Unknown string key!";
            }

            // Returns the string for the device's current locale, falling back to the default
            // resources.
            return context.GetString(resourceId);
        }

        public static string PrepareSubjectForWebView(string _subject)
        {
            // Strips spaces and hyphens, so "Pre-Calculus" becomes "PreCalculus" and "Linear
            // Algebra" becomes "LinearAlgebra". A null subject throws.
            return _subject.Replace(" ", "").Replace("-", "");
        }

        public decimal GetFontScale()
        {
            Android.Views.Display display = ProblemActivity.WindowManager.DefaultDisplay;
            Android.Util.DisplayMetrics displayMetrics = ProblemActivity.Resources.DisplayMetrics;
            // ScaledDensity divided by Density is the user's font scale, for example 3.3/3.0 gives
            // 1.1.
            return System.Convert.ToDecimal(displayMetrics.ScaledDensity / displayMetrics.Density);
        }
        public const bool isAmazonBuild = false;
    }
}
