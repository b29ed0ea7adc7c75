/*
 * Applies a font loaded from the app's assets to a TextView. The typeface is kept in a static
 * field, so the first instance that loads it successfully supplies it to all later ones.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace ZalleTo.Droid
{
    public class SyvilinTextView : TextView
    {
        public static Typeface SyvilinOne;

        public SyvilinTextView(Context context) : base(context)
        {
            Init(null, context);
        }
        public SyvilinTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(attrs, context);
        }
        public SyvilinTextView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Init(attrs, context);
        }

        void Init(IAttributeSet attrs, Context ctx)
        {
            // If loading fails, the error is written to the console and the field stays null. The
            // next instance then tries again, and a null typeface falls back to the default for
            // the style.
            if (SyvilinOne == null)
            {
                try
                {
                    SyvilinOne = Typeface.CreateFromAsset(ctx.Assets, "css/fonts/Syvilin.otf");
                }
                catch (Exception e)
                {
                    System.Console.WriteLine("Could not get typeface: " + e.Message);
                }
            }
            SetTypeface(SyvilinOne, TypefaceStyle.Normal);
        }
    }
}
