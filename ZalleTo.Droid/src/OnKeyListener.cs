/*
 * Dialog key listener that closes the dialog on the back key and consumes that key; every other
 * key returns false so the dialog handles it normally.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Java.Lang;
using System;

namespace ZalleTo.Droid
{
    public class OnKeyListener : Java.Lang.Object, IDialogInterfaceOnKeyListener
    {
        public bool OnKey(IDialogInterface dialog, [GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            // Dismiss the dialog when the back button is pressed
            if (keyCode.Equals(Keycode.Back))
            {
                dialog.Dismiss();
                return true;
            }
            return false;
        }
    }
}
