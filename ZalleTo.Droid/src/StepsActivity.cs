/*
 * Shows the step-by-step solution for a problem in a WebView. OnCreate unpacks a JSON "data" extra
 * and two other extras into properties, and Init inflates the steps layout and calls LoadViewport.
 * LoadViewport posts all of this, plus user and device details, as JSON to the steps viewport URL.
 * Page script calls back through StepsJavascriptInterface into methods such as OpenGlossary,
 * DoUpgrade, StudentRequestsTutor and OpenUpgrade. OpenUpgrade picks the next screen or error from
 * the locally stored user state, and the upgrade screens return here through OnActivityResult.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Android.Runtime;
using Android.Graphics.Drawables;
using Android.Content;
using Android.Support.V4.App;
using Android.Support.V7.App;

using Newtonsoft.Json;
using ZalleTo.Droid.Classes;


namespace ZalleTo.Droid
{
    [Activity(Label = "@string/app_name", Icon = "@mipmap/ic_launcher", Theme = "@style/Theme.Syvilin", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = (global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize))]
    public class StepsActivity : DrawerActivity
    {
        public const int activityId = 30;
        private View imported_stub;
        public WebView wvSteps { get; set; }

        private bool AdSteps { get; set; }
        private string AsciiText { get; set; }
        private string MathML { get; set; }
        private string TopicId { get; set; }
        private string TopicText { get; set; }
        private string SolutionId { get; set; }
        private string FreeTrialToken { get; set; }
        private string ShowLineNumbers { get; set; }
        private bool FromRewardedAd { get; set; }
        private SortedDictionary<string, string> CustomData { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The intent must carry a "data" string holding a serialised ViewStepsData; without
            // it, this deserialisation has nothing to read.
            ViewStepsData stepsData = JsonConvert.DeserializeObject<ViewStepsData>(Intent.Extras.GetString("data"));

            AdSteps = stepsData.adSteps;
            AsciiText = stepsData.asciiMath;
            MathML = stepsData.mathML;
            TopicId = stepsData.topicId;
            TopicText = stepsData.topicText;
            SolutionId = stepsData.solutionId;
            CustomData = stepsData.customData;
            ShowLineNumbers = Intent.Extras.GetString("showlinenumbers");
            FromRewardedAd = Intent.Extras.GetBoolean("fromRewardedAd");
            // Topic id "3000" gets a blank title; every other topic shows its topic text.
            if (TopicId == "3000")
            {
                Title = "";
            }
            else
            {
                Title = TopicText;
            }
            FreeTrialToken = stepsData.freeTrialToken;
            
            Init();
        }

        protected override void Init()
        {
            base.Init();
            // The loading indicator stays up until PageLoaded hides it.
            ShowLoading();
            UpdateDrawerToBackButton();

            ViewStub stub = FindViewById<ViewStub>(Resource.Id.stub_import);
            stub.LayoutResource = Resource.Layout.ViewSteps;
            imported_stub = stub.Inflate();

            wvSteps = imported_stub.FindViewById<WebView>(Resource.Id.wvSteps);
            LoadViewport();
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Request 20 is handled by rereading the local user state after the other screen
            // closes. A signed-in user (non-zero id) is sent back to upgrade if not subscribed, or
            // if subscribed through Android without the Tutor role.
            if (requestCode == 20)
            {
                UserStateDTO userState = UserStateDTO.getLocal();
                if (userState.userId != 0)
                {
                    if (userState.isSubscribed)
                    {
                        if (userState.MWSubscriptionSource == SubscriptionSources.Android)
                        {
                            if (!userState.HasRole(UserRoles.Tutor))
                            {
                                OpenUpgrade();
                            }
                        }
                    }
                    else
                    {
                        OpenUpgrade();
                    }
                }
            }

            base.OnActivityResult(requestCode, resultCode, data);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The flag is compared as the string "true", so any other stored value keeps the
            // screen open.
            if (Config.Get("Subscribed") == "true")
                this.Finish();
        }


        protected void LoadViewport()
        {
            wvSteps.OverScrollMode = OverScrollMode.Never;
            // Page script reaches this activity under the name "JavascriptInterface".
            wvSteps.AddJavascriptInterface(new StepsJavascriptInterface(this), "JavascriptInterface");

            WebSettings webSettings = wvSteps.Settings;
            webSettings.JavaScriptEnabled = (true);
            webSettings.BuiltInZoomControls = (false);
            webSettings.SetSupportZoom(false);
            webSettings.AllowFileAccessFromFileURLs = (true);
            webSettings.DomStorageEnabled = (true);
            // AllowUniversalAccessFromFileURLs needs API 16 or newer, so older devices skip the
            // setting.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 16)
            {
                webSettings.AllowUniversalAccessFromFileURLs = true;
            }

            
            // Remote WebView debugging is turned on only while a debugger is attached and on API
            // 19 or newer.
            if (System.Diagnostics.Debugger.IsAttached && (int)Android.OS.Build.VERSION.SdkInt >= 19) // kitkat = 4.4 kitkat = 19
            {
                WebView.SetWebContentsDebuggingEnabled(true);
            }

            UserStateDTO userState = UserStateDTO.getLocal();
            Encoding encoding = Encoding.UTF8;

            AppsStepsData postData = new AppsStepsData();
            postData.culture = Globals.GetCulture();
            postData.platform = "Android";
            postData.subject = Config.Get("subject");
            postData.asciitext = AsciiText;
            // MathML travels as base64 of its UTF-8 bytes, so markup characters pass unchanged
            // through the JSON body. MathML must not be null, because GetBytes throws on a null
            // string.
            postData.mathml = Convert.ToBase64String(Encoding.UTF8.GetBytes(MathML));
            postData.topicid = TopicId;
            postData.topictext = TopicText;
            postData.solutionid = SolutionId;
            postData.anonuserid = Config.Get("anonUserId");
            postData.userid = userState.userId.ToString();
            postData.deviceid = Globals.GetDeviceName();
            postData.version = Globals.GetVersion();
            postData.freeTrialToken = FreeTrialToken;
            postData.showLineNumbers = ShowLineNumbers;
            // User roles are sent as the enum's integer value in string form.
            postData.userRoles = ((int)userState.UserRoles).ToString();
            postData.customData = CustomData;
            postData.adSbSUsed = FromRewardedAd;

            // The JSON body is sent as UTF-8 in a POST, so the page receives the data in the
            // request body rather than in the URL.
            byte[] postDataBytes = encoding.GetBytes(JsonConvert.SerializeObject(postData));
            wvSteps.PostUrl(Globals.StepsViewportUrl(), postDataBytes);
        }

        public void OpenGlossary(string data)
        {
            Globals.TrackEvent("bubble", "touch", "glossary", "");
            // The data is a JSON number, e.g. "42" gives definition id 42 for the glossary dialog.
            int definitionId = JsonConvert.DeserializeObject<int>(data);
            GlossaryDialogFragment frag = new GlossaryDialogFragment(definitionId);
            frag.Show(SupportFragmentManager, "GlossaryDialogFragment");
        }

        public override void PageLoaded()
        {
            HideLoading();
        }

        public void DoUpgrade()
        {
            UserStateDTO user = UserStateDTO.getLocal();
            // Premium users who paid outside Android are shown an error instead of the upgrade
            // flow. Web-sourced users get the first message, and any other non-Android source gets
            // the second.
            if (user.HasRole(UserRoles.Premium) && user.MWSubscriptionSource != SubscriptionSources.Android)
            {
                ErrorDialogFragment frag = new ErrorDialogFragment(user.MWSubscriptionSource == SubscriptionSources.Web ? Resources.GetString(Resource.String.tutor_wrong_payment_1) : Resources.GetString(Resource.String.tutor_wrong_payment_2), false, "");
                frag.Show(SupportFragmentManager, "UpgradeErrorFragment");
            }
            else
            {
                OpenUpgrade();
            }
        }

        public void StudentRequestsTutor(string data)
        {
            // The invite data is stored before the activity closes, so later screens can read it
            // from Config.
            Config.Set("TutorInvite", data);

            if (UserStateDTO.getLocal().isAnonymousSubscriber())
            {
                Intent i = new Intent(this, typeof(CreateAccountActivity));
                StartActivity(i);
            }
            
            // The activity finishes in both cases; an anonymous subscriber is first sent on to
            // create an account.
            this.Finish();
        }

        /// <summary>
        /// The checks run in order, and the first match wins. Revoked status is tested first, then
        /// not signed in, then anonymous subscriber, then subscribed. Everyone else goes to
        /// UpgradeActivity. Subscribers reach UpgradeTutorActivity only if they paid through
        /// Android and the app is in English.
        /// </summary>
        public void OpenUpgrade()
        {
            Globals.TrackEvent("bubble", "touch", "upgrade", "");
            UserStateDTO user = UserStateDTO.getLocal();
            if (user.SubscriptionStatus == SubscriptionStatus.Revoked)
            {
                ErrorDialogFragment frag = new ErrorDialogFragment(Resources.GetString(Resource.String.member_revoked_error), false, "");
                frag.Show(SupportFragmentManager, "UpgradeErrorFragment");
            }
            else if (!user.isSignedIn())
            {
                Intent i = new Intent(this, typeof(UpgradeActivity));
                StartActivity(i);
            }
            else if (user.isAnonymousSubscriber())
            {
                Intent i = new Intent(this, typeof(CreateAccountActivity));
                i.PutExtra("showUpgrade", true);
                StartActivity(i);
            }
            else if (user.isSubscribed)
            {
                if (user.MWSubscriptionSource != SubscriptionSources.Android)
                {
                    ErrorDialogFragment frag = new ErrorDialogFragment(user.MWSubscriptionSource == SubscriptionSources.Web ? Resources.GetString(Resource.String.tutor_wrong_payment_1) : Resources.GetString(Resource.String.tutor_wrong_payment_2), false, "");
                    frag.Show(SupportFragmentManager, "UpgradeErrorFragment");
                }
                else if(!Globals.isEnglish())
                {
                    ErrorDialogFragment frag = new ErrorDialogFragment(Resources.GetString(Resource.String.tutors_sbs_not_english), false, "");
                    frag.Show(SupportFragmentManager, "UpgradeErrorFragment");
                }
                else
                {
                    Intent i = new Intent(this, typeof(UpgradeTutorActivity));
                    StartActivity(i);
                }
            }
            else
            {
                Intent i = new Intent(this, typeof(UpgradeActivity));
                StartActivity(i);
            }
        }
    }
}
