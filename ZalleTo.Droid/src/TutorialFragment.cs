/*
 * Runs a step-by-step coach-mark overlay on top of ProblemActivity. It uses a transparent,
 * undimmed dialog whose tutorials FrameLayout holds one RelativeLayout frame per step, and each
 * frame's first child is an OverlayView that receives a TutorialCut around the control being
 * explained. Each call to Next reads CurState, advances it, builds the cut from the toolbar or web
 * viewport geometry and shows the matching frame. Tapping the overlay advances one step, and every
 * skip label jumps to Submit, which records completion in Config and dismisses. Refresh, called
 * from OnStart, steps CurState back by one and calls Next again so the current frame is redrawn.
 */
using System;
using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Math = System.Math;
using AssetManager = Android.Content.Res.AssetManager;
using AlertDialog = Android.Support.V7.App.AlertDialog;
using Android.Gms.Common.Apis;
using Android.Gms.Auth;
using Android.Content;

namespace ZalleTo.Droid
{
	public class TutorialFragment : MWDialogFragment
	{
		/// <summary>
		/// Declaration order is not flow order. Next walks None, Subjects, OCR, Voice (English
		/// only), Editor, Submit, Done, and separately PreProblemTap, ProblemTap, SecondaryDone.
		/// CurState names the step the next tap will process, not the frame currently on screen.
		/// </summary>
		public enum TutorialState {None = 0, Subjects, Editor, OCR, Submit, Done, PreProblemTap, ProblemTap, SecondaryDone, Voice}
		public const int activityId = 23;

        protected ProblemActivity activity;
        protected TutorialState CurState;
        protected TutorialCut CurCut;
        protected RelativeLayout CurFrame, root;
        protected FrameLayout tutorials;
        protected TextView skip1, skip2, skip2_5, skip3, step3Instructions;
        /// <summary>
        /// Sample input published to the editor while the editor frame shows; the editor/erase
        /// message clears it when Submit ends the tutorial.
        /// </summary>
        private const string Example1 = "x^2-9";
        private const string Example2 = "graph y=x^2+1";

        public TutorialFragment(ProblemActivity _activity) : base()
        {
            activity = _activity;
            SetStyle((int)DialogFragmentStyle.NoFrame, Resource.Style.Tutorial);
            CurState = TutorialState.None;
        }

        /// <summary>
        /// startState lets a caller enter mid-flow, for example at PreProblemTap; a call that
        /// passes only the activity binds to the constructor above.
        /// </summary>
        public TutorialFragment(ProblemActivity _activity, TutorialState startState = TutorialState.None) : base()
        {
            activity = _activity;
            SetStyle((int)DialogFragmentStyle.NoFrame, Resource.Style.Tutorial);
            CurState = startState;
        }

        public override void OnStart()
        {
            base.OnStart();

            // Runs once the dialog exists, so Refresh can size its window and redraw the frame
            // chosen during OnCreateDialog.
            Refresh();
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Get the layout inflater
            var inflater = (LayoutInflater)Activity.GetSystemService(Context.LayoutInflaterService);

			var contentView = inflater.Inflate(Resource.Layout.Tutorial, null);

            //Tutorial Content
            var screenSize = new Point();
            activity.WindowManager.DefaultDisplay.GetSize(screenSize);
            Rect rectangle = new Rect();
            Window window = activity.Window;
            window.DecorView.GetWindowVisibleDisplayFrame(rectangle);
            // rectangle.Top is where the visible app frame starts, so subtracting it removes the
            // top bar; for example, 1920 - 72 = 1848 px.
            int titleBarHeight = rectangle.Top;
            screenSize.Y = screenSize.Y - titleBarHeight;

            activity.RunOnUiThread(() =>
            {
                contentView.LayoutParameters = new RelativeLayout.LayoutParams(screenSize.X, screenSize.Y);
            });

            tutorials = contentView.FindViewById<FrameLayout>(Resource.Id.tutorials);
            skip1 = contentView.FindViewById<TextView>(Resource.Id.skip1);
            skip2 = contentView.FindViewById<TextView>(Resource.Id.skip2);
            skip2_5 = contentView.FindViewById<TextView>(Resource.Id.skip2_5);
            skip3 = contentView.FindViewById<TextView>(Resource.Id.skip3);
            step3Instructions = contentView.FindViewById<TextView>(Resource.Id.step3Instructions);
            // A tap anywhere on the overlay advances one step.
            tutorials.Click += (object sender, EventArgs e) =>
            {
                Next();
            };
            // Every skip label forces the Submit step, so the following Next records completion
            // and dismisses.
            skip1.Click += (object sender, EventArgs e) =>
            {
				CurState = TutorialState.Submit;
                Next();
            };
            skip2.Click += (object sender, EventArgs e) =>
            {
                CurState = TutorialState.Submit;
                Next();
            };
            skip2_5.Click += (object sender, EventArgs e) =>
            {
                CurState = TutorialState.Submit;
                Next();
            };
            skip3.Click += (object sender, EventArgs e) =>
            {
                CurState = TutorialState.Submit;
                Next();
            };
            // Picks the first frame now; OnStart's Refresh later redraws it once the dialog window
            // can be sized.
            Next();

			var builder = new AlertDialog.Builder(Activity);
			builder.SetView(contentView);
			var ret = builder.Create();
			// Because the dialog neither dims nor draws a background, only the OverlayView frames
			// darken the screen around the cut.
			ret.Window.ClearFlags(WindowManagerFlags.DimBehind);
			ret.Window.SetBackgroundDrawableResource(Android.Resource.Color.Transparent);
			return ret;
        }

