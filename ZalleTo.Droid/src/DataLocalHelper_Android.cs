using System;
using Xamarin.Forms;
using Android.Content;
using SQLite.Net.Interop;

[assembly: Xamarin.Forms.Dependency(typeof(ZalleTo.Droid.DataLocalHelper_Android))]

namespace ZalleTo.Droid
{
    /// <summary>
    /// Android implementation of IDataLocalHelper; subclasses Java.Lang.Object so Android can hold
    /// and release it.
    /// </summary>
    class DataLocalHelper_Android : Java.Lang.Object, IDataLocalHelper
    {
		/// <summary>
		/// Creates a SQLite Platform for the current platform
		/// </summary>
		public ISQLitePlatform GetPlatform()
		{
			// Returns a new platform instance on every call, so callers should keep the one they
			// need.
			return new SQLite.Net.Platform.XamarinAndroid.SQLitePlatformAndroidN();
		}
	}
}
