// Stands in for Mono.Android's Android.Locations: the device's location manager, with one
// provider, "gps", fed by the console's `gps LAT LON`; listeners hear each fix on the UI thread.
using System.Collections.Generic;
using Android.OS;
using HostDevice;

namespace Android.Locations
{
    public enum Accuracy { Coarse = 2 }

    public enum Power { Medium = 2 }

    public enum Availability { OutOfService = 0, TemporarilyUnavailable = 1, Available = 2 }

    public class Criteria : Java.Lang.Object
    {
        public Accuracy Accuracy { get; set; }
        public Power PowerRequirement { get; set; }
    }

    public class Location : Java.Lang.Object
    {
        public Location(string provider) { }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public interface ILocationListener
    {
        void OnLocationChanged(Location location);
        void OnProviderDisabled(string provider);
        void OnProviderEnabled(string provider);
        void OnStatusChanged(string provider, Availability status, Bundle extras);
    }

    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";

        /// <summary>The device's one location manager.</summary>
        internal static readonly LocationManager Instance = new LocationManager();

        readonly List<ILocationListener> listeners = new List<ILocationListener>();

        LocationManager() { Phone.Fix += OnFix; }

        /// <summary>
        /// Criteria and enabledOnly are ignored here; Android chooses among its providers by them.
        /// </summary>
        public string GetBestProvider(Criteria criteria, bool enabledOnly) => GpsProvider;

        /// <summary>
        /// minTime and minDistance are ignored, so every console fix reaches each listener; Android
        /// uses them to space updates out.
        /// </summary>
        public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener)
        {
            lock (listeners) if (!listeners.Contains(listener)) listeners.Add(listener);
        }

        public void RemoveUpdates(ILocationListener listener)
        {
            lock (listeners) listeners.Remove(listener);
        }

        void OnFix(double latitude, double longitude)
        {
            List<ILocationListener> now;
            lock (listeners) now = new List<ILocationListener>(listeners);
            foreach (var listener in now)
                Phone.Post(() =>
                {
                    lock (listeners) if (!listeners.Contains(listener)) return;
                    listener.OnLocationChanged(new Location(GpsProvider) { Latitude = latitude, Longitude = longitude });
                });
        }
    }
}
