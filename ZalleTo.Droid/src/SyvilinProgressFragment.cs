/*
 * Builds a translucent progress dialog from the dialog_progress layout. Cancelling and
 * outside-touch dismissal are switched off on the created dialog before it is returned to the
 * fragment.
 */
using Android.Support.V7.App;
using Android.Views;
using Android.Content;
using Android.OS;
using Android.App;

namespace ZalleTo.Droid
{
    public class SyvilinProgressFragment : MWDialogFragment
    {
        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var inflater = (LayoutInflater)Activity.GetSystemService(Context.LayoutInflaterService);
            View dialog = inflater.Inflate(Resource.Layout.dialog_progress, null);
            var alert = new global::Android.Support.V7.App.AlertDialog.Builder(Activity, Resource.Style.AlertDialogTranslucent);
            alert.SetView(dialog);

            var d = alert.Create();

            // Both flags are set on the AlertDialog itself; the fragment's own Cancelable setting
            // is a separate value.
            d.SetCancelable(false);
            d.SetCanceledOnTouchOutside(false);

            return d;
        }
    }
}
