// Stand-in for Android.Widget's lists: AdapterView (item clicks), ListView (asks its adapter for each row's view,
// reusing the row views it had), BaseAdapter (data-set change notice), IListAdapter, ISectionIndexer.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public interface IAdapter : IJavaObject
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        int GetItemViewType(int position);
        View GetView(int position, View convertView, ViewGroup parent);
        int ViewTypeCount { get; }
    }

    public interface IListAdapter : IAdapter
    {
    }

    public interface ISectionIndexer : IJavaObject
    {
        int GetPositionForSection(int sectionIndex);
        int GetSectionForPosition(int position);
        Java.Lang.Object[] GetSections();
    }

    public abstract partial class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        internal event Action Changed;

        protected BaseAdapter()
        {
        }

        protected BaseAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public abstract int Count { get; }

        public abstract Java.Lang.Object GetItem(int position);

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public virtual int ViewTypeCount => 1;

        public virtual int GetItemViewType(int position)
        {
            return 0;
        }

        public virtual void NotifyDataSetChanged()
        {
            Changed?.Invoke();
        }
    }

    public abstract partial class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public partial class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        internal bool PerformItemClick(View view, int position, long id)
        {
            if (ItemClick == null)
            {
                return false;
            }
            ItemClick(this, new ItemClickEventArgs(this, view, position, id));
            return true;
        }
    }

    public abstract partial class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        protected AdapterView(Context context) : base(context)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public abstract T Adapter { get; set; }
    }

    public abstract partial class AbsListView : AdapterView<IListAdapter>
    {
        protected AbsListView(Context context) : base(context)
        {
        }

        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

    }

    /// <summary>A list whose children are its rows: each layout pass asks the adapter for every row's view.</summary>
    public partial class ListView : AbsListView
    {
        IListAdapter adapter;
        List<View> rows = new List<View>();
        bool dirty;

        public ListView(Context context) : base(context)
        {
        }

        public ListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>A phone shows a list's first rows at most; the rest would need scrolling.</summary>
        internal const int MaxRows = 100;

        public override IListAdapter Adapter
        {
            get => adapter;
            set
            {
                if (adapter is BaseAdapter old)
                {
                    old.Changed -= Invalidated;
                }
                adapter = value;
                if (value is BaseAdapter added)
                {
                    added.Changed += Invalidated;
                }
                foreach (var row in rows)
                {
                    row.ParentGroup = null;
                }
                rows = new List<View>();
                Invalidated();
            }
        }

        void Invalidated()
        {
            if (!dirty)
            {
                dirty = true;
                Post(Layout);
            }
        }

        /// <summary>Lays the rows out when the adapter changed since the last pass.</summary>
        internal void Layout()
        {
            if (!dirty)
            {
                return;
            }
            dirty = false;
            var old = rows;
            rows = new List<View>();
            // Android's ListView makes views only for the rows on screen and scrolls to reach the
            // others. This stub makes a view for each of the first MaxRows rows on every pass and
            // none beyond them.
            int count = adapter == null ? 0 : Math.Min(adapter.Count, MaxRows);
            for (int i = 0; i < count; i++)
            {
                // A row view is passed back for reuse only when the old row at the same position
                // has the same view type. Android instead reuses any scrapped view of that type,
                // whatever its position.
                var recycled = i < old.Count && (int)old[i].RowType == adapter.GetItemViewType(i) ? old[i] : null;
                var row = adapter.GetView(i, recycled, this);
                row.ParentGroup = this;
                row.RowType = adapter.GetItemViewType(i);
                rows.Add(row);
            }
        }

        internal override IList<View> Children
        {
            get
            {
                Layout();
                return rows;
            }
        }

        internal override int ChildCount => Children.Count;

        public int Count => adapter?.Count ?? 0;

        /// <summary>The position of the first row shown: the rows are shown from the first, nothing scrolls.</summary>
        public int FirstVisiblePosition => 0;
    }
}

namespace Android.Views
{
    public partial class View
    {
        /// <summary>The adapter view type of a list row (for reuse).</summary>
        internal int RowType { get; set; }
    }
}
