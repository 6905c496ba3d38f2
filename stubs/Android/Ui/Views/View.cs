// Stand-in for Android.Views: View, ViewGroup, the view events, ViewStates, MotionEvent, KeyEvent/Keycode,
// ContextThemeWrapper, Window, WindowManagerBadTokenException, and Android.Views.InputMethods (a keyboard that is never shown).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views.Animations;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3 }

    public partial class MotionEvent : Java.Lang.Object
    {
        internal MotionEvent(MotionEventActions action, View target)
        {
            Action = action;
            Target = target;
        }

        public MotionEventActions Action { get; }

        /// <summary>Whether the finger stays down long enough for a long press (the device's longtap).</summary>
        internal bool LongPress { get; set; }

        /// <summary>The view the device touched.</summary>
        internal View Target { get; }

    }

    public partial class View : Java.Lang.Object
    {
        ViewStates visibility;
        bool enabled = true;
        bool focused;
        Animation animation;

        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, IAttributeSet attrs) : this(context)
        {
        }

        public View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Context Context { get; internal set; }

        public virtual int Id { get; set; } = -1;

        public Java.Lang.Object Tag { get; set; }

        internal ViewGroup ParentGroup { get; set; }

        /// <summary>Where an attached view is shown (its activity or dialog); the device reads it.</summary>
        internal virtual object Window => ParentGroup?.Window;

        public virtual ViewStates Visibility
        {
            get => visibility;
            set => visibility = value;
        }

        public virtual bool Enabled
        {
            get => enabled;
            set => enabled = value;
        }

        /// <summary>Nothing is laid out on the device, so every view has no size.</summary>
        public int Width => 0;

        public int Height => 0;

        /// <summary>
        /// This is always null in this stub; Android returns the token of the window the view is
        /// attached to.
        /// </summary>
        public IBinder WindowToken => null;

        public Resources Resources => Context?.Resources;

        public Drawable Background { get; set; }

        public void SetBackgroundColor(Color color)
        {
            Background = new ColorDrawable(color);
        }

        public void SetBackgroundDrawable(Drawable drawable)
        {
            Background = drawable;
        }

        public virtual bool HasFocus => focused;

        public event EventHandler Click;
        public event EventHandler<LongClickEventArgs> LongClick;
        public event EventHandler<TouchEventArgs> Touch;
        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public interface IOnClickListener : IJavaObject
        {
            void OnClick(View v);
        }

        public void SetOnClickListener(IOnClickListener listener)
        {
            clickListener = listener;
        }

        IOnClickListener clickListener;

        public partial class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled)
            {
                Handled = handled;
            }

            public bool Handled { get; set; }
        }

        public partial class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }

            public MotionEvent Event { get; }
        }

        public partial class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus)
            {
                HasFocus = hasFocus;
            }

            public bool HasFocus { get; }
        }

        internal virtual bool PerformClick()
        {
            if (clickListener == null && Click == null)
            {
                return false;
            }
            OnClicked();
            clickListener?.OnClick(this);
            Click?.Invoke(this, EventArgs.Empty);
            return true;
        }

        /// <summary>What a view does itself on a click before its listeners (a switch toggles).</summary>
        internal virtual void OnClicked()
        {
        }

        internal bool PerformLongClick()
        {
            var args = new LongClickEventArgs(true);
            if (LongClick == null)
            {
                return false;
            }
            LongClick(this, args);
            return args.Handled;
        }

        internal bool HasClickHandlers => Click != null || clickListener != null || this is Android.Widget.CompoundButton;

        internal bool HasTouchHandlers => Touch != null || LongClick != null;

        bool longClicked;

        /// <summary>A touch on this view: its Touch listeners first (handled by default, as the binding does), then
        /// the view's own handling: a long press on down when asked for, a click on up.</summary>
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (!Enabled)
            {
                return true;
            }
            if (Touch != null)
            {
                var args = new TouchEventArgs(true, e);
                Touch(this, args);
                if (args.Handled)
                {
                    return true;
                }
            }
            return OnTouchEvent(e);
        }

        public virtual bool OnTouchEvent(MotionEvent e)
        {
            if (e.Action == MotionEventActions.Down)
            {
                longClicked = e.LongPress && PerformLongClick();
            }
            else if (e.Action == MotionEventActions.Up && !longClicked)
            {
                PerformClick();
            }
            return true;
        }

        public bool RequestFocus()
        {
            // Any visible view takes the focus here, whatever its focusable setting; Android's
            // RequestFocus returns false for a view that is not focusable.
            if (!focused && Visibility == ViewStates.Visible)
            {
                var root = Root;
                var old = root.FindFocus();
                old?.SetFocused(false);
                SetFocused(true);
            }
            return focused;
        }

        /// <summary>Takes the focus from this view, or from the one inside it that has it.</summary>
        public void ClearFocus()
        {
            FindFocus()?.SetFocused(false);
        }

        internal void SetFocused(bool value)
        {
            if (focused != value)
            {
                focused = value;
                FocusChange?.Invoke(this, new FocusChangeEventArgs(value));
            }
        }

        internal View Root => ParentGroup == null ? this : ParentGroup.Root;

        internal virtual View FindFocus()
        {
            return focused ? this : null;
        }

        public View FindViewById(int id)
        {
            return FindViewTraversal(id);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)FindViewTraversal(id);
        }

        internal virtual View FindViewTraversal(int id)
        {
            return Id == id ? this : null;
        }

        public bool Post(Action action)
        {
            AndroidStub.MainThread.Post(action);
            return true;
        }

        /// <summary>
        /// Does nothing in this stub; Android recomputes the view's drawable state and redraws it.
        /// </summary>
        public void RefreshDrawableState()
        {
        }

        /// <summary>Animations are not drawn: each runs its start and end callbacks at once, on the main loop.</summary>
        public Animation Animation
        {
            get => animation;
            set
            {
                animation = value;
                value?.Run();
            }
        }

        public void StartAnimation(Animation animation)
        {
            Animation = animation;
        }
    }

    public partial class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>The activity or dialog this root view is shown in.</summary>
        internal object Host { get; set; }

        internal override object Window => Host ?? base.Window;

        internal virtual int ChildCount => children.Count;

        public virtual View GetChildAt(int index)
        {
            return index >= 0 && index < ChildCount ? Children[index] : null;
        }

        internal virtual IList<View> Children => children;

        internal void AddView(View child)
        {
            AddView(child, -1);
        }

        internal virtual void AddView(View child, int index)
        {
            // A child that already has a parent is moved here; Android's ViewGroup throws an
            // IllegalStateException unless the child is first removed from its old parent.
            child.ParentGroup?.RemoveView(child);
            child.ParentGroup = this;
            if (index < 0 || index > children.Count)
            {
                children.Add(child);
            }
            else
            {
                children.Insert(index, child);
            }
        }

        internal virtual void RemoveView(View child)
        {
            if (children.Remove(child))
            {
                child.ParentGroup = null;
            }
        }

        internal virtual void RemoveAllViews()
        {
            foreach (var child in children.ToList())
            {
                RemoveView(child);
            }
        }

        internal override View FindViewTraversal(int id)
        {
            if (Id == id)
            {
                return this;
            }
            foreach (var child in Children)
            {
                var found = child.FindViewTraversal(id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        internal override View FindFocus()
        {
            return base.FindFocus() ?? Children.Select(c => c.FindFocus()).FirstOrDefault(f => f != null);
        }
    }

    public partial class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper() : base(null)
        {
        }

        public ContextThemeWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    public enum WindowFeatures { NoTitle = 1, Progress = 2, IndeterminateProgress = 5, ActionBar = 8 }

    /// <summary>An activity's window: the decor view that holds the content.</summary>
    public partial class Window : Java.Lang.Object
    {
        internal Window(Context context)
        {
            DecorView = new Android.Widget.FrameLayout(context);
        }

        internal View DecorView { get; }

        internal View CurrentFocus => DecorView.FindFocus();

    }

    public partial class WindowManagerBadTokenException : Java.Lang.RuntimeException
    {
        public WindowManagerBadTokenException(string message) : base(message)
        {
        }
    }

    public enum Keycode
    {
        Unknown = 0, Home = 3, Back = 4, Call = 5, Endcall = 6, Num0 = 7, Num1 = 8, Num2 = 9, Num3 = 10, Num4 = 11,
        Num5 = 12, Num6 = 13, Num7 = 14, Num8 = 15, Num9 = 16, Star = 17, Pound = 18, Enter = 66, Del = 67, Menu = 82, Plus = 81
    }

    public enum KeyEventActions { Down = 0, Up = 1 }

    public partial class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code)
        {
            Action = action;
            KeyCode = code;
        }

        internal KeyEvent(KeyEventActions action, Keycode code, char label) : this(action, code)
        {
            DisplayLabel = label;
        }

        public KeyEventActions Action { get; }

        public Keycode KeyCode { get; }

        public char DisplayLabel { get; }

        /// <summary>The key code and label a device key name or character stands for.</summary>
        internal static (Keycode, char) Parse(string name)
        {
            if (name.Length == 1)
            {
                char c = name[0];
                var code = c >= '0' && c <= '9' ? Keycode.Num0 + (c - '0') : c == '*' ? Keycode.Star : c == '#' ? Keycode.Pound : c == '+' ? Keycode.Plus : Keycode.Unknown;
                return (code, c);
            }
            return Enum.TryParse(name, true, out Keycode key) ? (key, '\0') : (Keycode.Unknown, '\0');
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }

    public enum ImeAction { Unspecified = 0, ImeNull = 0, None = 1, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6, Previous = 7 }

    /// <summary>The soft keyboard: never drawn on the device, so showing and hiding it change nothing.</summary>
    public partial class InputMethodManager : Java.Lang.Object
    {
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
        {
            return true;
        }

    }
}
