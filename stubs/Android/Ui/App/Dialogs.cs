// Stand-in for Android's dialogs and bars over an activity: Android.App.Dialog, AlertDialog (+Builder with a view), ProgressDialog,
// Android.Support.V7.App.AlertDialog, and Android.Support.Design.Widget.Snackbar. Each shown one sits on its
// activity's screen (AndroidStub.Dialogs) until dismissed.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace AndroidStub
{
    /// <summary>The dialogs and snackbars showing, in the order they were shown.</summary>
    public static class Dialogs
    {
        internal static readonly List<Android.App.Dialog> Shown = new List<Android.App.Dialog>();
        internal static readonly List<Android.Support.Design.Widget.Snackbar> Bars = new List<Android.Support.Design.Widget.Snackbar>();

        /// <summary>The dialog on top of the screen (of the activity shown).</summary>
        public static Android.App.Dialog Top => Shown.LastOrDefault(d => d.Owner == null || d.Owner == Activities.Top);

        /// <summary>What the owner's end takes with it.</summary>
        internal static void Closed(Android.App.Activity owner)
        {
            Shown.RemoveAll(d => d.Owner == owner);
            Bars.RemoveAll(b => b.Owner == owner);
        }
    }
}

namespace Android.App
{
    public partial class Dialog : Java.Lang.Object
    {
        readonly FrameLayout root;

        public Dialog(Context context)
        {
            Context = context;
            Owner = context as Activity;
            root = new FrameLayout(context) { Host = this };
        }

        public Context Context { get; }

        internal Activity Owner { get; }

        /// <summary>The dialog's window content.</summary>
        internal ViewGroup Root => root;

        public bool IsShowing { get; private set; }

        internal bool Cancelable { get; private set; } = true;

        internal string TitleText { get; set; }

        public void SetCancelable(bool flag)
        {
            Cancelable = flag;
        }

        internal void SetContentView(View view)
        {
            root.RemoveAllViews();
            root.AddView(view);
        }

        /// <summary>Shows the dialog over its activity; an activity that is gone has no window to show it in.</summary>
        public virtual void Show()
        {
            // A dialog whose context is not an activity has no Owner and still shows here, unlike
            // Android, which throws a bad token error for a non-activity context.
            if (Owner != null && (Owner.IsFinishing || Owner.IsDestroyed))
            {
                throw new WindowManagerBadTokenException("Unable to add window -- token android.os.BinderProxy is not valid; is your activity running?");
            }
            OnShow();
            if (!IsShowing)
            {
                IsShowing = true;
                AndroidStub.Dialogs.Shown.Add(this);
            }
        }

        /// <summary>Builds the content before the first show (alert dialogs).</summary>
        internal virtual void OnShow()
        {
        }

        public void Dismiss()
        {
            IsShowing = false;
            AndroidStub.Dialogs.Shown.Remove(this);
        }

        internal void Cancel()
        {
            Dismiss();
        }
    }

    public partial class AlertDialog : Dialog
    {
        internal string Message;
        internal View CustomView;
        bool built;

        protected internal AlertDialog(Context context) : base(context)
        {
        }

        /// <summary>The parts as Android lays them out: title, message (and a progress wheel) or the custom view.</summary>
        internal override void OnShow()
        {
            if (built)
            {
                return;
            }
            built = true;
            var layout = new LinearLayout(Context);
            if (TitleText != null)
            {
                layout.AddView(new TextView(Context) { Text = TitleText, Id = AndroidStub.Screen.TitleId });
            }
            if (Message != null)
            {
                layout.AddView(new TextView(Context) { Text = Message, Id = AndroidStub.Screen.MessageId });
            }
            if (this is ProgressDialog)
            {
                layout.AddView(new ProgressBar(Context));
            }
            if (CustomView != null)
            {
                layout.AddView(CustomView);
            }
            SetContentView(layout);
        }

        public partial class Builder : Java.Lang.Object
        {
            readonly Context context;
            View view;
            bool cancelable = true;

            public Builder(Context context)
            {
                this.context = context;
            }

            public Builder SetView(View view)
            {
                this.view = view;
                return this;
            }

            public Builder SetCancelable(bool cancelable)
            {
                this.cancelable = cancelable;
                return this;
            }

            public virtual AlertDialog Create()
            {
                var dialog = NewDialog(context);
                dialog.CustomView = view;
                dialog.SetCancelable(cancelable);
                return dialog;
            }

            internal virtual AlertDialog NewDialog(Context context)
            {
                return new AlertDialog(context);
            }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }

    public partial class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context)
        {
        }

        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate)
        {
            // The indeterminate flag is ignored, and a progress wheel is added whatever its value,
            // whereas Android uses it to set the dialog's progress style.
            var dialog = new ProgressDialog(context) { TitleText = title, Message = message };
            dialog.Show();
            return dialog;
        }
    }
}

namespace Android.Support.V7.App
{
    public partial class AlertDialog : Android.App.AlertDialog
    {
        protected internal AlertDialog(Context context) : base(context)
        {
        }

        public new partial class Builder : Android.App.AlertDialog.Builder
        {
            public Builder(Context context) : base(context)
            {
            }

            internal override Android.App.AlertDialog NewDialog(Context context)
            {
                return new AlertDialog(context);
            }
        }
    }
}

namespace Android.Support.Design.Widget
{
    /// <summary>A bar at the bottom of the activity with a message and maybe an action, until dismissed or timed out.</summary>
    public partial class Snackbar : Java.Lang.Object
    {
        public const int LengthIndefinite = -2;

        readonly LinearLayout layout;
        readonly Button action;
        readonly int duration;

        Snackbar(View anchor, string text, int duration)
        {
            // The anchor view is used only for its context, unlike Android, which searches the
            // view's parents for a container and throws IllegalArgumentException when it finds
            // none.
            var context = anchor.Context;
            Owner = context as Android.App.Activity;
            this.duration = duration;
            layout = new LinearLayout(context) { Host = this };
            layout.AddView(new TextView(context) { Id = AndroidStub.ResourceTable.Id("id", "snackbar_text"), Text = text });
            action = new Button(context) { Id = AndroidStub.ResourceTable.Id("id", "snackbar_action"), Visibility = ViewStates.Gone };
            layout.AddView(action);
        }

        internal Android.App.Activity Owner { get; }

        public View View => layout;

        public static Snackbar Make(View view, string text, int duration)
        {
            return new Snackbar(view, text, duration);
        }

        public Snackbar SetAction(string text, Action<View> listener)
        {
            action.Text = text;
            action.Visibility = ViewStates.Visible;
            action.Click += (s, e) =>
            {
                listener(action);
                Dismiss();
            };
            return this;
        }

        public void Show()
        {
            AndroidStub.Dialogs.Bars.Remove(this);
            AndroidStub.Dialogs.Bars.Add(this);
            if (duration != LengthIndefinite)
            {
                AndroidStub.MainThread.Post(Dismiss, duration == -1 ? 1500 : 2750);
            }
        }

        public void Dismiss()
        {
            AndroidStub.Dialogs.Bars.Remove(this);
        }
    }
}
