/*
 * Shows a preview from the legacy android.hardware.Camera and grabs one frame on request. Surface
 * callbacks open the camera and configure it with continuous focus, zoom and the preview size
 * closest to one megapixel. They also rotate the preview to match the display and feed two
 * reusable buffers to the preview callback. TakePicture arms a state machine shared by
 * OnPreviewFrame and OnAutoFocus: one frame is stored, autofocus runs, and once focus reports or
 * three seconds pass, a frame goes into CaptureBuffer, the preview stops and the caller's action
 * runs. Stop releases the camera when the surface is destroyed.
 */
using System;
using System.Diagnostics;
using System.Linq;

using Android.Content;
using Android.Graphics;
using Android.Hardware;
using Android.App;
using Android.Views;

namespace ZalleTo.Droid
{
    // Old camera
    public sealed class CameraPreview : SurfaceView, ISurfaceHolderCallback, Android.Hardware.Camera.IAutoFocusCallback, Android.Hardware.Camera.IPreviewCallback
    {
        public Android.Hardware.Camera _Camera;
        /// <summary>
        /// Capture progress shared by TakePicture, OnPreviewFrame and OnAutoFocus. Once the state
        /// reaches CaptureDone, OnPreviewFrame no longer acts on frames.
        /// </summary>
        private enum CaptureStates
        {
            Continuous,
            UserFocus,
            CaptureStoreFirst,  // Start focus. Store this frame if good
            CaptureFocus,       // Wait for focus, use stored frame or take new one
            CaptureFocusDone,
            CaptureDone,
        }

        public bool HasTorch { get; set; }
        public Android.Hardware.Camera2.CameraManager cm;

        private const int _bufferCount = 2;
        /// <summary>
        /// Target area, in pixels, for choosing a preview size in SurfaceChanged.
        /// </summary>
        private const int _pixelCount = 1000000;

        private byte[][] _buffers = new byte[_bufferCount][];
        /// <summary>
        /// Stays -1 until the first preview frame arrives, which is what Ready reports.
        /// </summary>
        private int _currentBuffer = -1;

        public int PreviewWidth;
        public int PreviewHeight;

        /// <summary>
        /// Compared against the camera's ZoomRatios list, whose values are in hundredths, so 180
        /// corresponds to 1.8x.
        /// </summary>
        public const int Zoom = 180;
        private bool _goodFocus;
        /// <summary>
        /// Milliseconds OnPreviewFrame waits for autofocus before it captures anyway.
        /// </summary>
        public const int TimeToCaptureFocus = 3000;

        private int _displayOrientation;

        private CaptureStates _capture = CaptureStates.Continuous;
        public byte[] CaptureBuffer;
        private Action _doAfterCapture;
        private int _badCount;
        private bool _captureFocus;

        private Android.App.Activity _context;

        public CameraPreview(Android.App.Activity context, int displayOrientation) : base(context)
        {
            // Registers this view for surface create, change and destroy callbacks.
            Holder.AddCallback(this);
            _displayOrientation = displayOrientation;
            _context = context;
            cm = (Android.Hardware.Camera2.CameraManager)context.GetSystemService(Context.CameraService);
        }

