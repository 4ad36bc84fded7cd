// Stands in for the Xamarin plug-ins the app uses: Plugin.Connectivity (following the device's
// network through its own broadcast receiver), Plugin.Fingerprint, Plugin.Permissions, the
// Android surface of Xamarin.Essentials (the last fix comes from the console's `gps`) and
// Xamarin.Auth's Account.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using HostDevice;

namespace Plugin.Connectivity.Abstractions
{
    public delegate void ConnectivityChangedEventHandler(object sender, ConnectivityChangedEventArgs e);

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }

    public interface IConnectivity
    {
        bool IsConnected { get; }
        event ConnectivityChangedEventHandler ConnectivityChanged;
    }
}

namespace Plugin.Connectivity
{
    using Plugin.Connectivity.Abstractions;

    public static class CrossConnectivity
    {
        static readonly Lazy<IConnectivity> implementation = new Lazy<IConnectivity>(() => new ConnectivityImplementation());

        public static IConnectivity Current => implementation.Value;
    }

    /// <summary>
    /// Registers its own receiver when first used, so it hears a network change after the
    /// receivers registered before it, and raises ConnectivityChanged only when the state changed.
    /// </summary>
    sealed class ConnectivityImplementation : IConnectivity
    {
        bool last;

        public ConnectivityImplementation()
        {
            last = Phone.Connected;
            Application.Context.RegisterReceiver(new Receiver(this), new IntentFilter(HostDevice.Phone.ConnectivityAction));
        }

        public bool IsConnected => Phone.Connected;

        public event ConnectivityChangedEventHandler ConnectivityChanged;

        sealed class Receiver : BroadcastReceiver
        {
            readonly ConnectivityImplementation owner;
            public Receiver(ConnectivityImplementation owner) { this.owner = owner; }

            public override void OnReceive(Context context, Intent intent)
            {
                bool connected = !intent.GetBooleanExtra("noConnectivity", false);
                if (connected == owner.last) return;
                owner.last = connected;
                owner.ConnectivityChanged?.Invoke(owner, new ConnectivityChangedEventArgs { IsConnected = connected });
            }
        }
    }
}

namespace Plugin.Fingerprint
{
    public static class CrossFingerprint
    {
        /// <summary>The plug-in asks the resolver for the activity only when it shows its own dialog, which the app never asks for.</summary>
        public static void SetCurrentActivityResolver(Func<Activity> resolver) { }
    }
}

namespace Plugin.Fingerprint.Dialog
{
    public class FingerprintDialogFragment : DialogFragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => new LinearLayout(Activity);
    }
}

namespace Plugin.Permissions
{
    using Android.Content.PM;

    public class PermissionsImplementation
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        /// <summary>Completes the plug-in's own pending requests; the app makes none through it.</summary>
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
    }
}

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static void Init(Activity activity, Bundle bundle) { }
    }

    public enum GeolocationAccuracy { Medium = 3 }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy) { }
    }

    public class Location
    {
        public Location(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public static class Geolocation
    {
        /// <summary>The device's last fix, or null when it has had none.</summary>
        public static Task<Location> GetLastKnownLocationAsync()
        {
            var fix = Phone.LastFix;
            return Task.FromResult(fix == null ? null : new Location(fix.Value.Latitude, fix.Value.Longitude));
        }
    }
}

namespace Xamarin.Auth
{
    public class Account
    {
        public string Username { get; set; }
        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();
    }
}
