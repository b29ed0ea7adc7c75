// Stand-in for the Google Analytics binding of Google Play services (namespaces Android.Gms.Analytics,
// Android.Gms.Analytics.HitBuilders). A tracker records each hit it is sent in Tracker.Sent and sends nothing;
// ExceptionReporter records an uncaught exception as a hit, then hands it to the handler it wraps.
using System.Collections.Generic;
using Android.Content;
using Java.Lang;

namespace Android.Gms.Analytics
{
    public class GoogleAnalytics
    {
        static readonly GoogleAnalytics instance = new GoogleAnalytics();

        public static GoogleAnalytics GetInstance(Context context)
        {
            return instance;
        }

        public virtual Tracker NewTracker(string trackingId)
        {
            return new Tracker(trackingId);
        }
    }

    public class Tracker
    {
        /// <summary>
        /// Every hit sent, with the tracking id it was sent under ("&amp;tid").
        /// </summary>
        public static readonly List<IDictionary<string, string>> Sent = new List<IDictionary<string, string>>();

        readonly string trackingId;
        bool reportExceptions;

        internal Tracker(string trackingId)
        {
            this.trackingId = trackingId;
        }

        /// <summary>
        /// Only sets a flag in this stub. The library's EnableExceptionReporting also installs its
        /// own uncaught-exception handler; here nothing is reported unless an ExceptionReporter
        /// already wraps the thread's handler.
        /// </summary>
        public virtual void EnableExceptionReporting(bool enable)
        {
            reportExceptions = enable;
        }

        internal bool ReportsExceptions => reportExceptions;

        public virtual void Send(IDictionary<string, string> hit)
        {
            var recorded = new Dictionary<string, string>(hit) { ["&tid"] = trackingId };
            lock (Sent)
                Sent.Add(recorded);
        }
    }

    public class ExceptionReporter : Java.Lang.Object, Thread.IUncaughtExceptionHandler
    {
        readonly Tracker tracker;
        readonly Thread.IUncaughtExceptionHandler previous;

        public ExceptionReporter(Tracker tracker, Thread.IUncaughtExceptionHandler originalHandler, Context context)
        {
            this.tracker = tracker;
            previous = originalHandler;
        }

        public void UncaughtException(Thread t, Throwable e)
        {
            if (tracker != null && tracker.ReportsExceptions)
                tracker.Send(new Dictionary<string, string> { ["&t"] = "exception", ["&exd"] = e?.Message, ["&exf"] = "1" });
            previous?.UncaughtException(t, e);
        }
    }
}

namespace Android.Gms.Analytics.HitBuilders
{
    public class HitBuilder
    {
        protected readonly Dictionary<string, string> fields = new Dictionary<string, string>();

        public virtual IDictionary<string, string> Build()
        {
            return new Dictionary<string, string>(fields);
        }
    }

    public class EventBuilder : HitBuilder
    {
        public EventBuilder()
        {
            fields["&t"] = "event";
        }

        public virtual EventBuilder SetCategory(string category)
        {
            fields["&ec"] = category;
            return this;
        }

        public virtual EventBuilder SetAction(string action)
        {
            fields["&ea"] = action;
            return this;
        }

        public virtual EventBuilder SetLabel(string label)
        {
            fields["&el"] = label;
            return this;
        }
    }
}
