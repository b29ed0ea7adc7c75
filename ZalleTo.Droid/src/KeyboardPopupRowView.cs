/*
 * Shows a popup above a pressed key with its primary and optional secondary variants, drawn 1.5
 * times the key size on a white rounded background with a shadow. SetKeyboard must be called
 * first, because measuring, Show and Highlight all read sizes and flags from the keyboard. Show
 * builds one or two KeyPopupView children, measures them and places the popup above the key,
 * shifting it through offsetLeft when it would leave the screen. Highlight maps a horizontal touch
 * position to a child and marks it active, and Hide clears that state.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Content.Res;
using Android.Views.Animations;

namespace ZalleTo.Droid
{
    public class KeyboardPopupRowView : KeyboardRowView
    {

        public static Android.Graphics.Color BG = Android.Graphics.Color.White;
        /// <summary>
        /// Shadow inset before scaling. At the 1.5 scale, 12 becomes an 18-pixel border on every
        /// side.
        /// </summary>
        public static float SHADOW_RADIUS = 12;

        protected Android.Graphics.Paint bgPaint;

        protected Key key {get;set;}
        protected int numKeys {get;set;}

        public int offsetLeft{get;set;}
        public KeyPopupView activeKey {get; set;}

        public KeyboardPopupRowView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(attrs);
        }

        public KeyboardPopupRowView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Init(attrs);
        }

        public KeyboardPopupRowView(Context context, IAttributeSet attrs, int defStyle, int defStyleRes) : base(context, attrs, defStyle, defStyleRes)
        {
            Init(attrs);
        }
        
        public static float SCALE = 1.5f;

        protected void Init(IAttributeSet attrs)
        {
            SetWillNotDraw(false);
            bgPaint = new Paint(PaintFlags.AntiAlias);
            bgPaint.Color = BG;
            bgPaint.SetShadowLayer(10, 0, 0, Android.Graphics.Color.Black);

            // Uses a software layer so the shadow set on bgPaint is drawn under the rounded
            // rectangle.
            SetLayerType(LayerType.Software, bgPaint);
            // The popup starts hidden; IsHidden checks this same state.
            Visibility = ViewStates.Gone;
        }

        public void SetKeyboard(KeyboardView kv)
        {
            keyboard = kv;
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int keyMargin = keyboard.keyMargin;
            float scale = SCALE;
            int shadow = (int)(SHADOW_RADIUS * scale);
            // Example: with a key of 60x80 and the 1.5 scale, the shadow is 18, each key slot is
            // 90x120, and two keys give 36+180 = 216 by 18*2+120 = 156.
            int w = 2 * shadow;
            int keyWidth = (int)(keyboard.keyOuterWidth * scale);
            int keyHeight = (int)(keyboard.keyOuterHeight * scale);
            w += numKeys * keyWidth;
            int h = (2 * shadow) + keyHeight;
            
            SetMeasuredDimension(w, h);

            for (int i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);

                int widthSpec = MeasureSpec.MakeMeasureSpec(keyWidth, MeasureSpecMode.Exactly);
                int heightSpec = MeasureSpec.MakeMeasureSpec(keyHeight, MeasureSpecMode.Exactly);

                child.Measure(widthSpec, heightSpec);
            }
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            int shadow = (int)(SHADOW_RADIUS * SCALE);
            for (int i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);

                // Children are laid out side by side, starting inside the shadow border.
                left = shadow + (i * child.MeasuredWidth);
                top = shadow;
                right = left + child.MeasuredWidth;
                bottom = top + child.MeasuredHeight;

                child.Layout(left, top, right, bottom);
            }
        }

        /// <summary>
        /// Any exception, for example when v is not a KeyView, is swallowed, and Show returns
        /// without making the popup visible.
        /// </summary>
        public void Show(View v)
        {
            try
            {
                KeyView keyView = v as KeyView;
                
                numKeys = keyView.key.Secondary != null ? 2 : 1;
                
                KeyState primary = keyView.key.Primary;
                KeyState secondary = keyView.key.Secondary;
                // When swapped, the secondary variant comes first. A key without a secondary keeps
                // its primary as the only entry.
                if (keyboard.swapped)
                {
                    primary = keyView.key.Secondary != null ? keyView.key.Secondary : keyView.key.Primary;
                    secondary = keyView.key.Secondary != null ? keyView.key.Primary : null;
                }
                // When shifted, each variant is replaced by its Shift state if it has one.
                if (keyboard.shifted)
                {
                    if (primary.Shift != null) { primary = primary.Shift; }
                    if (secondary != null && secondary.Shift != null) { secondary = secondary.Shift; }
                }

                /** Get extra children into the view */
                RemoveAllViews();

                KeyPopupView pv = new KeyPopupView(Context, keyboard, keyView.key, primary);
                AddView(pv);

                if (keyView.key.Secondary != null)
                {
                    pv = new KeyPopupView(Context, keyboard, keyView.key, secondary);
                    AddView(pv);
                }
                /** End Get extra children */

                Measure(0, 0);

                // The Measure(0, 0) call above fills MeasuredWidth and MeasuredHeight through
                // OnMeasure, which ignores the specs it is given.
                int margin = (int)(keyboard.keyMargin * SCALE);
                int shadow = (int)(SHADOW_RADIUS * SCALE);
                int w = (int)(keyboard.keyOuterWidth * SCALE);
                int h = (int)(keyboard.keyOuterHeight * SCALE);

                var p = keyView.Parent as View;
                int l = p.Left + keyView.Left;
                // Centers the popup over the key. With a 60-pixel key, 90-pixel slots and an
                // 18-pixel shadow, l moves left by 18+15.
                l -= shadow + ((w - keyView.MeasuredWidth) / 2);  // Center it

                // Since MeasuredHeight is 2*shadow+h, this works out to the parent's top plus the
                // shadow.
                int t = p.Top - shadow - h + MeasuredHeight;
                int r = l + MeasuredWidth;
                int b = t + MeasuredHeight;

                offsetLeft = 0;

                // We're going outside right of screen, correct
                if (r > keyboard.MeasuredWidth)
                {
                    offsetLeft = (int)(((float)(numKeys - 1) * w) + (3.0f * margin));
                }
                // We're going outside left of screen, correct
                if (l < 0)
                {
                    offsetLeft = (int)(-3.0f * margin);
                }

                l -= offsetLeft;

                // Place just above the key, not with the shadow around it but with no space
                Layout(l, t, r, b);

                TranslationX = (float)(l);
                TranslationY = t;

                Visibility = ViewStates.Visible;
            }
            catch (Exception)
            {
            }
        }

        public void Hide()
        {
            key = null;
            activeKey = null;
            Visibility = ViewStates.Gone;
        }

        public bool IsHidden()
        {
            return Visibility == ViewStates.Gone;
        }

        /// <summary>
        /// x is measured from the popup's left edge. It moves right by one slot when the popup was
        /// shifted left, and a negative x is treated as -margin, which falls in slot 0. Example
        /// with 90-pixel slots and no offset: 30 selects slot 0 and 100 selects slot 1. The result
        /// is clamped to the existing children.
        /// </summary>
        public void Highlight(int x)
        {
            int keyMargin = (int)(keyboard.keyMargin * SCALE);
            int keyWidth = (int)(keyboard.keyOuterWidth * SCALE);

            if (offsetLeft > 0)
                x += keyWidth;
            else if (x < 0) //moved off the picture
                x = -keyMargin;

            int num = x / keyWidth;
            if (num >= ChildCount) { num = ChildCount - 1; }
            if (num < 0) { num = 0; }
            KeyPopupView pv = (KeyPopupView)GetChildAt(num);
            // Nothing changes when the same state is already active, which avoids redrawing on
            // every move event.
            if (activeKey != null && activeKey.state.Id == pv.state.Id)
            {
                return;
            }
            for (int i = 0; i < ChildCount; i++)
            {
                ((KeyPopupView)GetChildAt(i)).UnHighlight();
            }
            pv.Highlight();
            activeKey = pv;
        }

        protected override void OnDraw(Android.Graphics.Canvas canvas)
        {
            int shadow = (int)(SHADOW_RADIUS * SCALE);

            float l = (float)shadow;
            float t = (float)shadow;
            float r = (float)(MeasuredWidth - shadow);
            float b = (float)(MeasuredHeight - shadow);

            if ((int)Build.VERSION.SdkInt >= 21)
            {
                // Both branches draw the same shape: a rectangle inset by the shadow, with corner
                // radii equal to the shadow. The float overload needs API 21, so older versions
                // use RectF.
                canvas.DrawRoundRect(l, t, r, b, (float)shadow, (float)shadow, bgPaint);
            } else
            {
                canvas.DrawRoundRect(new RectF(l, t, r, b), (float)shadow, (float)shadow, bgPaint);
            }
        }
    }
}
