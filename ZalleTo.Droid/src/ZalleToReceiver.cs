/*
 * Receives one custom broadcast action and, while holding a partial wake lock, posts a fixed
 * notification through NotificationHelper. NotificationHelper builds the notification in its
 * constructor, set to open ProblemActivity when tapped, and PublishNotification posts it under the
 * given id.
 */
using System;
using Android.Content;
using Android.App;
using Android.OS;

namespace ZalleTo.Droid
{
    [BroadcastReceiver]
    [IntentFilter(new[] { "com.galmevex.zalleto" })]
    public class ZalleToReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            PowerManager manag = (PowerManager)context.GetSystemService("power");
            PowerManager.WakeLock wake = manag.NewWakeLock(WakeLockFlags.Partial, "NotificationReceiver");
            // Keeps the CPU awake while the notification is built and posted, then releases the
            // lock.
            wake.Acquire();

            NotificationHelper n = new NotificationHelper(context.GetString(Resource.String.AppName), "Hi", Resource.Drawable.logo, context, false, true, "Progress");
            // Notification id 0 is reused, so each broadcast replaces the previous notification
            // instead of adding a new one.
            n.PublishNotification(0);

            wake.Release();
        }
    }

    public class NotificationHelper
    {
        private Notification notification;
        private Notification.Builder builder;
        private NotificationManager notificationManager;

        private PendingIntent pendingIntent;

        public string Title { get; set; }

        public string Text { get; set; }

        public int Icon { get; set; }
        public Context context { get; set; }

        /// <summary>
        /// The fields are set before BuildNotification because it reads Title, Text, Icon and
        /// context.
        /// </summary>
        public NotificationHelper(string title, string text, int icon, Context ctx, bool sound = true, bool vibrate = true, string pendingActivity = "Home")
        {
            Title = title;
            Text = text;
            Icon = icon;
            context = ctx;
            
            BuildNotification(sound, vibrate, pendingActivity);
        }

        public void BuildNotification(bool doSound, bool doVibrate, string pendingActivity)
        {
            var intent = new Intent(context, typeof(ProblemActivity));
            // Request code 0 with OneShot: the pending intent can be used only once.
            var pIntent = PendingIntent.GetActivity(context, 0, intent, PendingIntentFlags.OneShot);
            
            builder = new Notification.Builder(context)
            .SetContentText(Text)
            .SetContentTitle(Title)
            .SetContentIntent(pIntent)
            .SetSmallIcon(Icon)
            .SetAutoCancel(true);

            if (doSound) { builder.SetDefaults(NotificationDefaults.Sound); }
            if (doVibrate) { builder.SetDefaults(NotificationDefaults.Vibrate); }

            notification = builder.Notification;
            // The manager is fetched once here and reused by PublishNotification.
            notificationManager = context.GetSystemService(Context.NotificationService) as NotificationManager;
        }

        public void PublishNotification(int notificationId)
        {
            notificationManager.Notify(notificationId, notification);
        }

    }
}
