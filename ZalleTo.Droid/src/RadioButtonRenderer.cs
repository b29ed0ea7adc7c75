/*
 * Draws a custom Android radio button for the shared RadioButton element with the same setup as
 * the checkbox: a transparent app-compat button whose OnDraw paints its own shapes. Any property
 * change on the element redraws it. An unchecked button is a gray disc. A checked one is a
 * primary-colored disc with a white dot at half the radius.
 */
using Android.Content;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Support.V7.View;
using Android.Support.V7.Widget;
using Android.Util;
using System;
using System.ComponentModel;
using Math = System.Math;
using Color = Android.Graphics.Color;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android.AppCompat;


[assembly: Xamarin.Forms.ExportRenderer(typeof(ZalleTo.RadioButton), typeof(ZalleTo.Droid.RadioButtonRenderer))]

namespace ZalleTo.Droid {
	public class RadioButtonRenderer : ButtonRenderer {
		private RadioButton rb;

		public RadioButtonRenderer() {
			SetWillNotDraw(false);
			SetBackgroundColor(Android.Graphics.Color.Transparent);
		}

		public RadioButtonRenderer(ContextCompat context) {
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
			e.NewElement.PropertyChanged += delegate (object _s, PropertyChangedEventArgs _e) {
				Invalidate();
			};

			rb = e.NewElement as RadioButton;
			var control = Control;
		}

		protected override void OnDraw(Canvas canvas) {
			base.OnDraw(canvas);

			Color secondColor = new Color(ContextCompat.GetColor(Context, Resource.Color.colorPrimary));
			Color gray = new Color(ContextCompat.GetColor(Context, Resource.Color.secondaryInfoColor));

			Paint paintBackground = new Paint(PaintFlags.AntiAlias);
			paintBackground.SetStyle(Paint.Style.Fill);
			paintBackground.Color = gray;

			Paint paintSmallC = new Paint(PaintFlags.AntiAlias);
			paintSmallC.SetStyle(Paint.Style.Fill);
			paintSmallC.Color = Color.White;

			if (rb.isChecked) {
				paintBackground.Color = secondColor;
			}

			int halfW = MeasuredWidth / 2;
			// The vertical center also uses half the width, so the disc assumes a view at least as
			// tall as it is wide. At 60 pixels wide the disc is centered at 30,30 with radius 30
			// and the dot has radius 15. Integer division makes a width of 61 give 30 as well.
			int halfH = halfW;
			int halfWithoutBorder = halfW;
			float smallerHalf = halfWithoutBorder * 0.5f;
			canvas.DrawCircle(halfW, halfH, halfWithoutBorder, paintBackground);
			if (rb.isChecked) {
				canvas.DrawCircle(halfW, halfH, smallerHalf, paintSmallC);
			}
		}
	}
}
