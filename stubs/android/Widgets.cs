// Stands in for Mono.Android's Android.Widget and the support library's RecyclerView and
// LinearLayoutManager: the widgets the app's layouts and adapters use, with their events.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using HostDevice;

namespace Android.Text
{
    /// <summary>
    /// Widgets keep their state in fields and draw nothing; lists and recycler views build every
    /// row in one pass the next time their children are read after a change, where Android builds
    /// only the visible rows and recycles them.
    /// </summary>
    [Flags]
    public enum InputTypes { ClassText = 1, TextVariationPassword = 128, ClassNumber = 2 }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string text) { Text = text; }
        public IEnumerable<char> Text { get; }
        /// <summary>
        /// Start and BeforeCount are always 0 and AfterCount is the whole new text's length, so
        /// every change looks like a full replacement; Android reports the span that actually
        /// changed.
        /// </summary>
        public int Start => 0;
        public int BeforeCount => 0;
        public int AfterCount => ((string)Text).Length;
    }
}

namespace Android.Widget
{
    using Android.Text;

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        readonly string text;
        Toast(string text) { this.text = text; }
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);
        /// <summary>
        /// Records the text in the device's toast list instead of showing it, and the duration
        /// given to MakeText is ignored.
        /// </summary>
        public void Show() { lock (Phone.Toasts) Phone.Toasts.Add(text); }
    }

    public class LinearLayout : ViewGroup { public LinearLayout(Context context) : base(context) { } }
    public class RelativeLayout : ViewGroup { public RelativeLayout(Context context) : base(context) { } }
    public class FrameLayout : ViewGroup { public FrameLayout(Context context) : base(context) { } }
    public class ScrollView : FrameLayout { public ScrollView(Context context) : base(context) { } }

    public class TextView : View
    {
        string text = "";
        public TextView(Context context) : base(context) { }

        public string Text
        {
            get => text;
            set
            {
                text = value ?? "";
                TextChanged?.Invoke(this, new TextChangedEventArgs(text));
            }
        }

        public string Hint { get; set; }
        public InputTypes InputType { get; set; }
        public event EventHandler<TextChangedEventArgs> TextChanged;
        /// <summary>
        /// Colour and all-caps calls are ignored here.
        /// </summary>
        public void SetTextColor(Android.Graphics.Color color) { }
        public void SetAllCaps(bool allCaps) { }
    }

    public class EditText : TextView { public EditText(Context context) : base(context) { } }
    public class Button : TextView { public Button(Context context) : base(context) { } }

    public class CompoundButton : Button
    {
        bool isChecked;
        public CompoundButton(Context context) : base(context) { }

        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public override bool PerformClick()
        {
            // A disabled button returns false here without toggling; Android's performClick
            // toggles and calls the listener regardless of the enabled state.
            if (!Enabled) return false;
            Checked = !Checked;
            return base.PerformClick();
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton { public CheckBox(Context context) : base(context) { } }
    public class Switch : CompoundButton { public Switch(Context context) : base(context) { } }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        internal Android.Graphics.Bitmap Bitmap;
        public void SetImageBitmap(Android.Graphics.Bitmap bm) => Bitmap = bm;
        /// <summary>
        /// Ignores the resource id, so Bitmap keeps whatever bitmap was set last.
        /// </summary>
        public void SetImageResource(int resId) { }
    }

    public class ImageButton : ImageView { public ImageButton(Context context) : base(context) { } }

    public class DatePicker : FrameLayout
    {
        public DatePicker(Context context) : base(context) { }
        public long MinDate { get; set; }
    }

    public class TimePicker : FrameLayout { public TimePicker(Context context) : base(context) { } }

    public interface IAdapter
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
        void RegisterDataSetObserver(Action onChanged);
    }

    public interface IListAdapter : IAdapter { }
    public interface ISpinnerAdapter : IAdapter { }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        readonly List<Action> observers = new List<Action>();
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public void NotifyDataSetChanged() { foreach (var o in observers.ToList()) o(); }
        public void RegisterDataSetObserver(Action onChanged) => observers.Add(onChanged);
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }

        public override Java.Lang.Object GetItem(int position)
        {
            object item = this[position];
            return item as Java.Lang.Object ?? (item is string s ? (Java.Lang.Object)s : new Boxed(item));
        }

        sealed class Boxed : Java.Lang.Object
        {
            readonly object value;
            public Boxed(object value) { this.value = value; }
            public override string ToString() => value?.ToString();
        }
    }

    /// <summary>Rows of the framework's simple_list_item_1 showing each item's text.</summary>
    public class ArrayAdapter<T> : BaseAdapter<T>
    {
        readonly Context context;
        readonly int resource;
        readonly IList<T> items;
        public ArrayAdapter(Context context, int resource, IList<T> objects) { this.context = context; this.resource = resource; items = objects; }
        public override T this[int position] => items[position];
        public override int Count => items.Count;
        public override long GetItemId(int position) => position;
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? LayoutInflater.From(context).Inflate(resource, parent, false);
            view.FindViewById<TextView>(Android.Resource.Id.Text1).Text = items[position]?.ToString();
            return view;
        }
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context) { }

        public abstract Java.Lang.Object GetItemAtPosition(int position);

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class ItemSelectedEventArgs : ItemClickEventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) : base(parent, view, position, id) { }
        }
    }

    public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        T adapter;
        protected AdapterView(Context context) : base(context) { }

        public virtual T Adapter
        {
            get => adapter;
            set
            {
                adapter = value;
                Dirty = true;
                adapter?.RegisterDataSetObserver(() => Dirty = true);
                OnAdapterSet();
            }
        }

        internal bool Dirty;
        internal virtual void OnAdapterSet() { }
        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        public override Java.Lang.Object GetItemAtPosition(int position) => adapter?.GetItem(position);

        internal void RaiseItemClick(View view, int position) =>
            ItemClick?.Invoke(this, new ItemClickEventArgs(this, view, position, adapter.GetItemId(position)));
        internal void RaiseItemSelected(View view, int position) =>
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, view, position, adapter.GetItemId(position)));
    }

    public class ListView : AdapterView<IListAdapter>
    {
        readonly List<View> rows = new List<View>();
        public ListView(Context context) : base(context) { }

        internal List<View> Rows
        {
            get
            {
                if (Dirty)
                {
                    Dirty = false;
                    foreach (var r in rows) r.Parent = null;
                    rows.Clear();
                    for (int i = 0; Adapter != null && i < Adapter.Count; i++)
                    {
                        // Each row is built afresh with no convertView, so an adapter's view-reuse
                        // branch never runs from this list.
                        var row = Adapter.GetView(i, null, this);
                        row.Parent = this;
                        rows.Add(row);
                    }
                }
                return rows;
            }
        }

        internal override IEnumerable<View> Children => Rows;

        public void ClearTextFilter() { }

        /// <summary>A tap on row N.</summary>
        internal void ClickItem(int position) => RaiseItemClick(Rows[position], position);
    }

    public class Spinner : AdapterView<ISpinnerAdapter>
    {
        public Spinner(Context context) : base(context) { }
        public string Prompt { get; set; }
        public int SelectedItemPosition { get; private set; } = -1;
        public View SelectedView { get; private set; }
        public Java.Lang.Object SelectedItem => SelectedItemPosition >= 0 ? Adapter.GetItem(SelectedItemPosition) : null;
        internal bool Open;

        internal override void OnAdapterSet()
        {
            SelectedItemPosition = -1;
            SelectedView = null;
            if (Adapter != null && Adapter.Count > 0) Phone.Post(() => Select(0));
        }

        public void SetSelection(int position)
        {
            if (position == SelectedItemPosition || Adapter == null || position < 0 || position >= Adapter.Count) return;
            SelectedItemPosition = position;
            Phone.Post(() => Select(position));
        }

        /// <summary>Builds the selected item's view, then tells the listeners.</summary>
        internal void Select(int position)
        {
            if (Adapter == null || position >= Adapter.Count) return;
            Open = false;
            SelectedItemPosition = position;
            if (SelectedView != null) SelectedView.Parent = null;
            SelectedView = Adapter.GetView(position, null, this);
            SelectedView.Parent = this;
            RaiseItemSelected(SelectedView, position);
        }

        public override bool PerformClick()
        {
            Open = true;
            return base.PerformClick();
        }

        internal override IEnumerable<View> Children => SelectedView == null ? Enumerable.Empty<View>() : new[] { SelectedView };
    }
}

