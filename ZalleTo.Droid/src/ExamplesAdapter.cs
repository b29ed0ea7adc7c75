/*
 * Shows example chapters in a list, one row per chapter, filling in only its title text.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using View = Android.Views.View;

namespace ZalleTo.Droid {
	public class ExamplesAdapter : ArrayAdapter<ExampleChapter> {

		private int listItemLayoutId;

		/// <summary>
		/// The base gets resource 0 because GetView inflates rows from listItemLayoutId itself.
		/// </summary>
		public ExamplesAdapter(Context context, List<ExampleChapter> examples, int layoutId) : base(context, 0, examples) {
			this.listItemLayoutId = layoutId;
		}

		public override View GetView(int position, View convertView, ViewGroup parent) {
			var chapter = GetItem(position);

			// A new row is inflated on every call instead of reusing convertView. The layout must
			// contain a TextView with id title.
			convertView = LayoutInflater.From(Context).Inflate(this.listItemLayoutId, parent, false);

			var title = convertView.FindViewById<TextView>(Resource.Id.title);
			title.Text = chapter.chapter;

			return convertView;
		}
	}
}
