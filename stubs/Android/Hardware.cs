// Stand-in of the Android host: Android.Hardware (the legacy camera, whose preview frames are the host's camera image),
// Android.Hardware.Camera2 (one back camera whose still capture is the image file that the host's `camera FILE` command
// gives) and Android.Media's ImageReader.
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Java.Lang;

namespace Android.Hardware
{
    /// <summary>
    /// The legacy camera API (used below SDK 28): while the preview runs, each focus change (an autofocus done or
    /// cancelled) brings one preview frame of the host's camera image (NV21 luma, neutral chroma) in the next buffer
    /// handed back; no frames flow on their own.
    /// </summary>
    public class Camera : Java.Lang.Object
    {
        readonly Parameters parameters = new Parameters();
        readonly Queue<byte[]> buffers = new Queue<byte[]>();
        IPreviewCallback previewCallback;
        bool previewing;

        public static Camera Open() { return new Camera(); }
        public static Camera Open(int cameraId) { return new Camera(); }
        public static void GetCameraInfo(int cameraId, CameraInfo cameraInfo) { cameraInfo.Orientation = SensorOrientation; }
        internal const int SensorOrientation = 90;

        /// <summary>
        /// Each call hands back the same Parameters instance, so changes show at once; Android's
        /// GetParameters returns a fresh copy each time, which takes effect only through
        /// SetParameters.
        /// </summary>
        public virtual Parameters GetParameters() { return parameters; }
        /// <summary>
        /// The argument is ignored here, unlike Android, which applies the given parameters to the
        /// camera.
        /// </summary>
        public virtual void SetParameters(Parameters p) { }
        public virtual void AddCallbackBuffer(byte[] callbackBuffer) { buffers.Enqueue(callbackBuffer); }
        /// <summary>
        /// The callback runs at once on the caller's thread and always reports success, whereas
        /// Android reports the focus result later through the callback.
        /// </summary>
        public virtual void AutoFocus(IAutoFocusCallback cb) { cb?.OnAutoFocus(true, this); NextFrame(); }
        public virtual void CancelAutoFocus() { NextFrame(); }
        public virtual void Release() { previewing = false; }
        public virtual void SetDisplayOrientation(int degrees) { }
        public virtual void SetPreviewCallbackWithBuffer(IPreviewCallback cb) { previewCallback = cb; }
        public virtual void SetPreviewDisplay(ISurfaceHolder holder) { }
        public virtual void StartPreview() { previewing = true; }
        public virtual void StopPreview() { previewing = false; }

        void NextFrame()
        {
            AndroidHost.Post(() =>
            {
                if (!previewing || previewCallback == null || buffers.Count == 0) return;
                int width = parameters.PreviewWidth, height = parameters.PreviewHeight;
                using (var sensor = AndroidHost.SensorFrame(width, height, SensorOrientation))
                {
                    if (sensor == null || buffers.Peek().Length < width * height * 3 / 2) return;
                    var buffer = buffers.Dequeue();
                    for (int y = 0; y < height; y++)
                        for (int x = 0; x < width; x++)
                        {
                            var c = sensor.GetPixel(x, y);
                            buffer[y * width + x] = (byte)((c.Red * 299 + c.Green * 587 + c.Blue * 114) / 1000);
                        }
                    for (int i = width * height; i < width * height * 3 / 2; i++) buffer[i] = 128;
                    previewCallback.OnPreviewFrame(buffer, this);
                }
            });
        }

        public class CameraInfo : Java.Lang.Object
        {
            public CameraInfo() { }
            public int Orientation { get; set; }
            public int Facing { get; set; }
        }

        public interface IAutoFocusCallback : IJavaObject
        {
            void OnAutoFocus(bool success, Camera camera);
        }

        public interface IPreviewCallback : IJavaObject
        {
            void OnPreviewFrame(byte[] data, Camera camera);
        }

        public class Parameters : Java.Lang.Object
        {
            public const string FocusModeContinuousPicture = "continuous-picture";
            public const string FocusModeAuto = "auto";

