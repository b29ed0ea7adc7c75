/*
 * Both helpers set the shared Globals_Android.ActivityStarted flag and add a "dialog" extra of "Y"
 * to the intent before the given activity launches it.
 */
using Android.App;
using Android.Content;

namespace ZalleTo.Droid.Classes
{
    class NavigationHelper
    {

        public static void StartActivity(Activity old, Intent i)
        {
            Globals_Android.ActivityStarted = true;

            i.PutExtra("dialog", "Y");

            old.StartActivity(i);
        }

        public static void StartActivityForResult(Activity old, Intent i, int rc)
        {
            Globals_Android.ActivityStarted = true;

            i.PutExtra("dialog", "Y");

            old.StartActivityForResult(i, rc);
        }
    }
}