namespace Android.Support.V7.Widget
{
    public class RecyclerView : ViewGroup
    {
        Adapter adapter;
        readonly List<ViewHolder> holders = new List<ViewHolder>();
        bool dirty;

        public RecyclerView(Context context) : base(context) { }

        public LayoutManager GetLayoutManager() => layoutManager;
        LayoutManager layoutManager;
        public void SetLayoutManager(LayoutManager layout) => layoutManager = layout;
        public void SetAdapter(Adapter value)
        {
            adapter = value;
            dirty = true;
            adapter?.Observers.Add(this);
        }
        public Adapter GetAdapter() => adapter;

        internal void Changed() => dirty = true;

        internal override IEnumerable<View> Children
        {
            get
            {
                if (dirty)
                {
                    dirty = false;
                    foreach (var h in holders) h.ItemView.Parent = null;
                    holders.Clear();
                    for (int i = 0; adapter != null && i < adapter.ItemCount; i++)
                    {
                        var holder = adapter.OnCreateViewHolder(this, adapter.GetItemViewType(i));
                        holder.position = i;
                        adapter.OnBindViewHolder(holder, i);
                        holder.ItemView.Parent = this;
                        holders.Add(holder);
                    }
                }
                return holders.Select(h => h.ItemView);
            }
        }

        public abstract class Adapter : Java.Lang.Object
        {
            internal readonly List<RecyclerView> Observers = new List<RecyclerView>();
            public abstract int ItemCount { get; }
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public virtual int GetItemViewType(int position) => 0;
            public virtual long GetItemId(int position) => -1;
            void Changed() { foreach (var o in Observers) o.Changed(); }
            public void NotifyDataSetChanged() => Changed();
            /// <summary>
            /// Rebuilds every holder, as NotifyDataSetChanged does, rather than removing only the
            /// one item.
            /// </summary>
            public void NotifyItemRemoved(int position) => Changed();
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            internal int position = -1;
            protected ViewHolder(View itemView) { ItemView = itemView; }
            public View ItemView { get; }
            public int Position => position;
        }

        public abstract class LayoutManager : Java.Lang.Object { }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0, Vertical = 1;
        public LinearLayoutManager(Context context) { }
        /// <summary>
        /// Orientation and reverse layout are ignored; children always come in adapter order.
        /// </summary>
        public LinearLayoutManager(Context context, int orientation, bool reverseLayout) { }
    }
}