            public virtual IList<string> SupportedFocusModes { get; } = new List<string> { FocusModeAuto, FocusModeContinuousPicture };
            public virtual string FocusMode { get; set; } = FocusModeAuto;
            public virtual bool IsZoomSupported { get { return false; } }
            public virtual IList<Integer> ZoomRatios { get; } = new List<Integer> { new Integer(100) };
            public virtual int Zoom { get; set; }
            public virtual IList<Size> SupportedPreviewSizes { get; } = new List<Size> { new Size(1280, 720) };
            public virtual string FlashMode { get; set; } = "off";
            public virtual IList<string> SupportedFlashModes { get; } = new List<string> { "off", "torch" };
            internal int PreviewWidth = 1280, PreviewHeight = 720;
            public virtual void SetPreviewSize(int width, int height) { PreviewWidth = width; PreviewHeight = height; }
            /// <summary>
            /// Only the focus and flash modes are written here, while Android flattens every camera
            /// parameter.
            /// </summary>
            public virtual string Flatten() { return "focus-mode=" + FocusMode + ";flash-mode=" + FlashMode; }
        }

        public class Size : Java.Lang.Object
        {
            public Size(int width, int height) { Width = width; Height = height; }
            public int Width { get; set; }
            public int Height { get; set; }
        }
    }
}

namespace Android.Hardware.Camera2
{
    public enum CameraError { CameraInUse = 1, MaxCamerasInUse = 2, CameraDisabled = 3, CameraDevice = 4, CameraService = 5 }

    public enum CameraTemplate { Preview = 1, StillCapture = 2, Record = 3 }

    public enum ControlAFTrigger { Idle = 0, Start = 1, Cancel = 2 }

    public enum FlashMode { Off = 0, Single = 1, Torch = 2 }

    public enum LensFacing { Front = 0, Back = 1, External = 2 }

    public class CameraAccessException : Android.Util.AndroidException
    {
        public CameraAccessException(string message) : base(message) { }
    }

    public abstract class CameraMetadata : Java.Lang.Object { }

    public sealed class CameraCharacteristics : CameraMetadata
    {
        readonly Dictionary<Key, Java.Lang.Object> values = new Dictionary<Key, Java.Lang.Object>();

        internal CameraCharacteristics()
        {
            values[LensFacing] = new Integer((int)Camera2.LensFacing.Back);
            values[ScalerStreamConfigurationMap] = new Params.StreamConfigurationMap();
            values[SensorOrientation] = new Integer(90);
        }

        public static Key LensFacing { get; } = new Key("android.lens.facing");
        public static Key ScalerStreamConfigurationMap { get; } = new Key("android.scaler.streamConfigurationMap");
        public static Key SensorOrientation { get; } = new Key("android.sensor.orientation");

        public Java.Lang.Object Get(Key key) { Java.Lang.Object v; return values.TryGetValue(key, out v) ? v : null; }

        public sealed class Key : Java.Lang.Object
        {
            internal Key(string name) { Name = name; }
            public string Name { get; }
        }
    }

    public class CaptureResult : CameraMetadata { }

    public sealed class TotalCaptureResult : CaptureResult { }

    public sealed class CaptureRequest : CameraMetadata
    {
        internal readonly List<Surface> Targets = new List<Surface>();
        internal readonly Dictionary<Key, Java.Lang.Object> Values = new Dictionary<Key, Java.Lang.Object>();

        public static Key ControlAeMode { get; } = new Key("android.control.aeMode");
        public static Key ControlAfTrigger { get; } = new Key("android.control.afTrigger");
        public static Key FlashMode { get; } = new Key("android.flash.mode");
        public static Key JpegOrientation { get; } = new Key("android.jpeg.orientation");

        public sealed class Key : Java.Lang.Object
        {
            internal Key(string name) { Name = name; }
            public string Name { get; }
        }

        public sealed class Builder : Java.Lang.Object
        {
            readonly CaptureRequest request = new CaptureRequest();
            internal Builder() { }
            public void AddTarget(Surface outputTarget) { request.Targets.Add(outputTarget); }
            public void Set(Key key, Java.Lang.Object value) { request.Values[key] = value; }
            public CaptureRequest Build()
            {
                var r = new CaptureRequest();
                r.Targets.AddRange(request.Targets);
                foreach (var kv in request.Values) r.Values[kv.Key] = kv.Value;
                return r;
            }
        }
    }

    public sealed class CameraManager : Java.Lang.Object
    {
        public string[] GetCameraIdList() { return new[] { "0" }; }

