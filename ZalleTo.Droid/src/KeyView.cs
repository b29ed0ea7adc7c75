/*
 * Draws one keyboard key and turns touches on it into keyboard actions. Each KeyView is created by
 * KeyboardView with its Key, and on every draw it reads that parent's shared metrics and
 * swapped/shifted/shiftLock flags, so a flag change shows only after the key is invalidated. The
 * static colors are filled in by KeyboardView.Init, which runs before any key is built. On Down
 * the view records the held key on the keyboard and may show the activity's popup row; Move hides
 * the popup or highlights an entry. On Up the popup's active entry or this key goes through KeyUp
 * to KeyPressed, which changes keyboard mode, opens a dialog or publishes an EditorKey.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace ZalleTo.Droid
{
    public class KeyView : View, View.IOnTouchListener
    {
        public static int ShiftTouchDelay = 1000;
        /// <summary>
        /// Delay in milliseconds before the first repeated backspace; ShortTouchDelay is the gap
        /// between later repeats, so a held backspace fires at 800, 900, 1000 ms and so on.
        /// </summary>
        public static int LongTouchDelay = 800;
        public static int ShortTouchDelay = 100;
        public static Android.Graphics.Color BG_SHADOW;
        public static Android.Graphics.Color BG_NORMAL;
        public static Android.Graphics.Color BG_LIGHT;
        public static Android.Graphics.Color BG_DARK;
        public static Android.Graphics.Color FG_PRIMARYDARK;
        public static Android.Graphics.Color FG_PRIMARYLIGHT;
        public static Android.Graphics.Color FG_SECONDARY;
        public static Android.Graphics.Color FG_DARKSECONDARY;
        public static Android.Graphics.Color FG_GREEN;

        /// <summary>
        /// Owning keyboard, read for metrics, mode flags and downKeyId; only the constructor taking
        /// a KeyboardView sets it, and drawing and touch handling rely on it.
        /// </summary>
        protected KeyboardView keyboard;
        public Key key;

        public KeyView(Context context, IAttributeSet attrs) : base(context, attrs) { }


        public KeyView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        public KeyView(Context context, IAttributeSet attrs, int defStyle, int defStyleRes) : base(context, attrs, defStyle, defStyleRes) { }

        public KeyView(Context ctx, KeyboardView parent, Key k) : base(ctx)
        {
            // Needed so Android calls OnDraw for this view.
            SetWillNotDraw(false);
            keyboard = parent;
            key = k;
            // Voiceover text if present, else the id; OnDraw later rewrites this to follow the
            // swap state.
            ContentDescription = k.Primary.Voiceover ?? k.Primary.Id;
            // The view listens to its own touches, so every event reaches OnTouch.
            SetOnTouchListener(this);
            HapticFeedbackEnabled = true;
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int measuredWidth = MeasureSpec.GetSize(widthMeasureSpec);
            int measuredHeight = MeasureSpec.GetSize(heightMeasureSpec);
            SetMeasuredDimension(measuredWidth, measuredHeight);
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            KeyState ks = key.Primary;
            KeyState secondary = key.Secondary;
            int keyMargin = keyboard.keyMargin;
            int keyInnerWidth = keyboard.keyInnerWidth;
            int keyInnerHeight = keyboard.keyInnerHeight;

            // If swapped, changes to secondary value as primary and primary as secondary.
            if (keyboard.swapped)
            {
                // If secondary has value, maintain swap otherwise, primary remains primary
                ks = key.Secondary != null ? key.Secondary : key.Primary;
                // When swapped and a secondary exists, the two labels trade places; without a
                // secondary the primary stays and no small label is drawn.
                secondary = key.Secondary != null ? key.Primary : null;
                ContentDescription = key.Secondary != null ? key.Secondary.Voiceover ?? key.Secondary.Id : ContentDescription;
            }

            // If not swapped, remains the same as DefaultKey and Secondary
            else
            {
                ContentDescription = key.Primary.Voiceover ?? key.Primary.Id;
                // The unswapped branch keeps secondary as key.Secondary from above.
                ks = key.Primary;
            }

            // Change to shifted KeyState
            if (keyboard.shifted)
            {
                // If KS has shift state, set it
                if (ks.Shift != null)
                {
                    // Each label switches to its Shift state on its own; a state without a Shift
                    // variant keeps its normal text while shifted.
                    ks = ks.Shift;
                }

                // If secondary has shift, set it
                if (secondary != null && secondary.Shift != null)
                {
                    secondary = secondary.Shift;
                }
            }

            // Dp is converted to pixels and truncated to whole pixels before use as a corner
            // radius.
            float round = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, KeyboardView.roundRadius, Resources.DisplayMetrics);

            Paint p = new Paint(PaintFlags.AntiAlias);

            // Draw shadow
            int shadowLeft = keyMargin;
            int shadowTop = keyMargin;
            int shadowRight = MeasuredWidth - keyMargin;
            int shadowBottom = MeasuredHeight - keyMargin;
            // The shadow uses the same rectangle but extends 3% of the view height further down,
            // e.g. 3 px for a 100 px key, so it shows below the background drawn next.
            int shadowOffset = (int)(MeasuredHeight * 0.03f);
            p.Color = BG_SHADOW;
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop)
            {
                canvas.DrawRoundRect(shadowLeft, shadowTop, shadowRight, shadowBottom + shadowOffset, (int)round, (int)round, p);
            }
            else
            {
                canvas.DrawRoundRect(new RectF(shadowLeft, shadowTop, shadowRight, shadowBottom + shadowOffset), (int)round, (int)round, p);
            }


            // Draw the background         

            int left = keyMargin;
            int top = keyMargin;
            int right = MeasuredWidth - keyMargin;
            int bottom = MeasuredHeight - keyMargin;

            // Drawn after the shadow so only the shadow's extra bottom strip stays visible.
            p.Color = GetKeyBgColor(key.Style);
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop)
            {
                canvas.DrawRoundRect(left, top, right, bottom, (int)round, (int)round, p);
            }
            else
            {
                canvas.DrawRoundRect(new RectF(left, top, right, bottom), (int)round, (int)round, p);
            }


            // Draw the foreground text

            Paint textPaint = new Paint(PaintFlags.AntiAlias);
            textPaint.SetTypeface(KeyboardView.SyvilinOne);
            // The main label is half the inner height, with its baseline at top plus 75% of the
            // inner height; with keyMargin 5 and inner height 80 that is size 40 at y 65.
            textPaint.TextSize = keyInnerHeight * 0.5f;
            textPaint.Color = GetKeyFgColor(key);

            string character = GetCharacter(ks);
            int characterWidth = Convert.ToInt32(textPaint.MeasureText(character));
            int textLeft = (MeasuredWidth - characterWidth) / 2;
            int textBottom = (int)(top + keyInnerHeight * 0.75f);
            canvas.DrawText(character, textLeft, textBottom, textPaint);

            //Draw the secondary if present
            if (secondary != null)
            {
                textPaint.TextSize = keyInnerHeight * 0.25f;
                textPaint.Color = GetKeyFgColor(key, true);
                character = GetCharacter(secondary);
                characterWidth = Convert.ToInt32(textPaint.MeasureText(character));
                // Right-aligns the small label inside the inner width with a 1.5-margin inset,
                // e.g. left 5, inner width 60, text 10, margin 4 gives x = 5 + 60 - 10 - 6 = 49;
                // its baseline sits at 35% of the inner height.
                textLeft = (int)(left + (keyInnerWidth - characterWidth - (keyMargin * 1.5f)));
                canvas.DrawText(character, textLeft, keyInnerHeight * 0.35f, textPaint);
            }
        }

        /// <summary>
        /// The shift key under shift lock is always light, whatever its style. "light" and "green"
        /// both map to BG_LIGHT, "dark" maps to BG_DARK, and a null or other style keeps BG_NORMAL.
        /// </summary>
        protected Android.Graphics.Color GetKeyBgColor(string style)
        {
            Android.Graphics.Color color = BG_NORMAL;
            if (key.Primary.Id == "shift" && keyboard.shiftLock)
            {
                return BG_LIGHT;
            }
            switch (style)
            {
                case "light":
                    color = BG_LIGHT;
                    break;
                case "dark":
                    color = BG_DARK;
                    break;
                case "green":
                    color = BG_LIGHT;
                    break;
            }
            return color;
        }

        /// <summary>
        /// A null style is treated as empty. Secondary labels only distinguish "dark" from the
        /// rest, the locked shift key always gets the light primary color, and primary labels map
        /// "dark" and "green" to their own colors with everything else light.
        /// </summary>
        protected Android.Graphics.Color GetKeyFgColor(Key key, bool IsSecondary = false)
        {
            string style = "";
            if (key.Style != null)
            {
                style = key.Style;
            }
            if (IsSecondary)
            {
                return (style == "dark") ? FG_DARKSECONDARY : FG_SECONDARY;
            }
            else if (key.Primary.Id == "shift" && keyboard.shiftLock)
            {
                return FG_PRIMARYLIGHT;
            }
            else
            {
                Android.Graphics.Color color = FG_PRIMARYLIGHT;
                if (style == "dark")
                {
                    color = FG_PRIMARYDARK;
                }
                else if (style == "green")
                {
                    color = FG_GREEN;
                }
                return color;
            }
        }


        public bool OnTouch(View v, MotionEvent e)
        {
            // The hard cast requires the view's Context to be a ProblemActivity; any other context
            // throws InvalidCastException on the first touch.
            KeyboardPopupRowView popup = ((ProblemActivity)Context).kPopup;

            int xTouch = (int)e.GetX();
            int yTouch = (int)e.GetY();
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    // Starts hold tracking before the popup is shown, so backspace repeat begins
                    // even on keys that suppress the popup.
                    TrackLongPress();
                    if (!key.Suppresspopup)
                    {
                        popup.Show(v);
                    }
                    break;

                case MotionEventActions.Move:

                    // Calculate the hide offset once
                    float scale = KeyboardPopupRowView.SCALE;
                    int keyMargin = (int)(keyboard.keyMargin * scale);
                    int shadow = (int)(KeyboardPopupRowView.SHADOW_RADIUS * scale);
                    int popupWidth = (int)(keyboard.keyOuterWidth * scale);
                    int popupHeight = (int)(keyboard.keyOuterHeight * scale);

                    // Bounds are relative to this key: left extends past the key by one scaled
                    // margin plus the popup's offsetLeft, the top reaches one popup height plus
                    // shadow above it, the right edge spans all popup cells, and the bottom is the
                    // key's own bottom.
                    int left = -keyMargin - popup.offsetLeft;
                    int top = -popupHeight - shadow;
                    int right = popup.ChildCount * popupWidth;
                    int bottom = MeasuredHeight;

                    if (xTouch < left || yTouch < top || xTouch > right || yTouch > bottom)
                    {
                        // Leaving that area hides the popup and consumes the event, so a later Up
                        // with no active entry sends this key itself.
                        popup.Hide();
                        return true;
                    }
                    // Highlighting only tracks while the finger is above the key (y below 0) and
                    // within one popup height, and only if the popup is visible.
                    if (!popup.IsHidden() && yTouch < 0 && yTouch > -popupHeight)
                    {
                        popup.Highlight(xTouch);
                    }
                    break;

                case MotionEventActions.Up:

                    // Stop tracking on finger up
                    keyboard.downKeyId = "";

                    // If there's an active popup, it's implicitly chosen
                    if (popup.activeKey != null)
                    {
                        // Clearing downKeyId just before this also makes any pending backspace
                        // repeat stop at its next check.
                        popup.activeKey.KeyUp();
                    }
                    else
                    {
                        // Passing swapped sends the label currently shown large, which is the
                        // secondary state when the keyboard is swapped.
                        KeyUp(keyboard.swapped);
                    }
                    popup.Hide();
                    break;

                case MotionEventActions.Cancel:
                    // Cancel ends hold tracking and the popup without sending any key.
                    keyboard.downKeyId = "";
                    popup.Hide();
                    break;

                default:
                    // Actions other than these four are reported as not handled.
                    return false;
            }
            return true;
        }

        public void TrackLongPress()
        {
            // Only one held key is tracked at a time; a second Down while an id is recorded is
            // ignored until Up, Cancel or LoadKeyboard clears it.
            if (!string.IsNullOrEmpty(keyboard.downKeyId))
            {
                return;
            }
            
            // User has their finger down on the key and its not a shift-touch.
            keyboard.downKeyId = key.Primary.Id;

            if (key.Primary.Id == "backspace")
            {
                BackspaceWait(true);
            }
        }

        /// <summary>
        /// Repeats backspace for as long as downKeyId stays "backspace": first it waits
        /// LongTouchDelay, then it sends one key and calls itself with ShortTouchDelay. A quick tap
        /// deletes only once, through the Up handler, because Up clears the id before the 800 ms
        /// check.
        /// </summary>
        public async void BackspaceWait(bool first = false)
        {
            await Task.Delay(first ? LongTouchDelay : ShortTouchDelay);
            if (keyboard.downKeyId == "backspace")
            {
                // Repeats always send the primary state, with shift applied if set, whatever the
                // swap state.
                KeyUp();
                BackspaceWait();
            }
        }

        protected virtual void KeyUp(bool secondary = false)
        {
            // The secondary is used only when asked for and present; shift then applies to
            // whichever state was chosen.
            KeyState ks = secondary && key.Secondary != null ? key.Secondary : key.Primary;
            if (keyboard.shifted && ks.Shift != null)
            {
                ks = ks.Shift;
            }
            KeyPressed(ks);
        }

        protected void KeyPressed(KeyState ks)
        {
            // `as` yields null for a non-ProblemActivity context; the dialog and output branches
            // below use the result directly.
            ProblemActivity problemActivity = Context as ProblemActivity;

            PerformHapticFeedback(FeedbackConstants.KeyboardTap);
            
            // Mode and dialog ids are handled here; every other id becomes an EditorKey published
            // on the activity's Chat.
            switch (ks.Id)
            {
                case "num":
                    keyboard.BuildKeyboard(KeyboardType.Small);
                    break;
                case "abc":
                    keyboard.BuildKeyboard(KeyboardType.Qwerty);
                    break;
                case "swap":
                    keyboard.Swap();
                    break;
                case "shift":
                    keyboard.Shift();
                    break;
                case "matrix":
                    problemActivity.ShowMatrixDialog();
                    break;
                case "trig":
                    problemActivity.ShowTrigDialog();
                    break;
                case "periodicTable":
                    problemActivity.ShowPeriodicTableDialog();
                    break;
                default:
                    // A character of "'" is published as an empty string, while its id and keycode
                    // are still sent.
                    string character = ks.Character == "'" ? "" : ks.Character;
                    EditorKey editorKey = new EditorKey();
                    editorKey.id = ks.Id;
                    editorKey.code = ks.Keycode;
                    editorKey.character = character;
                    problemActivity.Chat.Publish("keyboard/output", editorKey);
                    // Plain shift is one-shot: the first character typed clears it, but shift lock
                    // survives.
                    if (keyboard.shifted && !keyboard.shiftLock)
                    {
                        keyboard.ShiftOff();
                    }
                    break;
            }
        }

        /// <summary>
        /// Falls back from Character to Uni and finally to "#", so a key always draws some label.
        /// </summary>
        protected string GetCharacter(KeyState ks)
        {
            if (!string.IsNullOrEmpty(ks.Character))
            {
                return ks.Character;
            }
            else if (!string.IsNullOrEmpty(ks.Uni))
            {
                return ks.Uni;
            }
            return "#";
        }
    }
}
