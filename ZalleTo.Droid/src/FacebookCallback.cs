/*
 * Adapts Facebook SDK login callbacks to optional C# delegates. OnCancel, OnError and OnSuccess
 * each read their handler into a local and skip the call when none is set. OnSuccess also converts
 * the Java result to TResult with JavaCast before passing it on.
 */
using System;
using Android.Runtime;
using Java.Lang;
using Xamarin.Facebook;

namespace ZalleTo.Droid
{
    /// <summary>
    /// Handles the callbacks for authentications with Xamarin.Facebook.
    /// This is the Xamarin version of the Facebook FacebookCallback<>
    /// </summary>
    internal class FacebookCallback<TResult> : Java.Lang.Object, IFacebookCallback where TResult : Java.Lang.Object
    {
        public Action HandleCancel { get; set; }

        public Action<FacebookException> HandleError { get; set; }

        public Action<TResult> HandleSuccess { get; set; }

        public void OnCancel()
        {
            // Copying the handler to a local first means a handler cleared between the check and
            // the call is not invoked as null.
            var c = HandleCancel;
            if (c != null)
                c();
        }

        public void OnError(FacebookException error)
        {
            var c = HandleError;
            if (c != null)
                c(error);
        }

        public void OnSuccess(Java.Lang.Object result)
        {
            var c = HandleSuccess;
            if (c != null)
                c(result.JavaCast<TResult>());
        }
    }
}