        public void SurfaceCreated(Android.Views.ISurfaceHolder holder)
        {
            // Any failure here is swallowed and the preview simply doesn't start, for example when
            // the camera couldn't be opened.
            try
            {
                if (_Camera == null)
                {
                    SetupCamera();
                }
                _Camera.SetPreviewDisplay(holder);
                _Camera.StartPreview();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Opens the camera if none is open. If opening fails, it finishes the activity with the
        /// FirstUser result and returns. If a camera is already open, it stops the preview first so
        /// the parameters can be changed.
        /// </summary>
        private void SetupCamera()
        {
            if (_Camera == null)
            {
                try
                {
                    _Camera = Android.Hardware.Camera.Open();
                }
                catch (Exception ex)
                {
                    Globals.LogException("SyvilinMobile.Droid.CameraActivity.LoadCamera", ex);
                    _context.SetResult(Android.App.Result.FirstUser);
                    _context.Finish(); 
                    _Camera = null;
                    return;
                }
                // Runs right after opening so the activity can disable its torch control when the
                // camera has no usable flash.
                UpdateTorch();
                if (_Camera == null)
                    return;
            }
            else
            {
                _Camera.StopPreview();
            }

            var p = _Camera.GetParameters();
            string cm = Android.Hardware.Camera.Parameters.FocusModeContinuousPicture;
            if (p.SupportedFocusModes.Contains(cm))
                p.FocusMode = cm;

            if (p.IsZoomSupported)
            {
                int i;
                // Stops at the first ratio greater than Zoom, capped at the last index. For ratios
                // [100, 150, 200, 250], it stops at i=2, which is 2.0x.
                for (i = 0; i < p.ZoomRatios.Count - 1 && p.ZoomRatios[i].IntValue() <= Zoom; i++) { }
                p.Zoom = i;
            }
            _Camera.SetParameters(p);
        }
        public void SurfaceDestroyed(Android.Views.ISurfaceHolder holder)
        {
            Stop();
        }

        public static int OrientToDeg(SurfaceOrientation surfaceOrientation)
        {
            switch (surfaceOrientation)
            {
                case SurfaceOrientation.Rotation0:
                    return 0;
                case SurfaceOrientation.Rotation90:
                    return 90;
                case SurfaceOrientation.Rotation180:
                    return 180;
                case SurfaceOrientation.Rotation270:
                    return 270;
                default:
                    return 0;
            }
        }
        public void SurfaceChanged(Android.Views.ISurfaceHolder holder, Android.Graphics.Format f, int w, int h)
        {
            // The camera is reconfigured here on every size or format change, after the first
            // setup in SurfaceCreated.
            if (Holder.Surface == null)
            {
                return;
            }
            if (_Camera == null)
            {
                SetupCamera();
                if (_Camera == null)
                {
                    return;
                }
            }
            try
            {
                _Camera.StopPreview();
            }
            catch (Exception)
            {
                return;
            }
            Android.Hardware.Camera.CameraInfo camInfo = new Android.Hardware.Camera.CameraInfo();
            // Sensor orientation is always read from camera id 0.
            Android.Hardware.Camera.GetCameraInfo(0, camInfo);
            int cameraRotationOffset = camInfo.Orientation;
            {
                int degrees = OrientToDeg(_context.WindowManager.DefaultDisplay.Rotation);
                // Example: a sensor at 90 degrees with the display at Rotation0 gives 90, and with
                // the display at Rotation90 it gives 0. Adding 360 keeps the value non-negative
                // before the modulo.
                _Camera.SetDisplayOrientation((cameraRotationOffset - degrees + 360) % 360);
            }

            var list = _Camera.GetParameters();
            // Keeps the supported size whose area is closest to _pixelCount. For example, 1280x720
            // (off by 78,400) beats 1920x1080 (off by 1,073,600). When two sizes tie, the one
            // listed first wins.
            var size = list.SupportedPreviewSizes.First();
            int diff = Math.Abs(_pixelCount - size.Height * size.Width);
            foreach (var s in list.SupportedPreviewSizes.Skip(1))
            {
                int d = Math.Abs(_pixelCount - s.Height * s.Width);
                if(d < diff)
                {
                    diff = d;
                    size = s;
                }
            }
            PreviewWidth = size.Width;
            PreviewHeight = size.Height;

            list.SetPreviewSize(PreviewWidth, PreviewHeight);
            _Camera.SetParameters(list);

            {
                // Only empty slots get a new array, so buffers created on an earlier call are
                // kept.
                int bufferSize = GetYV12Size(PreviewWidth, PreviewHeight);
                for (int i = 0; i < _bufferCount; i++)
                {
                    if (_buffers[i] == null)
                    {
                        _buffers[i] = new byte[bufferSize];
                    }
                }
            }
      
            try
            {
                _Camera.SetPreviewDisplay(Holder);
                // Both buffers are queued before SetPreviewCallbackWithBuffer, so the camera has
                // somewhere to write frames as soon as the preview starts.
                for (int i = 0; i < _bufferCount; i++)
                {
                    _Camera.AddCallbackBuffer(_buffers[i]);
                }
                _Camera.SetPreviewCallbackWithBuffer(this);
                _Camera.StartPreview();
            }
            catch (Exception)
            {
            }
        }
    
        public bool Ready()
        {
            return _currentBuffer >= 0;
        }


        /// <summary>
        /// Size of a YV12 frame: the Y stride is rounded up to a multiple of 16, the chroma stride
        /// is half of it (integer division) also rounded up to 16, and there are two chroma planes
        /// of half height. For 1280x720: the Y plane is 921,600 bytes, each chroma plane is 640*360
        /// = 230,400, and the total is 1,382,400.
        /// </summary>
        private static int GetYV12Size(int width, int height)
        {
            int yStride = (int)Math.Ceiling(width / 16.0) * 16;
            int uvStride = (int)Math.Ceiling(yStride / 2 / 16.0) * 16;
            int ySize = yStride * height;
            int uvSize = uvStride * height / 2;
            return ySize + uvSize * 2;
        }

        /// <summary>
        /// In UserFocus, it restores continuous focus and restarts the buffered preview. During a
        /// capture, it records whether focus succeeded and marks focus as done, so the next preview
        /// frame completes the capture.
        /// </summary>
        public void OnAutoFocus(bool success, Android.Hardware.Camera camera)
        {
            if (_capture == CaptureStates.UserFocus)
            {
                var p = camera.GetParameters();
                string cm = Android.Hardware.Camera.Parameters.FocusModeContinuousPicture;
                if (p.SupportedFocusModes.Contains(cm))
                    p.FocusMode = cm;

                camera.StopPreview();
                camera.SetParameters(p);

                _Camera.SetPreviewCallbackWithBuffer(this);
                camera.StartPreview();
                _capture = CaptureStates.Continuous;
            }
            else if (_capture == CaptureStates.CaptureFocus || _capture == CaptureStates.CaptureStoreFirst)
            {
                _capture = CaptureStates.CaptureFocusDone;
                _captureFocus = success;
            }
        }

        /// <summary>
        /// Calling Stop again does nothing, because _Camera is null after the first call.
        /// </summary>
        public void Stop()
        {
            if (_Camera != null)
            {
                _Camera.StopPreview();
                _Camera.Release();
                _Camera = null;
            }
        }

        private Stopwatch _timeCaptureFocus = new Stopwatch();

        public void OnPreviewFrame(byte[] data, Android.Hardware.Camera camera)
        {
            // Hands a buffer back to the camera on every frame. On the first frame nothing is
            // returned, then the index alternates 0, 1, 0 through the modulo.
            if (_currentBuffer >= 0)
                camera.AddCallbackBuffer(_buffers[_currentBuffer]);

            _currentBuffer = (_currentBuffer + 1) % _bufferCount;

            if (_capture == CaptureStates.CaptureStoreFirst)
            {
                // The frame is cloned because its buffer goes back to the camera and will be
                // overwritten.
                CaptureBuffer = (byte[])data.Clone();
                _capture = CaptureStates.CaptureFocus;
                _timeCaptureFocus.Restart();
                _Camera.AutoFocus(this);
            }
            else if (_capture == CaptureStates.CaptureFocusDone || (_capture == CaptureStates.CaptureFocus && _timeCaptureFocus.ElapsedMilliseconds > CameraPreview.TimeToCaptureFocus))
            {
                // Reached when autofocus has reported, or when 3000 ms have passed since focusing
                // began.
                _capture = CaptureStates.CaptureDone;
                _Camera.StopPreview();

                // After a successful focus, or when nothing was stored, this frame is used.
                // Otherwise the frame stored before focusing is kept.
                if (_captureFocus || CaptureBuffer == null)
                {
                    CaptureBuffer = (byte[])data.Clone();
                }
                _doAfterCapture();

            }
        }

        public void TakePicture(Action after)
        {
            // Without an open camera, TakePicture does nothing and the action is never called.
            if (_Camera != null)
            {
                _Camera.CancelAutoFocus();//Just in case focusing
                // The next preview frame starts the capture sequence in OnPreviewFrame.
                _capture = CaptureStates.CaptureStoreFirst;
                _doAfterCapture = after;
            }
        }

        public void UpdateTorch()
        {
            // Local flag that starts true. Each check below can clear it: no camera, no current
            // flash mode, or no flash modes other than "off".
            bool HasTorch = true;

            if (_Camera == null)
                HasTorch = false;

            var p = _Camera?.GetParameters();

            if (p?.FlashMode == null)
                HasTorch = false;

            var supportedFlashModes = p?.SupportedFlashModes;
            if (supportedFlashModes == null || supportedFlashModes.Count == 0 || (supportedFlashModes.Count == 1 && supportedFlashModes[0] == "off"))
                HasTorch = false;

            if (!HasTorch)
            {
                //Torch OFF
                (this.Context as CameraLegacyActivity).DisableTorch();
            }
        }
    }
}
