/*
 * Hosts a MathPixForm that works on a captured image in a portrait screen without a title bar and
 * returns the recognised math to the caller. The form receives the screen size in dp and pixels,
 * plus the capture path and size taken from the intent. Its events decide how the activity ends:
 * recognised AsciiMath comes back as a result, an error only shows a toast, and a crop finishes
 * with a plain OK result. The form is converted to a native view and placed in the layout's
 * container.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace ZalleTo.Droid
{
    [Activity(
        Label = "@string/app_name", Icon = "@mipmap/ic_launcher", Theme = "@style/Theme.Syvilin",
        ScreenOrientation = ScreenOrientation.Portrait, NoHistory = true)]
    public class MathPixActivity : Activity
    {
        public const int ActivityId = 54;

        MathPixForm xForm;
        protected bool InPreTutorSession;
        protected bool InTutorSession;
        protected override void OnCreate(Bundle bundle)
        {
            // RequestWindowFeature must run before any content is set, so it comes ahead of
            // base.OnCreate and SetContentView.
            RequestWindowFeature(WindowFeatures.NoTitle);
            base.OnCreate(bundle);
            Xamarin.Forms.Forms.Init(this, bundle);
            // The tutor flags arrive as strings and are true only for exactly "True"; a missing
            // extra counts as false.
            InPreTutorSession = (Intent.Extras.GetString("InPreTutorSession") ?? "").Equals("True");
            InTutorSession = (Intent.Extras.GetString("InTutorSession") ?? "").Equals("True");
            // Marks every unhandled Android exception as handled for the whole process while this
            // screen exists; the handler is removed on destroy.
            AndroidEnvironment.UnhandledExceptionRaiser += HandleError;

            SetContentView(Resource.Layout.MathPix);

            // capture width and height
            var widthInDp = LayoutHelper.ConvertPixelsToDp(Resources.DisplayMetrics.WidthPixels);
            var heightInDp = LayoutHelper.ConvertPixelsToDp(Resources.DisplayMetrics.HeightPixels);
            // create the form
            xForm = new MathPixForm(
                true,
                widthInDp,
                heightInDp,
                Resources.DisplayMetrics.WidthPixels,
                Resources.DisplayMetrics.HeightPixels,
                Intent.GetStringExtra("CaptureFilepath"),
                Intent.GetIntExtra("CaptureWidth", 0),
                Intent.GetIntExtra("CaptureHeight", 0),
                (InPreTutorSession || InTutorSession)
            );
            // The caller receives the AsciiMath in CaptureText and the confidence, as a string, in
            // CaptureConfidence.
            xForm.AsciiMathFound += (asciiMath, confidence) =>
            {
                var returnIntent = new Intent();
                returnIntent.PutExtra("CaptureText", asciiMath);
                returnIntent.PutExtra("CaptureConfidence", confidence.ToString());
                this.SetResult(Result.Ok, returnIntent);
                this.Finish();
            };
            // The activity is not finished here; only a toast is shown.
            xForm.AsciiMathError += () =>
            {
                Toast.MakeText(this, Resource.String.could_not_identify_math, ToastLength.Long).Show();
            };
            // Cropping ends the screen with an OK result that carries no intent data.
            xForm.ImageCropped += () =>
            {
                this.SetResult(Result.Ok);
                this.Finish();
            };
            // The layout rectangle covers the whole screen in dp, and the density is passed
            // alongside it for the conversion.
            var newRect = new Xamarin.Forms.Rectangle(0, 0, widthInDp, heightInDp);

            // convert and add the form to the container
            var container = (LinearLayout) FindViewById(Resource.Id.mathPixFormCameraContainer);
            var nativeView = XForms.ConvertFormsToNative(xForm, newRect, Resources.DisplayMetrics.Density);
            nativeView.ContentDescription = GetString(Resource.String.content_capture);
            container.AddView(nativeView);
        }

        protected override void OnDestroy()
        {
            AndroidEnvironment.UnhandledExceptionRaiser -= HandleError;
            base.OnDestroy();
        }

        private void HandleError(object sender, RaiseThrowableEventArgs e)
        {
            e.Handled = true;
        }
    }
}
