/*
 * Registers an ISettings implementation with Xamarin.Forms DependencyService through the assembly
 * attribute, so shared code can resolve it at runtime. Each method forwards unchanged to the
 * static Settings class.
 */
using System;

[assembly: Xamarin.Forms.Dependency(typeof(ZalleTo.Droid.Settings_Android))]

namespace ZalleTo.Droid
{
    public class Settings_Android : Java.Lang.Object, ISettings
    {
        public string GetStringResourceValue(string key)
        {
            return Droid.Settings.GetStringResourceValue(key);
        }

        public bool GetBooleanResourceValue(string key)
        {
            return Droid.Settings.GetBooleanResourceValue(key);
        }

        public string GetDBPath()
        {
            return Droid.Settings.GetDBPath();
        }

        public string GetOriginalDBPath()
        {
            return Droid.Settings.GetOriginalDBPath();
        }

        public string GetOCRDirectory()
        {
            return Droid.Settings.GetOCRDirectory();
        }

        public string GetCulture()
        {
            return Droid.Settings.GetCulture();
        }
    }
}
