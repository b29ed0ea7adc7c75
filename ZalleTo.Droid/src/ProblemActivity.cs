/*
 * Hosts a web chat page in a WebView next to a native math keyboard, and relays between them and
 * other screens by publishing named messages through a ChatClient. Init inflates the
 * periodic-table keyboard stub, looks up the views, creates Chat, loads the keyboard and POSTs a
 * JSON start-up payload to the page URL; PageLoaded later marks the page ready and authenticates.
 * Child activities (camera, speech, image picker, sign-in, example picker) report back through
 * OnActivityResult, which mostly stores pending state such as CaptureResult, DidOcr and
 * QueuedExample. OnResume then publishes that state to the page and clears it. Keyboard visibility
 * is read from the keyboard view's measured height, where zero means hidden.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Speech;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using ZalleTo;
using ZalleTo.Droid;
using ZalleTo.Droid.Classes;
using Newtonsoft.Json;
using Ocr.Parser;
using SQLite.Net.Platform.XamarinAndroid;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using MediaStore = Android.Provider.MediaStore;

namespace ZalleTo.Droid
{
    /// <summary>
    /// Listing ScreenSize and Orientation in ConfigurationChanges keeps the activity alive across
    /// those changes, so Android calls OnConfigurationChanged instead of recreating it. The
    /// keyboard must then be rebuilt by hand there.
    /// </summary>
    [Activity(Label = "@string/app_name", Icon = "@mipmap/ic_launcher", Theme = "@style/Theme.Syvilin", ConfigurationChanges = (Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation), ScreenOrientation= ScreenOrientation.Portrait)]
    public class ProblemActivity : DrawerActivity, ViewTreeObserver.IOnGlobalLayoutListener
    {
        /// <summary>
        /// Request code for the runtime permission request. Permission requests and activity
        /// results use separate code spaces, so this 0 does not clash with the image-capture result
        /// code 0 handled in OnActivityResult.
        /// </summary>
        private const int RequestCameraId = 0;
        public const int activityId = 1;
        /// <summary>
        /// All three permissions are requested together, but OnRequestPermissionsResult only
        /// inspects the Camera entry. The storage pair only decides the SaveImage flag in Capture.
        /// </summary>
        private readonly string[] PermissionsCamera = {Manifest.Permission.Camera, Manifest.Permission.ReadExternalStorage, Manifest.Permission.WriteExternalStorage};
        /// <summary>
        /// Recognised text waiting to be forwarded by OnResume. An empty string means there is
        /// nothing to send, and it is reset to "" once sent.
        /// </summary>
        protected string CaptureResult = "";
        protected string CameraDetails = "";
        public WebView wvViewport { get; set; }
        public KeyboardView kView { get; set; }
        public KeyboardPopupRowView kPopup { get; set; }
        /// <summary>
        /// Display size in pixels, refilled just before each tutorial.Refresh so the tutorial lays
        /// out against the current screen.
        /// </summary>
        public Point screenBuffer;
        /// <summary>
        /// Request code for the speech recogniser started in OpenSpeechToText and matched in
        /// OnActivityResult.
        /// </summary>
        private const int VOICE = 10;

        /// <summary>
        /// The view produced when the stub is swapped for the periodic-table keyboard layout in
        /// Init.
        /// </summary>
        private View imported_stub;
        public TutorialFragment tutorial;

        /// <summary>
        /// Last editor state sent to EditorState. It stays null until that call, and both
        /// ShowTopicSurvey and the topic-abandon handler in ShowTopics read it.
        /// </summary>
        private editorData EditorData { get; set; }
        private TopicDialogFragment topicDialog;

        protected double CaptureConfidence { get; set; }
        /// <summary>
        /// Example picked in the request-17 result. It is held here because the page is only
        /// messaged on the following OnResume, which publishes it once and sets it back to null.
        /// </summary>
        protected solveData QueuedExample { get; set; }
        public ChatClient Chat;
        protected List<ChemElement> Elements;

        /// <summary>
        /// False until PageLoaded runs. OnResume acts on the clear-chat and logout flags only when
        /// this is true, so the flags stay set and are handled on a later resume.
        /// </summary>
        public bool ViewportLoaded { get; set; }
        /// <summary>
        /// Set when the camera was refused with no rationale to show. OnResume shows the permission
        /// dialog once and clears the flag.
        /// </summary>
        public bool ShowCameraPermissionDialog { get; set; }
        public bool WasResult;
        /// <summary>
        /// Marks that a capture finished and OnResume should forward CaptureResult or show the
        /// could-not-read toast. OnResume always resets it afterwards.
        /// </summary>
        private bool DidOcr;
        public int count;

        /// <summary>
        /// Chooses the JavaScript interface, the page URL and the OCR message type.
        /// </summary>
        public bool IsGraphing { get; set; }

        /// <summary>
        /// Pending file-chooser callback from the web page. It is answered once in the request-123
        /// result and then nulled so it is not answered twice.
        /// </summary>
        public IValueCallback UploadMessage { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The global reference is set before base.OnCreate, so anything reached through
            // Globals_Android.ProblemActivity during base setup and Init finds this instance.
            Globals_Android.ProblemActivity = this;

            base.OnCreate(savedInstanceState);
            Init();
        }

        protected override void Init()
        {
            base.Init();

            // The loading overlay stays up until PageLoaded calls HideLoading.
            ShowLoading();

            // With a debugger attached, the stored user state is wiped so each debug run starts
            // without a saved user.
            if (Debugger.IsAttached)
            {
                UserStateDTO.deleteLocal();
            }
         
            API.init("Android");
            ViewportLoaded = false;
            ShowCameraPermissionDialog = false;
            var subject = Config.Get("subject");
            // Matching is case-insensitive, so both "Graph" and "GRAPHING" turn on graphing mode.
            IsGraphing = subject.ToLower() == "graph" || subject.ToLower() == "graphing";

            // The stub is replaced by the periodic-table keyboard layout before the view lookups
            // below run.
            var stub = FindViewById<ViewStub>(Resource.Id.inflator_stub);
            stub.LayoutResource = Resource.Layout.kbd_periodictable;
            imported_stub = stub.Inflate();

            wvViewport = FindViewById<WebView>(Resource.Id.webview);
            kView = FindViewById<KeyboardView>(Resource.Id.keyboard);
            kPopup = FindViewById<KeyboardPopupRowView>(Resource.Id.popup);

            Globals_Android.ProblemActivity = this;
            // Chat is created before LoadKeyboard and LoadViewport, because every later step,
            // including page callbacks, publishes through it.
            Chat = new ChatClient();

            LoadKeyboard();
            LoadViewport();
        }

        public void OnGlobalLayout()
        {
            // Runs on every layout pass. It only does work while a tutorial exists, re-reading the
            // display size so the tutorial can refresh its overlay.
            if (tutorial != null)
            {
                screenBuffer = new Point();
                this.Window.WindowManager.DefaultDisplay.GetSize(screenBuffer);
                tutorial.Refresh();
            }
        }

        public override void OnConfigurationChanged(Android.Content.Res.Configuration configuration)
        {
            base.OnConfigurationChanged(configuration);
            if(tutorial != null)
            {
                screenBuffer = new Point();
                this.Window.WindowManager.DefaultDisplay.GetSize(screenBuffer);
                tutorial.Refresh();
            }

            // With no keyboard type there is nothing to rebuild. Otherwise the keyboard is hidden,
            // reloaded for the new configuration and shown again, and autocomplete is
            // re-initialised on the page.
            if (kView.keyboard.Type == KeyboardType.None)
            {
                return;
            }
            HideKeyboard();
            LoadKeyboard();
            ShowKeyboard();
            Chat.Publish("autoComplete/init", null);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            Globals_Android.ProblemActivity = this;
            WasResult = true;
            // Dispatches on the request code used when each child activity was started. The early
            // returns in cases 20 and 123 skip the base call at the end.
            switch (requestCode)
            {
                // Result of the camera activity started by Capture with code 8. Outside any tutor
                // session the text is only stored here and forwarded by OnResume.
                case 8: // capture result
                    if (resultCode == Result.Ok)
                    {
                        if (!inTutorSession && !inPreTutorSession)
                        {
                            DidOcr = true;
                            CaptureResult = data.GetStringExtra("CaptureText");
                            CaptureConfidence = Convert.ToDouble(data.GetStringExtra("CaptureConfidence"));
                            CameraDetails = data.GetStringExtra("CameraDetails");
                            Globals.capturetext = CaptureResult;
                            Globals.cameradetails = CameraDetails;
                        }
                        else
                        {
                            // Inside a tutor or pre-tutor session the captured image file is
                            // uploaded instead. The upload result is published to the matching
                            // session channel.
                            var res = API.uploadBlobImage(Settings.GetOCRDirectory() + Globals.filename);

                            if (inPreTutorSession)
                            {
                                Chat.Publish("tutorPreSession/imageUpload", res);
                            }
                            else
                            {
                                Chat.Publish("apps/sendPhoto", res);
                            }
                        }
                    }
                    else if (resultCode == Result.FirstUser)
                    {
                        Chat.Error("ErrorOcrInaccessible");
                    }
                    break;
                case 17:
                    if (resultCode == Result.Ok)
                    {
                        // The example's text and MathML are stored as Base64 of their UTF-8 bytes,
                        // so "x+1" becomes "eCsx". The value is only published on the next
                        // OnResume.
                        QueuedExample = new solveData
                        {
                            asciiText = Convert.ToBase64String(Encoding.UTF8.GetBytes(data.GetStringExtra("asciimath"))),
                            mathML = Convert.ToBase64String(Encoding.UTF8.GetBytes(data.GetStringExtra("mathml"))),
                            topicId = data.GetStringExtra("topicid"),
                            topicText = data.GetStringExtra("topictext")
                        };
                    }
                    break;
                case 2: // if coming back from updated account info, publish a message which clears the chat and syncs the state
                        // Runs whatever the result code is: the chat is cleared and auth is
                        // re-sent with the stored user state.
                        Chat.Publish("chat/clear", null);
                        Chat.Publish("apps/auth", UserStateDTO.getLocal());
                    break;
                case 20: // authenticate and sync state, used when tapping the in-chat sign-in link
                    if (resultCode == Result.Ok)
                    {
                        var user = UserStateDTO.getLocal();
                        Chat.Publish("apps/auth", user);
                        if (!user.hasSubscription())
                        {
                            // An inactive subscription gets an error dialog whose OK opens the web
                            // settings page. The path uses the first two letters of the culture,
                            // so "en-US" gives "en". The return skips the base call.
                            if (user.SubscriptionStatus == SubscriptionStatus.Inactive)
                            {
                                //PayActivity not spawned because user activated subscription on a different device
                                ErrorDialogFragment dialog = new ErrorDialogFragment(this.Resources.GetString(Resource.String.error_upgrade_open), true, "");
                                dialog.OnOk += new ErrorDialogFragment.OnOkEventHandler(() => {
                                    global::Android.Net.Uri uri = global::Android.Net.Uri.Parse("https://www.syvilin.com/" + Globals.GetCulture().Substring(0, 2) + "/settings");
                                    Intent intent = new Intent(Intent.ActionView, uri);
                                    StartActivity(intent);
                                });
                                dialog.Show(this.SupportFragmentManager, "UpgradeErrorFragment");
                                return;
                            }
                            else
                            {
                                // Any other non-subscriber is sent to the upgrade screen with
                                // request code 7.
                                Intent intent = new Intent(this, typeof(UpgradeActivity));
                                this.StartActivityForResult(intent, 7);
                            }
                        }
                        
                    }
                    break;

                case 0:
                    // Code 0 is the camera intent from StartImageCapture. Its result code is
                    // passed on so the image is only used when the capture succeeded.
                    ProcessImageFromFile(resultCode);
                    break;

                case 123: //chooser for image
                    // Only API 21 and later use this chooser path. ParseResult turns the chooser
                    // result into the value the web page's callback expects.
                    if ((int) Android.OS.Build.VERSION.SdkInt >= 21)
                    {
                        if (UploadMessage == null) return;
                        UploadMessage.OnReceiveValue(WebChromeClient.FileChooserParams.ParseResult((int)resultCode, data));
                        UploadMessage = null;
                    }
                    break;
                case VOICE:
                    if (resultCode == Result.Ok)
                    {
                        // ExtraMaxResults is 1 in OpenSpeechToText, so the first match is the
                        // single best result. An empty list publishes nothing.
                        IList<string> matches = data.GetStringArrayListExtra(RecognizerIntent.ExtraResults);
                        if (matches.Count != 0)
                        {
                            string bestOutput = matches[0];
                            // The version tag joins the Android release string to a prefix, giving
                            // for example "android_9".
                            Chat.Publish("speechToText/result", new { text = bestOutput, version = "android_" + Android.OS.Build.VERSION.Release });
                        }
                    }

                    break;

            }
            base.OnActivityResult(requestCode, resultCode, data);
        }

        protected override void OnPause()
        {
            base.OnPause();
        }

        protected override void OnResume()
        {
            // OnResume is where pending work from other screens reaches the page. The order below
            // is the order in which the messages are published.
            base.OnResume();

            Globals_Android.ProblemActivity = this;
            AdHelper.ChatResume();
            if (Config.Get("userSessionExpired") == "true") {
                // The flag is cleared before the dialog is shown, so the session-expired notice
                // appears only once.
                Config.Set("userSessionExpired", string.Empty);
                ErrorDialogFragment dialog = new ErrorDialogFragment(this.Resources.GetString(Resource.String.user_session_expired), false, "");
                dialog.Show(this.SupportFragmentManager, "UserSessionExpiredErrorFragment");
            }

            UserStateDTO UserState = UserStateDTO.getLocal();

            // sync the state in case it was changed elsewhere (MP activation flow)
            Chat.Publish("apps/syncState", UserState);
            Chat.Publish("autoComplete/init", null);

            // Both this flag and the logout flag are left set while the page is not loaded, so
            // they are handled on a later resume after PageLoaded.
            if (Globals.ShouldClearChat && ViewportLoaded)
            {
                Chat.Publish("chat/clear", null);
                Chat.Publish("ChatLibrary/StateCheck", null);
                Globals.ShouldClearChat = false;
            }

            if (Globals.ShouldLogOut && ViewportLoaded)
            {
                Chat.Publish("apps/logout", null);
                Globals.ShouldLogOut = false;
            }

            // A "true" flag means a subscription finished elsewhere. The page gets fresh auth and
            // the subscribed event, and the flag is reset to "false" so this runs once.
            if (Config.Get("Subscribed") == "true")
            {
                Chat.Publish("apps/auth", UserStateDTO.getLocal());
                Chat.Publish("apps/viewDidAppear", null);
                Chat.Publish("app/subscribed", null);

                Config.Set("Subscribed", "false");
            }

            if (QueuedExample != null)
            {
                Chat.Publish("apps/solveExample", QueuedExample);
                QueuedExample = null;
            }

            // CaptureResult is only reset when it was forwarded. An empty result instead shows the
            // could-not-read toast. DidOcr is cleared in both cases.
            if (DidOcr)
            {
                if (!String.IsNullOrEmpty(CaptureResult))
                {
                    OcrResult(CaptureResult, CaptureConfidence);
                    CaptureResult = "";
                }
                else
                {
                    Toast.MakeText(this, Resource.String.could_not_read, ToastLength.Long).Show();
                }
                DidOcr = false;
            }

            if (ShowCameraPermissionDialog)
            {
                ShowCameraPermissionDialog = false;
                CameraPermissionDialogFragment dialog = new CameraPermissionDialogFragment();
                dialog.Show(this.SupportFragmentManager, "CameraPermissionDialogFragment");
            }

            var TutorInvite = Config.Get("TutorInvite");
            // A pending tutor invite is always cleared. It is only published when the stored email
            // does not end with the suffix checked below.
            if (!string.IsNullOrEmpty(TutorInvite))
            {
                if (UserStateDTO.getLocal().email.EndsWith("@syvilin") == false)
                {
                    Chat.Publish("apps/requestTutor", TutorInvite);
                }
                Config.Set("TutorInvite", "");
            }
            
            // Interstitial ads are preloaded only for users without the Tutor role.
            if (!UserState.HasRole(UserRoles.Tutor))
            {
                AdHelper.LoadInterstitialAd(this);
            }

            // coming back from rewarded ad, view steps
            if (AdHelper.Rewarded) {
                AdHelper.Rewarded = false;
                Intent intent = new Intent(this, typeof(StepsActivity));
                intent.PutExtra("data", Config.Get("viewStepsData"));
                intent.PutExtra("fromRewardedAd", true);
                this.StartActivity(intent);
            }
        }

        public override void OnBackPressed()
        {
            // A first back press only closes a visible keyboard. The press after that reaches the
            // base handler.
            if (!KeyboardHidden())
            {
                HideKeyboard();
                return;
            }
            base.OnBackPressed();
        }

        public override void OnRequestPermissionsResult(int requestCode, String[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults)
        {
            if (requestCode == RequestCameraId)
            {
                var cameraAllowed = false;
                var cameraHidden = false;
                // Only the Camera entry sets the two flags. Any result other than Denied counts as
                // allowed.
                for (var i = 0; i < permissions.Length; i++)
                {
                    var permission = permissions[i];
                    var grantResult = grantResults[i];

                    if (permission == Manifest.Permission.Camera)
                    {
                        cameraAllowed = grantResult != Permission.Denied;
                        // A false rationale after a refusal is treated as "don't ask again". In
                        // that case the explanatory dialog is queued for OnResume instead of being
                        // shown here.
                        cameraHidden = ActivityCompat.ShouldShowRequestPermissionRationale(this, permission);
                    }
                }

                if (cameraAllowed)
                {
                    // Capture continues here when permission was granted asynchronously, using the
                    // inPreTutorSession value set by OpenCamera.
                    Capture(inPreTutorSession);
                }
                else
                {
                    //denied with don't ask don't show
                    if (!cameraHidden) ShowCameraPermissionDialog = true;
                }

            }
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public void LoadViewport()
        {
            wvViewport.OverScrollMode = Android.Views.OverScrollMode.Never;
            if (IsGraphing)
            {
                // Both interfaces are registered under the same JavaScript name, so the page
                // script reaches whichever one matches the subject.
                wvViewport.AddJavascriptInterface(new GraphSubjectJavascriptInterface(this), "JavascriptInterface");
            } else {
                wvViewport.AddJavascriptInterface(new ChatJavascriptInterface(this), "JavascriptInterface");
            }

            // Devices whose smallest width is at least 600dp get text drawn at 135%.
            if (this.ApplicationContext.Resources.Configuration.SmallestScreenWidthDp >= 600)
            {
                wvViewport.Settings.TextZoom = 135;
            }
            
            wvViewport.SetWebChromeClient(new FileUploadWebChromeClient(this));
            var webSettings = wvViewport.Settings;
            webSettings.JavaScriptEnabled = true;
            webSettings.BuiltInZoomControls = false;
            webSettings.SetSupportZoom(false);
            webSettings.AllowFileAccess = true;
            webSettings.AllowFileAccessFromFileURLs = false;
            webSettings.DomStorageEnabled = true;

            if ((int)global::Android.OS.Build.VERSION.SdkInt >= 16 /* Jelly_Bean */)
            {
                webSettings.AllowUniversalAccessFromFileURLs = false;
            }

            if ((int)global::Android.OS.Build.VERSION.SdkInt >= 19 /* KitKat */)
            {
                // Remote debugging of web contents is on only when the app is built with the
                // debuggable flag.
                WebView.SetWebContentsDebuggingEnabled((this.ApplicationInfo.Flags & ApplicationInfoFlags.Debuggable) != 0);
            }
            var encoding = Encoding.UTF8;
            // Start-up state for the page: version, culture, platform, anonymous id, subject and
            // the stored user. It is serialised to JSON and sent as the body of the POST below.
            var data = new AppsChatData
            {
                version = Globals.GetVersion(),
                culture = Globals.GetCulture(),
                platform = "Android",
                anonUserId = Config.Get("anonUserId"),
                subject = Globals_Android.PrepareSubjectForWebView(Config.Get("subject")),
                userState = UserStateDTO.getLocal()
            };

            var dataBytes = encoding.GetBytes(JsonConvert.SerializeObject(data));

            // The page URL follows the subject: the graphing page when graphing, otherwise the
            // chat page.
            var url = IsGraphing ? Globals.GraphSubjectViewportUrl() : Globals.ChatViewportUrl();

            wvViewport.PostUrl(url, dataBytes);
        }

        private void LoadKeyboard()
        {
            // The keyboard is built for the configured subject. The popup row is then bound to
            // kView, so this order must stay.
            kView.LoadKeyboard(Config.Get("subject"), true);
            kPopup.SetKeyboard(kView);
        }

        public void ShowKeyboard()
        {
            // The height is set to WrapContent on the current parameters object before the
            // visibility check below.
            var layoutParameters = (((RelativeLayout.LayoutParams) this.kView.LayoutParameters));
            layoutParameters.Height = RelativeLayout.LayoutParams.WrapContent;

            //only fire scroll/resize events if they actually need to see the keyboard handle
            if (!KeyboardHidden())
            {
                return;
            }

            RunOnUiThread(() => {
                this.kView.LayoutParameters = layoutParameters;
            });

            // Each show tells the page that the keyboard appeared, focuses the editor, scrolls to
            // the bottom and resizes any graph.
            Chat.Publish("keyboard/show", null);
            Chat.Publish("editor/focus", null);
            Chat.Publish("layout/scrollbottom", null);
            Chat.Publish("graph/resize", null);
        }

        /// <summary>
        /// A view that has not been laid out yet also measures 0, so before the first layout the
        /// keyboard reads as hidden.
        /// </summary>
        private bool KeyboardHidden()
        {
            return kView.MeasuredHeight == 0;
        }

        /// <summary>
        /// The height is set to 0 on the UI thread. The hide and blur messages are published
        /// whether or not the keyboard was visible.
        /// </summary>
        public void HideKeyboard()
        {
            RunOnUiThread(() => {
                var layoutParameters = (((RelativeLayout.LayoutParams) this.kView.LayoutParameters));
                layoutParameters.Height = 0;
                this.kView.LayoutParameters = layoutParameters;
            });

            Chat.Publish("keyboard/hide", null);
            Chat.Publish("editor/blur", null);
        }

        /// <summary>
        /// Graphing receives the raw text. Otherwise the page gets the text as Base64 of its UTF-8
        /// bytes along with the confidence. The keyboard is shown afterwards in either case.
        /// </summary>
        protected void OcrResult(string captureText, double captureConfidence)
        {
            var encodedText = Convert.ToBase64String(Encoding.UTF8.GetBytes(captureText));
            if (IsGraphing)
            {
                Chat.Publish("apps/graphocr", captureText);
            }
            else
            {
                Chat.Publish("ocr/mathpix", new { text = encodedText, confidence = captureConfidence });
            }
            ShowKeyboard();
        }

        public void ShowSurveyDetailDialog(string data)
        {
            // The keyboard is hidden first so the dialog is not shown over it. The dialog's done
            // and cancel events are routed to SurveyDone and SurveyCancel.
            HideKeyboard();

            SurveyDetailDialogFragment surveyDetailDialog = new SurveyDetailDialogFragment(data);
            surveyDetailDialog.OnSurveyDone += new SurveyDetailDialogFragment.SurveyDoneEventHandler(SurveyDone);
            surveyDetailDialog.OnSurveyCancel += new SurveyDetailDialogFragment.SurveyCancelEventHandler(SurveyCancel);
            surveyDetailDialog.Show(this.SupportFragmentManager, "SurveyDetailDialogFragment");
        }

        void SurveyDone(int responseId, int surveyId, string details)
        {
            // The anonymous object serialises with the property names responseId, surveyId and
            // details.
            Chat.Publish("surveyText/surveySubmit", new { responseId, surveyId, details });
        }

        void SurveyCancel(int responseId, int surveyId) {
            Chat.Publish("surveyText/surveyCancel", new { responseId, surveyId });
        }

        /// <summary>
        /// Logs the tap, then opens the matrix picker. The chosen key goes back to the page as
        /// keyboard output.
        /// </summary>
        public void ShowMatrixDialog()
        {
            Globals.TrackEvent("keyboard", "touch", "matrix", "");
            MatrixDialogFragment matrixDialog = new MatrixDialogFragment();
            matrixDialog.OnMatrixChosen += new MatrixDialogFragment.MatrixChoiceEventHandler(MatrixChoice);
            matrixDialog.Show(this.SupportFragmentManager, "MatrixDialogFragment");
        }

        void MatrixChoice(MatrixKey key)
        {
            Chat.Publish("keyboard/output", key);
        }

        /// <summary>
        /// Same pattern as the matrix picker, for trig functions.
        /// </summary>
        public void ShowTrigDialog()
        {
            Globals.TrackEvent("keyboard", "touch", "trig", "");
            TrigDialogFragment trigDialog = new TrigDialogFragment();
            trigDialog.OnTrigChosen += new TrigDialogFragment.TrigChoiceEventHandler(TrigChoice);
            trigDialog.Show(this.SupportFragmentManager, "TrigDialogFragment");
        }

        void TrigChoice(TrigKey key)
        {
            Chat.Publish("keyboard/output", key);
        }

        public void ShowPeriodicTableDialog()
        {
            // The element list is read from the bundled asset only on the first call and cached in
            // Elements. Later calls skip both the tracking event and the loading overlay.
            if (Elements == null)
            {
                Globals.TrackEvent("keyboard", "touch", "periodictable", "");
                ShowLoading();
                string jsonElements = "";
                var path = @"data/elements.json";

                using (var r = new StreamReader(this.Assets.Open(path)))
                {
                    jsonElements = r.ReadToEnd();
                    r.Close();
                }
                
                Elements = JsonConvert.DeserializeObject<List<ChemElement>>(jsonElements);
                HideLoading();
            }

            PeriodicTableDialogFragment periodicDialog = new PeriodicTableDialogFragment(Elements);
            periodicDialog.OnElementChosen += new PeriodicTableDialogFragment.ElementChoiceEventHandler(ElementChoice);
            periodicDialog.Show(this.SupportFragmentManager, "PeriodicTableDialogFragment");
        }

        void ElementChoice(ElementKey key)
        {
            Chat.Publish("keyboard/output", key);
        }

        public void ShowTopicSurvey()
        {
            // Receives EditorData as it stands, which is null if EditorState has not been called
            // yet.
            TopicSurveyDialogFragment surveyDialog = new TopicSurveyDialogFragment(EditorData);
            surveyDialog.Show(this.SupportFragmentManager, "TopicSurveyDialogFragment");
        }

        public void MoreSteps(string _data)
        {
            // Expects JSON for clickMoreStepsData and passes the result straight to the API.
            var moreStepsData = JsonConvert.DeserializeObject<clickMoreStepsData>(_data);
            API.ClickMoreSteps(moreStepsData);
        }

        public void EditorState(string data)
        {
            // Replaces the stored editor state each time. The topic survey and topic-abandon
            // reporting read it later.
            EditorData = JsonConvert.DeserializeObject<editorData>(data);
        }

        public void OpenSpeechToText(string data)
        {
            // The data argument is not read. Free-form recognition waits 3000 ms of silence before
            // it treats input as complete, 1500 ms before it treats it as possibly complete, and
            // needs at least 15000 ms of input. The result comes back under request code VOICE.
            Intent speechIntent = new Intent(RecognizerIntent.ActionRecognizeSpeech);
            speechIntent.PutExtra(RecognizerIntent.ExtraLanguageModel, RecognizerIntent.LanguageModelFreeForm);
            speechIntent.PutExtra(RecognizerIntent.ExtraPrompt, Globals.GetLocalizedString("voice_say"));
            speechIntent.PutExtra(RecognizerIntent.ExtraSpeechInputCompleteSilenceLengthMillis, 3000);
            speechIntent.PutExtra(RecognizerIntent.ExtraSpeechInputPossiblyCompleteSilenceLengthMillis, 1500);
            speechIntent.PutExtra(RecognizerIntent.ExtraSpeechInputMinimumLengthMillis, 15000);
            speechIntent.PutExtra(RecognizerIntent.ExtraMaxResults, 1);
            speechIntent.PutExtra(RecognizerIntent.ExtraLanguage, Java.Util.Locale.Default);
            StartActivityForResult(speechIntent, VOICE);
        }

        public void OpenCamera(string data)
        {
            Globals.TrackEvent("button", "touch", "camera", "");

            // Optional JSON flags set inPreTutorSession. Blank or unparsable data leaves the
            // previous value unchanged, because the exception is swallowed.
            if (!String.IsNullOrWhiteSpace(data))
            {
                try
                {
                    CameraFlags flags = JsonConvert.DeserializeObject<CameraFlags>(data);
                    inPreTutorSession = flags.isPreTutorSession;
                }
                catch (Exception)
                {
                }
            }

            // Without camera permission this only sends the permission request. Capture then
            // happens in OnRequestPermissionsResult if the user grants it.
            if (HasCameraPermissions())
            {
                Capture(inPreTutorSession);
            }
        }

        public void ShowTopics(string data)
        {
            // The dialog is kept in a field so that LoadNextTopicPage and LoadTopicsForSearch can
            // feed it later. Those two methods depend on this one having run first.
            topicDialog = new TopicDialogFragment(data);

            topicDialog.OnTopicChosen += new TopicDialogFragment.TopicChoiceEventHandler((topicId, topicText, topicCustomData, searchText) => {
                Chat.Publish("apps/solveCustomText", new Topic {id = topicId, text = topicText, customData = topicCustomData, searchText = searchText});
            });
            topicDialog.OnIDontSeeMyTopic += new TopicDialogFragment.IDontSeeEventHandler(() => {
                ShowTopicSurvey();
            });
            topicDialog.OnTopicAbandoned += new TopicDialogFragment.TopicAbandonEventHandler((expanded, searchText) => { 
                // Reads EditorData.asciiText, so it depends on EditorState having been called
                // before the topic is abandoned.
                API.addTopicAbandon(new topicAbandonRequestData { problemText = EditorData.asciiText, moreTopics = expanded, platform = "android", searchText = searchText });
            });
            topicDialog.OnNextTopicPage += new TopicDialogFragment.GetNextTopicPageHandler((nextIndex) => {
                Chat.Publish("apps/nextTopics", nextIndex);
            });
            topicDialog.OnSearchClicked += new TopicDialogFragment.SearchClickedHandler(() => {
                // The loading overlay started here is hidden in LoadTopicsForSearch once the
                // search results arrive.
                ShowLoading();
                Chat.Publish("apps/getTopicsForSearch");
            });
            topicDialog.Show(this.SupportFragmentManager, "TopicDialogFragment");
        }

        public void LoadNextTopicPage(string data) {
            topicDialog.LoadNextTopicPage(data);
        }

        public void LoadTopicsForSearch(string data)
        {
            topicDialog.LoadTopicsForSearch(data);
            HideLoading();
        }

        public void ShowRateSolution(string data)
        {
            Globals.TrackEvent("bubble", "touch", "ratesolution", "");
            // The deserialised object is captured by the handler below, which fills in rating and
            // comment just before publishing it.
            var rateSolutionData = JsonConvert.DeserializeObject<rateSolutionData>(data);
            RateSolutionDialogFragment rateDialog = new RateSolutionDialogFragment();
            rateDialog.OnRatingDone += new RateSolutionDialogFragment.RatingDoneEventHandler((rating, comments)=> {
                rateSolutionData.rating = rating;
                rateSolutionData.comment = comments;
                Chat.Publish("apps/solutionFeedback", rateSolutionData);
                Chat.Publish("rating/success");

                // Only a 5 rating can lead to the store-rating prompt. Signed-in users are checked
                // with a blocking server call for an earlier review click. Anonymous users are
                // checked against the local DidStoreRating flag.
                if (rating == 5)
                {
                    bool showStoreRating = true;

                    if (UserStateDTO.getLocal().isSignedIn())
                    {
                        //hit the api for the click
                        ApiClient userReviewClickApiCall = new ApiClient(ApiClient.Service.subscriptions, ApiClient.Endpoint.GetAppsReviewClick,  new UserIdData { userId = UserStateDTO.getLocal().userId.ToString() }, false);
                        AppReviewClickResponse response = JsonConvert.DeserializeObject<AppReviewClickResponse>(userReviewClickApiCall.Invoke(true, 0));
                        showStoreRating = !response.Clicked;
                    }
                    else
                    {
                        showStoreRating = Config.Get("DidStoreRating") != "true";
                    }

                    if (showStoreRating)
                    {
                        ShowStoreRatingDialog();
                    }
                }
            });
            rateDialog.Show(this.SupportFragmentManager, "RateSolutionDialogFragment");
        }

        public void ShowInAppRating()
        {
            // Same decision as the 5-star path in ShowRateSolution, without a rating step. The
            // prompt appears only when no earlier review click is recorded.
            bool showStoreRating = true;

            if (UserStateDTO.getLocal().isSignedIn())
            {
                //hit the api for the click
                ApiClient userReviewClickApiCall = new ApiClient(ApiClient.Service.subscriptions, ApiClient.Endpoint.GetAppsReviewClick, new UserIdData { userId = UserStateDTO.getLocal().userId.ToString() }, false);
                AppReviewClickResponse response = JsonConvert.DeserializeObject<AppReviewClickResponse>(userReviewClickApiCall.Invoke(true, 0));
                showStoreRating = !response.Clicked;
            }
            else
            {
                showStoreRating = Config.Get("DidStoreRating") != "true";
            }

            if (showStoreRating)
            {
                ShowStoreRatingDialog();
            }

        }

        private void ShowStoreRatingDialog() {
            View view = ((LayoutInflater)GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.store_rating_confirmation_popup, null);

            new AlertDialog.Builder(this)
                .SetTitle(Resource.String.rate_syvilin_title)
                .SetView(view)
            .SetNegativeButton(Resource.String.cancel_button_text, (o, a) =>
            {
                //user doesn't want to rate, just close it out
            })
            .SetPositiveButton(Resource.String.rate_syvilin_appstore, (o, a) =>
            {
                // The positive button records the click before opening the store: on the server
                // for signed-in users, or in the local flag otherwise.
                if (UserStateDTO.getLocal().isSignedIn()) {
                    //hit the api for the click
                    ApiClient userReviewClickApiCall = new ApiClient(ApiClient.Service.subscriptions, ApiClient.Endpoint.ClickAppReview, new UserIdData { userId = UserStateDTO.getLocal().userId.ToString() }, false);
                    userReviewClickApiCall.Invoke(true, 0);
                } else { //although this doesn't stop the api call, there's lots more edge cases for the rest of the flow (login/signup bool flags stay correct) that are nasty to adhere to, at least this way the popup doesn't show after the "reviewed" link has been followed
                    Config.Set("DidStoreRating", "true");
                }

                //open linking to appstore page for app
                try
                {
                    Intent myIntent = new Intent(Intent.ActionView);
                    myIntent.SetData(Android.Net.Uri.Parse("market://details?id=com.galmevex.syvilin.android"));
                    StartActivity(myIntent);
                }
                catch (Exception)
                {
                    Intent myIntent = new Intent(Intent.ActionView);
                    myIntent.SetData(Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=com.galmevex.syvilin.android&hl=en#details-reviews"));
                    StartActivity(myIntent);
                }
            })
            .Show();
        }

        //open step views
        public void ViewStepsClick(string data)
        {
            UserStateDTO UserState = UserStateDTO.getLocal();
            // Checks run in order: a non-empty free-trial token, the forced sign-up flag, an
            // anonymous user (userId 0), a signed-in user without a subscription, and otherwise a
            // subscriber.
            ViewStepsData viewStepsData = JsonConvert.DeserializeObject<ViewStepsData>(data);
            if (viewStepsData.freeTrialToken != null && viewStepsData.freeTrialToken != "")
            {
                if (UserState.HasRole(UserRoles.Tutor))
                {
                    OpenViewSteps(data);
                }
                else
                {
                    // With a trial token, tutors and non-ad steps open directly. Ad-gated steps go
                    // through the upgrade screen with NoHistory set.
                    if (viewStepsData.adSteps)
                    {
                        OpenUpgrade(data, true);
                    }
                    else
                    {
                        OpenViewSteps(data);
                    }
                }
            } else if (Config.Get("forceSignUp") == "true")
            {
                View view = ((LayoutInflater)GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.sign_up_required_popup, null);

                new AlertDialog.Builder(this)
                    .SetView(view)
                .SetNegativeButton(Resource.String.signupBlock_negativeButton, (o, a) =>
                {
                    //user doesn't want to sign up, just close it out
                })
                .SetPositiveButton(Resource.String.signupBlock_positiveButton, (o, a) =>
                {
                    OpenSignUp(false);
                })
                .Show();
            }
            else if (UserState.userId == 0) //anonymous user
            {
                OpenUpgrade(data);
            }
            else if (UserState.userId > 0 && !UserState.hasSubscription()) //non-premium user
            {
                // A non-subscriber with at least one Steps credit sees the steps. At 0 credits
                // they get either the inactive-subscription error or the upgrade screen.
                getCreditsForUserRequest CreditRequest = new getCreditsForUserRequest()
                {
                    UserID = UserState.userId,
                    Type = CreditType.Steps
                };
                getCreditsForUserResponse CreditResponse = API.GetCreditsForUser(CreditRequest);

                if (CreditResponse.Credits > 0)
                {
                    OpenViewSteps(data);
                }
                else
                {
                    if (UserState.SubscriptionStatus == SubscriptionStatus.Inactive) //this is in an edge case where PayActivity wasn't spawned because user activated subscription on a different device
                    {
                        ErrorDialogFragment dialog = new ErrorDialogFragment(this.Resources.GetString(Resource.String.error_upgrade_open), false, "");
                        dialog.Show(this.SupportFragmentManager, "UpgradeErrorFragment");
                    }
                    else
                    {
                        OpenUpgrade(data);
                    }
                }
            }
            else //premium user
            {
                OpenViewSteps(data);
            }
        }

        public void ShowLogin()
        {
            OpenSignUp(true);
        }

        private void OpenViewSteps(string data)
        {
            Intent intent = new Intent(this, typeof(StepsActivity));
            // The flag is passed as bool.ToString(), so the extra holds "True" or "False".
            intent.PutExtra("showlinenumbers", inTutorSession.ToString());
            intent.PutExtra("data", data);
            this.StartActivityForResult(intent, 30);
        }

        public void OpenGraph(string data)
        {
            Globals.TrackEvent("bubble", "touch", "graph", "");
            // Expects JSON with a graphInput field, which is forwarded to the graph screen.
            var graph = JsonConvert.DeserializeObject<graphData>(data);
            Intent intent = new Intent(this, typeof(GraphActivity));
            intent.PutExtra("graphinput", graph.graphInput);
            this.StartActivity(intent);
        }

        public void GraphDone()
        {
            HideLoading();
        }

        public void OpenGlossary(string data)
        {
            Globals.TrackEvent("bubble", "touch", "glossary", "");
            // The payload is a bare JSON number, so "42" opens the glossary dialog for term 42.
            var termID = JsonConvert.DeserializeObject<int>(data);
            GlossaryDialogFragment glossaryDialog = new GlossaryDialogFragment(termID);
            glossaryDialog.Show(this.SupportFragmentManager, "GlossaryDialogFragment");
        }

        public override void PageLoaded()
        {
            // After this, OnResume also handles the clear-chat and logout flags. The page then
            // gets auth and the culture and device name.
            ViewportLoaded = true;
            Chat.Publish("apps/auth", UserStateDTO.getLocal());
            Chat.Publish("apps/setCulture", new { culture = Globals.GetCulture(), device = Globals.GetDeviceName() });
            HideLoading();

            //tutorial logic
            if (Config.Get("problemtutorialcomplete") != "true")
            {
                StartTutorial();
            }
        }

        public void AppStore()
        {
            string appPackageName = "com.galmevex.syvilin.android";
            try
            {
                // Opens the store app's listing, falling back to the web listing when no app
                // handles market: links.
                StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + appPackageName)));
            }
            catch (global::System.Exception)
            {
                StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=" + appPackageName)));
            }
        }

        public void StartTutorial()
        {
            // The keyboard is shown and the display size recorded before the tutorial fragment is
            // created. Orientation is switched to Nosensor while the tutorial runs.
            ShowKeyboard();
            this.screenBuffer = new Point();
            this.Window.WindowManager.DefaultDisplay.GetSize(screenBuffer);
            tutorial = new TutorialFragment(this)
            {
                AllowEnterTransitionOverlap = false,
                AllowReturnTransitionOverlap = false
            };
            tutorial.Show(this.SupportFragmentManager, "TutorialFragment");
            this.RequestedOrientation = Android.Content.PM.ScreenOrientation.Nosensor;
        }

        public void TutorSessionStarted(string data)
        {
            // Only the first name from the chat state is used to start the tutor session.
            var state = JsonConvert.DeserializeObject<ChatStateDTO>(data);
            var tutor = state.FirstName;
            StartTutorSession(tutor);
        }

        public void ShowUpgrade()
        {
            UserStateDTO UserState = UserStateDTO.getLocal();

            // Users who are not signed in always go to the plain upgrade screen. Anonymous
            // subscribers are sent to account creation with showUpgrade set.
            if (!UserState.isSignedIn())
            {
                Intent intent = new Intent(this, typeof(UpgradeActivity));
                this.StartActivity(intent);
                return;
            }

            if(UserState.isAnonymousSubscriber())
            {
                Intent intent = new Intent(this, typeof(CreateAccountActivity));
                intent.PutExtra("showUpgrade", true);
                this.StartActivity(intent);
                return;
            }

            if (UserState.HasRole(UserRoles.Tutor))
            {
                // Tutors whose subscription source is something other than the first value
                // compared here get a source-specific error. Otherwise the tutor upgrade opens
                // only for English; other languages get an error.
                if (UserState.MWSubscriptionSource != SubscriptionSources.Syvilin)
                {
                    ErrorDialogFragment dialog = new ErrorDialogFragment(UserState.MWSubscriptionSource == SubscriptionSources.SearchPartner ? this.Resources.GetString(Resource.String.error_upgrade_account_type_hs) : this.Resources.GetString(Resource.String.error_upgrade_account_type_lms), false, "");
                    dialog.Show(this.SupportFragmentManager, "UpgradeErrorFragment");
                    return;
                }
                if (Globals.isEnglish())
                {
                    Intent intent = new Intent(this, typeof(UpgradeTutorActivity));
                    this.StartActivity(intent);
                }
                else
                {
                    ErrorDialogFragment dialog = new ErrorDialogFragment(this.Resources.GetString(Resource.String.error_upgrade_language_unsupported), false, "");
                    dialog.Show(this.SupportFragmentManager, "UpgradeErrorFragment");
                    return;
                }
                
            }
            else
            {
                Intent intent = new Intent(this, typeof(UpgradeActivity));
                this.StartActivity(intent);
            }
        }

        public void ShowAppShare()
        {
            // The invite is recorded through the API before the share chooser opens. NewTask is
            // added because the chooser is started from navView's context.
            string shareLink = ShareLinkHelper.CreateShareLink();
            API.addAppInvite();
            var intentText = new Intent(Intent.ActionSend);
            intentText.SetType("text/plain");
            string extraText = shareLink;
            intentText.PutExtra(Intent.ExtraSubject, Globals.GetLocalizedString("share_subject"));
            intentText.PutExtra(Intent.ExtraText, extraText);

            Intent chooserIntent = Intent.CreateChooser(intentText, "Share via");
            chooserIntent.AddFlags(ActivityFlags.NewTask);
            navView.Context.StartActivity(chooserIntent);
        }

        public void ShowInterstitialAd()
        {
            AdHelper.ShowInterstitialAd(this);
        }

        public void ProblemSolved(string problemCount)
        {
            FBLogger fbTracker = new FBLogger(this);
            // Only the string counts "1" and "3" are logged, compared as text.
            if (problemCount == "1" || problemCount == "3") {
                fbTracker.LogSolution(problemCount);
            }
        }

        public void OpenUpgrade(string data = "", bool noHistory = false)
        {
            Globals.TrackEvent("bubble", "touch", "upgrade", "");
            UserStateDTO UserState = UserStateDTO.getLocal();

            // Checks run in order: an inactive subscription gets the settings error dialog, then
            // users without the Tutor role, then tutors without the Parent role. A user holding
            // both Tutor and Parent matches no branch, and nothing opens.
            if (UserState.SubscriptionStatus == SubscriptionStatus.Inactive) //this is in an edge case where PayActivity wasn't spawned because user activated subscription on a different device
            {
                ErrorDialogFragment dialog = new ErrorDialogFragment(this.Resources.GetString(Resource.String.error_upgrade_open), true, "");
                dialog.OnOk += new ErrorDialogFragment.OnOkEventHandler(() => {
                    global::Android.Net.Uri uri = global::Android.Net.Uri.Parse("https://www.syvilin.com/" + Globals.GetCulture().Substring(0, 2) + "/settings");
                    Intent intent = new Intent(Intent.ActionView, uri);
                    StartActivity(intent);
                });
                dialog.Show(this.SupportFragmentManager, "UpgradeErrorFragment");
            }
            //we land on upgrade page if they are a free user
            else if (!UserState.HasRole(UserRoles.Tutor))
            {
                Intent intent = new Intent(this, typeof(UpgradeActivity));
                if (!String.IsNullOrEmpty(data))
                {
                    intent.PutExtra("viewStepsData", data);
                }

                // NoHistory keeps the upgrade screen out of the back stack once the user leaves
                // it.
                if (noHistory)
                {
                    intent.SetFlags(intent.Flags | ActivityFlags.NoHistory);
                }

                this.StartActivity(intent);
            }
            else if (!UserState.HasRole(UserRoles.Parent))
            {
                if (UserState.isAnonymousSubscriber())
                {
                    Intent intent = new Intent(this, typeof(CreateAccountActivity));
                    intent.PutExtra("showUpgrade", true);
                    this.StartActivity(intent);
                }
                else if (Globals.isEnglish())
                {
                    Intent intent = new Intent(this, typeof(UpgradeTutorActivity));
                    this.StartActivity(intent);
                }
                else
                {
                    ErrorDialogFragment dialog = new ErrorDialogFragment(this.Resources.GetString(Resource.String.error_upgrade_language_unsupported), false, "");
                    dialog.Show(this.SupportFragmentManager, "UpgradeErrorFragment");
                }
            }
        }

        protected bool HasCameraPermissions()
        {
            // Returns false whenever the camera is not yet granted, after sending the request. The
            // user's answer arrives later in OnRequestPermissionsResult under RequestCameraId.
            var granted = false;
            if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.Camera) != Permission.Granted)
            {
                ActivityCompat.RequestPermissions(this, PermissionsCamera, RequestCameraId);
            }else {
                granted = true;
            }
            return granted;
        }

        private bool HasReadWritePermissions()
        {
            // Both storage permissions must be granted. Capture turns the result into the
            // SaveImage extra.
            if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.ReadExternalStorage) == Permission.Granted &&
                ContextCompat.CheckSelfPermission(this, Manifest.Permission.WriteExternalStorage) == Permission.Granted)
            {
                return true;
            }else {
                return false;
            }
        }

        protected int GetDisplayRotation(SurfaceOrientation? check = null)
        {
            // Uses the given rotation, or the display's current rotation when none is given. Each
            // enum value maps to its degrees, for example Rotation270 gives 270; any other value
            // gives 0.
            SurfaceOrientation? rotationToCheck = check != null ? check : rotationToCheck = this.WindowManager.DefaultDisplay.Rotation;
            if (rotationToCheck != null)
            {
                switch (rotationToCheck)
                {
                    case SurfaceOrientation.Rotation0:
                        return 0;
                    case SurfaceOrientation.Rotation90:
                        return 90;
                    case SurfaceOrientation.Rotation180:
                        return 180;
                    case SurfaceOrientation.Rotation270:
                        return 270;
                }
            }
            return 0;
        }  

        public byte[] LoadImage(string filename)
        {
            try
            {
                // Reads from the public Pictures folder, where StartImageCapture asks the camera
                // to write. Any failure, including a missing file, returns null.
                var dir = global::Android.OS.Environment.GetExternalStoragePublicDirectory(global::Android.OS.Environment.DirectoryPictures);
                if (dir == null) return null;
                var path = System.IO.Path.Combine(dir.AbsolutePath, filename);
                var bytes = File.ReadAllBytes(path);

                return bytes;
            } catch(global::System.Exception) {
                return null;
            }
        }

        public void StartImageCapture()
        {
            Intent imageIntent = new Intent(MediaStore.ActionImageCapture);
            // The photo is written to OCRcapture.png in Pictures, the same name
            // ProcessImageFromFile loads. Request code 0 routes the result there.
            Java.IO.File cameraImage = new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures),"OCRcapture.png");

            imageIntent.PutExtra(MediaStore.ExtraOutput, global::Android.Net.Uri.FromFile(cameraImage));
            imageIntent.PutExtra("outputX", 1080); //1080
            imageIntent.PutExtra("outputY", 1920); //1920
            imageIntent.PutExtra("aspectX", 0);
            imageIntent.PutExtra("aspectY", 0);
            imageIntent.PutExtra("scale", true);
            imageIntent.PutExtra("return-data", false);

            NavigationHelper.StartActivityForResult(this, imageIntent, 0);
        }

        public void ProcessImageFromFile(Result resultCode)
        {
            // Converts display rotation in degrees to the rotation handed to OCR: 0 gives 90, 90
            // gives 0, 180 gives 270, 270 gives 180.
            var rotationMapping = new Dictionary<int, int> {
                { 0, 90},
                {90, 0},
                { 180, 270},
                {270, 180}
            };

            var ocrHelper = new OcrHelper();
            byte[] bitmapData = LoadImage("OCRcapture.png");
            // A missing or unreadable image ends processing, leaving CaptureResult and DidOcr
            // unchanged.
            if (bitmapData == null)
            {
                return;
            }
            var processedBitmap = toGrayscale(BitmapFactory.DecodeByteArray(bitmapData, 0, bitmapData.Length));
            //resize bitmap to be less than or equal to 1000 wide (image knockout) to increase likelihood of OCR success
            decimal heightWidthRatio = (decimal)processedBitmap.Height / (decimal)processedBitmap.Width;
            // The width is always set to 1000 and the height follows the ratio, so narrower images
            // are scaled up too. For example, 3000×4000 gives a ratio of 1.333… and a height of
            // 1333.
            int desiredWidth = 1000;
            int desiredHeight = Convert.ToInt32(desiredWidth * heightWidthRatio);
            Android.Graphics.Bitmap resizedBitmap = Android.Graphics.Bitmap.CreateScaledBitmap(processedBitmap, desiredWidth, desiredHeight, false);
            processedBitmap = null;
            MemoryStream ms = new MemoryStream();
            // PNG is lossless, so the quality argument 0 has no effect on the output.
            resizedBitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Png, 0, ms);
            byte[] finalBitmap = ms.ToArray();

            //SAVE AFTER IMAGE FOR QA
            Java.IO.FileOutputStream output = new Java.IO.FileOutputStream(new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures), "OCRcaptureAfter.png"));
            output.Write(finalBitmap); 
            output.Close();
            //SAVE

            string response = ocrHelper.ProcessBitmapAsync(finalBitmap, desiredWidth, desiredHeight, rotationMapping[GetDisplayRotation()]).Result;

            bitmapData = null;
            finalBitmap = null;
            // Only Result.Ok turns the OCR response into CaptureResult; a
            // cancelled capture still runs OCR but its text is discarded.
            if (resultCode == Result.Ok)
            {
                // The parser's output is taken as the text. A null becomes "", which leaves DidOcr
                // false and shows the snackbar.
                CaptureResult = NeighborFormatParser.AsciiMath(response) ?? "";
                DidOcr = CaptureResult != "";
                if (CaptureResult == "")
                {
                    Snackbar.Make(clSnackbar, Resource.String.could_not_read, Snackbar.LengthLong).Show();
                }
            }
        }

        public Android.Graphics.Bitmap toGrayscale(Android.Graphics.Bitmap bmpOriginal)
        {
            int height = bmpOriginal.Height;
            // The target is RGB_565, so any alpha in the source is dropped.
            Android.Graphics.Bitmap bmpGrayscale = Android.Graphics.Bitmap.CreateBitmap(bmpOriginal.Width, height, Android.Graphics.Bitmap.Config.Rgb565);
            Android.Graphics.Canvas c = new Android.Graphics.Canvas(bmpGrayscale);
            Android.Graphics.Paint paint = new Android.Graphics.Paint();

            Android.Graphics.ColorMatrix cm = new Android.Graphics.ColorMatrix();
            // Saturation 0 makes the colour matrix map each pixel to grey as it is drawn onto the
            // new bitmap, which keeps the source's width and height.
            cm.SetSaturation(0);
            Android.Graphics.ColorMatrixColorFilter f = new Android.Graphics.ColorMatrixColorFilter(cm);
            paint.SetColorFilter(f);

            c.DrawBitmap(bmpOriginal, 0, 0, paint);

            return bmpGrayscale;
        }

        protected void Capture(bool forPreTutorSession = false)
        {
            // Resets the stored-OCR flag before each capture. SaveImage is "true" only when both
            // storage permissions are held, and "" otherwise.
            Globals.OcrStored = false;
            string saveImageFlag = HasReadWritePermissions() ? "true" : "";
            // Devices below API 28 use the legacy camera activity. The session flags travel as
            // "True"/"False" strings, and the result returns under code 8.
            Type cameraClass = (int)Android.OS.Build.VERSION.SdkInt < 28 ? typeof(CameraLegacyActivity) : typeof(CameraActivity);
            Intent captureIntent = new Intent(this, cameraClass);
            captureIntent.PutExtra("SaveImage", saveImageFlag);
            captureIntent.PutExtra("InPreTutorSession", forPreTutorSession.ToString());
            captureIntent.PutExtra("InTutorSession", inTutorSession.ToString());
            StartActivityForResult(captureIntent, 8);
        }

        public class Example
        {
            public string asciiMath { get; set; }
            public string mathML { get; set; }
            public string topicId { get; set; }
            public string topicText { get; set; }
        }

        public class graphData
        {
            /// <summary>
            /// Shape of the JSON OpenGraph receives; only graphInput is read.
            /// </summary>
            public string graphInput { get; set; }
        }

        public class dymData
        {
            public string asciimath { get; set; }
            public string html { get; set; }
        }

        public class dymHeight
        {
            public int height { get; set; }
        }
    }
}