		public override void OnDismiss(IDialogInterface d)
		{
			// Also runs for the Dismiss calls made in Next, so the web content hears
			// apps/tutorial/dismiss whether the tutorial finished or was skipped.
			activity.Chat.Publish("apps/tutorial/dismiss");
			activity.tutorial = null;
			base.OnDismiss(d);
		}

		protected void Next()
		{
			// Cleared first, so states with no case below (Done, SecondaryDone) leave nothing to
			// show.
			CurFrame = null;
			int dIndex = 0;

			int width;
			int height;
			// Offset of the cut above the viewport's bottom edge: 38 dp, which is 114 px at
			// density 3.
			int dHeight = AndroidHelper.DipsToPixels(Context, 50-12);
            int[] coords;

            switch (CurState)
			{
				case TutorialState.None:
					CurState = TutorialState.Subjects;
					width = AndroidHelper.DipsToPixels(Context, 50);
                    coords = GetCoords(activity.mToolbar);
                    // Nudges the toolbar circle right by a sixteenth of its width using integer
                    // division, e.g. 150 / 16 = 9 px.
                    coords[0] += width/16;
					CurCut = new TutorialCut(width, width, coords, TutorialCut.Shape.Circle);
                    CurFrame = GetFrame(dIndex);
					break;

                case TutorialState.Subjects:
					CurState = TutorialState.OCR;
					width = AndroidHelper.DipsToPixels(activity, 50);
                    if (Globals.isEnglish())
                    {
                        // English places the circle two widths in from the viewport's right edge
                        // and other languages one width; with width 150 and Right 1080 that gives
                        // x = 780 versus 930.
                        coords = new int[] { activity.wvViewport.Right - (width * 2), (activity.wvViewport.Bottom - dHeight) };
                    }
                    else
                    {
                        coords = new int[] { activity.wvViewport.Right - width, (activity.wvViewport.Bottom - dHeight) };
                    }
                    CurCut = new TutorialCut(width, width, coords, TutorialCut.Shape.Circle);
                    CurFrame = GetFrame(dIndex + 1);
					break;

				case TutorialState.OCR:
					// Only English has a Voice step; other languages go straight to the editor
					// frame and publish the same example that the Voice case publishes.
					if (Globals.isEnglish())
					{
						CurState = TutorialState.Voice;
						width = AndroidHelper.DipsToPixels(activity, 50);
						coords = new int[] { activity.wvViewport.Right - width, (activity.wvViewport.Bottom - dHeight) };
						CurCut = new TutorialCut(width, width, coords, TutorialCut.Shape.Circle);
						CurFrame = GetFrame(dIndex + 2);
					}
					else
					{
						CurState = TutorialState.Editor;
						width = activity.wvViewport.MeasuredWidth;
						int height2 = AndroidHelper.DipsToPixels(activity, 50);
						coords = new int[] { activity.wvViewport.Left, (activity.wvViewport.Bottom - dHeight) };
						// A rectangle spanning the whole viewport width, 50 dp tall, at the same
						// vertical offset as the circles.
						CurCut = new TutorialCut(width, height2, coords, TutorialCut.Shape.Rect);
						activity.Chat.Publish("example/problem", Example1);
						CurFrame = GetFrame(dIndex + 3);
					}
					break;

				case TutorialState.Voice:
					CurState = TutorialState.Editor;
					width = activity.wvViewport.MeasuredWidth;
					height = AndroidHelper.DipsToPixels(activity, 50);
					coords = new int[] { activity.wvViewport.Left, (activity.wvViewport.Bottom - dHeight) };
					CurCut = new TutorialCut(width, height, coords, TutorialCut.Shape.Rect);
					activity.Chat.Publish("example/problem", Example1);
					CurFrame = GetFrame(dIndex + 3);
					break;

				case TutorialState.Editor :
                    CurState = TutorialState.Submit;
					width = AndroidHelper.DipsToPixels(activity, 50);
                    coords = new int[] { activity.wvViewport.Right - width, (activity.wvViewport.Bottom- dHeight) };
                    CurCut = new TutorialCut(width, width, coords, TutorialCut.Shape.Circle);
                    CurFrame = GetFrame(dIndex + 4);
                    break;

                case TutorialState.Submit:
                    CurState = TutorialState.Done;
                    // Completion is stored as the string "true" under this key; the problem-tap
                    // pair of steps uses its own key below.
                    Config.Set("problemtutorialcomplete", "true");
					activity.Chat.Publish("editor/erase");
					Dismiss();
					return;

				// No new cut is built here, so the overlay receives whatever CurCut already holds.
				case TutorialState.PreProblemTap:
					CurState = TutorialState.ProblemTap;
					CurFrame = GetFrame(dIndex + 5);
					break;

				case TutorialState.ProblemTap:
					CurState = TutorialState.SecondaryDone;
					Config.Set("secondproblemtutorialcomplete", "true");
					Dismiss();
					return;
			}
			// The overlay size is updated on the calling thread, while hiding the other frames,
			// applying the cut and showing this frame are posted to the UI thread.
			if (CurFrame != null)
			{
				UpdateOverlay();
				activity.RunOnUiThread(() => {
					HideAll();
					(CurFrame.GetChildAt(0) as OverlayView).SetCut(CurCut);
					CurFrame.Visibility = ViewStates.Visible;
				});
			}
		}

