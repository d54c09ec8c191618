// Stands in for Android.Widget adapters and adapter views (Mono.Android): rows are rendered through the adapter's GetView.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidStub;

namespace Android.Widget
{
    /// <summary>
    /// Adapters notify registered observers, which mark the adapter view stale and ask the device
    /// for a layout. The layout pass then renders every row through the adapter, and spinners
    /// select and report items through the same row list.
    /// </summary>
    public interface IAdapter : IJavaObject
    {
        int Count { get; }
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
        void RegisterDataSetObserver(DataSetObserver observer);
        void UnregisterDataSetObserver(DataSetObserver observer);
    }

    public interface IListAdapter : IAdapter
    {
    }

    public interface ISpinnerAdapter : IAdapter
    {
        View GetDropDownView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        readonly List<DataSetObserver> observers = new List<DataSetObserver>();
        public BaseAdapter() { }

        public abstract int Count { get; }
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);
        public virtual void RegisterDataSetObserver(DataSetObserver observer) { lock (observers) observers.Add(observer); }
        public virtual void UnregisterDataSetObserver(DataSetObserver observer) { lock (observers) observers.Remove(observer); }
        public virtual void NotifyDataSetChanged() { foreach (var o in Observers()) o.OnChanged(); }
        DataSetObserver[] Observers() { lock (observers) return observers.ToArray(); }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public BaseAdapter() { }
        public abstract T this[int position] { get; }
    }

    public abstract class AdapterView : ViewGroup
    {
        public const int InvalidPosition = -1;
        public const long InvalidRowId = long.MinValue;

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        // The adapter, the rows it rendered and whether they are out of date.
        internal IAdapter RawAdapter { get; private set; }
        List<View> rows = new List<View>();
        bool stale;
        internal bool Stale { get => stale; set { stale = value; if (value) Device.RequestLayout(); } }
        internal override List<View> ChildList => rows;
        internal IReadOnlyList<View> Rows => rows;

        internal void SetRawAdapter(IAdapter adapter)
        {
            RawAdapter?.UnregisterDataSetObserver(DataObserver());
            RawAdapter = adapter;
            adapter?.RegisterDataSetObserver(DataObserver());
            Stale = true;
            rows = new List<View>();
            OnAdapterSet();
        }
        Observer observerInstance;
        Observer DataObserver() => observerInstance ??= new Observer(this);
        internal virtual void OnAdapterSet() { }

        // The device's layout pass: renders every row through the adapter.
        internal virtual void Render()
        {
            Stale = false;
            var fresh = new List<View>();
            int count = RawAdapter?.Count ?? 0;
            for (int i = 0; i < count; i++)
            {
                var row = RowView(i);
                if (row == null) continue;
                row.Parent = this;
                row.LayoutParameters ??= new AbsListView.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                row.RowPosition = i;
                fresh.Add(row);
            }
            rows = fresh;
        }
        /// <summary>
        /// Always passes a null convertView, so no row is recycled as on Android, and Render builds
        /// every row rather than only the visible ones.
        /// </summary>
        internal virtual View RowView(int position) => RawAdapter.GetView(position, null, this);

        public int Count => RawAdapter?.Count ?? 0;
        /// <summary>
        /// Fixed at 0 in this stub, where no row scrolls out of view; Android gives the first row
        /// on screen.
        /// </summary>
        public int FirstVisiblePosition => 0;
        public long GetItemIdAtPosition(int position) => RawAdapter?.GetItemId(position) ?? InvalidRowId;

        public virtual int SelectedItemPosition { get; private set; } = InvalidPosition;
        public View SelectedView => rows.FirstOrDefault(r => r.RowPosition == SelectedItemPosition);
        public virtual void SetSelection(int position) => SelectedItemPosition = position;
        internal void Select(int position, bool notify)
        {
            bool changed = SelectedItemPosition != position;
            SelectedItemPosition = position;
            if (notify && changed) FireSelected();
        }
        internal void FireSelected()
        {
            int position = SelectedItemPosition;
            var view = SelectedView;
            if (position >= 0 && position < Count)
            {
                ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, view, position, GetItemIdAtPosition(position)));
            }
            else
            {
                NothingSelected?.Invoke(this, new NothingSelectedEventArgs(this));
            }
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        public event EventHandler<NothingSelectedEventArgs> NothingSelected;
        public IOnItemClickListener OnItemClickListener { get; set; }
        public IOnItemLongClickListener OnItemLongClickListener { get; set; }

        public virtual bool PerformItemClick(View view, int position, long id)
        {
            if (OnItemClickListener != null) { OnItemClickListener.OnItemClick(this, view, position, id); return true; }
            if (ItemClick == null) return false;
            ItemClick(this, new ItemClickEventArgs(this, view, position, id));
            return true;
        }
        internal bool PerformItemLongClick(View view, int position, long id)
        {
            if (OnItemLongClickListener != null) return OnItemLongClickListener.OnItemLongClick(this, view, position, id);
            if (ItemLongClick == null) return false;
            var e = new ItemLongClickEventArgs(true, this, view, position, id);
            ItemLongClick(this, e);
            return e.Handled;
        }

        public interface IOnItemClickListener : IJavaObject { void OnItemClick(AdapterView parent, View view, int position, long id); }
        public interface IOnItemLongClickListener : IJavaObject { bool OnItemLongClick(AdapterView parent, View view, int position, long id); }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
        public class ItemLongClickEventArgs : EventArgs
        {
            public ItemLongClickEventArgs(bool handled, AdapterView parent, View view, int position, long id) { Handled = handled; Parent = parent; View = view; Position = position; Id = id; }
            public bool Handled { get; set; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
        public class NothingSelectedEventArgs : EventArgs
        {
            public NothingSelectedEventArgs(AdapterView parent) { Parent = parent; }
            public AdapterView Parent { get; }
        }

        class Observer : DataSetObserver
        {
            readonly AdapterView view;
            public Observer(AdapterView view) { this.view = view; }
            public override void OnChanged() => view.Stale = true;
        }
    }

    public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public virtual T Adapter { get => (T)RawAdapter; set => SetRawAdapter(value); }
    }

    public abstract class AbsListView : AdapterView<IListAdapter>
    {
        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int w, int h) : base(w, h) { }
        }
    }

    public class ListView : AbsListView
    {
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class GridView : AbsListView
    {
        public GridView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public abstract class AbsSpinner : AdapterView<ISpinnerAdapter>
    {
        protected AbsSpinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
        // A new adapter selects its first item; the listener hears of it on the next layout, as on Android.
        internal override void OnAdapterSet()
        {
            Select(Count > 0 ? 0 : InvalidPosition, false);
            Device.RunOnUi(FireSelected);
        }
        /// <summary>
        /// Fires the selection listener at once when the position changes; Android reports it on
        /// the next layout.
        /// </summary>
        public override void SetSelection(int position) => Select(position, true);
        /// <summary>
        /// Renders every item through its drop-down view; an Android spinner shows only the
        /// selected item through GetView and uses drop-down views in its popup.
        /// </summary>
        internal override View RowView(int position) => ((ISpinnerAdapter)RawAdapter).GetDropDownView(position, null, this);
    }

    public class Spinner : AbsSpinner
    {
        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
    }
}

namespace Android.Database
{
    public abstract class DataSetObserver : Java.Lang.Object
    {
        public virtual void OnChanged() { }
    }
}
