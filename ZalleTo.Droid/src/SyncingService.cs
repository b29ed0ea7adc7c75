/*
 * Runs solution syncing in the background while the service is started. OnStartCommand syncs once
 * and starts a timer that syncs again every 300000 ms (five minutes); OnDestroy disposes of the
 * timer. Each Sync hands SolutionDTO.SyncSolutions to a new task, so the timer callback returns
 * without waiting for it.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using ZalleTo.Droid.Classes;

namespace ZalleTo.Droid
{
    [Service]
    public class SyncingService : Service
    {
        static readonly string TAG = "ZalleTo.Droid.SyncingService";
        static readonly int TimerWait = 300000;
        System.Threading.Timer _timer;

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            Globals.LogMessage(TAG, "Running");
            Sync();
            // The timer's due time is 0, so its first tick fires right away, in addition to the
            // direct Sync call above.
            _timer = new System.Threading.Timer((o) =>
            {
                Globals.LogMessage(TAG, "Syncing solutions");
                Sync();
            }, null, 0, TimerWait);
            // Sticky asks the system to restart the service if it is killed, which starts the
            // syncing again.
            return StartCommandResult.Sticky;
        }

        protected void Sync()
        {
            System.Threading.Tasks.Task tasks = new System.Threading.Tasks.Task( () => {
                SolutionDTO.SyncSolutions();
            });
            tasks.Start();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            _timer.Dispose();
            _timer = null;
            Globals.LogMessage(TAG, "SyncingService destroyed");
        }

        public override IBinder OnBind(Intent intent)
        {
            // The service is started, not bound, so it returns no binder.
            return null;
        }
    }
}
