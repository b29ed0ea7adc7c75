/*
 * Sends analytics events through one static tracker shared by the whole app. SetTracker must run
 * first: it creates the tracker and stores the context that SetUncaughtExceptionReporting later
 * hands to the exception reporter. TrackEvent checks its inputs, packs them into a trackEventData
 * and serializes it to JSON. It passes that JSON to Track, which parses it back and sends an event
 * hit; only the "event" type is handled.
 */
using System;
using System.Threading.Tasks;
using Android.Gms.Analytics;
using Android.Gms.Analytics.HitBuilders;
using Android.Runtime;
using Java.Lang;
using Newtonsoft.Json;
using Android.Content.Res;

namespace ZalleTo.Droid
{
    class AnalyticsHelper
    {
        public const string GAID = "UA-00000000-0";
        private static Tracker tracker;
        private static global::Android.Content.Context context;

        /// <summary>
        /// Installs an ExceptionReporter as the default uncaught-exception handler and gives it the
        /// previous default handler. It reads the static tracker and context, so SetTracker has to
        /// run before this.
        /// </summary>
        public static void SetUncaughtExceptionReporting()
        {
            Java.Lang.Thread.DefaultUncaughtExceptionHandler =
                    new ExceptionReporter(
                            tracker,  // Currently used Tracker.
                            Java.Lang.Thread.DefaultUncaughtExceptionHandler,  // Current default uncaught exception handler.
                            context); // Context of the application.
        }

        public static void SetTracker(global::Android.Content.Context theContext)
        {
            context = theContext;
            GoogleAnalytics instance = GoogleAnalytics.GetInstance(context);
            tracker = instance.NewTracker(GAID);
            tracker.EnableExceptionReporting(true);
        }

        public static void TrackEvent(string category, string action, string label, string value = "")
        {
            // Category, action and label must all be non-empty; if any is missing, the problem is
            // logged as an exception and no hit is sent.
            if (string.IsNullOrEmpty(category) || string.IsNullOrEmpty(action) || string.IsNullOrEmpty(label))
            {
                Globals.LogException("ZalleTo.Droid.AnalyticsHelper.Globals.TrackEvent", new System.Exception("Not enough information provded to track an event."));
            }
            else
            {
                trackEventData sendData = new trackEventData
                {
                    eventCategory = category,
                    eventAction = action,
                    eventLabel = label
                };
                Track("event", JsonConvert.SerializeObject(sendData));
            }
        }

        public static async Task Track(string type, string _data)
        {
            if (type == "event")
            {
                // The JSON round trip gives back the same three fields. The event builder turns
                // them into the parameter map the tracker sends, and any type other than "event"
                // sends nothing.
                trackEventData data = JsonConvert.DeserializeObject<trackEventData>(_data);
                System.Collections.Generic.IDictionary<string, string> eventtracker =
                    new EventBuilder()
                    .SetCategory(data.eventCategory)
                    .SetAction(data.eventAction)
                    .SetLabel(data.eventLabel)
                    .Build();
                tracker.Send(eventtracker);
            }
        }
        /// <summary>
        /// Shape of an event as it passes between TrackEvent and Track in JSON form; TrackEvent
        /// leaves hitType null.
        /// </summary>
        public class trackEventData
        {
            public string hitType { get; set; }
            public string eventCategory { get; set; }
            public string eventAction { get; set; }
            public string eventLabel { get; set; }
        }
    }
}
