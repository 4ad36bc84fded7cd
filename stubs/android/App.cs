// Stands in for Mono.Android's Android.App: the application, activities and their lifecycle,
// dialogs, pickers, fragments, services and the attributes the app's classes carry.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using HostDevice;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

    public enum ProgressDialogStyle { Spinner = 0, Horizontal = 1 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public Android.Views.SoftInput WindowSoftInputMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
        public string Permission { get; set; }
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
    }

    public class Application : ContextWrapper
    {
        public static Context Context { get; internal set; }
    }

    public class Service : ContextWrapper
    {
    }

    public class ContextThemeWrapper : ContextWrapper
    {
        /// <summary>
        /// The resource id is ignored and no theme is applied, unlike Android, which applies the
        /// given theme to the context.
        /// </summary>
        public virtual void SetTheme(int resid) { }
    }

    public class Activity : ContextThemeWrapper
    {
        enum State { New, Created, Started, Resumed, Destroyed }
        State state;
        View content;
        internal Activity ResultTo;
        internal int RequestCode = -1;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;

        public Intent Intent { get; set; }
        public bool IsFinishing { get; private set; }
        public Window Window { get; } = new Window();
        public LayoutInflater LayoutInflater => new LayoutInflater(this);
        public FragmentManager FragmentManager => new FragmentManager(this);
        public View CurrentFocus => View.Focused != null && View.Focused.RootView == content ? View.Focused : null;
        public string Title { get; set; }
        public override Context BaseContext => this;
        internal View Content => content;

        internal void Attach(Intent intent, Activity caller, int requestCode)
        {
            Intent = intent;
            ResultTo = caller;
            RequestCode = requestCode;
        }

        /// <summary>
        /// OnCreate always gets a null bundle here, even where Android would pass the state saved
        /// before the activity was recreated.
        /// </summary>
        internal void Create() { OnCreate(null); state = State.Created; }
        internal void Start() { if (state == State.Created) { OnStart(); state = State.Started; } }
        internal void Resume() { Start(); if (state == State.Started) { OnResume(); state = State.Resumed; } }
        internal void Pause() { if (state == State.Resumed) { OnPause(); state = State.Started; } }
        internal void Stop() { Pause(); if (state == State.Started) { OnStop(); state = State.Created; } }
        internal void Destroy() { Stop(); if (state != State.Destroyed) { state = State.Destroyed; OnDestroy(); content?.DetachedFromWindow(); } }
        internal void DeliverResult(int requestCode, Result result, Intent data) => OnActivityResult(requestCode, result, data);

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnBackPressed() => Finish();
        public virtual void OnUserInteraction() { }
        public virtual bool OnTouchEvent(MotionEvent e) => false;
        public virtual void OnDetachedFromWindow() { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        public void SetContentView(int layoutResID) { content = LayoutInflater.Inflate(layoutResID, null); content.Owner = this; }
        public void SetContentView(View view) { content = view; content.Owner = this; }

        public View FindViewById(int id) => content?.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => (T)content?.FindViewById(id);

        public void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            Phone.Post(() => Phone.Remove(this));
        }

        public void SetResult(Result resultCode) => SetResult(resultCode, null);
        public void SetResult(Result resultCode, Intent data) { ResultCode = resultCode; ResultData = data; }

        public void StartActivityForResult(Intent intent, int requestCode) => Phone.StartActivity(this, intent, requestCode);

        public void RunOnUiThread(Action action)
        {
            if (Phone.Ui.IsCurrent) action();
            else Phone.Post(action);
        }

        /// <summary>
        /// No prompt is shown: each permission counts as granted exactly when the manifest lists
        /// it, and the answer is posted to OnRequestPermissionsResult, while Android asks the user
        /// about dangerous permissions.
        /// </summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            var results = permissions.Select(p => CheckSelfPermission(p)).ToArray();
            Phone.Post(() => OnRequestPermissionsResult(requestCode, permissions, results));
        }

        public Android.Database.ICursor ManagedQuery(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) =>
            ContentResolver.Query(uri, projection, selection, selectionArgs, sortOrder);

        internal string Label
        {
            get
            {
                var label = GetType().GetCustomAttributes(typeof(ActivityAttribute), true).OfType<ActivityAttribute>().FirstOrDefault()?.Label;
                return Res.Text(label) ?? GetType().Name;
            }
        }
    }

    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        internal readonly Activity Owner;
        public Dialog(Context context) { Owner = context as Activity ?? Phone.Top; }
        public Window Window { get; } = new Window();
        public bool IsShowing { get; private set; }
        internal string TitleText, MessageText;
        internal bool Cancelable = true;

        public virtual void Show()
        {
            if (IsShowing) return;
            IsShowing = true;
            Phone.Dialogs.Add(this);
        }

        public void Dismiss()
        {
            Hide();
        }

        public void Hide()
        {
            IsShowing = false;
            Phone.Dialogs.Remove(this);
        }

        public void Cancel() => Dismiss();
        public void SetCancelable(bool flag) => Cancelable = flag;
        public virtual void SetTitle(string title) => TitleText = title;
        public virtual void SetMessage(string message) => MessageText = message;

        /// <summary>The buttons a user can press on the screen.</summary>
        internal virtual IEnumerable<string> ButtonTexts => Enumerable.Empty<string>();
        internal virtual bool Press(string text) => false;
        internal virtual string Kind => "dialog";
        internal virtual IEnumerable<View> Views => Enumerable.Empty<View>();
    }

    public class AlertDialog : Dialog
    {
        internal readonly SortedDictionary<int, (string text, EventHandler<DialogClickEventArgs> handler)> buttons =
            new SortedDictionary<int, (string, EventHandler<DialogClickEventArgs>)>();
        internal View ContentView;

        public AlertDialog(Context context) : base(context) { }

        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => buttons[(int)DialogButtonType.Positive] = (text, handler);
        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) => buttons[whichButton] = (text, handler);
        public void SetView(View view) => ContentView = view;

        public Button GetButton(int whichButton) =>
            buttons.TryGetValue(whichButton, out var b) ? new Button(Owner) { Text = b.text } : null;

        internal override IEnumerable<string> ButtonTexts => buttons.OrderByDescending(b => b.Key).Select(b => b.Value.text);
        internal override string Kind => "alert";
        internal override IEnumerable<View> Views => ContentView == null ? Enumerable.Empty<View>() : new[] { ContentView };

        internal override bool Press(string text)
        {
            foreach (var b in buttons.OrderByDescending(b => b.Key))
            {
                if (b.Value.text != text) continue;
                b.Value.handler?.Invoke(this, new DialogClickEventArgs(b.Key));
                Dismiss();
                return true;
            }
            return false;
        }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog dialog;
            public Builder(Context context) { dialog = new AlertDialog(context); }
            /// <summary>
            /// The theme argument is ignored in this stub, while Android builds the dialog with
            /// that theme.
            /// </summary>
            public Builder(Context context, int theme) : this(context) { }
            public Builder SetTitle(string title) { dialog.SetTitle(title); return this; }
            public Builder SetMessage(string message) { dialog.SetMessage(message); return this; }
            public Builder SetCancelable(bool flag) { dialog.SetCancelable(flag); return this; }
            public Builder SetView(View view) { dialog.ContentView = view; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.SetButton((int)DialogButtonType.Positive, text, handler); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.SetButton((int)DialogButtonType.Negative, text, handler); return this; }
            /// <summary>
            /// Every call returns the same dialog instance, whereas Android's builder makes a new
            /// dialog each time Create is called.
            /// </summary>
            public AlertDialog Create() => dialog;
            public AlertDialog Show() { dialog.Show(); return dialog; }
        }
    }

    public enum DialogButtonType { Positive = -1, Negative = -2 }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }
        public ProgressDialog(Context context, int theme) : base(context) { }
        /// <summary>
        /// The style is ignored in this stub, while Android switches between a spinner and a
        /// progress bar.
        /// </summary>
        public void SetProgressStyle(ProgressDialogStyle style) { }
        internal override string Kind => "progress";
    }

    public class DatePickerDialog : AlertDialog
    {
        readonly EventHandler<DateSetEventArgs> callback;
        /// <summary>
        /// The year, month and day are ignored, so the picker does not start on that date as
        /// Android's does.
        /// </summary>
        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context)
        {
            callback = callBack;
            DatePicker = new DatePicker(context);
        }
        public DatePicker DatePicker { get; }
        internal override string Kind => "date picker (date YYYY-MM-DD)";

        internal void Answer(DateTime date)
        {
            callback?.Invoke(this, new DateSetEventArgs(date));
            Dismiss();
        }

        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(DateTime date) { Date = date; }
            public DateTime Date { get; }
            public int Year => Date.Year;
            public int MonthOfYear => Date.Month - 1;
            public int DayOfMonth => Date.Day;
        }
    }

    public class TimePickerDialog : AlertDialog
    {
        readonly EventHandler<TimeSetEventArgs> callback;
        readonly IOnTimeSetListener listener;
        /// <summary>
        /// The hour, minute and 24-hour flag are ignored, unlike Android, which preselects that
        /// time and uses that clock format.
        /// </summary>
        public TimePickerDialog(Context context, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView) : base(context) { callback = callBack; }
        public TimePickerDialog(Context context, IOnTimeSetListener listener, int hourOfDay, int minute, bool is24HourView) : base(context) { this.listener = listener; }
        internal override string Kind => "time picker (time HH:MM)";

        internal void Answer(int hour, int minute)
        {
            callback?.Invoke(this, new TimeSetEventArgs(hour, minute));
            // The listener gets a new TimePicker rather than the dialog's own picker, which
            // Android passes.
            listener?.OnTimeSet(new TimePicker(Owner), hour, minute);
            Dismiss();
        }

        public interface IOnTimeSetListener { void OnTimeSet(TimePicker view, int hourOfDay, int minute); }

        public class TimeSetEventArgs : EventArgs
        {
            public TimeSetEventArgs(int hourOfDay, int minute) { HourOfDay = hourOfDay; Minute = minute; }
            public int HourOfDay { get; }
            public int Minute { get; }
        }
    }

    public class Fragment : Java.Lang.Object
    {
        public Activity Activity { get; internal set; }
        public Context Context => Activity;
        public Bundle Arguments { get; set; }
        public string Tag { get; internal set; }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
    }

    public class DialogFragment : Fragment
    {
        public Dialog Dialog { get; private set; }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => null;

        /// <summary>
        /// Runs OnCreate and OnCreateDialog and shows the dialog at once, while Android commits a
        /// fragment transaction and runs these steps later on the UI thread.
        /// </summary>
        public void Show(FragmentManager manager, string tag)
        {
            Activity = manager.Activity;
            Tag = tag;
            OnCreate(null);
            Dialog = OnCreateDialog(null);
            if (Dialog == null)
            {
                var view = OnCreateView(Activity.LayoutInflater, null, null);
                var dialog = new AlertDialog(Activity);
                dialog.SetView(view);
                Dialog = dialog;
            }
            Dialog.Show();
        }

        public virtual void Dismiss() => Dialog?.Dismiss();
    }

    public class FragmentManager : Java.Lang.Object
    {
        internal FragmentManager(Activity activity) { Activity = activity; }
        internal Activity Activity { get; }
    }

    public class KeyguardManager : Java.Lang.Object
    {
        /// <summary>
        /// Always true in this stub, while Android reports whether a PIN, pattern or password locks
        /// the device.
        /// </summary>
        public bool IsKeyguardSecure => true;
    }
}
