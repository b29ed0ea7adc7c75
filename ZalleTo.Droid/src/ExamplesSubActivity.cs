using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;

namespace ZalleTo.Droid {
	[Activity(Label = "@string/app_name", Icon = "@mipmap/ic_launcher", Theme = "@style/Theme.Syvilin.Overlay")]
	public class ExamplesSubActivity : ExamplesActivity {
		/// <summary>
		/// Hides the base activityId so this screen carries its own identifier.
		/// </summary>
		public new const int activityId = 18;

		protected string curChapter;

		protected List<ExampleNode> topics;
		protected List<ExampleNode> filteredTopics;

		protected List<ExampleChapter> chapterList;

		protected override void OnCreate(Bundle savedInstanceState) {
			// The chapter title and topic JSON must be read before base.OnCreate, since the setup
			// that follows works from them.
			curChapter = Intent.GetStringExtra("chapter");
			// If the "topicsData" extra is missing or empty, topics ends up null and the first
			// FilterExamples call throws.
			topics = JsonConvert.DeserializeObject<List<ExampleNode>>(Intent.GetStringExtra("topicsData"));

			base.OnCreate(savedInstanceState);

			SetupDialog();

			base.Init();

			SetDialogSize(0);

			SupportActionBar.Title = curChapter;

			// Created before InitSearch and FilterExamples because Populate clears and refills
			// this list.
			chapterList = new List<ExampleChapter>();

			InitSearch();
			FilterExamples();

			lvChapters.OnItemClickListener = this;
		}

		private void InitSearch() {

			RunOnUiThread(() => {
				tvSearch.Visibility = ViewStates.Visible;
			});

			// Every keystroke refilters the topics and rebuilds the adapter.
			tvSearch.TextChanged += (sender, e) => {
				FilterExamples(tvSearch.Text);
			};
		}

		private void FilterExamples(string text = "") {
			// A case-insensitive substring match, so an empty search keeps every topic. A topic
			// with a null translated value is matched as an empty title.
			filteredTopics = topics.Where(x => (x.translated ?? "").ToLower().Contains(text.ToLower())).ToList();
			Populate();
		}

		protected virtual void Populate() {
			string subjectName = Config.Get("subject");

			chapterList.Clear();

			// Blank titles are skipped, so chapterList can be shorter than filteredTopics. Row
			// positions therefore index chapterList in OnItemClick.
			foreach (var topic in filteredTopics) {
				if (!string.IsNullOrWhiteSpace(topic.translated)) {
					chapterList.Add(new ExampleChapter {
						subject = subjectName,
						chapter = topic.translated,
						topicid = topic.value,
						english = topic.text
					});
				}
			}

			var chapterAdapter = new ExamplesAdapter(this, chapterList, listLayoutId);
			lvChapters.Adapter = chapterAdapter;
		}

		public override void OnItemClick(AdapterView parent, View view, int position, long id) {
			// The position indexes chapterList, which matches the rows shown by the adapter.
			GenerateExample(chapterList[position].topicid, chapterList[position].chapter);
		}

		private void GenerateExample(string topicid, string translated) {
			// The API call runs on a background thread between ShowLoading and HideLoading, and the
			// result is handled on the UI thread after loading is hidden.
			ShowLoading();
			Task.Run(() => {
			APIResult result = API.generateExample(new generateExampleRequestData {
				subject = Config.Get("subject"),
				category = translated,
				topicid = topicid,
				culture = Globals.GetCulture()
			});
			RunOnUiThread(() => {
			HideLoading();

			// Only a success returns a result to the caller and closes the screen. Errors and lost
			// connections show a snackbar and keep the list open.
			switch (result.status) {
				case APIResultCode.SUCCESS:
					Intent i = new Intent();
					GenerateExampleResponse resp = JsonConvert.DeserializeObject<GenerateExampleResponse>(result.data);
					i.PutExtra("asciimath", resp.inputtext);
					i.PutExtra("mathml", resp.mathml);
					i.PutExtra("topicid", resp.topicid);
					i.PutExtra("topictext", resp.topictext);
					SetResult(Result.Ok, i);
					Finish();
					break;
				case APIResultCode.ERROR:
				case APIResultCode.NO_CONNECTION:
					Snackbar.Make(clSnackbar, GetString(Resource.String.backend_error), Snackbar.LengthLong).Show();
					break;
			}
			});
			});
		}
	}
}
