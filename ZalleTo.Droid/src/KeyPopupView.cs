/*
 * Draws one entry of the popup row that appears above a pressed key, and sends that entry's state
 * when it is chosen. It is a KeyView bound to a single KeyState instead of a key's
 * primary/secondary pair. Sizes come from the base keyboard metrics multiplied by
 * KeyboardPopupRowView.SCALE. Highlight and UnHighlight set the active flag and redraw; OnDraw
 * paints the rounded background only while the view is active. On release it sends its own state
 * straight to KeyPressed, skipping the base class's swap and shift handling.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Util;

namespace ZalleTo.Droid
{
    public class KeyPopupView : KeyView
    {
        /// <summary>
        /// The state this cell shows and sends; set by the four-argument constructor and never
        /// derived from the key's swap or shift state.
        /// </summary>
        public KeyState state { get; set; }
        public bool active { get; set; }

        public KeyPopupView(Context context, IAttributeSet attrs) : base(context, attrs) { }


        public KeyPopupView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        public KeyPopupView(Context context, IAttributeSet attrs, int defStyle, int defStyleRes) : base(context, attrs, defStyle, defStyleRes) { }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Takes the sizes carried by the parent's specs whatever their mode, so the parent
            // alone decides the cell size.
            int measuredWidth = MeasureSpec.GetSize(widthMeasureSpec);
            int measuredHeight = MeasureSpec.GetSize(heightMeasureSpec);
            SetMeasuredDimension(measuredWidth, measuredHeight);
        }

        /// <summary>
        /// The base constructor sets up the touch listener and a content description from
        /// k.Primary; ks then decides what is drawn and sent.
        /// </summary>
        public KeyPopupView(Context ctx, KeyboardView parent, Key k, KeyState ks) : base(ctx, parent, k)
        {
            state = ks;
        }

        public void Highlight()
        {
            active = true;
            // Invalidate is what makes OnDraw run again with the new flag; without it the
            // highlight would only change on the next unrelated redraw.
            Invalidate();
        }

        public void UnHighlight()
        {
            active = false;
            Invalidate();
        }

        protected override void OnDraw(Canvas canvas)
        {
            float scale = KeyboardPopupRowView.SCALE;
            int keyMargin = (int)(keyboard.keyMargin * scale);
            int keyPadding = 2 * keyMargin;
            // popupHeight is the height inside the top and bottom margins, e.g. if SCALE were 1.5
            // with keyMargin 4: margin 6, padding 12, and a 90 px view leaves 78.
            int popupHeight = MeasuredHeight - keyPadding;

            int left = keyMargin;
            int top = keyMargin;
            int right = MeasuredWidth - keyMargin;
            int bottom = MeasuredHeight - keyMargin;

            // Draw the background

            if (active)
            {
                // The radius is converted from dp to pixels first and then scaled like the other
                // popup sizes.
                int round = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, KeyboardView.roundRadius, Resources.DisplayMetrics);
                round = (int)(round * scale);
                Paint p = new Paint(PaintFlags.AntiAlias);
                p.Color = KeyboardView.BG;
                // The overload taking four float edges only exists from Lollipop on; older
                // versions need the RectF overload.
                if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop)
                {
                    canvas.DrawRoundRect(left, top, right, bottom, round, round, p);
                }
                else
                {
                    canvas.DrawRoundRect(new RectF(left, top, right, bottom), round, round, p);
                }
            }

            // Draw the foreground text

            Paint textPaint = new Paint(PaintFlags.AntiAlias);
            textPaint.SetTypeface(KeyboardView.SyvilinOne);
            textPaint.TextSize = popupHeight * 0.5f;
            textPaint.Color = FG_PRIMARYLIGHT;

            string character = GetCharacter(state);
            int characterWidth = Convert.ToInt32(textPaint.MeasureText(character));
            // Centres the label horizontally using its measured pixel width.
            int textLeft = (MeasuredWidth - characterWidth) / 2;
            int textBottom = (int)(popupHeight * 0.75f);
            canvas.DrawText(character, textLeft, textBottom, textPaint);
        }

        protected override void KeyUp(bool secondary = false)
        {
            // The secondary flag is ignored, and shift is not applied to state.
            KeyPressed(state);
        }

    }
}
