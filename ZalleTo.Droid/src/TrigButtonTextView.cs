/*
 * A TextView that paints its own key-shaped background before its text. It draws a full-size
 * rounded rectangle in KeyView's shadow colour, then the same shape cut short at the bottom in the
 * normal colour, so a thin band of shadow shows along the lower edge.
 */
using Android.Support.V7.App;
using Android.Content;
using Android.Widget;
using Android.Runtime;
using Android.Util;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Webkit;
using Android.Support.V4.App;
using Android.Support.V7.Widget.Helper;
using Android.Speech;
using Android.Views.InputMethods;
using Android.Graphics;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Animation;
using Android.Views.Animations;
using Android.Content.Res;
using Android.Text;
using Android.Database;
using Android.Provider;
using Android.Net;
using Plugin.InAppBilling;

namespace ZalleTo.Droid
{
    public class TrigButtonTextView : TextView
    {
        protected Paint Bg;
        protected Paint Fg;

        public TrigButtonTextView(Context context) : base(context)
        {
            Init();
        }

        public TrigButtonTextView(Context context, IAttributeSet attrs) : base(context, attrs) {
            Init();
        }

        public TrigButtonTextView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) {
            Init();
        }

        /// <summary>
        /// SetWillNotDraw(false) ensures that OnDraw runs, so the custom background is painted.
        /// Both paints are antialiased.
        /// </summary>
        protected void Init(bool active = false)
        {
            SetWillNotDraw(false);

            Bg = new Paint(PaintFlags.AntiAlias);
            Bg.Color = KeyView.BG_SHADOW;

            Fg = new Paint(PaintFlags.AntiAlias);
            Fg.Color = KeyView.BG_NORMAL;
        }

        protected override void OnDraw(Canvas canvas)
        {
            // The drop is 3% of the height and the corner radius is 10% of the width. For example,
            // a key 200 by 100 px gets a 3 px shadow band and 20 px corners.
            int drop = (int)(MeasuredHeight *.03F);
            int roundValue = (int)(MeasuredWidth * .10F);
            
            // The overload that takes floats needs API 21; older devices go through a RectF
            // instead.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
            {
                canvas.DrawRoundRect(0, 0, MeasuredWidth, MeasuredHeight, roundValue, roundValue, Bg);
            }
            else
            {
                canvas.DrawRoundRect(new RectF(0, 0, MeasuredWidth, MeasuredHeight), roundValue, roundValue, Bg);
            }
            
            if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
            {
                canvas.DrawRoundRect(0, 0, MeasuredWidth, MeasuredHeight - drop, roundValue, roundValue, Fg);
            }
            else
            {
                canvas.DrawRoundRect(new RectF(0, 0, MeasuredWidth, MeasuredHeight - drop), roundValue, roundValue, Fg);
            }
            
            // The base text is drawn last so that it sits on top of both rectangles.
            base.OnDraw(canvas);
        }
    }
}
