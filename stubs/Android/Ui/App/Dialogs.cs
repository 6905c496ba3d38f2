// Stand-in for Android's dialogs and bars over an activity: Android.App.Dialog, AlertDialog (+Builder), ProgressDialog,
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
    public partial class Dialog : Java.Lang.Object, IDialogInterface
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

        public void SetTitle(string title)
        {
            TitleText = title;
        }

        public void SetCancelable(bool flag)
        {
            Cancelable = flag;
        }

        public void SetContentView(int layoutResID)
        {
            root.RemoveAllViews();
            LayoutInflater.From(Context).Inflate(layoutResID, root, true);
        }

        public void SetContentView(View view)
        {
            root.RemoveAllViews();
            root.AddView(view);
        }

        public View FindViewById(int id)
        {
            return root.FindViewById(id);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)root.FindViewById(id);
        }

        /// <summary>Shows the dialog over its activity; an activity that is gone has no window to show it in.</summary>
        public virtual void Show()
        {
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

        public void Cancel()
        {
            Dismiss();
        }

        public void Hide()
        {
            Dismiss();
        }
    }

    public interface IDialogInterface : IJavaObject
    {
        void Dismiss();
        void Cancel();
    }

    public enum DialogButtonType { Positive = -1, Negative = -2, Neutral = -3 }

    public partial class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(DialogButtonType which)
        {
            Which = (int)which;
        }

        public int Which { get; }
    }

    public partial class AlertDialog : Dialog
    {
        internal string Message;
        internal View CustomView;
        internal readonly List<(string Text, DialogButtonType Which, EventHandler<DialogClickEventArgs> Handler)> Buttons = new List<(string, DialogButtonType, EventHandler<DialogClickEventArgs>)>();
        bool built;

        protected internal AlertDialog(Context context) : base(context)
        {
        }

        public void SetMessage(string message)
        {
            Message = message;
            if (built)
            {
                ((TextView)Root.FindViewById(AndroidStub.Screen.MessageId))?.Replace(message ?? "", 0);
            }
        }

        /// <summary>The parts as Android lays them out: title, message or the custom view, then the buttons.</summary>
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
            foreach (var button in Buttons)
            {
                var view = new Button(Context) { Text = button.Text };
                var which = button;
                view.Click += (s, e) =>
                {
                    which.Handler?.Invoke(this, new DialogClickEventArgs(which.Which));
                    Dismiss();
                };
                layout.AddView(view);
            }
            SetContentView(layout);
        }

        public partial class Builder : Java.Lang.Object
        {
            readonly Context context;
            string title;
            string message;
            View view;
            bool cancelable = true;
            readonly List<(string, DialogButtonType, EventHandler<DialogClickEventArgs>)> buttons = new List<(string, DialogButtonType, EventHandler<DialogClickEventArgs>)>();

            public Builder(Context context)
            {
                this.context = context;
            }

            public Builder SetTitle(string title)
            {
                this.title = title;
                return this;
            }

            public Builder SetTitle(int titleId)
            {
                return SetTitle(context.GetString(titleId));
            }

            public Builder SetMessage(string message)
            {
                this.message = message;
                return this;
            }

            public Builder SetMessage(int messageId)
            {
                return SetMessage(context.GetString(messageId));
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

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                buttons.Add((text, DialogButtonType.Positive, handler));
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                buttons.Add((text, DialogButtonType.Negative, handler));
                return this;
            }

            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                buttons.Add((text, DialogButtonType.Neutral, handler));
                return this;
            }

            public virtual AlertDialog Create()
            {
                var dialog = NewDialog(context);
                dialog.TitleText = title;
                dialog.Message = message;
                dialog.CustomView = view;
                dialog.SetCancelable(cancelable);
                dialog.Buttons.AddRange(buttons);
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

        public bool Indeterminate { get; set; }

        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate)
        {
            var dialog = new ProgressDialog(context) { Indeterminate = indeterminate, TitleText = title, Message = message };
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
        public const int LengthShort = -1;
        public const int LengthLong = 0;

        readonly LinearLayout layout;
        readonly Button action;
        readonly int duration;

        Snackbar(View anchor, string text, int duration)
        {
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

        public bool IsShown => AndroidStub.Dialogs.Bars.Contains(this);

        public void Show()
        {
            AndroidStub.Dialogs.Bars.Remove(this);
            AndroidStub.Dialogs.Bars.Add(this);
            if (duration != LengthIndefinite)
            {
                AndroidStub.MainThread.Post(Dismiss, duration == LengthShort ? 1500 : 2750);
            }
        }

        public void Dismiss()
        {
            AndroidStub.Dialogs.Bars.Remove(this);
        }
    }
}
