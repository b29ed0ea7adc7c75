/*
 * Android-side helpers that read app resources by key, build file paths for the local databases
 * and the OCR image folder, and report the device language. Settings_Android exposes them to
 * shared code.
 */
using System;
using System.IO;
using Android.App;
using Android.Content.Res;
using SQLite.Net.Platform.XamarinAndroid;

namespace ZalleTo.Droid
{
    public static class Settings
    {
        public static string GetStringResourceValue(string key)
        {
            // When no string resource has this name, GetIdentifier returns 0. GetString(0) then
            // throws NotFoundException, which is logged, and "" is returned.
            int value = Application.Context.Resources.GetIdentifier(key, "string", Application.Context.PackageName);
            string stringValue = "";

            try
            {
                stringValue = Application.Context.Resources.GetString(value);
            }
            catch (Resources.NotFoundException notFoundException)
            {
                Globals.LogException("ZalleTo.Droid.Settings.GetStringResourceValue", notFoundException);
            }
            return stringValue;
        }

        public static bool GetBooleanResourceValue(string key)
        {
            bool boolValue = false;

            // Only these two keys map to compiled boolean resources. Any other key, including
            // null, matches no case and returns false.
            switch (key)
            {
                case "UploadOCR":
                    boolValue = Application.Context.Resources.GetBoolean(Resource.Boolean.UploadOCR);
                    break;

                case "ShouldLockOrientation":
                    boolValue = Application.Context.Resources.GetBoolean(Resource.Boolean.ShouldLockOrientation);
                    break;
            }

            return boolValue;
        }

        public static string GetDBPath()
        {
            // Both database paths use this same folder and differ only in file name.
            string documentFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            return Path.Combine(documentFolderPath, "Syvilin3.db");
        }

        public static string GetOriginalDBPath()
        {
            string documentFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            return Path.Combine(documentFolderPath, "Syvilin.db");
        }

        public static string GetOCRDirectory()
        {
            // Creates a "Syvilin" folder under the shared Pictures directory if it is missing. The
            // path comes back with a trailing "/" so callers can append a file name directly.
            Java.IO.File dir = new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures), "Syvilin");
            if (!dir.Exists())
            {
                dir.Mkdirs();
            }
            return dir + "/";
        }

        public static string GetCulture()
        {
            // Returns only the language part of the locale, e.g. "en" for an en-US device; the
            // region is dropped.
            return Application.Context.Resources.Configuration.Locale.Language;
        }
    }
}
