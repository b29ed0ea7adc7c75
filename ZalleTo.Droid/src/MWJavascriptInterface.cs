/*
 * Exposes methods to JavaScript running in a WebView and forwards each call, with its string
 * argument if it has one, to the ProblemActivity given to the constructor. The page calls these
 * methods by name on the object the interface is registered as, so renaming a method breaks the
 * page's calls to it.
 */
using System;
using Android.Telephony;
using Android.Webkit;
using Java.Interop;

namespace ZalleTo.Droid
{
	/// <summary>
	/// JavaScript interface.
	/// </summary>
	public class MWJavascriptInterface : Java.Lang.Object
	{
		/// <summary>
		/// Every forwarding method dereferences this, so a null activity makes each call from the
		/// page throw.
		/// </summary>
		ProblemActivity activity;
		public MWJavascriptInterface (ProblemActivity _activity)
		{
			activity = _activity;
		}
		/// <summary>
		/// Export makes the method reachable from Java, and JavascriptInterface lets the WebView
		/// expose it to script, so each bridged method needs both. Calls arrive on a WebView
		/// background thread, not the UI thread.
		/// </summary>
		[Export]
		[JavascriptInterface]
		public void EditorContentUpdate(string _data)
		{
			activity.EditorChange(_data);
		}

		[Export]
		[JavascriptInterface]
		public void EditorBlur()
		{
			activity.EditorBlur();
		}

		[Export]
		[JavascriptInterface]
		public void EditorFocus()
		{
			activity.EditorFocus();
		}

		/// <summary>
		/// Chat focus is routed to EditorBlur, so focusing the chat is handled as the editor losing
		/// focus.
		/// </summary>
		[Export]
		[JavascriptInterface]
		public void ChatFocus()
		{
			activity.EditorBlur();
		}

		[Export]
		[JavascriptInterface]
		public void ChatLoaded()
		{
			// Passes false to ChatLoaded, the only call here that adds an argument of its own.
			activity.ChatLoaded(false);
		}

		[Export]
		[JavascriptInterface]
		public void DymUpdate(string _data)
		{
			activity.DymUpdate(_data);
		}

		[Export]
		[JavascriptInterface]
		public void DymLoaded()
		{
			activity.DymLoaded();
		}

		[Export]
		[JavascriptInterface]
		public void DymHeight(string _data)
		{
			activity.DymHeight(_data);
		}

		[Export]
		[JavascriptInterface]
		public void EditorLoaded()
		{
			activity.EditorLoaded();
		}

		[Export]
		[JavascriptInterface]
		public void SolutionLoaded()
		{
			activity.SolutionLoaded();
		}

		[Export]
		[JavascriptInterface]
		public void SolutionRequested()
		{
			activity.SolutionRequested();
		}

		[Export]
		[JavascriptInterface]
		public void ReSolve(string _data)
		{
			activity.ReSolve(_data);
		}

		[Export]
		[JavascriptInterface]
		public void UpgradeReSolve(string _data)
		{
			activity.UpgradeReSolve(_data);
		}

		[Export]
		[JavascriptInterface]
		public void HistoryDone()
		{
			activity.HistoryDone();
		}

		[Export]
		[JavascriptInterface]
		public void ViewSteps()
		{
			activity.ViewSteps();
		}

		[Export]
		[JavascriptInterface]
		public void Examples()
		{
			activity.ShowExamples();
		}

		[Export]
		[JavascriptInterface]
		public void PopulateEditor(string _data)
		{
			activity.PopulateEditor(_data);
		}

		[Export]
		[JavascriptInterface]
		public void EditorSolve(string _data)
		{
			// The script-facing name EditorSolve maps to _BeginSolve on the activity.
			activity._BeginSolve(_data);
		}

		[Export]
		[JavascriptInterface]
		public void GlossaryTerm(string _data)
		{
			activity.GlossaryTerm(_data);
		}

		[Export]
		[JavascriptInterface]
		public void ShowRateSolution(string _data)
		{
			activity.ShowRateSolution(_data);
		}

		[Export]
		[JavascriptInterface]
		public void MoreSteps(string _data)
		{
			activity.MoreSteps(_data);
		}

		[Export]
		[JavascriptInterface]
		public void DymReplace(string _data)
		{
			activity.DymReplace(_data);
		}

		[Export]
		[JavascriptInterface]
		public void ShowKeyboard()
		{
			activity.ShowKeyboard();
		}
		[Export]
		[JavascriptInterface]
		public void OpenGraph(string _data)
		{
			activity.OpenGraph(_data);
		}
	}
}
