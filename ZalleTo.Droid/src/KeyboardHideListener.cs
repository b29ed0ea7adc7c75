/*
 * Touch listener that hides the soft keyboard from the touched view's window, using the Context
 * supplied at construction.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Java.Lang;
using System;

namespace ZalleTo.Droid
{
    public class KeyboardHideListener : Java.Lang.Object, View.IOnTouchListener
    {
        private Context context;

        public KeyboardHideListener(Context ctx)
        {
            context = ctx;
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            InputMethodManager imm = (InputMethodManager)context.GetSystemService(Context.InputMethodService);
            imm.HideSoftInputFromWindow(v.WindowToken, 0);
            // Returning true consumes the touch, so it is not passed on to the view's own touch
            // handling.
            return true;
        }
    }
}
