// Stands in for Mono.Android's Android.Views and Android.Views.InputMethods: views, view groups,
// the layout inflater (which reads the app's Resources/layout/*.xml) and the soft keyboard.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using HostDevice;

namespace Android.Views
{
    /// <summary>
    /// Views store what is set on them and draw nothing; the background, padding and window
    /// soft-input calls have empty bodies, unlike Android, where they change what is shown.
    /// </summary>
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    [Flags]
    public enum SoftInput { StateHidden = 2, AdjustResize = 16, AdjustPan = 32 }

    public class MotionEvent : Java.Lang.Object { }

    public interface IBinder { }

    sealed class WindowToken : Java.Lang.Object, IBinder { }

    public class Window : Java.Lang.Object
    {
        public void SetBackgroundDrawable(Android.Graphics.Drawables.Drawable drawable) { }
        public void SetSoftInputMode(SoftInput mode) { }
    }

    public class View : Java.Lang.Object
    {
        internal static View Focused;
        readonly IBinder token = new WindowToken();
        internal Activity Owner;

        public View(Context context) { Context = context; }

        public Context Context { get; }
        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public virtual bool Enabled { get; set; } = true;
        public bool Selected { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public ViewGroup Parent { get; internal set; }
        public IBinder WindowToken => token;
        public event EventHandler Click;

        public View RootView
        {
            get { var v = this; while (v.Parent != null) v = v.Parent; return v; }
        }

        public virtual bool PerformClick()
        {
            // A disabled view returns false here without calling its handlers; Android's
            // performClick calls the click listener whatever the enabled state.
            if (!Enabled) return false;
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        internal bool Clickable => Click != null;

        public View FindViewById(int id) => Find(id);
        public T FindViewById<T>(int id) where T : View => (T)Find(id);
        internal virtual View Find(int id) => Id == id ? this : null;

        public void SetBackgroundColor(Android.Graphics.Color color) { }
        public void SetBackgroundResource(int resid) { }
        public void SetPadding(int left, int top, int right, int bottom) { }
        /// <summary>
        /// Always succeeds and records the view, whereas Android returns false for a view that
        /// cannot take focus.
        /// </summary>
        public bool RequestFocus() { Focused = this; return true; }

        internal virtual void DetachedFromWindow() { }

        /// <summary>The views shown inside this one, in screen order.</summary>
        internal virtual IEnumerable<View> Children => Enumerable.Empty<View>();
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();
        public ViewGroup(Context context) : base(context) { }

        public void AddView(View child) { child.Parent = this; children.Add(child); }
        public void RemoveAllViews() { foreach (var c in children) c.Parent = null; children.Clear(); }

        internal override IEnumerable<View> Children => children;
        internal override View Find(int id) => base.Find(id) ?? Children.Select(c => c.Find(id)).FirstOrDefault(v => v != null);

    }

    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context context;
        internal LayoutInflater(Context context) { this.context = context; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Inflater.Inflate(context, resource);
            if (root != null && attachToRoot) { root.AddView(view); return root; }
            return view;
        }
    }
}

namespace Android.Views.InputMethods
{
    using Android.Views;

    public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }

    public class InputMethodManager : Java.Lang.Object
    {
        /// <summary>
        /// Ignores the flags and reports true for any non-null token.
        /// </summary>
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => windowToken != null;
    }
}
