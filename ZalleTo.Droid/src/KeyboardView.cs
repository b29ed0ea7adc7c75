/*
 * Hosts the on-screen keyboard. It loads a subject's layout JSON from assets, builds a
 * KeyboardRowView of KeyView children for each row, and keeps the metrics and mode flags those
 * children read while measuring, drawing and handling touches. Every constructor runs Init, which
 * loads the font and shared colors into static fields and then loads the configured subject's
 * keyboard. OnMeasure derives the margin and per-key sizes from its own size and the active
 * layout's MaxCols and row count. Swap and the shift methods change flags and invalidate every key
 * so the labels redraw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZalleTo.Droid
{
    public class KeyboardView : LinearLayout
    {

        public const string JSON_PATH = "keyboard/";
        /// <summary>
        /// The key margin is 1% of the smaller of the keyboard's width and height.
        /// </summary>
        public const float marginRatio = 0.01f;
        public const float roundRadius = 6;
        /// <summary>
        /// The keyboard takes 40% of the offered height in portrait and 60% (next constant) in
        /// landscape.
        /// </summary>
        public const float portraitHeightRatio = 0.4f;
        public const float landscapeHeighRatio = 0.6f;
        public const float maxWidth = 600;
        /// <summary>
        /// Keyboard background color, read in Init from the view's background attribute and shared
        /// with popup cells.
        /// </summary>
        public static Android.Graphics.Color BG;
        public static Android.Graphics.Typeface SyvilinOne;

        /// <summary>
        /// Outer sizes are the full cell a key occupies; inner sizes are the outer sizes minus two
        /// margins.
        /// </summary>
        public int keyOuterWidth { get; set; }
        public int keyInnerWidth { get; set; }
        public int keyOuterHeight { get; set; }
        public int keyInnerHeight { get; set; }
        public int keyMargin { get; set; }

        public bool swapped { get; set; }

        public bool shifted { get; set; }

        public bool shiftLock { get; set; }

        public string subject { get; set; }

        protected KeyboardMaster keyboards { get; set; }

        public Keyboard keyboard { get; set; }
        /// <summary>
        /// One list of KeyViews per row, in the same order as the row children; OnMeasure indexes
        /// it by child position.
        /// </summary>
        protected List<List<KeyView>> keyLayout { get; set; }
        protected bool isPortrait { get; set; }

        public bool isAnimating { get; set; }
        public int oldHeight { get; set; }


        /// <summary>
        /// Primary id of the key currently held, or "" when none; KeyView sets it on Down and
        /// clears it on Up or Cancel.
        /// </summary>
        public string downKeyId { get; set; }

        protected bool IsPortrait { get; set; }



        public KeyboardView(Context context, IAttributeSet attrs) : base(context, attrs) { Init(attrs); }


        public KeyboardView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { Init(attrs); }

        public KeyboardView(Context context, IAttributeSet attrs, int defStyle, int defStyleRes) : base(context, attrs, defStyle, defStyleRes) { Init(attrs); }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int measuredWidth = MeasureSpec.GetSize(widthMeasureSpec);
            int measuredHeight = MeasureSpec.GetSize(heightMeasureSpec);

            // Orientation is judged from the offered space, not the screen: taller than wide means
            // portrait.
            IsPortrait = measuredHeight > measuredWidth;

            if (IsPortrait)
            {
                measuredHeight = (int)(measuredHeight * portraitHeightRatio);
            }

            else
            {
                measuredHeight = (int)(measuredHeight * landscapeHeighRatio);
            }
            // E.g. 1080 wide and 1920 offered in portrait: the height becomes 768, and keyMargin
            // is (int)7.68 = 7.
            keyMargin = (int)(Math.Min(measuredWidth, measuredHeight) * marginRatio);

            // Calculate the widths and heights available for the keys
            int availableMargin = 2 * keyMargin;
            // Continuing that example with MaxCols 10 and 5 rows: outer width (1080 - 14) / 10 =
            // 106, inner 92; outer height (768 - 14) / 5 = 150, inner 136. MaxCols and the row
            // count must be non-zero, since integer division by zero throws.
            keyOuterWidth = (measuredWidth - availableMargin) / keyboard.MaxCols;
            keyInnerWidth = keyOuterWidth - availableMargin;
            keyOuterHeight = (measuredHeight - availableMargin) / keyboard.Rows.Count;
            keyInnerHeight = keyOuterHeight - availableMargin;
            SetMeasuredDimension(measuredWidth, measuredHeight);

            for (int i = 0; i < ChildCount; i++)
            {
                int rowWidth = 0;
                int numKeys = 0;
                // Each row is measured exactly to the sum of its keys' spans times the outer
                // width, so shorter rows come out narrower than the keyboard.
                foreach (var k in keyLayout[i])
                {
                    int span = k.key.Span == null ? 1 : Convert.ToInt32(k.key.Span);
                    rowWidth += span * keyOuterWidth;
                    numKeys++;
                }
                int rowHeight = keyOuterHeight;
                var child = GetChildAt(i);
                int childWidth = MeasureSpec.MakeMeasureSpec(rowWidth, MeasureSpecMode.Exactly);
                int childHeight = MeasureSpec.MakeMeasureSpec(rowHeight, MeasureSpecMode.Exactly);
                child.Measure(childWidth, childHeight);
            }
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {

            // Layout top to bottom
            for (int i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                // Rows are centred horizontally and stacked from one margin below the top, each
                // one row height lower than the last.
                left = (MeasuredWidth - child.MeasuredWidth) / 2;
                top = (i * child.MeasuredHeight) + keyMargin;
                right = left + child.MeasuredWidth;
                bottom = top + child.MeasuredHeight;
                child.Layout(left, top, right, bottom);
            }
        }

        /// <summary>
        /// Order matters: the font and all static colors are set before LoadKeyboard builds any key
        /// that draws with them.
        /// </summary>
        public void Init(IAttributeSet attrs)
        {
            SetWillNotDraw(false);
            // Reloaded into the static field on each construction, and shared by all keys and
            // popup cells.
            SyvilinOne = Android.Graphics.Typeface.CreateFromAsset(Context.Assets, "css/fonts/Syvilin.otf");
            // The background attribute must name a color resource, because its id is passed to
            // ContextCompat.GetColor.
            global::Android.Content.Res.TypedArray styles = base.Context.ObtainStyledAttributes(attrs, new int[] { Android.Resource.Attribute.Background });
            int backgroundId = styles.GetResourceId(0, -1);
            styles.Recycle();
            BG = new Android.Graphics.Color(Android.Support.V4.Content.ContextCompat.GetColor(base.Context, backgroundId));

            KeyView.BG_SHADOW = new Android.Graphics.Color(Android.Support.V4.Content.ContextCompat.GetColor(base.Context, Resource.Color.mw_bg_keyshadow));
            KeyView.BG_NORMAL = new Android.Graphics.Color(Android.Support.V4.Content.ContextCompat.GetColor(base.Context, Resource.Color.mw_bg_key));
            KeyView.BG_LIGHT = new Android.Graphics.Color(Android.Support.V4.Content.ContextCompat.GetColor(base.Context, Resource.Color.mw_bg_key_light));
            KeyView.BG_DARK = new Android.Graphics.Color(Android.Support.V4.Content.ContextCompat.GetColor(base.Context, Resource.Color.mw_bg_key_dark));

            KeyView.FG_PRIMARYDARK = new Android.Graphics.Color(Android.Support.V4.Content.ContextCompat.GetColor(base.Context, Resource.Color.mw_fg_key_primary_dark));
            KeyView.FG_PRIMARYLIGHT = new Android.Graphics.Color(Android.Support.V4.Content.ContextCompat.GetColor(base.Context, Resource.Color.mw_fg_key_primary_light));
            KeyView.FG_SECONDARY = new Android.Graphics.Color(Android.Support.V4.Content.ContextCompat.GetColor(base.Context, Resource.Color.mw_fg_key_secondary));
            KeyView.FG_DARKSECONDARY = new Android.Graphics.Color(Android.Support.V4.Content.ContextCompat.GetColor(base.Context, Resource.Color.mw_fg_key_dark_secondary));
            KeyView.FG_GREEN = new Android.Graphics.Color(Android.Support.V4.Content.ContextCompat.GetColor(base.Context, Resource.Color.mw_fg_key_green));

            //Read the keyboard from the json
            LoadKeyboard(Config.Get("subject"), false);
        }

        public void LoadKeyboard(string subject = "", bool invalidate = true)
        {
            subject = Globals.StripSubject(subject);
            // Only the comparison is case-insensitive: any casing of "graphing" maps to "graph",
            // while other subjects keep their case in the file name, e.g. "algebra" reads
            // keyboard/algebra.json.
            subject = subject.ToLower() == "graphing" ? "graph" : subject;

            // Load up our keyboard's JSON
            string fileName = JSON_PATH + subject + ".json";
            string text = "";
            // Assets.Open throws if no JSON file exists for the subject.
            using (var streamReader = new StreamReader(Context.Assets.Open(fileName)))
            {
                text = streamReader.ReadToEnd();
            }
            keyboards = KeyboardMaster.Create(text);
            // Clears any held-key id so tracking on the new keys is not blocked by a stale value.
            downKeyId = "";
            // A freshly loaded subject always starts on the numeric layout, not the qwerty one.
            BuildKeyboard(KeyboardType.Small);

            if (invalidate)
            {
                PostInvalidate();
            }
        }

        /// <summary>
        /// Qwerty is chosen only on request; otherwise the Small or Large layout is picked from the
        /// screen's orientation, not this view's size. The Context must be a ProblemActivity for
        /// the display lookup.
        /// </summary>
        public void BuildKeyboard(KeyboardType type)
        {

            DisplayMetrics disp = new DisplayMetrics();
            (Context as ProblemActivity).WindowManager.DefaultDisplay.GetMetrics(disp);

            // The next test picks the small layout when the screen is taller than wide and the
            // large layout otherwise.
            int screenHeightPixels = disp.HeightPixels;
            int screenWidthPixels = disp.WidthPixels;

            if (type == KeyboardType.Qwerty)
            {
                keyboard = keyboards.Qwerty;
                keyboard.Type = KeyboardType.Qwerty;
            }
            else if (screenWidthPixels < screenHeightPixels)
            {
                keyboard = keyboards.Small;
                keyboard.Type = KeyboardType.Small;
            }
            else
            {
                keyboard = keyboards.Large;
                keyboard.Type = KeyboardType.Small;
            }

            // Building any layout resets swap and both shift flags, so switching layouts drops
            // those modes.
            swapped = false;
            shifted = false;
            shiftLock = false;

            // The old rows are removed and keyLayout is rebuilt in parallel, keeping the two in
            // the same order for OnMeasure.
            RemoveAllViews();
            keyLayout = new List<List<KeyView>>();
            int rowIdx = 0;
            foreach (var row in keyboard.Rows)
            {
                keyLayout.Add(new List<KeyView>());
                var layout = new KeyboardRowView(base.Context, this, rowIdx);
                AddView(layout);
                int keyIdx = 0;
                foreach (var k in row)
                {
                    var keyView = new KeyView(base.Context, this, k);
                    keyLayout[rowIdx].Add(keyView);
                    layout.AddView(keyView);
                    keyIdx++;
                }
                rowIdx++;
            }
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            Paint p = new Paint(PaintFlags.AntiAlias);
            p.Color = BG;
            // Fills the whole view with BG behind the rows and keys.
            canvas.DrawRect(0, 0, MeasuredWidth, Height, p);
        }

        /// <summary>
        /// Each key is invalidated directly because the rows draw nothing, and keys only read the
        /// mode flags inside their own OnDraw.
        /// </summary>
        protected void InvalidateKeys()
        {
            for (int row = 0; row < ChildCount; row++)
            {
                var child = (KeyboardRowView)GetChildAt(row);
                for (int key = 0; key < child.ChildCount; key++)
                {
                    ((KeyView)child.GetChildAt(key)).Invalidate();
                }
            }
        }

        /// <summary>
        /// Adds up span widths, counting a null or empty span as 1, e.g. spans "", "2", null give
        /// 4.
        /// </summary>
        protected int CountRowCols(List<Key> row)
        {
            int cols = 0;

            foreach (Key key in row)
            {
                int keySpan = string.IsNullOrEmpty(key.Span) ? 1 : Convert.ToInt32(key.Span);
                cols += keySpan;
            }
            return cols;
        }

        public void Swap()
        {
            // Flips the flag; keys then swap their large and small labels on redraw.
            swapped = swapped ? false : true;
            this.PostInvalidate();
            this.InvalidateKeys();
        }

        /// <summary>
        /// A shift key cycles through three states: off, then one-shot shift (cleared by the next
        /// typed character), then shift lock, then off again.
        /// </summary>
        public void Shift()
        {
            if (shiftLock)
            {
                shifted = false;
                shiftLock = false;
            }
            else if (shifted)
            {
                shiftLock = true;
            }
            else
            {
                shifted = true;
            }
            this.PostInvalidate();
            InvalidateKeys();
        }

        /// <summary>
        /// Toggles lock and shift together, skipping the one-shot step.
        /// </summary>
        public void ShiftLock()
        {
            if (shiftLock)
            {
                shiftLock = false;
                shifted = false;
            }
            else
            {
                shiftLock = true;
                shifted = true;
            }
            this.PostInvalidate();
            InvalidateKeys();
        }

        /// <summary>
        /// Clears both flags whatever their previous state and redraws the keys.
        /// </summary>
        public void ShiftOff()
        {
            shifted = false;
            shiftLock = false;
            this.PostInvalidate();
            InvalidateKeys();
        }

        /// <summary>
        /// Builds an object-literal string from the values as given, with a null keycode written as
        /// -1, e.g. ("plus", "+", null) gives { id: "plus", character: "+", keycode: -1 }.
        /// </summary>
        public static string EncodeKey(string id, string character, int? keycode)
        {
            if (keycode == null)
            {
                keycode = -1;
            }
            return "{ id: \"" + id + "\", character: \"" + character + "\", keycode: " + keycode + " }";
        }


    }
}
