using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;

namespace ZalleTo.Droid
{
	public class OverlayView : View {
		/// <summary>
		/// Bg dims the screen with half-transparent black, while CutBg uses the Clear transfer
		/// mode, so anything drawn with it erases pixels and makes a see-through hole.
		/// </summary>
		protected Paint Bg, CutBg;
		protected TutorialCut Cut;
		protected Point Size;
		protected int FullHeight, DrawHeight;

		public OverlayView (Context context) : base (context)
		{
			Init (null);
		}

		public OverlayView (Context context, IAttributeSet attrs) : base (context, attrs)
		{
			Init (attrs);
		}

		public OverlayView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
		{
			Init (attrs);
		}

		public OverlayView (Context context, IAttributeSet attrs, int defStyle, int defStyleRes) : base (context, attrs, defStyle, defStyleRes)
		{
			Init (attrs);
		}

		public void Init(IAttributeSet attrs)
		{
			// Makes sure OnDraw is called for this view.
			SetWillNotDraw (false);

			Bg = new Paint ();
			Bg.AntiAlias = true;
			Bg.Color = Color.Black;
			Bg.Alpha = 128;

			CutBg = new Paint ();
			CutBg.AntiAlias = true;
			CutBg.SetXfermode (new PorterDuffXfermode (PorterDuff.Mode.Clear));
			UpdateSize ();
		}

		public void UpdateSize()
		{
			// The context must be an Activity; with any other context, act is null and the next
			// access throws.
			var act = Context as Android.App.Activity;
			Size = new Point ();
			act.WindowManager.DefaultDisplay.GetSize (Size);

			var rect = new Rect ();
			var view = act.Window.DecorView;
			view.GetWindowVisibleDisplayFrame (rect);

			// The visible frame's top edge is taken as the height to leave undimmed at the bottom,
			// e.g. Size.Y 1920 and rect.Top 72 give DrawHeight 1848.
			var offset = rect.Top;
			FullHeight = Size.Y;
			DrawHeight = Size.Y - offset;

			PostInvalidate ();
		}

		public void SetCut(TutorialCut c)
		{
			this.Cut = c;
			PostInvalidate ();
		}

		protected override void OnDraw(Canvas canvas)
		{
			base.OnDraw(canvas);
			// Erases the whole area first so the previous dimming and holes do not remain.
			canvas.DrawRect (new Rect (0, 0, Size.X, FullHeight), CutBg);
			canvas.DrawRect (new Rect (0, 0, Size.X, DrawHeight), Bg);
			if (Cut == null)
			{
				return;
			}

			var w = Cut.Width;
			var h = Cut.Height;
			switch(Cut.Type)
			{
			case TutorialCut.Shape.Circle:
			case TutorialCut.Shape.Ellipse:
				var x = Cut.Coords [0] + w / 2;
				var y = Cut.Coords [1] + h / 2;
				// Ellipses are drawn as circles sized from the width only, e.g. w 100 gives radius
				// 60.
				var r = (w / 2) * 1.2f;

				canvas.DrawCircle (x, y, r, CutBg);
				break;
			case TutorialCut.Shape.Rect:
				var left = Cut.Coords [0];
				var top = Cut.Coords [1];
				var right = left + w;
				var bottom = top + h;

				canvas.DrawRect (left, top, right, bottom, CutBg);
				break;
			}
		}
	}
}
