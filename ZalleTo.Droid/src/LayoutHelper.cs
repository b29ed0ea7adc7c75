/*
 * Screen-size helpers that all read the activity currently tracked by CrossCurrentActivity, so
 * they need a live current activity. They convert between dp and pixels using the display density,
 * size dialog windows and widen or pad views according to screen width. They also pick a fixed
 * orientation that matches how the screen is turned right now. SetSizes refreshes the shared
 * static dp and pixels points, and the layout methods call it before reading them.
 */
using System;
using Android.Graphics;
using Android.Content;
using Android.App;
using Android.Content.PM;
using Android.Widget;
using Android.Views;
using Android.Util;
using Plugin.CurrentActivity;

namespace ZalleTo.Droid
{	
	class LayoutHelper
	{

		/// <summary>
		/// Screen width in dp above which SetStandardMaxWidthForLinearLayout treats the device as a
		/// tablet.
		/// </summary>
		public static int tabletCutoffSize = 599;
		/// <summary>
		/// Dialog size in dp; SetDialogSize and SetStandardImagePadding multiply it by the density.
		/// </summary>
		public static int dialogWidth = 400;
		public static int dialogHeight = 600;
		public static Point dp;
		public static Point pixels;
		public static int width;
		public static int height;

		/// <summary>
		/// Reports a tablet when no activity can handle the dial intent, that is, when there is no
		/// phone dialer. Any exception counts as not a tablet.
		/// </summary>
		public static bool isTablet()
		{
			try
			{
				return new Intent("android.intent.action.DIAL").ResolveActivity(global::Android.App.Application.Context.PackageManager) == null ? true : false;
			}
			catch (Exception)
			{
				return false;
			}
		}

        /// <summary>
        /// A customHeight of 0 means the default of 600 dp. At density 2 the window becomes 800 ×
        /// 1200 px.
        /// </summary>
        public static void SetDialogSize(int customHeight = 0)
        {
            Activity activity = CrossCurrentActivity.Current.Activity;
            float scale = activity.Resources.DisplayMetrics.Density;
            if(customHeight == 0)
            {
                customHeight = dialogHeight;
            }
            activity.Window.SetLayout((int)(scale * LayoutHelper.dialogWidth), (int)(scale * customHeight));
        }

		/// <summary>
		/// Fills dp and pixels from the current display metrics; the width and height fields are
		/// not touched here.
		/// </summary>
		public static void SetSizes()
		{
            Activity activity = CrossCurrentActivity.Current.Activity;
			dp = new Point();
			pixels = new Point();
			DisplayMetrics displayMetrics = activity.Resources.DisplayMetrics;
			dp.X = (int) ConvertPixelsToDp(displayMetrics.WidthPixels);
			dp.Y = (int) ConvertPixelsToDp(displayMetrics.HeightPixels);
			pixels.X = displayMetrics.WidthPixels;
			pixels.Y = displayMetrics.HeightPixels;
		}

        public static float ConvertPixelsToDp(float pixelValue)
        {
            Activity activity = CrossCurrentActivity.Current.Activity;
            return pixelValue / activity.Resources.DisplayMetrics.Density;     
        }

        public static float ConvertDpToPixels(float dpValue)
        {
            Activity activity = CrossCurrentActivity.Current.Activity;
            // For dip units ApplyDimension multiplies by the density, so 50 dp at density 3 gives
            // 150 px.
            return TypedValue.ApplyDimension(ComplexUnitType.Dip, dpValue, activity.Resources.DisplayMetrics);
        }

        public static void SetStandardMaxWidthForLinearLayout(ref LinearLayout ll)
		{
			Activity activity = CrossCurrentActivity.Current.Activity;
			SetMaxWidthForLinearLayout(ref ll, LayoutHelper.tabletCutoffSize, 1000);
		}

		public static void SetMaxWidthForLinearLayout(ref LinearLayout ll, int tablet, int max)
		{
			Activity activity = CrossCurrentActivity.Current.Activity;
			SetSizes();
			// For example, a 1600 px screen at density 2 is 800 dp wide. That is above 599, so the
			// padding is 160 px, and 800 is under 1000, so no centring is applied. The top padding
			// is a fixed 15 px.
			if (dp.X > tablet)
			{
				// Tablets get 10% side padding. Past max dp, the content is centred instead:
				// (pixels.X - max) / 2, e.g. (1600 - 1000) / 2 = 300. That second formula
				// converts max from dp to pixels first.
				int padding = Convert.ToInt16(pixels.X * 0.1);
				if(dp.X > max)
				{
					padding = Convert.ToInt16((pixels.X - ConvertDpToPixels(max)) / 2);
				}
				ll.SetPadding(padding, 15, padding, 0);
			}
		}

        /// <summary>
        /// Sets the image width rather than padding. For a dialog on a tablet it is 80% of the 400
        /// dp dialog (640 px at density 2); otherwise it is 80% of the screen width in pixels.
        /// Convert.ToInt16 rounds to the nearest value and throws above 32767.
        /// </summary>
        public static void SetStandardImagePadding(ref ImageView iv, bool isDialog = false)
		{
            Activity activity = CrossCurrentActivity.Current.Activity;
            SetSizes();
            if (isDialog && LayoutHelper.isTablet())
            {
                iv.LayoutParameters.Width = (int)Convert.ToInt16(LayoutHelper.dialogWidth * activity.Resources.DisplayMetrics.Density * 0.8);
            }
            else
            {
                iv.LayoutParameters.Width = (int)Convert.ToInt16(pixels.X * 0.8);
            }
			iv.RequestLayout();
		}

        /// <summary>
        /// Returns the ScreenOrientation constant that describes the screen as it is turned at this
        /// moment.
        /// </summary>
        public static ScreenOrientation GetOrientationForLock()
        {
			Activity a = CrossCurrentActivity.Current.Activity;
			Display display = a.WindowManager.DefaultDisplay;
            SurfaceOrientation rotation = a.WindowManager.DefaultDisplay.Rotation;
			int height;
			int width;
			Point size = new Point();
			display.GetSize(size);
            height = size.Y;
            width = size.X;

			// The rotation alone does not tell whether the screen is landscape, because the
			// natural orientation differs between devices, so width and height decide. For
			// example, Rotation90 at 1920 × 1080 returns Landscape, while Rotation90 at 1080 ×
			// 1920 returns ReversePortrait.
			switch (rotation)
			{
				case SurfaceOrientation.Rotation90:
					if (width > height)
					{
						return ScreenOrientation.Landscape;
					}
					else
					{
						return ScreenOrientation.ReversePortrait;
					}
				case SurfaceOrientation.Rotation180:
					if (height > width)
					{
						return ScreenOrientation.ReversePortrait;
					}
					else
					{
						return ScreenOrientation.ReverseLandscape;
					}
				case SurfaceOrientation.Rotation270:
					if (width > height)
					{
						return ScreenOrientation.ReverseLandscape;
					}
					else
					{
						return ScreenOrientation.Portrait;
					}
				default:
					if (height > width)
					{
						return ScreenOrientation.Portrait;
					}
					else
					{
						return ScreenOrientation.Landscape;
					}
			}
		}
    }
}
