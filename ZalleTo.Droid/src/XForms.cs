/*
 * Turns a Xamarin.Forms view into a native Android ViewGroup of a given size. It creates the
 * view's renderer and updates its layout, then lays out both the Forms view and the native group.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Support.V4.Content;
using Android.Support.V7.View;
using Android.Support.V7.Widget;
using Android.Util;
using Java.Interop;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Views;
using Android.App;
using Android.Widget;
using static Android.Widget.GridLayout;
using Math = System.Math;
using Exception = System.Exception;

namespace ZalleTo.Droid {
	public class XForms {
		public static ViewGroup ConvertFormsToNative(Xamarin.Forms.View view, Rectangle size, double density) {
			var vRenderer = Xamarin.Forms.Platform.Android.Platform.CreateRenderer(view);
			var viewGroup = vRenderer.ViewGroup;
			vRenderer.Tracker.UpdateLayout();

			// Forms sizes are multiplied by density to get pixels, and the cast drops the
			// fraction. 100 by 50 at density 2 gives 200 by 100, and a width of 100.7 at 1.5 gives
			// 151.
			ViewGroup.LayoutParams layoutParams = new ViewGroup.LayoutParams((int)(size.Width * density), (int)(size.Height * density));
			viewGroup.LayoutParameters = layoutParams;

			// The Forms view is laid out with the rectangle as given, not scaled.
			view.Layout(size);
			// The layout bounds use the scaled width and height as the right and bottom edges.
			viewGroup.Layout(0, 0, layoutParams.Width, layoutParams.Height);

			return viewGroup;
		}
	}
}
