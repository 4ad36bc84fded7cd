/*
 * Wraps a single Google Analytics tracker held in static fields: InitWithId creates it once, and
 * each later screen or event hit is sent through it and pushed out at once rather than waiting for
 * the dispatch period.
 */
using Android.App;
using Android.Gms.Analytics;
using Android.Gms.Analytics.HitBuilders;

namespace SYDALIX
{
    public static class AnalyticsManager
    {
        private static GoogleAnalytics gaInstance;
        private static Tracker tracker;

        /// <summary>
        /// Must run before TrackScreen or TrackEvents, which use both fields without a null check.
        /// </summary>
        public static void InitWithId(string analyiticsId)
        {
            gaInstance = GoogleAnalytics.GetInstance(Application.Context);
            // Queued hits are otherwise flushed every 10 seconds.
            gaInstance.SetLocalDispatchPeriod(10);
            tracker = gaInstance.NewTracker(analyiticsId);
        }

        public static void TrackScreen(ScreenName screen)
        {
            tracker.SetScreenName(screen.ToString());
            tracker.Send(new ScreenViewBuilder().Build());
            gaInstance.DispatchLocalHits();

        }

        /// <summary>
        /// The built event is handed to the tracker and then dispatched at once with any queued hits.
        /// </summary>
        internal static void TrackEvents(string GAEventCategory, string EventToTrack)
        {
            EventBuilder eventBuilder = new EventBuilder();
            eventBuilder.SetCategory(GAEventCategory);
            eventBuilder.SetAction(EventToTrack);
            tracker.Send(eventBuilder.Build());
            gaInstance.DispatchLocalHits();
        }
    }
}
