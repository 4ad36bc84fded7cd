// Stands in for Mono.Android's Android.OS, Android.Content and Android.Net: contexts, intents,
// bundles, broadcast receivers and shared preferences (kept as a file in the device's data folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HostDevice;
using Newtonsoft.Json;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
    }

    public static class Process
    {
        public static int MyPid() => System.Environment.ProcessId;
        /// <summary>
        /// The pid is ignored and any call ends the whole app, while Android kills only the process
        /// with that id.
        /// </summary>
        public static void KillProcess(int pid) => Phone.End();
    }

}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string text;
        Uri(string text) { this.text = text; }
        public static Uri Parse(string text) => text == null ? null : new Uri(text);
        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);
        public string Scheme => text.Contains(':') ? text.Substring(0, text.IndexOf(':')) : null;
        public string Path => Scheme == "file" ? text.Substring(7) : new System.Uri(text).AbsolutePath;
        public override string ToString() => text;
        public override bool Equals(object obj) => obj is Uri u && u.text == text;
        public override int GetHashCode() => text.GetHashCode();
    }
}

namespace Android.Content
{
    using Android.App;
    using Android.OS;

    [Flags]
    public enum ActivityFlags { ReorderToFront = 0x00020000 }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryHome = "android.intent.category.HOME";
        public const string ExtraAllowMultiple = "android.intent.extra.ALLOW_MULTIPLE";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(Context context, Type type) { ComponentType = type; }

        public Type ComponentType { get; private set; }
        public string Action { get; set; }
        public string Type { get; set; }
        public Android.Net.Uri Data { get; set; }
        public ClipData ClipData { get; set; }
        public ActivityFlags Flags { get; set; }
        public List<string> Categories { get; } = new List<string>();
        public Bundle Extras { get; } = new Bundle();

