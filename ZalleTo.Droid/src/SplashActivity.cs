/*
 * Launch screen that fades the logo in, then either sends an offline user to NoConnectionActivity
 * or, on a background task, initializes Xamarin.Forms and calls Start. Start fades the logo out on
 * the UI thread and opens ProblemActivity. When the launch intent has a data URI, its auid query
 * value is sent to API.addAppInviteReceipt. NoHistory keeps the splash off the back stack.
 */
using System;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Android.Views.Animations;
using Android.Content.PM;
using Xamarin.Forms;
using Plugin.Connectivity;
using Android.Net;

namespace ZalleTo.Droid
{
    [Activity(MainLauncher = true, NoHistory = true, Label = "@string/app_name", Icon = "@mipmap/ic_launcher", Theme = "@style/Theme.Syvilin", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SplashActivity : Activity
    {
        // Member variables
        int FadeInterval = 500;
        public LinearLayout wrapper;
        protected ImageView logo;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            AnalyticsHelper.SetTracker(this);
            AnalyticsHelper.SetUncaughtExceptionReporting();

            // Set our view from the "splash" layout resource
            SetContentView(Resource.Layout.splash);
            
            wrapper = FindViewById<LinearLayout>(Resource.Id.splash_wrap);
            logo = FindViewById<ImageView>(Resource.Id.pic_logo);

            LayoutHelper.SetStandardImagePadding(ref logo);
            wrapper.Visibility = ViewStates.Visible;

            Android.Views.Animations.AlphaAnimation fadeIn = new Android.Views.Animations.AlphaAnimation(0.0f, 1.0f);
            fadeIn.Duration = FadeInterval; //in milliseconds
            // FillAfter keeps the wrapper fully opaque after the fade-in ends, until the fade-out
            // replaces it.
            fadeIn.FillAfter = true;
            fadeIn.AnimationEnd += ((Object sender, Android.Views.Animations.Animation.AnimationEndEventArgs e) =>
            {
                // Connectivity is checked only once, after the fade-in; the offline path never
                // initializes Forms.
                if (!CrossConnectivity.Current.IsConnected)
                {
                    Intent connectivityActivity = new Intent(this, typeof(NoConnectionActivity));
                    StartActivity(connectivityActivity);
                }
                else
                {
                    System.Threading.Tasks.Task.Run(() => {
                        // Init runs first, so Start's fade-out is queued on the UI thread before
                        // the invite receipt is sent.
                        Init(bundle);
                        // Errors from reading the intent or sending the receipt are swallowed, so
                        // navigation is not affected.
                        try
                        {
                            var intent = this.Intent;
                            var action = intent.Action;
                            var uri = intent.Data;

                            if (uri != null)
                            {
                                var inviteUserId = uri.GetQueryParameter("auid");
                                API.addAppInviteReceipt(inviteUserId);
                            }
                        }
                        catch (Exception x) { }
                    });
                }
 
            });

            wrapper.StartAnimation(fadeIn);
        }




        public void Init(Bundle bundle)
        {
            // Called from the background task, so Forms.Init runs off the UI thread; Start is
            // called only after it returns.
            Forms.Init(this, bundle);
            Start();
        }

        public void Start()
        {
            // Posted to the UI thread because Init is called from a background task and views are
            // changed here.
            this.RunOnUiThread(() =>
            {
                Android.Views.Animations.AlphaAnimation fadeOut = new Android.Views.Animations.AlphaAnimation(1f, 0f);
                fadeOut.Duration = FadeInterval; // in milliseconds
                // Without FillAfter the view returns to its normal opacity when the animation
                // ends, so it is made invisible explicitly before ProblemActivity starts.
                fadeOut.FillAfter = false;
                fadeOut.AnimationEnd += ((Object sender, Android.Views.Animations.Animation.AnimationEndEventArgs e) =>
                {
                    wrapper.Visibility = ViewStates.Invisible;

                    Intent cropActivity = new Intent(this, typeof(ProblemActivity));
                    Classes.NavigationHelper.StartActivity(this, cropActivity);
                });

                wrapper.StartAnimation(fadeOut);
            });
        }
    }
}
