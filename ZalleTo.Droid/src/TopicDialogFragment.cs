/*
 * Shows a paged list of topics in a dialog and reports the outcome through events. Topics arrive
 * as JSON: first in the constructor, then page by page through LoadNextTopicPage after Expand
 * raises OnNextTopicPage. The full searchable set arrives through LoadTopicsForSearch after the
 * first search tap raises OnSearchClicked. That set is kept in searchCache and filtered by the
 * typed text into Topics. topicList holds the displayed strings plus one extra last row, which
 * either asks for more topics or says the topic is missing. TopicsClickListener maps a tapped row
 * back to Topics, and dismissing without a choice raises OnTopicAbandoned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Views.InputMethods;
using Android.Text;
using Android.Support.V4.App;

using Newtonsoft.Json;



namespace ZalleTo.Droid
{
	public class TopicDialogFragment : MWDialogFragment, IDialogInterfaceOnDismissListener
	{
        public const int activityId = 13;

        public delegate void TopicChoiceEventHandler(string topicId, string topicText, SortedDictionary<string, string> customData, string searchText);
        public delegate void GetNextTopicPageHandler(int nextIndex);
        public delegate void TopicAbandonEventHandler(bool expanded, string searchText);
        public delegate void IDontSeeEventHandler();
        /// <summary>
        /// These events are raised without null checks, so the host must subscribe to every one the
        /// user can trigger.
        /// </summary>
        public event TopicChoiceEventHandler OnTopicChosen;
        public event TopicAbandonEventHandler OnTopicAbandoned;
        public event IDontSeeEventHandler OnIDontSeeMyTopic;
        public event GetNextTopicPageHandler OnNextTopicPage;
        public delegate void SearchClickedHandler();
        public event SearchClickedHandler OnSearchClicked;
        public SyvilinTextView searchButton;
        public EditText searchBox;
        /// <summary>
        /// The unfiltered result of the topic search; Topics.topics is replaced with filtered
        /// subsets of its array.
        /// </summary>
        private PagedTopics searchCache;

        PagedTopics Topics { get; set; }
        /// <summary>
        /// Display strings that BuildList appends to, so code that needs a fresh list sets this to
        /// null first.
        /// </summary>
        List<string> topicList;
        ListView lvTopics { get; set; }
        bool Expanded { get; set; }
        bool Chosen { get; set; }

        /// <summary>
        /// Position of the last tapped row, restored after each rebuild so the list stays where the
        /// user was after loading a page.
        /// </summary>
        int lastIndex;
        bool searchLoaded;
        bool searchVisible;


        public TopicDialogFragment(string data)
        {
            // A failed parse is swallowed and leaves Topics null.
            try { 
            Topics = JsonConvert.DeserializeObject<PagedTopics>(data);
            } catch (Exception) { }   
        }
        

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            //The custom title gets tricky with the close button, so build it in code:
            base.OnCreate(savedInstanceState);

            var inflator = (LayoutInflater)this.Activity.GetSystemService(Context.LayoutInflaterService);
            var titleView = inflator.Inflate(Resource.Layout.topic_dialog_title, null);
            var contentView = inflator.Inflate(Resource.Layout.topic_dialog, null);
            searchButton = titleView.FindViewById<SyvilinTextView>(Resource.Id.searchButton);
            searchBox = contentView.FindViewById<EditText>(Resource.Id.etSearch);
            lvTopics = contentView.FindViewById<ListView>(Resource.Id.lvTopics);
            
            var builder = new Android.Support.V7.App.AlertDialog.Builder(this.Activity);
            builder.SetCustomTitle(titleView)
                .SetView(contentView);

            var dialog = builder.Create();
            
            var lp = new WindowManagerLayoutParams();
            // The window's current attributes are copied so that only width, height and gravity
            // change.
            lp.CopyFrom(dialog.Window.Attributes);
            lp.Width = WindowManagerLayoutParams.MatchParent;

            // The dialog height is fixed at 350 dips converted to pixels; the width fills the
            // screen.
            lp.Height = AndroidHelper.DipsToPixels(Context, 350);
            
            lp.Gravity = GravityFlags.Center;
            dialog.Window.Attributes = lp;


            // Cleared at creation so OnDismiss reports an abandonment unless a topic is tapped.
            Chosen = false;
            BuildList(Topics);

            dialog.SetOnDismissListener(this);
            dialog.SetOnKeyListener(new OnKeyListener());

            searchButton.Click += (a, b) => { searchButtonClick(); };
            searchBox.AfterTextChanged += (object sender, AfterTextChangedEventArgs e) => { searchBoxChanged(); };

            return dialog;
        }

        public void searchButtonClick()
        {
            Globals.TrackEvent("button", "touch", "topic search", "");
            // Only the first tap requests the search set; the host answers through
            // LoadTopicsForSearch, which sets searchLoaded.
            if (!searchLoaded)
            {
                OnSearchClicked();
            }
            searchVisible = !searchVisible;
            if (searchVisible)
            {
                searchBox.Visibility = ViewStates.Visible;
            }
            else
            {
                hideKeyboard(searchBox);
                searchBox.Visibility = ViewStates.Gone;
                // Clearing the text also fires searchBoxChanged. topicList is reset after it so
                // the rebuild below starts empty and does not append to that list.
                searchBox.Text = "";
                topicList = null;
                if (searchCache != null)
                {
                    Topics.topics = searchCache.topics;
                }
                BuildList(Topics);
            }

            // On the first tap searchLoaded is still false, so LoadTopicsForSearch shows the
            // keyboard later instead.
            if (searchLoaded && searchVisible)
            {
                showKeyboard(searchBox);
            }
        }

        void searchBoxChanged()
        {
            string newText = searchBox.Text;
            // Typing before the search set has loaded changes nothing.
            if (searchCache == null)
            {
                return;
            }
            topicList = null;
            if (newText == "")
            {
                Topics.topics = searchCache.topics;
            }
            else
            {
                // A case-insensitive substring match: "math" keeps a topic titled "Applied
                // Mathematics".
                var filteredTopics = searchCache.topics.ToList().Where(x => x.text.ToLower().Contains(newText.ToLower()));
                Topics.topics = filteredTopics.ToArray();
            }
            BuildList(Topics);
        }

        ArrayAdapter GetAdapter(List<string> topics)
        {
            try {
                var l = new ArrayAdapter<string>(Context, Android.Resource.Layout.SimpleListItem1);
                l.AddAll(topics);
                return l;
            }
            catch (Java.Lang.Exception) {
                // If the Java side throws, the list gets a null adapter and shows no rows.
                return null; 
            }
            
        }

        private void GetTextList(Topic[] topics, bool moreTopics = false)
        {

            var tempTopicList = new List<string>();
            if (topicList == null)
            {
                topicList = new List<string>();
            }
            foreach (var topic in topics)
            {
                tempTopicList.Add(topic.text);
            }
            // Appends to what topicList already holds, which lets loaded pages build up one after
            // another.
            topicList.AddRange(tempTopicList);
        }

        public void BuildList(PagedTopics nextTopics)
        {
            GetTextList(nextTopics.topics);

            // The old "expand" row is removed so the single extra row always stays last.
            topicList.Remove(Activity.GetString(Resource.String.expandTopicList));

            // Offers another page only when more exist and search is hidden; otherwise the last
            // row is "don't see my topic".
            if (nextTopics.moreTopics && searchBox.Visibility != ViewStates.Visible)
            {
                topicList.Add(Activity.GetString(Resource.String.expandTopicList));
            }
            else
            {
                topicList.Add(Activity.GetString(Resource.String.dontSeeMyTopic));
            }

            Activity.RunOnUiThread(() =>
            {
                lvTopics.Adapter = GetAdapter(topicList);
                lvTopics.OnItemClickListener = new TopicsClickListener(this);
                lvTopics.SetSelection(lastIndex);
            });
        }
        public void Expand()
        {
            OnNextTopicPage(Topics.nextIndex);
        }

        public void LoadNextTopicPage(string data)
        {
            Expanded = true;
            PagedTopics nextTopics = JsonConvert.DeserializeObject<PagedTopics>(data);
            // Pages are joined so that each list position still indexes Topics.topics.
            Topics.topics = Topics.topics.Concat(nextTopics.topics).ToArray();
            Topics.moreTopics = nextTopics.moreTopics;
            Topics.nextIndex = nextTopics.nextIndex;
            // Only the new page goes to BuildList, because topicList already holds the earlier
            // pages' texts.
            BuildList(nextTopics);
        }

        public void LoadTopicsForSearch(string data)
        {
            searchLoaded = true;
            // The keyboard is shown half a second later, after the search box has been made
            // visible by searchButtonClick.
            new Handler().PostDelayed(() => { showKeyboard(searchBox); }, 500);
            searchCache = JsonConvert.DeserializeObject<PagedTopics>(data);
            // Parsed a second time so Topics is a separate object; assigning filtered arrays to
            // Topics.topics then leaves searchCache.topics whole.
            Topics = JsonConvert.DeserializeObject<PagedTopics>(data);
            topicList = null;
            BuildList(Topics);            
        }

        public override void OnDismiss(IDialogInterface d)
        {
            
            base.OnDismiss(d);
            if  (!Chosen)
            {
                // Search text is reported only while the search box is shown.
                string s = searchBox.Visibility == ViewStates.Visible ? searchBox.Text : null;
                OnTopicAbandoned(Expanded, s);
            }
        }

        void showKeyboard(View field)
        {
            Activity.RunOnUiThread(() =>
            {
                field.RequestFocus();
                var inputManager = (InputMethodManager)(Xamarin.Forms.Forms.Context.GetSystemService(Context.InputMethodService));
                inputManager.ShowSoftInput(field, ShowFlags.Implicit);
            });
        }

        void hideKeyboard(View field)
        {
            Activity.RunOnUiThread(() => {
                var inputManager = (InputMethodManager)(Xamarin.Forms.Forms.Context.GetSystemService(Context.InputMethodService));
                inputManager.HideSoftInputFromWindow(field.WindowToken, HideSoftInputFlags.None);
            });
        }

        class TopicsClickListener : Java.Lang.Object, AdapterView.IOnItemClickListener
        {
            TopicDialogFragment Fragment;

            public TopicsClickListener(TopicDialogFragment f)
            {
                Fragment = f;
            }

            public void OnItemClick(AdapterView parent, View view, int position, long id)
            {
                // topicList has one row per topic plus the extra row, so with 20 topics rows 0 to
                // 19 are topics and row 20 is the extra row.
                int itemCount = Fragment.Topics.topics.Length;
                Fragment.lastIndex = position;
                if (position == itemCount)
                {
                    // With search shown or no pages left, the extra row is "don't see my topic".
                    if (((View)Fragment.searchBox).Visibility == ViewStates.Visible || !Fragment.Topics.moreTopics)
                    {
                        Fragment.OnIDontSeeMyTopic();
                        Fragment.Dismiss();
                        return;
                    }
                    if (Fragment.Topics.moreTopics)
                    {
                        Fragment.Expand();
                        return;
                    }
                }
                else
                {
                    Topic chosenTopic = null;

                    chosenTopic = Fragment.Topics.topics[position];
                    chosenTopic.searchText = ((View)Fragment.searchBox).Visibility == ViewStates.Visible ? ((TextView)Fragment.searchBox).Text : null;

                    // Set before Dismiss so OnDismiss does not also report an abandonment.
                    Fragment.Chosen = true;
                    Fragment.OnTopicChosen(chosenTopic.id, chosenTopic.text, chosenTopic.customData, chosenTopic.searchText);
                    Fragment.Dismiss();
                }
            }
        }
    }

}