        public Intent SetClass(Context context, Type type) { ComponentType = type; return this; }
        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddCategory(string category) { Categories.Add(category); return this; }

        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, bool value) => Put(name, value);
        public Intent PutExtra(string name, int value) => Put(name, value);
        public Intent PutExtra(string name, long value) => Put(name, value);
        public Intent PutExtra(string name, double value) => Put(name, value);
        public Intent PutExtra(string name, Java.Lang.Object value) => Put(name, value);
        Intent Put(string name, object value) { Extras.Values[name] = value; return this; }

        object Get(string name) => Extras.Values.TryGetValue(name, out var v) ? v : null;
        public string GetStringExtra(string name) => Get(name)?.ToString();
        public bool GetBooleanExtra(string name, bool defaultValue) => Get(name) is bool b ? b : defaultValue;
        public int GetIntExtra(string name, int defaultValue) => Get(name) is int i ? i : defaultValue;

        /// <summary>
        /// Only intents that name a class or ask for image capture resolve here, and every other
        /// action gives null, while Android looks for an installed activity that handles it.
        /// </summary>
        public ComponentName ResolveActivity(PM.PackageManager manager) =>
            ComponentType != null || Action == Android.Provider.MediaStore.ActionImageCapture ? new ComponentName(Action ?? ComponentType.FullName) : null;

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.PutExtra(ExtraIntent, target);
            chooser.PutExtra(ExtraTitle, title);
            return chooser;
        }

        public override string ToString() => "Intent { act=" + Action + " cmp=" + ComponentType?.Name + " }";
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(string name) { ClassName = name; }
        public string ClassName { get; }
    }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }

    public class IntentFilter : Java.Lang.Object
    {
        public IntentFilter() { }
        public IntentFilter(string action) { Actions.Add(action); }
        public List<string> Actions { get; } = new List<string>();
        public void AddAction(string action) => Actions.Add(action);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class ClipData : Java.Lang.Object
    {
        readonly List<Item> items = new List<Item>();
        public ClipData(IEnumerable<Android.Net.Uri> uris) { items.AddRange(uris.Select(u => new Item(u))); }
        public int ItemCount => items.Count;
        public Item GetItemAt(int index) => items[index];

        public class Item : Java.Lang.Object
        {
            public Item(Android.Net.Uri uri) { Uri = uri; }
            public Android.Net.Uri Uri { get; }
        }
    }

    public interface IDialogInterface { void Dismiss(); void Cancel(); }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        bool GetBoolean(string key, bool defValue);
        int GetInt(string key, int defValue);
        bool Contains(string key);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor Remove(string key);
        ISharedPreferencesEditor Clear();
        bool Commit();
        void Apply();
    }

    /// <summary>Preferences of one name, kept as a JSON file in the device's data folder.</summary>
    sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferences> open = new Dictionary<string, SharedPreferences>();
        readonly string file;
        readonly Dictionary<string, object> values;

        SharedPreferences(string name)
        {
            var dir = Path.Combine(Phone.DataDir, "shared_prefs");
            Directory.CreateDirectory(dir);
            file = Path.Combine(dir, name + ".json");
            values = File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(file)) : new Dictionary<string, object>();
        }

        public static SharedPreferences Get(string name)
        {
            lock (open)
            {
                if (!open.TryGetValue(name, out var prefs) || !prefs.file.StartsWith(Phone.DataDir))
                    open[name] = prefs = new SharedPreferences(name);
                return prefs;
            }
        }

        object Read(string key) { lock (values) return values.TryGetValue(key, out var v) ? v : null; }
        public string GetString(string key, string defValue) => Read(key) is string s ? s : defValue;
        public bool GetBoolean(string key, bool defValue) => Read(key) is bool b ? b : defValue;
        public int GetInt(string key, int defValue) => Read(key) is long l ? (int)l : Read(key) is int i ? i : defValue;
        public bool Contains(string key) => Read(key) != null;
        public ISharedPreferencesEditor Edit() => new Editor(this);

        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences prefs;
            readonly Dictionary<string, object> changes = new Dictionary<string, object>();
            bool clear;
            public Editor(SharedPreferences prefs) { this.prefs = prefs; }
            public ISharedPreferencesEditor PutString(string key, string value) { changes[key] = value; return this; }
            public ISharedPreferencesEditor PutBoolean(string key, bool value) { changes[key] = value; return this; }
            public ISharedPreferencesEditor PutInt(string key, int value) { changes[key] = value; return this; }
            public ISharedPreferencesEditor Remove(string key) { changes[key] = null; return this; }
            public ISharedPreferencesEditor Clear() { clear = true; return this; }
            public bool Commit()
            {
                lock (prefs.values)
                {
                    if (clear) prefs.values.Clear();
                    foreach (var change in changes)
                        if (change.Value == null) prefs.values.Remove(change.Key);
                        else prefs.values[change.Key] = change.Value;
                    File.WriteAllText(prefs.file, JsonConvert.SerializeObject(prefs.values));
                }
                changes.Clear();
                clear = false;
                return true;
            }
            /// <summary>
            /// Writes the file at once, as Commit does, while Android's Apply updates memory right
            /// away but writes to disk in the background.
            /// </summary>
            public void Apply() => Commit();
        }
    }

    public abstract class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";
        public const string FingerprintService = "fingerprint";
        public const string LocationService = "location";
        public const string KeyguardService = "keyguard";
        public const string ConnectivityService = "connectivity";
        public const string WifiService = "wifi";

        public virtual Context ApplicationContext => Application.Context;
        public virtual Context BaseContext => Application.Context;
        public virtual string PackageName => Phone.Manifest["package"];
        public virtual PM.PackageManager PackageManager { get; } = new PM.PackageManager();
        public virtual ContentResolver ContentResolver { get; } = new ContentResolver();

        public virtual Java.Lang.Object GetSystemService(string name) => SystemServices.Get(name);

        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) => Phone.Register(receiver, filter);

        public virtual void StartActivity(Intent intent) => Phone.StartActivity(this, intent, -1);

        internal static ISharedPreferences DefaultPreferences => SharedPreferences.Get(Phone.Manifest["package"] + "_preferences");

        /// <summary>
        /// Any permission the manifest lists counts as granted, while Android also needs the user's
        /// runtime grant for dangerous permissions on newer versions.
        /// </summary>
        public virtual PM.Permission CheckSelfPermission(string permission) =>
            Phone.Permissions.Contains(permission) ? PM.Permission.Granted : PM.Permission.Denied;

        public virtual Java.IO.File FilesDir => new Java.IO.File(Path.Combine(Phone.DataDir, "files"));
        public virtual Java.IO.File GetExternalFilesDir(string type) =>
            new Java.IO.File(type == null ? Path.Combine(Phone.DataDir, "external") : Path.Combine(Phone.DataDir, "external", type));
    }

    public class ContextWrapper : Context
    {
    }
}

namespace Android.Content.PM
{
    public enum Permission { Granted = 0, Denied = -1 }

    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; internal set; }
        public string PackageName { get; internal set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        /// <summary>
        /// The package name and flags are not checked, so every name gets this app's versionName,
        /// while Android throws NameNotFoundException for an unknown package.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, int flags) =>
            new PackageInfo { PackageName = packageName, VersionName = Phone.Manifest["versionName"] };
    }
}

namespace Android.Preferences
{
    using Android.Content;

    public static class PreferenceManager
    {
        public static ISharedPreferences GetDefaultSharedPreferences(Context context) => Context.DefaultPreferences;
    }
}