        public CameraCharacteristics GetCameraCharacteristics(string cameraId)
        {
            if (cameraId != "0") throw new Java.Lang.IllegalArgumentException("no camera " + cameraId);
            return new CameraCharacteristics();
        }

        /// <summary>
        /// Opening always succeeds here: no camera permission is checked and OnError and
        /// OnDisconnected are never called, whereas Android throws SecurityException without the
        /// permission.
        /// </summary>
        public void OpenCamera(string cameraId, CameraDevice.StateCallback callback, Handler handler)
        {
            var device = new HostCameraDevice(cameraId);
            CameraDevice.Deliver(handler, () => callback.OnOpened(device));
        }
    }

    public abstract class CameraDevice : Java.Lang.Object
    {
        public abstract string Id { get; }
        public abstract void Close();
        public abstract CaptureRequest.Builder CreateCaptureRequest(CameraTemplate templateType);
        public abstract void CreateCaptureSession(IList<Surface> outputs, CameraCaptureSession.StateCallback callback, Handler handler);

        internal static void Deliver(Handler handler, Action action)
        {
            if (handler != null) handler.Post(action);
            else AndroidHost.Post(action);
        }

        public abstract class StateCallback : Java.Lang.Object
        {
            public abstract void OnDisconnected(CameraDevice camera);
            public abstract void OnError(CameraDevice camera, [GeneratedEnum] CameraError error);
            public abstract void OnOpened(CameraDevice camera);
            public virtual void OnClosed(CameraDevice camera) { }
        }
    }

    internal class HostCameraDevice : CameraDevice
    {
        readonly string id;
        public HostCameraDevice(string id) { this.id = id; }
        public override string Id { get { return id; } }
        /// <summary>
        /// Nothing is released and StateCallback.OnClosed is never called, unlike Android, which
        /// calls it once the device has closed.
        /// </summary>
        public override void Close() { }
        /// <summary>
        /// The template is ignored, so the builder starts with no values; Android fills in the
        /// template's default settings.
        /// </summary>
        public override CaptureRequest.Builder CreateCaptureRequest(CameraTemplate templateType) { return new CaptureRequest.Builder(); }

        public override void CreateCaptureSession(IList<Surface> outputs, CameraCaptureSession.StateCallback callback, Handler handler)
        {
            var session = new HostCaptureSession();
            Deliver(handler, () => callback.OnConfigured(session));
        }
    }

    public abstract class CameraCaptureSession : Java.Lang.Object
    {
        public abstract int Capture(CaptureRequest request, CaptureCallback listener, Handler handler);
        public abstract int SetRepeatingRequest(CaptureRequest request, CaptureCallback listener, Handler handler);
        public abstract void StopRepeating();
        public abstract void Close();

        public abstract class CaptureCallback : Java.Lang.Object
        {
            public virtual void OnCaptureCompleted(CameraCaptureSession session, CaptureRequest request, TotalCaptureResult result) { }
        }

        public abstract class StateCallback : Java.Lang.Object
        {
            public abstract void OnConfigureFailed(CameraCaptureSession session);
            public abstract void OnConfigured(CameraCaptureSession session);
        }
    }

    /// <summary>A still capture aimed at an ImageReader hands it the host's next camera frame.</summary>
    internal class HostCaptureSession : CameraCaptureSession
    {
        public override int Capture(CaptureRequest request, CaptureCallback listener, Handler handler)
        {
            foreach (var target in request.Targets)
            {
                var reader = ImageReader.ForSurface(target);
                reader?.Deliver(AndroidHost.TakeCameraFrame(reader.Width, reader.Height, ((Integer)new CameraCharacteristics().Get(CameraCharacteristics.SensorOrientation)).IntValue()));
            }
            if (listener != null) CameraDevice.Deliver(handler, () => listener.OnCaptureCompleted(this, request, new TotalCaptureResult()));
            // Always 0 here, where Android returns a new capture sequence id for each call.
            return 0;
        }

        /// <summary>
        /// No frames are captured and the listener is never called, whereas Android repeats the
        /// request until StopRepeating.
        /// </summary>
        public override int SetRepeatingRequest(CaptureRequest request, CaptureCallback listener, Handler handler) { return 0; }
        public override void StopRepeating() { }
        public override void Close() { }
    }
}

