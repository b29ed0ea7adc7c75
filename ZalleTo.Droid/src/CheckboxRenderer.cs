/*
 * Draws a custom Android checkbox for the shared Checkbox element by taking over the drawing of an
 * app-compat button. OnElementChanged stores the element and redraws on any property change.
 * OnDraw then paints a filled square and a border, and when the box is checked it adds one glyph
 * from a bundled font, with every size taken from the measured width.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Support.V7.View;
using Android.Support.V7.Widget;
using Android.Util;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android.AppCompat;
using Math = System.Math;
using Color = Android.Graphics.Color;
using Rect = Android.Graphics.Rect;

[assembly: Xamarin.Forms.ExportRenderer(typeof(ZalleTo.Checkbox), typeof(ZalleTo.Droid.CheckboxRenderer))]

namespace ZalleTo.Droid {
	public class CheckboxRenderer : ButtonRenderer {
		public Checkbox cb;

		public CheckboxRenderer() {
			// Without this the view could skip drawing, and OnDraw would never run.
			SetWillNotDraw(false);
			SetBackgroundColor(Android.Graphics.Color.Transparent);
		}

		public CheckboxRenderer(ContextCompat context) {
			SetWillNotDraw(false);
			SetBackgroundColor(Android.Graphics.Color.Transparent);
		}

		protected override AppCompatButton CreateNativeControl() {
			return new AppCompatButton(new ContextThemeWrapper(Context, Resource.Style.RadioButtonStandardNoFade), null, Resource.Style.RadioButtonStandardNoFade);
		}

		protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Button> e) {
			base.OnElementChanged(e);
			if (e.NewElement == null)
				return;
			// Any property change on the element redraws the control, so the checked state shows
			// at once.
			e.NewElement.PropertyChanged += delegate (object _s, PropertyChangedEventArgs _e) {
				Invalidate();
			};

			// OnDraw reads isChecked through this field, so drawing depends on it being set here.
			cb = e.NewElement as Checkbox;
			var control = Control;
		}

		protected override void OnDraw(Canvas canvas) {
			base.OnDraw(canvas);

			var font = Typeface.CreateFromAsset(Context.Assets, "css/fonts/Syvilin.otf");

			Rect outEllipse = new Rect(0, 0, MeasuredWidth, MeasuredHeight);
			Color secondColor = new Color(ContextCompat.GetColor(Context, Resource.Color.colorPrimary));

			Paint paintBackground = new Paint(PaintFlags.AntiAlias);
			paintBackground.SetStyle(Paint.Style.Fill);
			paintBackground.Color = Color.White;

			Paint paintCross = new Paint(PaintFlags.AntiAlias);
			paintCross.SetStyle(Paint.Style.Fill);
			paintCross.Color = Color.White;
			// Sizes follow the width: at 70 pixels wide the glyph is 45.5 and the border stroke is
			// 7.
			paintCross.TextSize = MeasuredWidth * 0.65f;
			paintCross.SetTypeface(font);

			if (cb.isChecked) {
				paintBackground.Color = secondColor;
			}

			Paint paintBorder = new Paint(PaintFlags.AntiAlias);
			paintBorder.SetStyle(Paint.Style.Stroke);
			paintBorder.StrokeWidth = MeasuredWidth * 0.1f;
			paintBorder.Color = secondColor;
			canvas.DrawRect(outEllipse, paintBackground);
			canvas.DrawRect(outEllipse, paintBorder);

			if (cb.isChecked) {
				// The glyph starts a seventh of the width from the left, with its baseline at the
				// height divided by 1.3. For a 70 by 65 view that is x 10, y 50.
				canvas.DrawText("\uF154", MeasuredWidth / 7f, MeasuredHeight / 1.3f, paintCross);
			}
		}
	}
}
