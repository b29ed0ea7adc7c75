/*
 * Renders an IconButton as a themed AppCompat button with a transparent background and draws an
 * icon glyph on top of it. The icon is the icon_graph string resource, drawn in a custom typeface
 * loaded from assets into a static field. On each element change the renderer moves its
 * property-change handler to the new element and rebuilds the paint. Any later property change
 * invalidates the view, and OnDraw repaints the glyph at a fixed offset inside a 50 dp box.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Util;
using Android.Support.V7.View;
using Android.Support.V7.Widget;

using Xamarin.Forms.Platform.Android.AppCompat;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(ZalleTo.IconButton), typeof(ZalleTo.Droid.IconButtonRenderer))]

namespace ZalleTo.Droid
{
    public class IconButtonRenderer : Xamarin.Forms.Platform.Android.AppCompat.ButtonRenderer
    {
        /// <summary>
        /// Loaded once and shared by every renderer instance; if loading fails it stays null, so
        /// the next instance tries again.
        /// </summary>
        public static Typeface SyvilinOne;
        private IconButton Button;
        private Paint iconPaint;

        public IconButtonRenderer() : base()
        {
            Init();
        }

        public IconButtonRenderer(ContextCompat context)
        {
            Init();
        }

        private void Init()
        {
            // Without this the view would skip OnDraw and the glyph would never be painted.
            SetWillNotDraw(false);
            SetBackgroundColor(global::Android.Graphics.Color.Transparent);
            if (SyvilinOne == null)
            {
                try
                {
                    SyvilinOne = Typeface.CreateFromAsset(Context.Assets, "css/fonts/Syvilin.otf");
                }
                catch (Exception _e)
                {
                    System.Console.WriteLine("Could not get typeface: " + _e.Message);
                }
            }
        }

        protected override global::Android.Support.V7.Widget.AppCompatButton CreateNativeControl()
        {
            // The button is built inside a theme wrapper and also gets ButtonStyle as its default
            // style, so its look comes from that style resource.
            var ctw = new ContextThemeWrapper(Context, Resource.Style.ButtonStyle);
            return new AppCompatButton(ctw, null, Resource.Style.ButtonStyle);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Button> e)
        {
            base.OnElementChanged(e);

            // The handler is moved from the old element to the new one, so only one stays hooked.
            if (e.OldElement != null)
            {
                e.OldElement.PropertyChanged -= InvalidateOnPropertyChanged;
            }

            if (e.NewElement == null)
            {
                return;
            }

            e.NewElement.PropertyChanged += InvalidateOnPropertyChanged;

            Button = (e.NewElement as IconButton);

            // The icon is sized from a 50 dp box: at density 2 this is 100 px, which gives a text
            // size of 90 px.
            var pixels = LayoutHelper.ConvertDpToPixels(50.0f);

            ///set up the paint used to draw the icon, including typeface, color and size
            iconPaint = new Paint(PaintFlags.AntiAlias);
            iconPaint.SetStyle(Paint.Style.Fill);
            iconPaint.Color = new Color(ContextCompat.GetColor(Context, Resource.Color.icon_button_color));
            iconPaint.SetTypeface(IconButtonRenderer.SyvilinOne);
            iconPaint.TextSize = pixels * 0.9f;
        }

        /// <summary>
        /// Every property change on the element, whether or not it is related to the icon, triggers
        /// a redraw.
        /// </summary>
        private void InvalidateOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            Invalidate();
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            // At density 2 the box is 100 px, so the glyph starts 5 px from the left and its
            // baseline sits 80 px down.
            var pixels = LayoutHelper.ConvertDpToPixels(50.0f);
            var paddingX = pixels * 0.05f;
            var paddingY = pixels * 0.8f;

            canvas.DrawText(Context.GetString(Resource.String.icon_graph), paddingX, paddingY, iconPaint);
        }
    }
}
