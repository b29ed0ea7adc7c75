/*
 * Holds the application class and two activities. MainApplication keeps CrossCurrentActivity
 * pointing at the activity most recently created, started or resumed, which the static layout
 * helpers depend on. NoConnectionActivity offers a retry button that, once the device is online,
 * sets up Xamarin.Forms and the API and then opens ProblemActivity. GraphActivity reads a graph
 * input from its intent and loads a web page by POSTing that input as JSON. It also wires native
 * zoom buttons to JavaScript calls in the page, and its loading state ends when GraphDone is
 * called.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.Runtime;
using Android.OS;
using Android.Provider;
using Android.Support.V7.App;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Xamarin.Forms.Platform.Android;
using System;
using Plugin.InAppBilling;
using Android.Support.Design.Widget;
using Android.Support.V4.Content;
using System.Threading.Tasks;
using Plugin.Connectivity;
using Plugin.CurrentActivity;

namespace ZalleTo.Droid
{
    [Application(Debuggable = false)]
    public class MainApplication : Application, Application.IActivityLifecycleCallbacks
    {
        public MainApplication(System.IntPtr handle, Android.Runtime.JniHandleOwnership transer)
    : base(handle, transer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
            // Registering here makes every activity in the process report its lifecycle to the
            // callbacks below.
            RegisterActivityLifecycleCallbacks(this);
            CrossCurrentActivity.Current.Init(this);
        }

        public override void OnTerminate()
        {
            base.OnTerminate();
            UnregisterActivityLifecycleCallbacks(this);
        }

        /// <summary>
        /// Created, started and resumed all set the current activity, so the most recent of those
        /// events wins; paused, stopped and destroyed leave it unchanged.
        /// </summary>
        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityDestroyed(Activity activity)
        {
        }

        public void OnActivityPaused(Activity activity)
        {
        }

        public void OnActivityResumed(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
        }

        public void OnActivityStarted(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityStopped(Activity activity)
        {
        }
    }


    /// <summary>
    /// NoHistory removes this screen from the back stack once the user leaves it, so going back
    /// from ProblemActivity does not return here.
    /// </summary>
    [Activity(Label = "@string/app_name", Icon = "@mipmap/ic_launcher", Theme = "@style/Theme.Syvilin",
              NoHistory = true)]
    public class NoConnectionActivity : AppCompatActivity
    {
        Button RetryButton { get; set; }
        SyvilinProgressFragment progressDialog { get; set; }
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            CrossCurrentActivity.Current.Activity = this;
            Init(savedInstanceState);
        }

        protected void Init(Bundle savedInstanceState)
        {
            SetContentView(Resource.Layout.NoConnection);

            RetryButton = FindViewById<Button>(Resource.Id.RetryButton);
            // The bundle from OnCreate is captured here and reused by every retry when Forms is
            // initialized.
            RetryButton.Click += (a, b) => {
                Retry(savedInstanceState);
            };
        }

        protected void Retry(Bundle savedInstanceState)
        {
            ShowLoading();
            // The connectivity check runs off the UI thread. On success Forms and the API are
            // initialized before ProblemActivity starts; on failure the progress dialog is
            // dismissed and the retry button can be pressed again.
            Task.Run(() => {
                if (CrossConnectivity.Current.IsConnected)
                {
                    Xamarin.Forms.Forms.Init(this, savedInstanceState);
                    API.init("Android");
                    Intent intent = new Intent(this, typeof(ProblemActivity));
                    StartActivity(intent);
                }
                else
                {
                    HideLoading();
                }
            });
        }

        /// <summary>
        /// Each call creates a new fragment and replaces the stored reference, so HideLoading
        /// dismisses only the latest one.
        /// </summary>
        protected void ShowLoading()
        {
            progressDialog = new SyvilinProgressFragment();
            progressDialog.Show(SupportFragmentManager, "SyvilinProgressFragment");
        }
        protected virtual void HideLoading()
        {
            progressDialog.Dismiss();
        }
    }

    /// <summary>
    /// Because the activity handles orientation and screen-size changes itself, it is not recreated
    /// on rotation and the WebView keeps its loaded graph.
    /// </summary>
    [Activity(Label = "@string/app_name", Icon = "@mipmap/ic_launcher", Theme = "@style/Theme.Syvilin",
              ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class GraphActivity : DrawerActivity
    {
        private View imported_stub;
        public WebView wvGraph { get; set; }
        private SyvilinTextView zoomReset;
        private SyvilinTextView zoomIn;
        private SyvilinTextView zoomOut;
        private string graphInput;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // An intent without extras is treated the same as an empty input.
            graphInput = Intent.Extras != null ? Intent.Extras.GetString("graphinput") : "";
            Init();
        }

        protected override void Init()
        {
            base.Init();

            ShowLoading();
            // When an input is present, the drawer toggle is turned into a back button.
            if (!string.IsNullOrEmpty(graphInput))
            {
                UpdateDrawerToBackButton();
            }
            // Inflate the body
            ViewStub stub = FindViewById<ViewStub>(Resource.Id.body_stub);
            stub.LayoutResource = Resource.Layout.GraphGesture;
            imported_stub = stub.Inflate();

            // An empty input shows a snackbar and finishes before any WebView is looked up, so
            // LoadGraph never runs without input.
            if (string.IsNullOrEmpty(graphInput))
            {
                Snackbar.Make(clSnackbar, Resource.String.invalid_line_graph, Snackbar.LengthLong)
                        .SetAction(GetString(Resource.String.snackbar_dismiss), (View2 =>
                        {
                        })).Show();
                Finish();
                return;
            }

            wvGraph = imported_stub.FindViewById<WebView>(Resource.Id.wvGraph);
            zoomReset = imported_stub.FindViewById<SyvilinTextView>(Resource.Id.zoomReset);
            zoomIn = imported_stub.FindViewById<SyvilinTextView>(Resource.Id.zoomIn);
            zoomOut = imported_stub.FindViewById<SyvilinTextView>(Resource.Id.zoomOut);
            // Each zoom control publishes a topic in the page's JavaScript; the result callback is
            // null because no return value is used.
            zoomReset.Click += (a, b) => { wvGraph.EvaluateJavascript("$.publish('graph/zoomreset')", null); };
            zoomIn.Click += (a, b) => { wvGraph.EvaluateJavascript("$.publish('graph/zoomin')", null); };
            zoomOut.Click += (a, b) => { wvGraph.EvaluateJavascript("$.publish('graph/zoomout')", null); };

            LoadGraph();
        }

        protected void LoadGraph()
        {
            wvGraph.OverScrollMode = OverScrollMode.Never;
            // Exposes a GraphJavascriptInterface, built with this activity, to page scripts under
            // the name JavascriptInterface.
            wvGraph.AddJavascriptInterface(new GraphJavascriptInterface(this), "JavascriptInterface");
            WebSettings webSettings = wvGraph.Settings;
            webSettings.JavaScriptEnabled = true;
            webSettings.BuiltInZoomControls = false;
            webSettings.SetSupportZoom(false);
            // This setting lets a page loaded from a file URL read other file URLs. The
            // universal-access setting exists only from API 16, hence the version check.
            webSettings.AllowFileAccessFromFileURLs = true;
            webSettings.DomStorageEnabled = true;
            if ((int)Build.VERSION.SdkInt >= 16)
            {
                webSettings.AllowUniversalAccessFromFileURLs = true;
            }

            // Remote debugging of web contents is turned on only while a debugger is attached and
            // on API 19 or later, where the call exists.
            if (System.Diagnostics.Debugger.IsAttached && (int)Build.VERSION.SdkInt >= 19)
            {
                WebView.SetWebContentsDebuggingEnabled(true);
            }
            // The POST body is UTF-8 JSON carrying culture, platform and graphinput, sent to the
            // graph viewport URL.
            var encoding = System.Text.Encoding.UTF8;
            AppsGraphData graphData = new AppsGraphData();
            graphData.culture = Globals.GetCulture();
            graphData.platform = "Android";
            graphData.graphinput = graphInput;
            byte[] postData = encoding.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(graphData));
            wvGraph.PostUrl(Globals.GraphViewportUrl(), postData);
        }

        public void GraphDone()
        {
            HideLoading();
        }
    }
}
