/*
 * Registered as the Xamarin.Forms dependency for IChatClient, it runs JavaScript strings in the
 * current problem activity's web view.
 */
using Android.App;
using ZalleTo.Droid;
using System;

[assembly: Xamarin.Forms.Dependency(typeof(ZalleTo.Droid.ChatClient_Android))]

namespace ZalleTo.Droid
{
    public class ChatClient_Android : Java.Lang.Object, IChatClient
    {
        public ChatClient_Android()
        {
        }

        public void EvalJs(string js)
        {
            ProblemActivity problemActivity = Globals_Android.ProblemActivity;

            // If the global activity reference is null, it logs an exception and drops the script.
            if (problemActivity == null)
            {
                Globals.LogException("ZalleTo.Droid.ChatClient_Android.EvalJs", new Exception("Lost the ProblemActivity reference."));
                return;
            }

            problemActivity.RunOnUiThread(() =>
            {
                // Runs on the UI thread later, so the web view is checked again at that point.
                if (problemActivity.wvViewport == null) return;

                problemActivity.wvViewport.EvaluateJavascript(js, null);
            });

        }
    }
}