		public void UpdateOverlay()
		{
			(CurFrame.GetChildAt(0) as OverlayView).UpdateSize();
		}


		/// <summary>
		/// Sizes the dialog window from activity.screenBuffer, then undoes the last advance of
		/// CurState and calls Next, which advances it again and redraws the same frame. For
		/// example, while the editor frame shows, CurState is Submit; Refresh sets it to Editor,
		/// and Next shows frame 4 and sets Submit again.
		/// </summary>
		public void Refresh()
		{
			var width = activity.screenBuffer.X;
			var height = activity.screenBuffer.Y;
			try
			{
				// In landscape only, 24 dp is taken off the height, e.g. 72 px at density 3.
				if (width > height)
				{
					height -= AndroidHelper.DipsToPixels(Context, 24);
				}
			}
			catch (NullReferenceException ex)
			{
				Globals.LogException("ZalleTo.TutorialFragment.Refresh", ex);
				// A null reference while measuring ends the tutorial by running the Submit step.
				CurState = TutorialState.Submit;
				Next();
			}
			int nWidth = View.MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly);
			int nHeight = View.MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly);
			try
			{
				Dialog.Window.SetLayout(nWidth, nHeight);
				UpdateOverlay();
			}
			catch (NullReferenceException ex)
			{
				// If the dialog or its window isn't there yet, the redraw is skipped and CurState
				// stays as it was.
				Globals.LogException("ZalleTo.TutorialFragment.Refresh", ex);
				return;
			}

			// States with no case here, such as None or PreProblemTap, are not stepped back, so
			// Next advances from them.
			switch (CurState)
			{
				case TutorialState.Subjects:
					CurState = TutorialState.None;
					break;
				case TutorialState.OCR:
					CurState = TutorialState.Subjects;
					break;
				case TutorialState.Voice:
					CurState = TutorialState.OCR;
					break;
				case TutorialState.Editor:
					// Editor is reached from Voice in English and from OCR otherwise, matching the
					// branch in Next.
					CurState = Globals.isEnglish() ? TutorialState.Voice : TutorialState.OCR;
					break;
				case TutorialState.Submit:
					CurState = TutorialState.Editor;
					break;
				case TutorialState.ProblemTap:
					CurState = TutorialState.PreProblemTap;
					break;
					
			}
			Next();
		}

		protected int[] GetCoords(View v)
		{
			// Subtracts an assumed 24 dp top bar from the on-screen position, e.g. y 300 px minus
			// 72 px at density 3 gives 252; x is unchanged.
			int titleBarHeight = AndroidHelper.DipsToPixels(Context, 24);
			int[] contentViewLocation = new int[2];

			v.GetLocationOnScreen(contentViewLocation);
			contentViewLocation[1] = contentViewLocation[1] - titleBarHeight;
			return contentViewLocation;
		}

		/// <summary>
		/// Indices follow the state Next moves into: 0 Subjects, 1 OCR, 2 Voice, 3 Editor, 4
		/// Submit, 5 ProblemTap; a child that isn't a RelativeLayout yields null.
		/// </summary>
		protected RelativeLayout GetFrame(int index)
		{
			return tutorials.GetChildAt(index) as RelativeLayout;
		}

		/// <summary>
		/// Hides every frame so that only the one Next is about to show stays visible.
		/// </summary>
		protected void HideAll()
		{
			for (int i = 0; i < tutorials.ChildCount; i++)
				tutorials.GetChildAt(i).Visibility = ViewStates.Gone;
		}
	}

	/// <summary>
	/// Holds one cut-out: its size in pixels, its on-screen position as an x, y pair, and its
	/// shape; Next builds it and passes it to OverlayView.SetCut.
	/// </summary>
	public class TutorialCut
	{
		public enum Shape { Circle, Ellipse, Rect };
		public int Width { get; set; }
		public int Height { get; set; }
		public int[] Coords { get; set; }
		public TutorialCut.Shape Type { get; set; }

		public TutorialCut(int w, int h, int[] c, TutorialCut.Shape t)
		{
			Width = w;
			Height = h;
			Coords = c;
			Type = t;
		}
	}
}
