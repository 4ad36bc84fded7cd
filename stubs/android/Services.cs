// Stands in for the Android system services the app asks for by name, the framework's own
// resource ids, and Google Play's task service runner.
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.Gms.Gcm;

namespace Android
{
    public static class Resource
    {
        public static class Layout { public const int SimpleListItem1 = 0x01090003; }
        public static class Id { public const int Text1 = 0x01020014; }
    }
}

namespace HostDevice
{
    public static class SystemServices
    {
        public static Java.Lang.Object Get(string name) => name switch
        {
            Android.Content.Context.InputMethodService => new Android.Views.InputMethods.InputMethodManager(),
            Android.Content.Context.KeyguardService => new Android.App.KeyguardManager(),
            Android.Content.Context.FingerprintService => new Android.Hardware.Fingerprints.FingerprintManager(),
            Android.Content.Context.LocationService => Android.Locations.LocationManager.Instance,
            _ => null
        };
    }

    public static class Tasks
    {
        /// <summary>
        /// Runs the app's GCM task service (the GcmTaskService subclass registered with [Service])
        /// for one task, on a background thread as Google Play does, and tells how it ended.
        /// </summary>
        public static string Run(string tag)
        {
            var type = Phone.App.GetTypes().FirstOrDefault(t => t.IsSubclassOf(typeof(GcmTaskService)) && !t.IsAbstract && t.GetCustomAttribute<Android.App.ServiceAttribute>() != null);
            if (type == null) return "task " + tag + ": the app registers no task service";
            var service = (GcmTaskService)Activator.CreateInstance(type, true);
            int result = Task.Run(() => service.OnRunTask(new TaskParams(tag))).GetAwaiter().GetResult();
            return "task " + tag + ": " + result switch
            {
                GcmNetworkManager.ResultSuccess => "success",
                GcmNetworkManager.ResultReschedule => "reschedule",
                GcmNetworkManager.ResultFailure => "failure",
                _ => result.ToString()
            };
        }
    }
}
