/*
 * Hosts the camera preview on a TextureView and hands its SurfaceTexture, with its width and
 * height, to the hosting CameraActivity once it becomes available. Size-change and update events
 * are ignored.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Android.Hardware.Camera2;
using Android.Media;
using Android.Util;
using Android.Support.V4.Content;
using Android.Support.V7.App;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Support.V4.View;
using Android.Graphics.Drawables;

using Java.Lang;
using Java.IO;
using Java.Util.Concurrent;
using Android.Hardware.Camera2.Params;
using Android.Provider;

namespace ZalleTo.Droid
{
    class CameraTextureView : TextureView, TextureView.ISurfaceTextureListener
    {
        protected CameraActivity activity;

        protected bool canDraw;

        public CameraTextureView(Context context) : base(context)
        {
            Init();
        }

        public CameraTextureView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
            Init();
        }

        public CameraTextureView(Context context, Android.Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Init();
        }
 
        /// <summary>
        /// Runs for every constructor. activity ends up null if the hosting context is not a
        /// CameraActivity.
        /// </summary>
        protected void Init()
        {
            activity = Context as CameraActivity;
            SurfaceTextureListener = this;
        }
        
        public void OnSurfaceTextureAvailable(SurfaceTexture surface, int width, int height)
        {
            // Called only once the texture exists, so the activity's camera setup receives a
            // surface that is ready to use.
            activity.LoadCamera(surface, width, height);
        }

        public void OnSurfaceTextureSizeChanged(SurfaceTexture surface, int width, int height)
        {
        }

        public void OnSurfaceTextureUpdated(SurfaceTexture surface)
        {
        }

        public bool OnSurfaceTextureDestroyed(SurfaceTexture surface)
        {
            // Returning true lets the TextureView release the SurfaceTexture itself after this
            // callback.
            return true;
        }
    }
}
