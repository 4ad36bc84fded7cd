// Stands in for the Android device that runs the app: one UI thread with a message queue and a
// SynchronizationContext, the activity stack, dialogs, toasts, broadcasts, the app's resources,
// the system pickers, and a text console that takes the commands a user would give and prints
// the screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace HostDevice
{
    /// <summary>The UI thread: a queue of messages run one at a time, in order.</summary>
    public sealed class Looper : SynchronizationContext
    {
        readonly Queue<Action> queue = new Queue<Action>();
        readonly Thread thread;
        readonly UiScheduler scheduler;
        int running, background;
        long lastBusy = Environment.TickCount64;

        public Looper()
        {
            scheduler = new UiScheduler(this);
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == thread;

        public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrent) { d(state); return; }
            using var done = new ManualResetEventSlim();
            Enqueue(() => { try { d(state); } finally { done.Set(); } });
            done.Wait();
        }

        public override SynchronizationContext CreateCopy() => this;

        public void Enqueue(Action action)
        {
            lock (queue) { queue.Enqueue(action); Monitor.PulseAll(queue); }
        }

        /// <summary>Runs an action on the UI thread and waits for it.</summary>
        public T Call<T>(Func<T> func)
        {
            T result = default;
            Send(_ => result = func(), null);
            return result;
        }

        void Loop()
        {
            SetSynchronizationContext(this);
            while (true)
            {
                Action action;
                lock (queue)
                {
                    while (queue.Count == 0) Monitor.Wait(queue);
                    action = queue.Dequeue();
                    running = 1;
                }
                var task = new Task(action);
                task.RunSynchronously(scheduler);
                if (task.IsFaulted) Phone.Crash(task.Exception.InnerException);
                lock (queue) { running = 0; lastBusy = Environment.TickCount64; Monitor.PulseAll(queue); }
            }
        }

        bool Busy => queue.Count > 0 || running != 0 || Volatile.Read(ref background) > 0;

        /// <summary>Waits until the queue and the app's background tasks have been still for a while.</summary>
        public void WaitIdle(int settleMs = 150, int timeoutMs = 120000)
        {
            long end = Environment.TickCount64 + timeoutMs;
            lock (queue)
            {
                while (Environment.TickCount64 < end)
                {
                    if (Busy) { lastBusy = Environment.TickCount64; Monitor.Wait(queue, 20); continue; }
                    long still = Environment.TickCount64 - lastBusy;
                    if (still >= settleMs) return;
                    Monitor.Wait(queue, (int)(settleMs - still));
                }
            }
        }

        void Background(int delta)
        {
            Interlocked.Add(ref background, delta);
            lock (queue) { lastBusy = Environment.TickCount64; Monitor.PulseAll(queue); }
        }

        /// <summary>
        /// Messages run as tasks of this scheduler, so Task.Factory.StartNew from app code on the UI
        /// thread runs on the thread pool and is counted until it ends.
        /// </summary>
        sealed class UiScheduler : TaskScheduler
        {
            readonly Looper looper;
            public UiScheduler(Looper looper) { this.looper = looper; }
            protected override void QueueTask(Task task)
            {
                looper.Background(1);
                ThreadPool.UnsafeQueueUserWorkItem(_ =>
                {
                    try { TryExecuteTask(task); }
                    finally { looper.Background(-1); }
                }, null);
            }
            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) =>
                !taskWasPreviouslyQueued && looper.IsCurrent && TryExecuteTask(task);
            protected override IEnumerable<Task> GetScheduledTasks() => Array.Empty<Task>();
        }
    }

    /// <summary>A request for a system activity (image chooser, camera) waiting for its answer.</summary>
    public sealed class PendingRequest
    {
        public Activity Caller;
        public int RequestCode;
        public Intent Intent;
    }

    /// <summary>The device: its state and what the host does for the app.</summary>
    public static class Phone
    {
        public static string DataDir { get; private set; }
        public static string GalleryDir => Path.Combine(DataDir, "Pictures");
        public static bool Connected { get; private set; } = true;
        public static Assembly App { get; private set; }
        public static Looper Ui { get; private set; }
        public static bool Ended { get; private set; }
        public static bool InBackground { get; private set; }
        public static readonly List<Activity> Stack = new List<Activity>();
        public static readonly List<Dialog> Dialogs = new List<Dialog>();
        public static readonly List<string> Toasts = new List<string>();
        public static readonly List<string> Events = new List<string>();
        public static readonly List<(BroadcastReceiver receiver, IntentFilter filter)> Receivers = new List<(BroadcastReceiver, IntentFilter)>();
        public static PendingRequest Chooser, Camera;
        public static (double Latitude, double Longitude)? LastFix;
        public static event Action<double, double> Fix;
        public static Action<bool> FingerprintListener;
        public static readonly Dictionary<string, string> Manifest = new Dictionary<string, string>();
        public static readonly HashSet<string> Permissions = new HashSet<string>();

        /// <summary>Starts the app's launcher activity on a device whose storage is dataDir.</summary>
        public static void Boot(Assembly app, string dataDir)
        {
            App = app;
            DataDir = Path.GetFullPath(dataDir);
            Directory.CreateDirectory(GalleryDir);
            Environment.SetEnvironmentVariable("HOME", DataDir);
            // The app's personal folder, where SQLiteHelper keeps SYDALIX.db3.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create));
            ReadManifest();
            Ui = new Looper();
            SynchronizationContext.SetSynchronizationContext(null);
            Ui.Call(() =>
            {
                Application.Context = new Application();
                var launcher = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
                StartActivity(Application.Context, new Intent(Application.Context, launcher), -1);
                return 0;
            });
            Ui.WaitIdle();
        }

        static void ReadManifest()
        {
            var file = Path.Combine(Path.GetDirectoryName(App.Location), "Properties", "AndroidManifest.xml");
            var doc = XDocument.Load(file);
            XNamespace android = "http://schemas.android.com/apk/res/android";
            Manifest["package"] = (string)doc.Root.Attribute("package");
            Manifest["versionName"] = (string)doc.Root.Attribute(android + "versionName");
            Manifest["versionCode"] = (string)doc.Root.Attribute(android + "versionCode");
            foreach (var p in doc.Root.Elements("uses-permission"))
                Permissions.Add((string)p.Attribute(android + "name"));
        }

        public static void Post(Action action) => Ui.Enqueue(action);

        public static Activity Top => Stack.LastOrDefault(a => !a.IsFinishing);

        public static void Event(string text) { lock (Events) Events.Add(text); }

        public static string CrashText { get; private set; }

        internal static void Crash(Exception e)
        {
            Console.Error.WriteLine("FATAL EXCEPTION: main\n" + e);
            CrashText = "FATAL EXCEPTION: " + e.GetType().Name + ": " + e.Message;
            End();
        }

        /// <summary>The app's process ends: nothing of it runs any more.</summary>
        public static void End()
        {
            Ended = true;
            Stack.Clear();
            Dialogs.Clear();
        }

        // ---- activities -------------------------------------------------------------------

        public static void StartActivity(Context from, Intent intent, int requestCode)
        {
            if (intent.Action == Intent.ActionChooser)
            {
                Chooser = new PendingRequest { Caller = from as Activity, RequestCode = requestCode, Intent = intent };
                Post(() => Chooser?.Caller?.Pause());
                return;
            }
            if (intent.Action == Android.Provider.MediaStore.ActionImageCapture)
            {
                Camera = new PendingRequest { Caller = from as Activity, RequestCode = requestCode, Intent = intent };
                Post(() => Camera?.Caller?.Pause());
                return;
            }
            if (intent.Action == Intent.ActionMain && intent.Categories.Contains(Intent.CategoryHome))
            {
                Post(() =>
                {
                    InBackground = true;
                    var top = Top;
                    top?.Pause();
                    top?.Stop();
                });
                return;
            }
            if (intent.ComponentType == null)
                throw new ActivityNotFoundException("No Activity found to handle " + intent);
            var caller = from as Activity;
            Post(() => Launch(intent, caller, requestCode));
        }

        static void Launch(Intent intent, Activity caller, int requestCode)
        {
            if (Ended) return;
            var below = Top;
            below?.Pause();
            var activity = (Activity)Activator.CreateInstance(intent.ComponentType, true);
            activity.Attach(intent, caller, requestCode);
            Stack.Add(activity);
            InBackground = false;
            activity.Create();
            if (Stack.Contains(activity) && !activity.IsFinishing)
            {
                activity.Start();
                activity.Resume();
            }
            if (below != null && below != Top) below.Stop();
        }

        /// <summary>Removes a finishing activity; the one below comes back, with its result.</summary>
        internal static void Remove(Activity activity)
        {
            if (Ended || !Stack.Contains(activity)) return;
            bool wasTop = Stack.Last() == activity;
            if (wasTop) activity.Pause();
            Stack.Remove(activity);
            Dialogs.RemoveAll(d => d.Owner == activity);
            var top = Top;
            if (wasTop && top != null && !InBackground)
            {
                if (activity.ResultTo == top && activity.RequestCode >= 0)
                    top.DeliverResult(activity.RequestCode, activity.ResultCode, activity.ResultData);
                top.Start();
                top.Resume();
            }
            activity.Stop();
            activity.Destroy();
        }

        /// <summary>Answers a system activity (chooser, camera) with a result.</summary>
        public static void AnswerRequest(PendingRequest request, Result result, Intent data)
        {
            var caller = request.Caller;
            if (caller == null || !Stack.Contains(caller)) return;
            caller.DeliverResult(request.RequestCode, result, data);
            if (Top == caller) caller.Resume();
        }

        // ---- broadcasts -------------------------------------------------------------------

        public static Intent Register(BroadcastReceiver receiver, IntentFilter filter)
        {
            Receivers.Add((receiver, filter));
            if (filter.Actions.Contains(ConnectivityAction))
            {
                var sticky = ConnectivityIntent();
                Post(() => receiver.OnReceive(Application.Context, sticky));
                return sticky;
            }
            return null;
        }

        public const string ConnectivityAction = "android.net.conn.CONNECTIVITY_CHANGE";

        static Intent ConnectivityIntent()
        {
            var intent = new Intent(ConnectivityAction);
            intent.PutExtra("noConnectivity", !Connected);
            return intent;
        }

        public static void SetNetwork(bool connected)
        {
            if (connected == Connected) return;
            Connected = connected;
            var intent = ConnectivityIntent();
            foreach (var (receiver, filter) in Receivers.ToList())
                if (filter.Actions.Contains(ConnectivityAction))
                    Post(() => receiver.OnReceive(Application.Context, intent));
        }

        public static void SetFix(double latitude, double longitude)
        {
            LastFix = (latitude, longitude);
            // Subscribers of Fix run at once on the thread that calls SetFix and are not posted to
            // the UI thread, where Android delivers location updates by default.
            Fix?.Invoke(latitude, longitude);
        }
    }
}
