/*
 * Runs a camera capture screen. The shutter fixes the screen orientation, shows a progress dialog
 * and asks the preview for a frame. Process rotates that NV21 frame by 90 degrees, writes it as a
 * JPEG and starts a follow-up activity, and an OK result from that activity is passed back to this
 * activity's caller. A recognition engine is built on a background task from OnCreate.
 * ProcessPicture uses it to run OCR on the frame, with a ten-second cancellation token, and
 * returns the parsed text with a device and camera report. The torch button and the OCR path share
 * the lighton flag and the camera's parameters, and the OCR path turns the torch off before
 * recognition.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Analytics;
using Android.Graphics;
using Android.Hardware;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Java.Lang;
using ZalleTo.Droid.Classes;
using Ocr;
using Xamarin.Forms.Platform.Android;
using Camera = Android.Hardware.Camera;
using Math = Java.Lang.Math;
using Orientation = Android.Content.Res.Orientation;

namespace ZalleTo.Droid
{
    [Activity(Theme = "@style/Theme.Syvilin", ScreenOrientation = ScreenOrientation.Portrait)]
    public class CameraLegacyActivity : AppCompatActivity
    {
        public const int ActivityId = 8;

        private CameraPreview _cameraPreview;
        /// <summary>
        /// Milliseconds before the cancellation token given to the OCR search fires.
        /// </summary>
        private const int TimeOut = 10000;

        private SyvilinTextView _crossHair;
        private ImageView _loading;

        private PageImage _pi;
        private SyvilinTextView _captureButton;
        private SyvilinTextView _lightButton;
        /// <summary>
        /// Tracks whether the torch is on. It is flipped by the light button and cleared by
        /// ProcessBitmapAsync.
        /// </summary>
        private bool lighton = false;

        /// <summary>
        /// Set when ProcessBitmapAsync had to turn the torch off, so the camera report can still
        /// record that it was used.
        /// </summary>
        private bool lightWasOn = false;

        public Stopwatch ProcessTime;

        /// <summary>
        /// Started in OnCreate and awaited only when a frame is processed, so engine construction
        /// overlaps with framing the shot.
        /// </summary>
        private Task<RecognitionEngine> _loadTask;

        private Orientation _orientation;
        /// <summary>
        /// Difference between the camera sensor angle and the display angle, computed in
        /// ProcessBitmapAsync and reported by getCameraInfo.
        /// </summary>
        private int InputRotation;

        protected global::Android.Gms.Analytics.Tracker tracker;

        private bool SaveImage = false;
        private bool InPreTutorSession = false;
        private bool InTutorSession = false;

        protected SyvilinProgressFragment progressDialog;

        protected RelativeLayout layTutorial;
        protected OverlayView TutorialOverlay;

        
        /// <summary>
        /// Space-joined OCR labels from the last FindMath run. It stays empty until
        /// ProcessBitmapAsync finishes.
        /// </summary>
        public string NFout = "";

        protected override void OnCreate(Bundle bundle)
        {
            RequestWindowFeature(WindowFeatures.NoTitle);
            base.OnCreate(bundle);

            // The engine is built off the UI thread before the layout is inflated, so the first
            // capture waits as little as possible.
            _loadTask = Task.Run(() => new RecognitionEngine());

            SetContentView(Resource.Layout.CameraActivity);

            // SaveImage matches lowercase "true". The two tutor flags match "True", the form
            // bool.ToString produces, which Process also uses when it forwards them.
            SaveImage = (Intent.Extras.GetString("SaveImage") ?? "").Equals("true");
            InPreTutorSession = (Intent.Extras.GetString("InPreTutorSession") ?? "").Equals("True");
            InTutorSession = (Intent.Extras.GetString("InTutorSession") ?? "").Equals("True");

            var rotation = WindowManager.DefaultDisplay.Rotation;

            try
            {
                // The preview is created with the current display rotation in degrees.
                _cameraPreview = new CameraPreview(this, CameraPreview.OrientToDeg(rotation));
            }
            catch (System.Exception ex)
            {
                Globals.LogException("OnCreate", ex);
                // On failure the method returns before any view is looked up or any handler is
                // attached. OnResume's try block then catches and logs the null access.
                return;
            }

            var cameraLayout = FindViewById<FrameLayout>(Resource.Id.camera_preview);
            cameraLayout.AddView(_cameraPreview);

            _captureButton = FindViewById<SyvilinTextView>(Resource.Id.camera_capture_button);
            _lightButton = FindViewById<SyvilinTextView>(Resource.Id.camera_light_button);
            _crossHair = FindViewById<SyvilinTextView>(Resource.Id.camera_crosshair);
            _crossHair.Alpha = 0.5f;

            layTutorial = FindViewById<RelativeLayout>(Resource.Id.layTutorial);

            layTutorial.Click += (a, b) =>
            {
                HideTutorial();
            };

            // The shutter handler fixes the orientation, either locked or set to the current one
            // computed by GetOrientation. It then disables both buttons, hides the crosshair,
            // shows the progress dialog, starts the timer and asks for a picture with Process as
            // the callback.
            _captureButton.Click += (a, b) =>
            {
                if (Settings.GetBooleanResourceValue("ShouldLockOrientation"))
                {
                    RequestedOrientation = ScreenOrientation.Locked;
                }
                else
                {
                    RequestedOrientation = GetOrientation(WindowManager.DefaultDisplay);
                }

                _captureButton.Enabled = false;
                _lightButton.Enabled = false;
                _crossHair.Visibility = ViewStates.Gone;
                ShowLoading();
                Globals.TrackEvent("button", "touch", "Camera Shutter", "");
                // ProcessTime is created here, so ProcessPicture and getCameraInfo must run after
                // a shutter press or they will find it null.
                ProcessTime = Stopwatch.StartNew();

                _cameraPreview.TakePicture(Process);
            };

            // Toggles between flash modes "off" and "torch" and updates the button label to match.
            // The flag is flipped before the new parameters are applied to the camera.
            _lightButton.Click += (a, b) =>
            {
                var parameters = _cameraPreview._Camera.GetParameters();
                if (lighton)
                {
                    RunOnUiThread(() => { _lightButton.Text = GetString(Resource.String.camera_torch); });

                    parameters.FlashMode = "off";
                }
                else
                {
                    RunOnUiThread(() => { _lightButton.Text = GetString(Resource.String.camera_torch_on); });
                    parameters.FlashMode = "torch";
                    Globals.TrackEvent("button", "touch", "Flashlight", "");
                }

                lighton = !lighton;
                _cameraPreview._Camera.SetParameters(parameters);
            };
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Request code 54 is the one Process uses. Only an OK result is forwarded, with the
            // follow-up activity's data, and this activity then closes.
            if (requestCode == 54 && resultCode == Result.Ok)
            {
                SetResult(Result.Ok, data);
                Finish();
            }

            base.OnActivityResult(requestCode, resultCode, data);
        }

        protected virtual void ShowLoading()
        {
            // A new fragment is made on every call. HideLoading dismisses only the one most
            // recently shown.
            progressDialog = new SyvilinProgressFragment();
            progressDialog.Show(SupportFragmentManager, "SyvilinProgressFragment");
        }

        protected virtual void HideLoading()
        {
            // Guards the case where OnResume runs before any capture has shown a dialog.
            if (progressDialog != null)
            {
                progressDialog.Dismiss();
            }
        }

        public void DisableTorch()
        {
            RunOnUiThread(() => { _lightButton.Visibility = ViewStates.Gone; });
        }

        void ShowTutorial()
        {
            RunOnUiThread(() =>
            {
                layTutorial.Visibility = ViewStates.Visible;
            });
        }

        private int[] GetCoords(View v)
        {
            int[] array = new int[2];
            v.GetLocationOnScreen(array);
            
            return array;
        }

        void HideTutorial()
        {
            RunOnUiThread(() =>
            {
                layTutorial.Visibility = ViewStates.Gone;
               
            });

            // Stores the tutorial-complete flag each time the overlay is dismissed by a tap.
            Config.Set("ocrtutorialcomplete", "true");
        }
        /// <summary>
        /// Maps the display rotation plus the current aspect to a fixed ScreenOrientation. For
        /// example, Rotation90 on a display whose size is wider than tall gives Landscape, and the
        /// same rotation with height greater than width gives ReversePortrait. An unrecognised
        /// rotation returns Locked.
        /// </summary>
        private ScreenOrientation GetOrientation(Display display)
        {
            var point = new Point();
            display.GetSize(point);

            bool isPortrait = (point.Y > point.X);
            switch (display.Rotation)
            {
                case SurfaceOrientation.Rotation0:
                    if (isPortrait)
                        return ScreenOrientation.Portrait;
                    else
                        return ScreenOrientation.Landscape;
                case SurfaceOrientation.Rotation90:
                    if (isPortrait)
                        return ScreenOrientation.ReversePortrait;
                    else
                        return ScreenOrientation.Landscape;
                case SurfaceOrientation.Rotation180:
                    if (isPortrait)
                        return ScreenOrientation.ReversePortrait;
                    else
                        return ScreenOrientation.ReverseLandscape;
                case SurfaceOrientation.Rotation270:
                    if (isPortrait)
                        return ScreenOrientation.Portrait;
                    else
                        return ScreenOrientation.ReverseLandscape;
                default:
                    return ScreenOrientation.Locked;
            }
        }

        protected override void OnStop()
        {
            base.OnStop();
            // Uses a null-conditional call because OnCreate can return before the preview exists.
            _cameraPreview?.Stop();
        }

        protected override void OnResume()
        {
            base.OnResume();
            AnalyticsHelper.SetTracker(this);
            AnalyticsHelper.SetUncaughtExceptionReporting();

            // Re-enables the shutter and clears the progress dialog after returning from the
            // follow-up activity. The light button stays disabled.
            try
            {
                _captureButton.Enabled = true;
                HideLoading();
                _crossHair.Visibility = ViewStates.Visible;
            }
            catch (System.Exception ex)
            {
                Globals.LogException("ZalleTo.Droid.CameraLegacyActivity.OnResume", ex);
            }
        }

        /// <summary>
        /// Callback passed to TakePicture. It rotates the raw preview buffer 90 degrees, writes it
        /// as capture.jpg at JPEG quality 50 in the OCR directory, overwriting any earlier file,
        /// and passes the path, the rotated size and the tutor flags onward.
        /// </summary>
        public void Process()
        {
            int w = _cameraPreview.PreviewWidth, h = _cameraPreview.PreviewHeight;

            var rot_degrees = 90;
            // Rotating by 90 swaps the axes, so the YuvImage is built with height as its width.
            // With a 640x480 preview the JPEG is 480 wide and 640 tall.
            var yuv = new YuvImage(rotateNV21(_cameraPreview.CaptureBuffer, w, h, rot_degrees),
                ImageFormatType.Nv21,
                h, w, null);
            var destinationDirectory = Settings.GetOCRDirectory();
            var filename = "capture.jpg";
            var fullpath = destinationDirectory + filename;
            var file = new FileStream(fullpath, FileMode.Create);

            
            yuv.CompressToJpeg(new Rect(0, 0, yuv.Width, yuv.Height), 50, file);
            file.Flush();
            file.Close();

        

            var intent = new Intent(this, typeof(MathPixActivity));
            intent.PutExtra("CaptureFilepath", fullpath);
            intent.PutExtra("CaptureWidth", yuv.Width);
            intent.PutExtra("CaptureHeight", yuv.Height);
            intent.PutExtra("InPreTutorSession", InPreTutorSession.ToString());
            intent.PutExtra("InTutorSession", InTutorSession.ToString());
               
            // Request code 54 routes the result back through OnActivityResult.
            NavigationHelper.StartActivityForResult(this, intent, 54);

        }

        /// <summary>
        /// Alternative to Process that runs OCR in this activity. It does nothing unless the
        /// preview reports Ready, and after recognition it returns the AsciiMath text, the camera
        /// report and the elapsed time as an OK result.
        /// </summary>
        public async void ProcessPicture()
        {
            try
            {
                var intent = new Intent();

                if (_cameraPreview.Ready())
                {
                    await ProcessBitmapAsync(_cameraPreview.CaptureBuffer);
                    ProcessTime.Stop();

                    var text = Ocr.Parser.NeighborFormatParser.AsciiMath(NFout) ?? "";

                    intent.PutExtra("CaptureText", text);
                    intent.PutExtra("CameraDetails", getCameraInfo());
                    intent.PutExtra("Time", ProcessTime.ElapsedMilliseconds + " ms");

                    // The frame is saved only when the current second of the minute is 0 to 6, or
                    // during a tutor session.
                    if (SaveImage)
                        if (System.DateTime.Now.Second <= 6 || InTutorSession)
                            SaveBitmap();

                    SetResult(Result.Ok, intent);
                    Finish();
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Writes the luminance plane of the capture as a grayscale JPEG at quality 100, then
        /// records the filename and the stored flag in Globals. On any exception it shows a toast
        /// and returns an empty string.
        /// </summary>
        private string SaveBitmap(bool isTutorSession = false)
        {
            try
            {
                var length = _cameraPreview.PreviewWidth * _cameraPreview.PreviewHeight;
                // The first width*height bytes of an NV21 buffer are the Y plane. Each byte is
                // copied into R, G and B with full alpha, so 0x80 becomes 0xFF808080, an opaque
                // mid gray.
                var grayVals = _cameraPreview.CaptureBuffer.Take(length).Select(b => (int)(0xFF000000 | ((b << 16) | (b << 8) | b)));
                Bitmap.Config conf = Bitmap.Config.Argb8888; // see other conf types
                var bitmap = Bitmap.CreateBitmap(grayVals.ToArray(), _cameraPreview.PreviewWidth,
                    _cameraPreview.PreviewHeight, conf);

                var SaveFolder = Settings.GetOCRDirectory();
                var filename = "capture.jpg";
                Globals.filename = filename;
                var fullpath = SaveFolder + filename;
                var file = new FileStream(fullpath, FileMode.Create);

                bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, file);
                file.Flush();
                file.Close();

                Globals.OcrStored = true;

                return filename;
            }
            catch (System.Exception e)
            {
                Toast.MakeText(this, "Error saving:" + e.ToString(), ToastLength.Long).Show();
                return "";
            }
        }

        private async Task ProcessBitmapAsync(byte[] grayscale)
        {
            // Reads the first camera's sensor orientation.
            var info = new Camera.CameraInfo();
            Camera.GetCameraInfo(0, info);

            var cRotation = info.Orientation;
            var dRotation = CameraPreview.OrientToDeg(WindowManager.DefaultDisplay.Rotation);

            // Adding 360 keeps the result non-negative. A sensor at 90 with the display at 270
            // gives (90-270+360)%360 = 180, and with the display at 0 it gives 90.
            InputRotation = (cRotation - dRotation + 360) % 360;

            int w = _cameraPreview.PreviewWidth, h = _cameraPreview.PreviewHeight;

            // Blocks here until the background engine is ready, because PageImage needs its
            // Result.
            await _loadTask;

            // The torch is switched off before recognition, and lightWasOn keeps the fact for the
            // report.
            if (lighton)
            {
                lightWasOn = true;
                var parameters = _cameraPreview._Camera.GetParameters();
                parameters.FlashMode = "off";
                lighton = false;
                _cameraPreview._Camera.SetParameters(parameters);
            }

            _pi = await Task.Run(() => new PageImage(grayscale, w, h, _loadTask.Result, InputRotation, false));

            // The token cancels after TimeOut ms. It is passed both to FindMath and to Task.Run,
            // which will not start the work if the token has already fired.
            var cts = new CancellationTokenSource(TimeOut);
            var token = cts.Token;

            await Task.Run(() =>
            {
                // Each recognised item's label is joined with single spaces. ProcessPicture later
                // parses this string as AsciiMath.
                NFout = string.Join(" ", _pi.FindMath(token).Select(x => x.GetLabel()));
            }, token);
        }

        /// <summary>
        /// Builds a plain-text report of the app version, OS, device, screen size, rotations,
        /// elapsed time, torch use and the flattened camera parameters. It reads _pi and
        /// ProcessTime, so it needs a completed ProcessBitmapAsync.
        /// </summary>
        private string getCameraInfo()
        {
            var sw = new System.IO.StringWriter();
            var version = PackageManager.GetPackageInfo(PackageName, 0).VersionName;
            sw.WriteLine("App version:{0}", version);

            sw.WriteLine("OS Version: {0} ({1})", Build.VERSION.Codename, Build.VERSION.Incremental);
            sw.WriteLine("OS API Level: {0} ({1})", Build.VERSION.Release, Build.VERSION.SdkInt);
            sw.WriteLine("Device: {0}", Build.Device);
            sw.WriteLine("Model:{0} Product:{1}", Build.Model, Build.Product);

            sw.WriteLine();

            var metrics = new Android.Util.DisplayMetrics();
           
            sw.WriteLine("Screen Size:{0}x{1}", WindowManager.DefaultDisplay.Width, WindowManager.DefaultDisplay.Height);

            sw.WriteLine();
            sw.WriteLine("InputRotation:{0} FinalRotation:{1}", InputRotation, _pi.Rotate);
            sw.WriteLine();
            sw.WriteLine("Time:{0}", ProcessTime.ElapsedMilliseconds);
            sw.WriteLine();
            sw.WriteLine("Torch:{0}", lightWasOn);
            sw.WriteLine();

            if (_cameraPreview != null)
            {
                var parameters = _cameraPreview._Camera.GetParameters();
                var cameraString = parameters.Flatten();
                sw.WriteLine(cameraString);
            }

            sw.Flush();
            sw.Close();
            return sw.ToString();
        }

        /// <summary>
        /// Maps ImageFormatType constants to display names. Zero gives "Unknown" and any other
        /// unmatched value gives "Unknown Type".
        /// </summary>
        private string GetImageTypeString(int i)
        {
            switch (i)
            {
                case (int)ImageFormatType.Jpeg:
                    return "JPEG";
                case (int)ImageFormatType.Nv16:
                    return "NV16";
                case (int)ImageFormatType.Nv21:
                    return "NV21";
                case (int)ImageFormatType.Rgb565:
                    return "RGB_565";
                case (int)ImageFormatType.Yuv420888:
                    return "YUV_420_888";
                case (int)ImageFormatType.Yuy2:
                    return "YUY2";
                case (int)ImageFormatType.Yv12:
                    return "Yv12";
                case 0:
                    return "Unknown";
                default:
                    return "Unknown Type";
            }
        }

        /// <summary>
        /// Only records the new orientation before calling the base handler.
        /// </summary>
        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            _orientation = newConfig.Orientation;
            base.OnConfigurationChanged(newConfig);
        }

        /// <summary>
        /// Returns a rotated copy of an NV21 frame. Rotation 0 returns the input array itself. Any
        /// value that is not 90, 180 or 270 throws.
        /// </summary>
        public static byte[] rotateNV21(byte[] yuv, int width, int height, int rotation)
        {
            if (rotation == 0) return yuv;
            if (rotation % 90 != 0 || rotation < 0 || rotation > 270)
            {
                throw new IllegalArgumentException("0 <= rotation < 360, rotation % 90 == 0");
            }

            byte[] output = new byte[yuv.Length];
            int frameSize = width * height;
            // A 90 or 270 rotation swaps the axes. The x flip is on for 90 and 180, and the y flip
            // for 180 and 270. With 90, input pixel (i, j) lands at column height-j-1, row i,
            // which is a clockwise turn.
            bool swap = rotation % 180 != 0;
            bool xflip = rotation % 270 != 0;
            bool yflip = rotation >= 180;

            for (int j = 0; j < height; j++)
            {
                for (int i = 0; i < width; i++)
                {
                    int yIn = j * width + i;
                    // NV21 stores one interleaved chroma byte pair per 2x2 block after the Y
                    // plane. Halving j and clearing the low bit of i locate that pair, so the same
                    // pair is copied four times per block.
                    int uIn = frameSize + (j >> 1) * width + (i & ~1);
                    int vIn = uIn + 1;

                    // The output dimensions are swapped for 90 and 270, and the output array keeps
                    // the input's length.
                    int wOut = swap ? height : width;
                    int hOut = swap ? width : height;
                    int iSwapped = swap ? j : i;
                    int jSwapped = swap ? i : j;
                    int iOut = xflip ? wOut - iSwapped - 1 : iSwapped;
                    int jOut = yflip ? hOut - jSwapped - 1 : jSwapped;

                    int yOut = jOut * wOut + iOut;
                    int uOut = frameSize + (jOut >> 1) * wOut + (iOut & ~1);
                    int vOut = uOut + 1;

                    // Masking with 0xff keeps the value as an unsigned byte.
                    output[yOut] = (byte)(0xff & yuv[yIn]);
                    output[uOut] = (byte)(0xff & yuv[uIn]);
                    output[vOut] = (byte)(0xff & yuv[vIn]);
                }
            }
            return output;
        }
    }
}