namespace Android.Hardware.Camera2.Params
{
    public sealed class StreamConfigurationMap : Java.Lang.Object
    {
        public int[] GetOutputFormats() { return new[] { (int)ImageFormatType.Jpeg, (int)ImageFormatType.Yuv420888 }; }
        public Android.Util.Size[] GetOutputSizes(int format) { return new[] { new Android.Util.Size(1920, 1080), new Android.Util.Size(1280, 720), new Android.Util.Size(640, 480) }; }
    }
}

namespace Android.Media
{
    public abstract class Image : Java.Lang.Object
    {
        public abstract int Width { get; }
        public abstract int Height { get; }
        public abstract Plane[] GetPlanes();
        public abstract void Close();

        public abstract class Plane : Java.Lang.Object
        {
            public abstract Java.Nio.ByteBuffer Buffer { get; }
        }
    }

    /// <summary>Receives still captures; an image holds the JPEG bytes in its one plane.</summary>
    public class ImageReader : Java.Lang.Object
    {
        static readonly List<WeakReference<ImageReader>> readers = new List<WeakReference<ImageReader>>();
        IOnImageAvailableListener listener;
        Handler handler;
        byte[] latest;

        ImageReader(int width, int height) { Width = width; Height = height; Surface = new Surface(null); }

        public int Width { get; }
        public int Height { get; }
        public virtual Surface Surface { get; }

        /// <summary>
        /// Format and maxImages are ignored: every image is later decoded as JPEG and acquiring has
        /// no limit, whereas Android throws IllegalStateException once maxImages images are held
        /// unclosed.
        /// </summary>
        public static ImageReader NewInstance(int width, int height, [GeneratedEnum] ImageFormatType format, int maxImages)
        {
            var reader = new ImageReader(width, height);
            lock (readers) readers.Add(new WeakReference<ImageReader>(reader));
            return reader;
        }

        internal static ImageReader ForSurface(Surface surface)
        {
            lock (readers)
                foreach (var w in readers)
                {
                    ImageReader r;
                    if (w.TryGetTarget(out r) && r.Surface == surface) return r;
                }
            return null;
        }

        internal void Deliver(byte[] jpeg)
        {
            if (jpeg == null) return;
            latest = jpeg;
            if (listener != null) Android.Hardware.Camera2.CameraDevice.Deliver(handler, () => listener.OnImageAvailable(this));
        }

        public virtual void SetOnImageAvailableListener(IOnImageAvailableListener listener, Handler handler)
        {
            this.listener = listener;
            this.handler = handler;
        }

        public virtual Image AcquireLatestImage()
        {
            var data = latest;
            latest = null;
            if (data == null) return null;
            var bitmap = BitmapFactory.DecodeByteArray(data, 0, data.Length);
            return new JpegImage(data, bitmap?.Width ?? Width, bitmap?.Height ?? Height);
        }

        public virtual void Close() { }

        public interface IOnImageAvailableListener : IJavaObject
        {
            void OnImageAvailable(ImageReader reader);
        }

        class JpegImage : Image
        {
            readonly Plane[] planes;
            readonly int width, height;
            public JpegImage(byte[] data, int width, int height) { planes = new Plane[] { new BytesPlane(data) }; this.width = width; this.height = height; }
            public override int Width { get { return width; } }
            public override int Height { get { return height; } }
            public override Plane[] GetPlanes() { return planes; }
            public override void Close() { }
        }

        class BytesPlane : Image.Plane
        {
            readonly Java.Nio.ByteBuffer buffer;
            public BytesPlane(byte[] data) { buffer = new Java.Nio.ArrayByteBuffer(data); }
            public override Java.Nio.ByteBuffer Buffer { get { return buffer; } }
        }
    }
}

namespace Java.Nio
{
    internal class ArrayByteBuffer : ByteBuffer
    {
        readonly byte[] data;
        int position;
        public ArrayByteBuffer(byte[] data) { this.data = data; }
        public override int Remaining() { return data.Length - position; }
        public override ByteBuffer Get(byte[] dst)
        {
            // When fewer bytes remain than dst holds, Array.Copy throws ArgumentException here,
            // where a Java buffer throws BufferUnderflowException.
            System.Array.Copy(data, position, dst, 0, dst.Length);
            position += dst.Length;
            return this;
        }
    }
}
