/*
 * Holds one keyboard row: its children are the row's KeyView objects, created and added by
 * KeyboardView.BuildKeyboard. OnMeasure gives each key an exact size: the parent keyboard's
 * keyOuterWidth times the key's span, and keyOuterHeight. OnLayout then places the keys side by
 * side from x = 0 with no gaps. Visible spacing between keys comes from the margins each KeyView
 * leaves inside its own bounds.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Support.V4.Content;

namespace ZalleTo.Droid
{
    public class KeyboardRowView : LinearLayout
    {

        /// <summary>
        /// Owning keyboard; its keyOuterWidth and keyOuterHeight drive every child's size.
        /// </summary>
        protected KeyboardView keyboard { get; set; }

        protected int rowIdx { get; set; }

        public KeyboardRowView(Context context, IAttributeSet attrs) : base(context, attrs) { }


        public KeyboardRowView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        public KeyboardRowView(Context context, IAttributeSet attrs, int defStyle, int defStyleRes) : base(context, attrs, defStyle, defStyleRes) { }

        public KeyboardRowView(Context ctx, KeyboardView parent, int idx) : base(ctx)
        {
            // The row paints nothing itself; its KeyView children still draw.
            SetWillNotDraw(true);
            keyboard = parent;
            rowIdx = idx;
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int measuredWidth = MeasureSpec.GetSize(widthMeasureSpec);
            int measuredHeight = MeasureSpec.GetSize(heightMeasureSpec);
            SetMeasuredDimension(measuredWidth, measuredHeight);

            // Every child must be a KeyView, because the `as` cast result is read directly for its
            // key's span.
            for (int i=0; i < ChildCount; i++)
            {
                var child = GetChildAt(i) as KeyView;

                // Allow a key to be wider than 1, based on spans for the key
                int span = child.key.Span == null ? 1 : Convert.ToInt32(child.key.Span);
                int childWidth = MeasureSpec.MakeMeasureSpec(keyboard.keyOuterWidth * span, MeasureSpecMode.Exactly);
                int childHeight = MeasureSpec.MakeMeasureSpec(keyboard.keyOuterHeight, MeasureSpecMode.Exactly);
                child.Measure(childWidth, childHeight);
            }
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            // Children are placed relative to this row, so the incoming position is replaced by 0.
            left = 0;

            // Layout left to right
            for (int i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);

                if (i > 0)
                 {
                    // Each key starts where the previous one ends, e.g. widths 50, 100, 50 give
                    // lefts 0, 50, 150.
                    left += GetChildAt(i - 1).MeasuredWidth;
                }

                top = 0;
                right = left + child.MeasuredWidth;
                bottom = top + child.MeasuredHeight;
                child.Layout(left, top, right, bottom);
            }
        }

        protected override void OnDraw(Android.Graphics.Canvas canvas)
        {
            base.OnDraw(canvas);
            Paint p = new Paint();
            p.AntiAlias = true;
            p.Color = new Android.Graphics.Color(ContextCompat.GetColor(base.Context, Resource.Color.mw_bg_primary));
        }
    }
}
