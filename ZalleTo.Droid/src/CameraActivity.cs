/*
 * Runs a full-screen portrait Camera2 screen that shows a live preview from the first back-facing
 * lens, lets the user toggle a torch and take one JPEG still, and hands that still to a follow-up
 * activity. Control moves through callbacks: OnResume starts a handler thread and calls
 * LoadSurface, LoadCamera picks sizes and opens the camera, CameraStateCallback.OnOpened calls
 * BeginPreviewSession, CameraSessionStateCallback.OnConfigured calls BeginPreview, and a shutter
 * tap runs CaptureStill, whose image reaches OnJpegImageAvailableListener and then ProcessImage.
 * Camera callbacks are posted to the shared handler, so OpenBackgroundThread must run before
 * LoadCamera, and OnPause closes the camera before stopping the thread. ProcessImage writes the
 * still to a file and starts the next activity with request code 54; an Ok result from it is
 * passed back and this screen finishes.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Graphics;
using Android.Content.PM;
using Android.Hardware.Camera2;
using Android.Hardware.Camera2.Params;
using Android.Media;
using Android.Telecom;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Java.Nio;
using Java.IO;
using Plugin.CurrentActivity;
using Android.Support.Design.Widget;

namespace ZalleTo.Droid
{
    [Activity(Theme = "@style/Theme.Syvilin", ScreenOrientation = ScreenOrientation.Portrait)]
    public class CameraActivity : AppCompatActivity
    {
        public const int ActivityId = 8;
        public const ImageFormatType DefaultOutputFormatType = ImageFormatType.Jpeg;
        /// <summary>
        /// Exclusive upper bound on width times height for the still size chosen by SetImageSize;
        /// 1280x720 (921600 pixels) passes, 1920x1080 (2073600) does not.
        /// </summary>
        public const int ImageSizeLimit = 1000000;
        /// <summary>
        /// Maps display rotation in degrees, as GetDisplayRotation returns it, to the value
        /// CaptureStill sets as the JPEG orientation; every value GetDisplayRotation can return is
        /// a key, so that lookup cannot miss.
        /// </summary>
        public static Dictionary<int, int> ImageOrientations = new Dictionary<int, int>() 
        { 
            { 0, 90 },
            { 90, 0 },
            { 180, 270 },
            { 270, 180 }
        };


        /// <summary>
        /// Filled from string resources in Init; ToggleFlash swaps the button text between them.
        /// </summary>
        public static string strFlashOn, strFlashOff; //Text for the flash toggle button

        protected bool hasCamera2;
        protected int cameraState;
        /// <summary>
        /// Read by BeginPreview to choose torch or off; it starts false, so the first preview has
        /// no flash.
        /// </summary>
        protected bool useFlash;
        protected bool SaveImage;

        protected CameraManager cmManager = null;
        protected CameraDevice cdCamera = null;
        protected CameraCaptureSession captureSession = null;
        protected TextureView tvPreview = null;
        protected SurfaceTexture stSurface = null;
        protected SyvilinTextView tvFlash = null;
        protected SyvilinTextView tvShutter = null;
        protected SyvilinTextView tvCrosshair = null;
        protected CoordinatorLayout clSnackbar;
        protected ProgressDialog pd;

        /// <summary>
        /// Built from the texture in LoadCamera; it is declared as a session output and is the
        /// target of every repeating preview request.
        /// </summary>
        protected Surface surface;

        protected StreamConfigurationMap map;
        protected CameraCharacteristics settings;
        protected Size previewSize;
        protected Size imageSize;
        /// <summary>
        /// Preview dimensions oriented by SetRotation. LoadSurface passes the current values into
        /// LoadCamera, so on a fresh instance they start at zero, and then every output size passes
        /// the filter in GetPreferredPreviewSize.
        /// </summary>
        protected int stWidth, stHeight;
        /// <summary>
        /// Short side over long side of the display, set in Init; e.g. a 1080x1920 screen gives
        /// 0.5625, which SetImageSize compares with each size's height/width.
        /// </summary>
        protected decimal aspectRatio;
        /// <summary>
        /// Stays 0 unless SetOutputFormatType finds JPEG among the camera's formats.
        /// </summary>
        protected int outputFormatType;
        /// <summary>
        /// Kept from the last BeginPreview so LockFocus can reuse the preview request.
        /// </summary>
        protected CaptureRequest.Builder requestBuilder;
        protected string[] supportedOutputFormats;

        protected SyvilinProgressFragment progressDialog;
        protected bool InPreTutorSession;
        protected bool InTutorSession;
        protected RelativeLayout layTutorial;
        protected OverlayView TutorialOverlay;

        protected override void OnCreate(Bundle bundle)
        {
            RequestWindowFeature(WindowFeatures.NoTitle);
            Window.SetFlags(WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);

            base.OnCreate(bundle);
            // The starting intent must carry an extras bundle, as Extras is dereferenced directly.
            // Only the exact string "true" counts here, while the two tutorial flags compare
            // against "True", the form bool.ToString produces and ProcessImage sends on.
            SaveImage = (Intent.Extras.GetString("SaveImage") ?? "").Equals("true");
            InPreTutorSession = (Intent.Extras.GetString("InPreTutorSession") ?? "").Equals("True");
            InTutorSession = (Intent.Extras.GetString("InTutorSession") ?? "").Equals("True");
            Init();
        }
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // 54 is the request code ProcessImage uses; only an Ok result from that activity is
            // forwarded as this activity's result before it closes, and any other result leaves
            // the camera screen open.
            if (requestCode == 54 && resultCode == Result.Ok)
            {
                SetResult(Result.Ok, data);
                Finish();
            }

            base.OnActivityResult(requestCode, resultCode, data);
        }
        protected void Init()
        {
            int hwidth = Resources.DisplayMetrics.WidthPixels;
            int hheight = Resources.DisplayMetrics.HeightPixels;
            // Swaps the values so hwidth is the long side, keeping aspectRatio at most 1 however
            // the device reports them; e.g. 1080x2340 gives 1080/2340 ≈ 0.4615.
            if (hwidth < hheight)
            {
                hwidth = Resources.DisplayMetrics.HeightPixels;
                hheight = Resources.DisplayMetrics.WidthPixels;
            }
            aspectRatio = decimal.Divide((decimal)hheight, (decimal)hwidth);
            // These callbacks go into static fields, so the most recently created instance is the
            // one they call back into.
            cameraStateCallback = new CameraStateCallback(this);
            cameraSessionStateCallback = new CameraSessionStateCallback(this);
            cameraSessionCaptureCallback = new CameraSessionCaptureCallback(this);
            imageAvailableListener = new OnJpegImageAvailableListener(this);

            strFlashOn = GetString(Resource.String.CameraTextFlashOn);
            strFlashOff = GetString(Resource.String.CameraTextFlashOff);

            // The views below can only be found after the layout is set.
            SetContentView(Resource.Layout.camera_photo);

            tvPreview = FindViewById<TextureView>(Resource.Id.camphoto_texture);
            tvFlash = FindViewById<SyvilinTextView>(Resource.Id.camphoto_flash);
            tvShutter = FindViewById<SyvilinTextView>(Resource.Id.camphoto_shutter);
            tvCrosshair = FindViewById<SyvilinTextView>(Resource.Id.camphoto_crosshair);

            clSnackbar = FindViewById<CoordinatorLayout>(Resource.Id.camphoto_snackbar);
            layTutorial = FindViewById<RelativeLayout>(Resource.Id.camphoto_layTutorial);

            //Button to toggle the flash, on/off
            tvFlash.Click += (a, b) => { ToggleFlash(); };

            // Taps are ignored until BeginPreview has stored a session, so CaptureStill always
            // finds one.
            tvShutter.Click += (a, b) => { if (captureSession == null) { return; } CaptureStill(); ShowLoading(); };

            // Tapping anywhere on the tutorial overlay hides it and records it as completed.
            layTutorial.Click += (a, b) => { HideTutorial(); };
        }
        protected override void OnResume()
        {
            AnalyticsHelper.SetTracker(this);
            AnalyticsHelper.SetUncaughtExceptionReporting();

            // The handler thread must exist before LoadSurface, because LoadCamera passes handler
            // to OpenCamera and the later callbacks are posted to it.
            OpenBackgroundThread();
            LoadSurface();
            base.OnResume();
        }
        protected override void OnPause()
        {
            // Session and camera are closed before the handler thread they report on is stopped,
            // the reverse of OnResume.
            UnloadCamera();
            CloseBackgroundThread();
            base.OnPause();
        }

        public void LoadSurface()
        {
            // If the texture is ready, the camera opens at once; otherwise the view itself, cast
            // to the listener interface, is assigned as the texture listener and no camera is
            // opened here.
            if (tvPreview.IsAvailable)
            {
                stSurface = tvPreview.SurfaceTexture;
                LoadCamera(stSurface, stWidth, stHeight);
                return;
            }
            tvPreview.SurfaceTextureListener = tvPreview as TextureView.ISurfaceTextureListener;
        }
        public void LoadCamera(SurfaceTexture texture, int width, int height)
        {
            stSurface = texture;
            // A new Surface wraps the texture each time the camera is loaded.
            surface = new Surface(stSurface);

            // Must run before size selection, since it fills stWidth and stHeight used by
            // GetPreferredPreviewSize and TransformImage.
            SetRotation(width, height);

            string cameraId = "";

            cmManager = (CameraManager)GetSystemService(Context.CameraService);
            string[] idList = cmManager.GetCameraIdList();
            // With no camera at all the activity reports Canceled and finishes.
            if (idList.Length == 0)
            {
                Snackbar.Make(clSnackbar, GetString(Resource.String.CameraStreamsUnexpected), Snackbar.LengthShort).Show();
                SetResult(Result.Canceled);
                Finish();
                return;
            }

            // Takes the first camera whose lens faces back; if none does, cameraId keeps its
            // initial value.
            foreach (string _cameraId in idList)
            {
                CameraCharacteristics chars = cmManager.GetCameraCharacteristics(_cameraId);
                if (((int)chars.Get(CameraCharacteristics.LensFacing)) == (int)LensFacing.Back)
                {
                    cameraId = _cameraId;
                    break;
                }
            }
            settings = cmManager.GetCameraCharacteristics(cameraId);

            map = (StreamConfigurationMap)settings.Get(CameraCharacteristics.ScalerStreamConfigurationMap);
            // The format must be chosen before asking the map for output sizes, because those
            // sizes depend on it.
            SetOutputFormatType();
            Size[] outputSizes = map.GetOutputSizes(outputFormatType);
            SetImageSize(outputSizes);
            // The same size list serves both the still size and the preview size.
            previewSize = GetPreferredPreviewSize(outputSizes, stWidth, stHeight);
            // Makes the texture's buffers match the chosen preview size, which TransformImage then
            // fits into the view.
            stSurface.SetDefaultBufferSize(previewSize.Width, previewSize.Height);
            TransformImage(stWidth, stHeight);

            try
            { 
                // Opening is asynchronous: on success CameraStateCallback.OnOpened runs on the
                // handler thread and sets up the session.
                cmManager.OpenCamera(cameraId, cameraStateCallback, handler); 
            }
            catch (CameraAccessException cae) 
            { 
                Globals.LogException("SyvilinMobile.Droid.CameraActivity.LoadCamera", cae);
                Snackbar.Make(clSnackbar, GetString(Resource.String.CameraStreamsUnexpected), Snackbar.LengthShort).Show();
                SetResult(Result.Canceled);
                Finish();
            }
            catch(Java.Lang.SecurityException se) //from cmManager.OpenCamera()
            { 
                Globals.LogException("SyvilinMobile.Droid.CameraActivity.LoadCamera", se);
                Snackbar.Make(clSnackbar, GetString(Resource.String.CameraStreamsAccessFailed), Snackbar.LengthShort).Show();
                SetResult(Result.Canceled);
                Finish();
            }
        }
        /// <summary>
        /// Converts a display rotation to degrees, using the current display when none is given;
        /// any other value yields 0.
        /// </summary>
        protected int GetDisplayRotation(SurfaceOrientation? check = null)
        {
            SurfaceOrientation orientation = check ?? WindowManager.DefaultDisplay.Rotation;
            switch (orientation)
            {
                case SurfaceOrientation.Rotation0: return 0;
                case SurfaceOrientation.Rotation90: return 90;
                case SurfaceOrientation.Rotation180: return 180;
                case SurfaceOrientation.Rotation270: return 270;
            }
            return 0;
        }
        protected void SetRotation(int width, int height)
        {
            int rotation = GetDisplayRotation();
            // Decided from the display rotation alone. At 90 or 270 the width takes the long side,
            // otherwise the short one; e.g. 1080x1920 at rotation 0 gives stWidth 1080 and
            // stHeight 1920, at 90 gives 1920 and 1080.
            bool sensorOrientationSwapped = rotation == 90 || rotation == 270;
            int longSide = Java.Lang.Math.Max(width, height);
            int shortSide = Java.Lang.Math.Min(width, height);
            stWidth = (sensorOrientationSwapped ? longSide : shortSide);
            stHeight = (sensorOrientationSwapped ? shortSide : longSide);
        }
        public void BeginPreviewSession(Android.Hardware.Camera2.CameraDevice camera)
        {
            cdCamera = camera;

            // The reader holds at most one image, so each still must be closed before another can
            // be acquired; OnJpegImageAvailableListener closes it right after copying.
            imageReader = ImageReader.NewInstance(imageSize.Width, imageSize.Height, (ImageFormatType)outputFormatType, 1);
            imageReader.SetOnImageAvailableListener(imageAvailableListener, handler);

            // Both surfaces are declared up front because a capture session can only target
            // surfaces it was created with; OnConfigured then calls BeginPreview.
            cdCamera.CreateCaptureSession(new List<Surface>() { surface, imageReader.Surface }, cameraSessionStateCallback, handler);
        }
        protected void BeginPreview(CameraCaptureSession session)
        {
            captureSession = session;
            // Torch keeps the flash lit throughout the preview instead of firing once.
            int flashMode = (int)(useFlash ? FlashMode.Torch : FlashMode.Off);
            try
            {
                requestBuilder = cdCamera.CreateCaptureRequest(CameraTemplate.Preview);
                requestBuilder.AddTarget(this.surface);
                requestBuilder.Set(CaptureRequest.ControlAeMode, new Integer(1));
                requestBuilder.Set(CaptureRequest.FlashMode, new Integer(flashMode));
                
                // Replacing the repeating request is how ToggleFlash takes effect on a running
                // preview; exceptions are logged and not rethrown.
                session.SetRepeatingRequest(requestBuilder.Build(), cameraSessionCaptureCallback, handler);
            }
            catch (Java.Lang.Exception ex) { Globals.LogException("ZalleTo.Droid.CameraActivity._BeginPreview", ex); }
        }
        private void ShowTutorial()
        {
            // Posted to the UI thread, so it works when called from another thread.
            RunOnUiThread(() =>
            {
                layTutorial.Visibility = ViewStates.Visible;
            });
        }
        /// <summary>
        /// Returns the view's top-left corner in screen pixels as {x, y}.
        /// </summary>
        private int[] GetCoords(View v)
        {
            int[] coords = new int[2];
            v.GetLocationOnScreen(coords);
            return coords;
        }
        private void HideTutorial()
        {
            RunOnUiThread(() =>
            {
                layTutorial.Visibility = ViewStates.Gone;
            });
            // Stored right after the hide is posted, without waiting for the overlay to disappear.
            Config.Set("ocrtutorialcomplete", "true");
        }

        public void UnloadCamera()
        {
            // The session is closed before the device it belongs to; both fields are nulled, so
            // repeated calls do nothing more.
            UnloadPreviewSession();
            if (cdCamera != null) {
                cdCamera.Close();
                cdCamera = null; 
            }
        }
        public void UnloadPreviewSession()
        {
            if (captureSession != null) {
                // Stops the preview stream before closing; a null captureSession also makes
                // shutter taps do nothing until a new session is configured.
                captureSession.StopRepeating();
                captureSession.Close();
                captureSession = null; 
            }
        }

        protected void OpenBackgroundThread()
        {
            // A dedicated looper thread receives camera, session and image callbacks, off the UI
            // thread.
            thread = new HandlerThread("Camera2 Capture");
            thread.Start();
            handler = new Android.OS.Handler(thread.Looper);
        }
        protected void CloseBackgroundThread()
        {
            if (thread == null) { return; }
            // QuitSafely lets already queued messages run before the looper stops, and Join waits
            // for the thread to end; if interrupted, the fields stay set and only the exception is
            // logged.
            thread.QuitSafely();
            try
            {
                thread.Join();
                thread = null;
                handler = null;
            }
            catch (Java.Lang.InterruptedException ex)
            {
                Globals.LogException("ZalleTo.Droid.CameraActivity.CloseBackgroundThread", ex);
            }
        }
        void LockFocus()
        {
            // Needs BeginPreview to have run, since it uses its builder and session; the trigger
            // stays set in requestBuilder for any later Build.
            requestBuilder.Set(CaptureRequest.ControlAfTrigger, new Integer((int)ControlAFTrigger.Start));
            captureSession.Capture(requestBuilder.Build(), null, null);
        }
        void CaptureStill()
        {
            Globals.AndroidCameraActive = true;
            Globals.TrackEvent("button", "touch", "Camera Shutter", "");
            try
            {
                // A separate still-capture request targets only the image reader, so the shot goes
                // to OnJpegImageAvailableListener, not to the preview.
                CaptureRequest.Builder builder = cdCamera.CreateCaptureRequest(CameraTemplate.StillCapture);
                builder.AddTarget(imageReader.Surface);
                // E.g. at rotation 0 the table gives 90, so the JPEG is tagged as rotated 90
                // degrees.
                builder.Set(CaptureRequest.JpegOrientation, new Integer(ImageOrientations[GetDisplayRotation()]));

                CaptureRequest request = builder.Build();

                captureSession.Capture(request, cameraSessionCaptureCallback, handler);
                // Repeating preview frames stop after the still is queued; only BeginPreview,
                // through ToggleFlash or a new session, starts them again.
                captureSession.StopRepeating();
            }
            catch (Java.Lang.IllegalArgumentException iae)
            {
                Globals.LogException("ZalleTo.Droid.CameraActivity._CaptureStill", iae);
                Snackbar.Make(clSnackbar, GetString(Resource.String.CameraStreamsReadFlap), Snackbar.LengthShort).Show();
            }
            catch (Java.Lang.Exception ex) { Globals.LogException("ZalleTo.Droid.CameraActivity._CaptureStill", ex); }
        }
        protected void ToggleFlash()
        {
            // If a session is live, the repeating preview request is rebuilt so the torch changes
            // at once; without one, the flag waits for the next BeginPreview.
            useFlash = !useFlash;
            tvFlash.Text = useFlash ? strFlashOn : strFlashOff;
            if (captureSession != null) { BeginPreview(captureSession); }
        }

        protected void SetOutputFormatType()
        {
            int[] outputFormats = map.GetOutputFormats();
            // If the camera lacks JPEG, a message names the format and outputFormatType is left
            // unchanged.
            if (!new List<int>(outputFormats).Contains((int)DefaultOutputFormatType))
            {
                string unsupportedFormatMsg = GetString(Resource.String.CameraStreamsFormatUnsupported)
                                    .Replace("{FORMAT}", GetOutputFormatLabel((int)DefaultOutputFormatType));

                Snackbar.Make(clSnackbar, unsupportedFormatMsg, Snackbar.LengthShort).Show();
                return;
            }
            outputFormatType = (int)DefaultOutputFormatType;
        }

        protected void SetImageSize(Size[] outputSizes)
        {
            // Falls back to the first listed size when none fits.
            imageSize = outputSizes[0]; //Default. Will be overwritten below based on aspect ratio and pixel limit
            foreach (Size size in outputSizes)
            {
                decimal sizeRatio = decimal.Divide(size.Height, size.Width);
                int pixels = size.Width * size.Height;
                // Takes the first size in list order under the pixel limit whose height/width is
                // within 0.08 of the screen ratio; e.g. with aspectRatio 0.5625, 1280x720 has
                // ratio 0.5625 and 921600 pixels and is taken, while 1920x1080 has the same ratio
                // but too many pixels.
                if (pixels < ImageSizeLimit && sizeRatio > (aspectRatio - 0.08M) && sizeRatio < (aspectRatio + 0.08M)) {
                    imageSize = size; 
                    break; 
                }
            }
        }
        protected void TransformImage(int width, int height)
        {
            Matrix matrix = new Matrix();
            var viewRect = new RectF(0, 0, (float)width, (float)height);
            // The buffer rectangle swaps the preview's width and height.
            var bufferRect = new RectF(0, 0, (float)previewSize.Height, (float)previewSize.Width);
            float centerX = viewRect.CenterX();
            float centerY = viewRect.CenterY();
            // Only displays at 90 or 270 get a transform; at 0 or 180 the identity matrix is
            // applied and the preview is unscaled.
            if (GetDisplayRotation() == GetDisplayRotation(SurfaceOrientation.Rotation90) || GetDisplayRotation() == GetDisplayRotation(SurfaceOrientation.Rotation270))
            {
                // Centers the buffer rect on the view, maps view onto buffer, then scales by the
                // larger of the two ratios so the preview fills the view and overflow is cropped.
                bufferRect.Offset(centerX - bufferRect.CenterX(), centerY - bufferRect.CenterY());
                matrix.SetRectToRect(viewRect, bufferRect, Matrix.ScaleToFit.Fill);
                float scale = Java.Lang.Math.Max((float)width / previewSize.Width, (float)height / previewSize.Height);
                matrix.PostScale(scale, scale, centerX, centerY);
                // Rotation enum values run 0 to 3, so rotation 90 (value 1) rotates by -90 degrees
                // and 270 (value 3) by +90.
                matrix.PostRotate(90 * ((int)WindowManager.DefaultDisplay.Rotation - 2), centerX, centerY);
            }
            tvPreview.SetTransform(matrix);
        }

        protected Size GetPreferredPreviewSize(Size[] mapSizes, int width, int height)
        {
            List<Size> collectorSizes = new List<Size>();
            foreach (Size option in mapSizes)
            {
                // Keeps only sizes strictly larger than the view in both dimensions, with width
                // and height swapped when the view is taller; e.g. for 1080x1920 an option must
                // exceed 1920 wide and 1080 high, so 2560x1440 passes and 1920x1080 fails.
                if (width > height)
                {
                    if (option.Width > width && option.Height > height)
                    {
                        collectorSizes.Add(option);
                    }
                }
                else
                {
                    if (option.Width > height && option.Height > width)
                    {
                        collectorSizes.Add(option);
                    }
                }
            }
            // If no size is large enough, the first listed size is used.
            if (collectorSizes.Count == 0)
            {
                return mapSizes[0];
            }

            Size pickedSize = null;
            // The candidate with the fewest pixels wins, giving the smallest size still larger
            // than the view; ties keep the earlier one.
            foreach (Size option in collectorSizes)
            {
                if (pickedSize == null)
                {
                    pickedSize = option;
                }
                int pickedSizePixels = pickedSize.Width * pickedSize.Height;
                if (option.Width * option.Height < pickedSizePixels)
                {
                    pickedSize = option;
                }
            }
            return pickedSize;
        }

        protected virtual void ShowLoading()
        {
            // A new fragment replaces the field on every call, so HideLoading dismisses only the
            // most recent one.
            progressDialog = new SyvilinProgressFragment();
            progressDialog.Show(SupportFragmentManager, "SyvilinProgressFragment");
        }
        protected virtual void HideLoading()
        {
            // Needs ShowLoading to have run first; progressDialog is null before that.
            progressDialog.Dismiss();
        }
        /// <summary>
        /// Called from the image listener on the handler thread.
        /// </summary>
        public async Task ProcessImage(byte[] data, int width, int height)
        {
            // Each capture overwrites the same capture.jpg; the path is joined by plain
            // concatenation, so the directory string must end with a separator.
            string path = Settings.GetOCRDirectory();
            string filename = "capture.jpg";
            try
            {
                // If writing throws an IOException, the method still goes on to start the next
                // activity with this path.
                using (Java.IO.FileOutputStream fos = new Java.IO.FileOutputStream(new Java.IO.File(path + filename)))
                {
                    fos.Write(data);
                    fos.Flush();
                }
            }
            catch (IOException) { }

            // The file path and the still's pixel size travel as extras; the tutorial flags go as
            // "True"/"False" strings, the form OnCreate parses.
            Intent intent = new Intent(this, typeof(MathPixActivity));
            intent.PutExtra("CaptureFilepath", path + filename);
            intent.PutExtra("CaptureWidth", width);
            intent.PutExtra("CaptureHeight", height);
            intent.PutExtra("InPreTutorSession", InPreTutorSession.ToString());
            intent.PutExtra("InTutorSession", InTutorSession.ToString());
            // Its result comes back in OnActivityResult under request code 54.
            StartActivityForResult(intent, 54);
        }

        public string GetOutputFormatLabel(int outputFormat)
        {
            // Rebuilds the whole format table from map on every call; a format with no name falls
            // back to its number as text.
            var supportedList = GetSupportedOutputFormats(map);
            string label;
            return supportedList.TryGetValue(outputFormat, out label) ? label : outputFormat.ToString();
        }
        public static Dictionary<int, string> GetSupportedOutputFormats(Android.Hardware.Camera2.Params.StreamConfigurationMap map)
        {
            // Only formats the camera reports that equal a listed ImageFormatType member get an
            // entry, named after that member; each match ends with continue, so a value equal to
            // several members keeps the first name.
            var _ret = new Dictionary<int, string>();
            foreach (int format in map.GetOutputFormats())
            {
                if (format == (int)ImageFormatType.DepthPointCloud) { _ret.Add(format, nameof(ImageFormatType.DepthPointCloud)) ; continue; }
                if (format == (int)ImageFormatType.Depth16) { _ret.Add(format, nameof(ImageFormatType.Depth16)); continue; }
                if (format == (int)ImageFormatType.FlexRgb888) { _ret.Add(format, nameof(ImageFormatType.FlexRgb888)); continue; }
                if (format == (int)ImageFormatType.FlexRgba8888) { _ret.Add(format, nameof(ImageFormatType.FlexRgba8888)); continue; }
                if (format == (int)ImageFormatType.Jpeg) { _ret.Add(format, nameof(ImageFormatType.Jpeg)); continue; }
                if (format == (int)ImageFormatType.Nv16) { _ret.Add(format, nameof(ImageFormatType.Nv16)); continue; }
                if (format == (int)ImageFormatType.Nv21) { _ret.Add(format, nameof(ImageFormatType.Nv21)); continue; }
                if (format == (int)ImageFormatType.Private) { _ret.Add(format, nameof(ImageFormatType.Private)); continue; }
                if (format == (int)ImageFormatType.Raw10) { _ret.Add(format, nameof(ImageFormatType.Raw10)); continue; }
                if (format == (int)ImageFormatType.Raw12) { _ret.Add(format, nameof(ImageFormatType.Raw12)); continue; }
                if (format == (int)ImageFormatType.RawSensor) { _ret.Add(format, nameof(ImageFormatType.RawSensor)); continue; }
                if (format == (int)ImageFormatType.Rgb565) { _ret.Add(format, nameof(ImageFormatType.Rgb565)); continue; }
                if (format == (int)ImageFormatType.Unknown) { _ret.Add(format, nameof(ImageFormatType.Unknown)); continue; }
                if (format == (int)ImageFormatType.Yuv420888) { _ret.Add(format, nameof(ImageFormatType.Yuv420888)); continue; }
                if (format == (int)ImageFormatType.Yuv422888) { _ret.Add(format, nameof(ImageFormatType.Yuv422888)); continue; }
                if (format == (int)ImageFormatType.Yuv444888) { _ret.Add(format, nameof(ImageFormatType.Yuv444888)); continue; }
                if (format == (int)ImageFormatType.Yuy2) { _ret.Add(format, nameof(ImageFormatType.Yuy2)); continue; }
                if (format == (int)ImageFormatType.Yv12) { _ret.Add(format, nameof(ImageFormatType.Yv12)); continue; }
            }
            return _ret;
        }

        public class CameraStateCallback : CameraDevice.StateCallback
        {
            private CameraActivity activity;

            public CameraStateCallback(Context context)
            {
                // The context must be a CameraActivity; the cast throws otherwise.
                this.activity = (CameraActivity)context;
            }

            public override void OnOpened(CameraDevice camera)
            {
                // Runs on the handler thread given to OpenCamera and hands the opened device over
                // so the session can be created.
                activity.BeginPreviewSession(camera);
            }

            public override void OnDisconnected(CameraDevice camera)
            {
            }

            public override void OnError(CameraDevice camera, CameraError error)
            {
            }
        }

        public class CameraSessionStateCallback : CameraCaptureSession.StateCallback
        {
            private CameraActivity activity;

            public CameraSessionStateCallback(Context context)
            {
                this.activity = (CameraActivity)context;
            }

            public override void OnConfigured(CameraCaptureSession session)
            {
                // Fires once the session with both surfaces is ready and starts the repeating
                // preview.
                activity.BeginPreview(session);
            }

            public override void OnConfigureFailed(CameraCaptureSession session)
            {
            }
        }

        public class CameraSessionCaptureCallback : CameraCaptureSession.CaptureCallback
        {
            private CameraActivity activity;

            public CameraSessionCaptureCallback(CameraActivity cActivity)
            {
                activity = cActivity;
            }

            /// <summary>
            /// Passed for both preview frames and the still, and adds nothing to the base behavior.
            /// </summary>
            public override void OnCaptureCompleted(CameraCaptureSession session, CaptureRequest request, TotalCaptureResult result)
            {
                base.OnCaptureCompleted(session, request, result);
            }
        }

        public class OnJpegImageAvailableListener : Java.Lang.Object, ImageReader.IOnImageAvailableListener
        {
            private CameraActivity activity;
            public OnJpegImageAvailableListener(CameraActivity a)
            {
                activity = a;
            }
            public void OnImageAvailable(ImageReader reader)
            {
                // The image is closed as soon as its bytes are copied, freeing the reader's single
                // slot for the next still.
                Image image = reader.AcquireLatestImage();
                Image.Plane[] planes = image.GetPlanes();
                int imageWidth = image.Width;
                int imageHeight = image.Height;
                // A JPEG image has one plane holding the whole compressed file, so its remaining
                // bytes are the complete image.
                ByteBuffer imageBuffer = planes[0].Buffer;
                byte[] buffer = new byte[imageBuffer.Remaining()];
                imageBuffer.Get(buffer);
                image.Close();
                // ProcessImage contains no await, so it runs to completion here on the handler
                // thread before this returns.
                activity.ProcessImage(buffer, imageWidth, imageHeight);
            }
        }

        /// <summary>
        /// Static, reassigned by each Init, and handed to the camera APIs in LoadCamera,
        /// BeginPreviewSession, BeginPreview and CaptureStill.
        /// </summary>
        public static CameraStateCallback cameraStateCallback;
        public static CameraSessionStateCallback cameraSessionStateCallback;
        public static CameraSessionCaptureCallback cameraSessionCaptureCallback;
        public static OnJpegImageAvailableListener imageAvailableListener;

        /// <summary>
        /// Created by OpenBackgroundThread in OnResume and cleared by CloseBackgroundThread in
        /// OnPause; handler goes to every camera call that takes one.
        /// </summary>
        protected HandlerThread thread;
        protected Handler handler;
        /// <summary>
        /// Created per session in BeginPreviewSession with room for one image; CaptureStill targets
        /// its surface.
        /// </summary>
        protected ImageReader imageReader;
    }
}
