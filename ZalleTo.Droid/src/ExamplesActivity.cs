/*
 * Shows a searchable list of example chapters inside a drawer-based activity. OnCreate sets the
 * row layout and calls Init. Init inflates the content into a view stub and, only for this exact
 * class, starts LoadExamples and wires the search box. LoadExamples fetches data on a background
 * task, then on the UI thread either hands the JSON to Populate or shows a snackbar. Populate
 * keeps the first node's children in nodeList; FilterExamples narrows that to filteredNodeList,
 * rebuilds chapterList from it and rebinds the adapter. Tapping a row opens a sub-activity with
 * request code 18, and its OK result is passed back up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.Design.Widget;
using Android.Graphics;
using Newtonsoft.Json;
using Android.Runtime;
using Android.Gms.Ads;

namespace ZalleTo.Droid
{
    [Activity(Label = "@string/app_name", Icon = "@mipmap/ic_launcher", Theme = "@style/Theme.Syvilin.Overlay")]
    public class ExamplesActivity : DrawerActivity, AdapterView.IOnItemClickListener
    {
        /// <summary>
        /// Declared with new, so it hides the inherited activityId rather than replacing it; code
        /// that reads the constant through the base type still gets the base value.
        /// </summary>
        public new const int activityId = 17;

        /// <summary>
        /// Holds the children of the first root node from the last successful Populate; it stays
        /// null until then, which FilterExamples treats as nothing to show.
        /// </summary>
        protected List<ExampleNode> nodeList;
        /// <summary>
        /// Holds the subset of nodeList that matches the current search text; list row positions
        /// index directly into it.
        /// </summary>
        protected List<ExampleNode> filteredNodeList;
        /// <summary>
        /// Reused across searches, being cleared and refilled on each rebuild.
        /// </summary>
        private List<ExampleChapter> chapterList;

        protected EditText tvSearch;
        protected ListView lvChapters;

        /// <summary>
        /// The row layout handed to ExamplesAdapter; it has to be set before ShowList runs, which
        /// OnCreate ensures by assigning it before calling Init.
        /// </summary>
        protected int listLayoutId;
  
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this.listLayoutId = Resource.Layout.adapter_examples;
            Init();
        }

        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            // 18 is the request code OnItemClick uses. An OK result from the chapter screen is
            // forwarded to this activity's caller and this screen closes as well, so both screens
            // unwind in one step; any other result is ignored.
            if(requestCode == 18 && resultCode == Result.Ok)
            {
                SetResult(Result.Ok, data);
                this.Finish();
            }
        }

        protected override void Init()
        {
            SetupDialog();

            base.Init();

            UpdateDrawerToBackButton();

            ViewStub stub_import = FindViewById<ViewStub>(Resource.Id.viewstub_import);
            stub_import.LayoutResource = Resource.Layout.ExamplesActivity;
            stub_import.Inflate();
            tvSearch = FindViewById<EditText>(Resource.Id.tvSearch);
            lvChapters = FindViewById<ListView>(Resource.Id.lvListChapters);
            chapterList = new List<ExampleChapter>();

            // Compares the runtime Java class name, so a subclass skips the automatic load and
            // search setup here.
            if(this.Class.SimpleName == "ExamplesActivity")
            {
                LoadExamples();
                InitSearch();
            }

            SetDialogSize(0);
        }

        private void InitSearch()
        {
            this.RunOnUiThread(() =>
            {
                 this.tvSearch.Visibility = ViewStates.Visible;
            });

            // Every keystroke refilters from the full nodeList, so deleting characters widens the
            // results again.
            this.tvSearch.TextChanged += (object sender, Android.Text.TextChangedEventArgs e) =>
            {
                FilterExamples(this.tvSearch.Text);
            };
        }

        protected void LoadExamples()
        {
            // The network call runs on a background thread; results are shown on the UI thread.
            ShowLoading();
            Task.Run(() => {

                APIResult req = GetExamples();

                RunOnUiThread(() => {
                // Runs on the UI thread, so the views touched by Populate and the snackbar are
                // updated safely.
                switch(req.status)
                {
                    case APIResultCode.success:

                        Populate(req.data);
                        break;

                    // Both failure codes share the same message; any other status only hides the
                    // loader.
                    case APIResultCode.NetworkError:
                    case APIResultCode.error:

                        Snackbar.Make(clSnackbar, Resource.String.ErrorNoTranslatedTopics, Snackbar.LengthLong)
                            .Show();
                        break;
                }

                // Runs after every status, so the loader never stays up after a response.
                HideLoading();
                });
            });
        }

        protected APIResult GetExamples()
        {
            string subject = Config.Get("subject");

            return API.getAllExamples();
        }

        protected virtual void Populate(string _data)
        {
            NodeHolder nodeHolder = JsonConvert.DeserializeObject<NodeHolder>(_data);


            // An empty node list shows the no-topics message and leaves nodeList null; search
            // typing afterwards then has nothing to filter.
            if(nodeHolder.nodes.Count == 0)
            {
                RunOnUiThread(() =>
                {
                    Snackbar.Make(clSnackbar, Resource.String.ErrorNoTranslatedTopics, Snackbar.LengthLong)
                        .Show();
                });
                    
                return;
            }

            // Only the first root node is used. For nodes [{children:[A,B]},{children:[C]}] the
            // list shows A and B only.
            nodeList = nodeHolder.nodes[0].children;

            FilterExamples();

            // The click listener is attached only after the first successful fill.
            lvChapters.OnItemClickListener = this;
        }

        private void FilterExamples(string text = "")
        {
            if(nodeList == null)
                return;
            // Matching is a case-insensitive substring test on translated, and rows with a blank
            // translated are always dropped. With the default empty text every non-blank row
            // matches; typing "ALG" keeps "Algebra" and "Linear algebra".
            this.filteredNodeList = nodeList.Where(x => !string.IsNullOrWhiteSpace(x.translated) && x.translated.ToLower().Contains(text.ToLower())).ToList();

            BuildChapterList();
            ShowList();
        }

        private void BuildChapterList()
        {
            string subject = Config.Get("subject");
            // Cleared first so rows from an earlier search do not remain.
            this.chapterList.Clear();
            foreach(ExampleNode node in filteredNodeList)
            {
                // filteredNodeList already excludes blank names, so each filtered node yields
                // exactly one chapter, which keeps chapterList positions aligned with
                // filteredNodeList.
                if(!string.IsNullOrWhiteSpace(node.translated))
                {
                    this.chapterList.Add(new ExampleChapter()
                        {
                            subject = subject,
                            chapter = node.translated,
                            topicid = node.value,
                            english = node.text
                        }
                    );
                }
            }
        }

        private void ShowList()
        {
            // A new adapter is created on every rebuild instead of notifying the old one.
            lvChapters.Adapter = new ExamplesAdapter(this, chapterList, listLayoutId);
        }

        public virtual void OnItemClick(AdapterView parent, View view, int position, long id)
        {
            // Indexes filteredNodeList by list position, relying on the one-to-one order with
            // chapterList built in BuildChapterList.
            string chapter = filteredNodeList[position].translated;
            // The chapter's children travel as a JSON extra so the sub-activity can rebuild them.
            string topicsData = JsonConvert.SerializeObject(filteredNodeList[position].children);

            Intent intent = new Intent(this, typeof(ExamplesSubActivity));
            intent.PutExtra("chapter", chapter);
            intent.PutExtra("topicsData", topicsData);
            ZalleTo.Droid.Classes.NavigationHelper.StartActivityForResult(this, intent, 18);
        }
    }

    /// <summary>
    /// The shape Json.NET maps the examples response onto: a nodes array whose first entry holds
    /// the chapters.
    /// </summary>
    public class NodeHolder
    {
        public List<ExampleNode> nodes;
    }

    /// <summary>
    /// One list row: subject comes from config, chapter from translated, topicid from value and
    /// english from text.
    /// </summary>
    public class ExampleChapter
    {
        public string subject { get; set; }
        public string chapter { get; set; }
        public string topicid { get; set; }
        public string english { get; set; }
    }
}
