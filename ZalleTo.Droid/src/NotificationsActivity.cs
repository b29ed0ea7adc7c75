/*
 * Shows the notifications screen: Init inflates the Notifications layout into the drawer
 * activity's stub and then turns the drawer toggle into a back button. The screen has no further
 * logic of its own.
 */
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Webkit;
using Android.Support.V4.App;

using ZalleTo.Droid.Classes;

namespace ZalleTo.Droid
{
    [Activity(Label = "@string/app_name", Icon = "@mipmap/ic_launcher", Theme = "@style/Theme.Syvilin")]
    public class NotificationsActivity : DrawerActivity
    {
        /// <summary>
        /// Identifier for this screen among the app's activities.
        /// </summary>
        public const int activityId = 8;
        private View imported_stub;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Init();
        }
        
        protected override void Init()
        {
            base.Init();
            ViewStub stub = FindViewById<ViewStub>(Resource.Id.stub_import);
            stub.LayoutResource = Resource.Layout.Notifications;
            imported_stub = stub.Inflate();
            UpdateDrawerToBackButton();
        }
    }
}
