/*
 * Writes a byte array to a file path when run as a Java runnable, so it can be handed to an
 * Android thread or handler. The constructor only stores the bytes and the path. Run opens the
 * file, writes all bytes in one call, logs any Java I/O failure, and closes the stream if it was
 * opened.
 */
using System;
using System.IO;
using System.Linq;

using Android;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Widget;

namespace ZalleTo.Droid
{
    /// <summary>
    /// Implementation of runnable that will save the image to storage from the camera
    /// </summary>
	public class JpegImageSaver : Java.Lang.Object, Java.Lang.IRunnable
    {
        private byte[] data;
        private string outputPath;

        public JpegImageSaver(byte[] bytes, string path)
        {
            data = bytes;
            outputPath = path;
        }

        public void Run ()
        {
            Java.IO.File file = new Java.IO.File(outputPath);
            Java.IO.FileOutputStream fos = null;
            try
            {
                fos = new Java.IO.FileOutputStream(file);
				fos.Write (data);
            } catch (Java.IO.IOException e) {
                Globals.LogException("ZalleTo.Droid.CameraActivity.ImageSaver", e);
            } finally {
                if (fos != null) {
                    fos.Close();
                }
            }
        }
    }
}
