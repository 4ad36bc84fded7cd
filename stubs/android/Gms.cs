// Stands in for Google Play services' Android.Gms.Analytics (Google Analytics, which here keeps
// the hits it is given and prints each on the device's log) and Android.Gms.Gcm (the GCM task
// service, run by the console's `task TAG`).
using System.Collections.Generic;
using Android.Content;
using HostDevice;

namespace Android.Gms.Analytics
{
    public class GoogleAnalytics : Java.Lang.Object
    {
        static readonly GoogleAnalytics instance = new GoogleAnalytics();

        /// <summary>Every hit sent through this instance's trackers, in order.</summary>
        internal readonly List<IDictionary<string, string>> Hits = new List<IDictionary<string, string>>();

        GoogleAnalytics() { }

        public static GoogleAnalytics GetInstance(Context context) => instance;

        public void SetLocalDispatchPeriod(int dispatchPeriodInSeconds) { }

        public Tracker NewTracker(string trackingId) => new Tracker(this);

        public void DispatchLocalHits() { }
    }

    public class Tracker : Java.Lang.Object
    {
        readonly GoogleAnalytics analytics;
        string screenName;

        internal Tracker(GoogleAnalytics analytics) { this.analytics = analytics; }

        public void SetScreenName(string screenName) => this.screenName = screenName;

        /// <summary>Takes the hit with the tracker's screen name, keeps it and prints it.</summary>
        public void Send(IDictionary<string, string> hit)
        {
            var kept = new Dictionary<string, string>(hit);
            if (screenName != null) kept["&cd"] = screenName;
            lock (analytics.Hits) analytics.Hits.Add(kept);
            if (kept.GetValueOrDefault("&t") == "event")
                Phone.Event("analytics hit: category=" + kept.GetValueOrDefault("&ec") + " action=" + kept.GetValueOrDefault("&ea"));
            else
                Phone.Event("analytics hit: screen=" + screenName);
        }
    }
}

namespace Android.Gms.Analytics.HitBuilders
{
    public class EventBuilder : Java.Lang.Object
    {
        readonly Dictionary<string, string> hit = new Dictionary<string, string> { ["&t"] = "event" };
        public EventBuilder SetCategory(string category) { hit["&ec"] = category; return this; }
        public EventBuilder SetAction(string action) { hit["&ea"] = action; return this; }
        public IDictionary<string, string> Build() => new Dictionary<string, string>(hit);
    }

    public class ScreenViewBuilder : Java.Lang.Object
    {
        public IDictionary<string, string> Build() => new Dictionary<string, string> { ["&t"] = "screenview" };
    }
}

namespace Android.Gms.Gcm
{
    public static class GcmNetworkManager
    {
        public const int ResultSuccess = 0;
        public const int ResultReschedule = 1;
        public const int ResultFailure = 2;
    }

    public class TaskParams : Java.Lang.Object
    {
        public TaskParams(string tag) { Tag = tag; }
        public string Tag { get; }
    }

    public abstract class GcmTaskService : Android.App.Service
    {
        public abstract int OnRunTask(TaskParams @params);
    }
}
