/*
 * Builds two dialogs on top of MWDialogFragment. The glossary dialog inflates a web view and posts
 * a JSON request holding the culture, the platform and a definition id to the definition URL.
 * Later it can resize the page body to a height given as text. The periodic table dialog shows the
 * elements in a spinner with previous and next buttons that wrap around, and raises
 * OnElementChosen with the current symbol when insert is tapped. Spinner choices come back through
 * ElementItemSelectedListener, which calls SetElement by position, so curPosition is the state
 * every control reads.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Support.V7.App;
using Android.Webkit;
using Android.Graphics;
using Android.Content;
using Java.Interop;
using Java.Lang;
using Android.Util;
using Android.Views.InputMethods;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Widget;
using Newtonsoft.Json;
using System.IO;
using System.Diagnostics;
using System.Globalization;
using AlertDialog = Android.Support.V7.App.AlertDialog;
using Activity = Android.App.Activity;

namespace ZalleTo.Droid {
	public class GlossaryDialogFragment : MWDialogFragment {
		public new const int activityId = 19;

		private string glossaryHtml;

		private WebView wvDefinition;
		/// <summary>
		/// Sent in the request body so the page knows which definition to show.
		/// </summary>
		private int definitionId;

		public GlossaryDialogFragment(int defId) {
			definitionId = defId;
		}

		public override Dialog OnCreateDialog(Bundle savedInstanceState) {
			base.OnCreate(savedInstanceState);

			LayoutInflater inflater = (LayoutInflater)Activity.GetSystemService(Context.LayoutInflaterService);
			View view = inflater.Inflate(Resource.Layout.dialog_webview, null);

			wvDefinition = view.FindViewById<WebView>(Resource.Id.webView);
			// The web view must be found first, because LoadViewport configures and loads it.
			LoadViewport();

			AlertDialog.Builder b = new AlertDialog.Builder(Activity);
			b.SetView(view);
			Dialog ret = b.Create();
			return ret;
		}

		public void LoadViewport() {
			wvDefinition.OverScrollMode = OverScrollMode.Never;
			// Screens whose smallest width is at least 600 dp show text at 150 percent.
			if(Context.Resources.Configuration.SmallestScreenWidthDp >= 600) {
				wvDefinition.Settings.TextZoom = 150; // Tablet
			}

			// Makes an object built around this fragment reachable from page scripts under the
			// name JavascriptInterface.
			wvDefinition.AddJavascriptInterface(new DefinitionJavascriptInterface(this), "JavascriptInterface");

			WebSettings settings = wvDefinition.Settings;
			settings.JavaScriptEnabled = true;
			settings.BuiltInZoomControls = false;
			settings.SetSupportZoom(false);
			settings.AllowFileAccessFromFileURLs = false;
			settings.DomStorageEnabled = true;
			if(Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.JellyBean) {
				settings.AllowUniversalAccessFromFileURLs = false;
			}

			if(Debugger.IsAttached && Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Kitkat) {
				WebView.SetWebContentsDebuggingEnabled(true); // chrome debugging
			}

			Encoding enc = Encoding.UTF8;

			var data = new AppsDefinitionData {
				culture = Globals.GetCulture(),
				platform = "Android",
				definitionId = definitionId
			};
			// The body is the UTF-8 bytes of the serialized object, sent by POST instead of being
			// placed in the URL.
			byte[] postData = enc.GetBytes(JsonConvert.SerializeObject(data));

			wvDefinition.PostUrl(Globals.DefinitionViewportUrl(), postData);
		}

		public void DefinitionInserted(string data) {
			double height;
			// Only finite numbers parsed in invariant culture get through. Text like "412.5" is
			// accepted, while "abc", "NaN" or an empty string does nothing.
			if(!string.IsNullOrEmpty(data) && double.TryParse(data.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out height)
				&& !double.IsNaN(height) && !double.IsInfinity(height)) {
				// The "R" format writes the number back in invariant form, so 412.5 becomes the
				// script $('body').height(412.5).
				string heightText = height.ToString("R", CultureInfo.InvariantCulture);
				(Context as Activity).RunOnUiThread(() => {
					// while definition is loading (and optimized), resize so user doesn't have to open-close popup
					wvDefinition.EvaluateJavascript("$('body').height(" + heightText + ")", null);
				});
			}
		}
	}

	public class PeriodicTableDialogFragment : MWDialogFragment {
		public new const int activityId = 20;
		
		public delegate void ElementChoiceEventHandler(ElementKey key);

		public event ElementChoiceEventHandler OnElementChosen;

		private List<ChemElement> elements;
		private List<string> elementNames;

		private const int FADE_DELAY = 300;

		private int curPosition;

		private Spinner spinner;
		private RelativeLayout prev, next;
		private LinearLayout atomicBox;
		private TextView atomicNumber, atomicSymbol, atomicName, atomicWeight;
		private Button insert;

		/// <summary>
		/// The labels are built once, in list order, as atomic number, a dash and the name. Spinner
		/// row i therefore matches elements[i].
		/// </summary>
		public PeriodicTableDialogFragment(List<ChemElement> elementList) {
			elements = elementList;
			elementNames = new List<string>();
			foreach(ChemElement e in elements) {
				elementNames.Add(e.atomicNumber.ToString() + " - " + e.name);
			}
		}

		public override Dialog OnCreateDialog(Bundle savedInstanceState) {
			base.OnCreate(savedInstanceState);

			LayoutInflater inflater = (LayoutInflater)Activity.GetSystemService(Context.LayoutInflaterService);
			inflater.Inflate(Resource.Layout.fragment_element_form, null);
			View view = inflater.Inflate(Resource.Layout.dialog_periodictable, null);

			view.SetOnTouchListener(new KeyboardHideListener(Context));

			spinner = view.FindViewById<Spinner>(Resource.Id.spinner_elementList);
			prev = view.FindViewById<RelativeLayout>(Resource.Id.button_elementPrevious);
			next = view.FindViewById<RelativeLayout>(Resource.Id.button_elementNext);
			atomicBox = view.FindViewById<LinearLayout>(Resource.Id.layout_elementBox);
			atomicNumber = view.FindViewById<TextView>(Resource.Id.textView_a);
			atomicSymbol = view.FindViewById<TextView>(Resource.Id.textView_b);
			atomicName = view.FindViewById<TextView>(Resource.Id.textView_c);
			atomicWeight = view.FindViewById<TextView>(Resource.Id.textView_d);
			insert = view.FindViewById<Button>(Resource.Id.button_insert);

			ArrayAdapter adapter = new ArrayAdapter<string>(Context, Android.Resource.Layout.SimpleSpinnerDropDownItem, elementNames);
			spinner.Adapter = adapter;
			spinner.OnItemSelectedListener = new ElementItemSelectedListener(this);

			// The dialog opens on the first element, so the list must hold at least one.
			SetElement(elements[0]);
			
			prev.Click += (sender, e) => { Prev(); };
			next.Click += (sender, e) => { Next(); };

			insert.Click += (sender, e) => { // send current element symbol
				// Sends the element at curPosition, which is the one on screen, and then closes
				// the dialog.
				OnElementChosen(new ElementKey {
					id = "element",
					symbol = elements[curPosition].symbol
				});
				Dismiss();
			};

			AlertDialog.Builder b = new AlertDialog.Builder(Activity);
			b.SetView(view);
			Dialog ret = b.Create();
			return ret;
		}

		public void SetElement(int position) {
			SetElement(elements[position]);
		}

		private void SetElement(ChemElement elem) {
			// curPosition is the one value that Prev, Next and insert read. It and the spinner are
			// updated before the labels.
			curPosition = elements.IndexOf(elem);
			spinner.SetSelection(curPosition);
			atomicNumber.Text = elem.atomicNumber.ToString();
			atomicSymbol.Text = elem.symbol;
			atomicName.Text = elem.name;
			atomicWeight.Text = elem.atomicMass;
		}

		private void Prev() {
			// Wraps at the start: from position 0 in a list of 118 it moves to 117.
			int p = curPosition - 1 < 0 ? elements.Count - 1 : curPosition - 1;
			var elem = elements[p];
			SetElement(elem);
		}

		private void Next() {
			// Wraps at the end: from the last position it moves back to 0.
			int p = curPosition + 1 >= elements.Count ? 0 : curPosition + 1;
			var elem = elements[p];
			SetElement(elem);
		}
	}

	public class ElementItemSelectedListener : Java.Lang.Object, AdapterView.IOnItemSelectedListener {
		private PeriodicTableDialogFragment dialog;

		public ElementItemSelectedListener(PeriodicTableDialogFragment d) {
			dialog = d;
		}

		/// <summary>
		/// The position is an element index because the adapter was built from elementNames in the
		/// same order as elements.
		/// </summary>
		public void OnItemSelected(AdapterView av, View v, int position, long idk) {
			dialog.SetElement(position);
		}

		public void OnNothingSelected(AdapterView av) {
		}
	}
}
