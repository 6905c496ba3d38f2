// Stand-in for Android.Views' options menu (IMenu, IMenuItem, MenuInflater reading res/menu/*.xml with each item's
// id, title, visibility and action view class), Android.Support.V7.Widget.SearchView (the search item's action view,
// with its inner search_src_text field and search_close_btn icon) and Android.Views.Animations (run at once).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Views
{
    public interface IMenu : IJavaObject
    {
        IMenuItem FindItem(int id);
        void Clear();
    }

    public interface IMenuItem : IJavaObject
    {
        int ItemId { get; }
        bool IsVisible { get; }
        IMenuItem SetVisible(bool visible);
        View ActionView { get; }
    }

    public partial class MenuInflater : Java.Lang.Object
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
        readonly Context context;

        public MenuInflater(Context context)
        {
            this.context = context;
        }

        public void Inflate(int menuRes, IMenu menu)
        {
            var items = ((AndroidStub.Menu)menu).Items;
            // Only top-level item elements are read, so items nested in a group are skipped;
            // Android inflates those as well.
            foreach (var item in AndroidStub.ResourceTable.Xml(menuRes).Elements().Where(e => e.Name.LocalName == "item"))
            {
                var actionViewClass = item.Attributes().FirstOrDefault(a => a.Name.LocalName == "actionViewClass")?.Value;
                items.Add(new AndroidStub.MenuItem(
                    AndroidStub.ResourceTable.Reference((string)item.Attribute(android + "id")),
                    AndroidStub.ResourceTable.Text((string)item.Attribute(android + "title")),
                    (string)item.Attribute(android + "visible") != "false",
                    actionViewClass != null && actionViewClass.EndsWith("SearchView") ? new Android.Support.V7.Widget.SearchView(context) : null));
            }
        }
    }
}

namespace AndroidStub
{
    sealed class Menu : Java.Lang.Object, IMenu
    {
        internal readonly List<MenuItem> Items = new List<MenuItem>();

        public Menu(Context context)
        {
        }

        public IMenuItem FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);

        public void Clear() => Items.Clear();
    }

    sealed class MenuItem : Java.Lang.Object, IMenuItem
    {
        public MenuItem(int id, string title, bool visible, View actionView)
        {
            ItemId = id;
            Title = title;
            IsVisible = visible;
            ActionView = actionView;
        }

        public int ItemId { get; }

        public string Title { get; }

        public bool IsVisible { get; private set; }

        public IMenuItem SetVisible(bool visible)
        {
            IsVisible = visible;
            return this;
        }

        public View ActionView { get; }
    }
}

namespace Android.Support.V7.Widget
{
    /// <summary>The search box of the action bar: its inner field's text changes are the query's.</summary>
    public partial class SearchView : LinearLayout
    {
        readonly EditText query;

        public SearchView(Context context) : base(context)
        {
            query = new EditText(context) { Id = AndroidStub.ResourceTable.Id("id", "search_src_text"), ImeOptions = Android.Views.InputMethods.ImeAction.Search };
            AddView(query);
            AddView(new ImageView(context) { Id = AndroidStub.ResourceTable.Id("id", "search_close_btn") });
            query.TextChanged += (s, e) => QueryTextChange?.Invoke(this, new QueryTextChangeEventArgs(true, query.Text));
            query.EditorAction += (s, e) =>
            {
                var args = new QueryTextSubmitEventArgs(false, query.Text);
                QueryTextSubmit?.Invoke(this, args);
                e.Handled = args.Handled;
            };
        }

        public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;
        public event EventHandler<QueryTextSubmitEventArgs> QueryTextSubmit;

        public partial class QueryTextChangeEventArgs : EventArgs
        {
            public QueryTextChangeEventArgs(bool handled, string newText)
            {
                Handled = handled;
                NewText = newText;
            }

            public bool Handled { get; set; }

            public string NewText { get; }
        }

        public partial class QueryTextSubmitEventArgs : EventArgs
        {
            public QueryTextSubmitEventArgs(bool handled, string query)
            {
                Handled = handled;
                Query = query;
            }

            public bool Handled { get; set; }

            public string Query { get; }
        }

        public int MaxWidth { get; set; }

        public bool Iconified { get; set; } = true;

        public string Query => query.Text;

        public void SetQuery(string text, bool submit)
        {
            query.Text = text ?? "";
            if (submit)
            {
                query.OnEditorAction(Android.Views.InputMethods.ImeAction.Search);
            }
        }
    }
}

namespace Android.Views.Animations
{
    /// <summary>An animation is not drawn on the device: it ends after its duration, telling its listeners.</summary>
    public partial class Animation : Java.Lang.Object
    {
        public event EventHandler<AnimationEndEventArgs> AnimationEnd;

        public partial class AnimationEndEventArgs : EventArgs
        {
            public AnimationEndEventArgs(Animation animation)
            {
                Animation = animation;
            }

            public Animation Animation { get; }
        }

        public long Duration { get; set; }

        public bool FillBefore { get; set; }

        /// <summary>Runs on the main loop after the caller has set its listeners, as the drawing would.</summary>
        internal void Run()
        {
            AndroidStub.MainThread.Post(() =>
            {
                AnimationEnd?.Invoke(this, new AnimationEndEventArgs(this));
            }, Duration);
        }
    }

    public partial class AlphaAnimation : Animation
    {
        /// <summary>
        /// Both alpha values are ignored here; Android fades the view's transparency between them
        /// over the animation's duration.
        /// </summary>
        public AlphaAnimation(float fromAlpha, float toAlpha)
        {
        }
    }
}
