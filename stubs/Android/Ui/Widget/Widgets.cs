// Stand-in for Android.Widget's plain widgets (TextView, EditText, Button, ImageView, ImageButton, the layouts,
// ProgressBar, CompoundButton/Switch, Toast) and Android.Text (text change events, InputTypes, Html, TextPaint).
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    public partial class TextView : View
    {
        string text = "";
        float textSize = 14 * 2.625f;

        public TextView(Context context) : base(context)
        {
        }

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
        public event EventHandler<EditorActionEventArgs> EditorAction;

        public partial class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e)
            {
                Handled = handled;
                ActionId = actionId;
                Event = e;
            }

            public bool Handled { get; set; }

            public ImeAction ActionId { get; }

            public KeyEvent Event { get; }
        }

        /// <summary>The text; setting it tells the TextChanged and AfterTextChanged listeners, as Android does.</summary>
        public virtual string Text
        {
            get => text;
            set => Replace(value ?? "", (value ?? "").Length);
        }

        /// <summary>Puts new text in and the cursor at the given place, then tells the listeners.</summary>
        internal void Replace(string value, int selection)
        {
            string old = text;
            text = value;
            SelectionStart = Math.Min(selection, value.Length);
            if (old != value)
            {
                int start = 0;
                while (start < old.Length && start < value.Length && old[start] == value[start])
                {
                    start++;
                }
                // Android's setText fires these even when the text is the same, and it reports
                // start 0 with the whole old and new lengths. Here nothing fires for unchanged
                // text, and start is the shared prefix, so "abc" to "abd" gives start 2, before 1,
                // after 1. No BeforeTextChanged is raised.
                TextChanged?.Invoke(this, new TextChangedEventArgs(new CharSequence(value), start, old.Length - start, value.Length - start));
                AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(new CharSequence(value)));
            }
        }

        public Java.Lang.ICharSequence TextFormatted
        {
            get => new Java.Lang.String(text);
            set => Text = value?.ToString();
        }

        public void Append(string value)
        {
            Text = text + value;
        }

        public int SelectionStart { get; internal set; }

        internal string Hint { get; set; }

        public InputTypes InputType { get; set; } = InputTypes.ClassText;

        internal ImeAction ImeOptions { get; set; } = ImeAction.Done;

        /// <summary>The error shown beside the field (null when none).</summary>
        public string Error { get; private set; }

        /// <summary>
        /// The icon is ignored here, unlike Android, which shows it beside the error.
        /// </summary>
        public void SetError(string error, Drawable icon)
        {
            Error = error;
        }

        Color textColor = Color.Black;

        public void SetTextColor(Color color)
        {
            textColor = color;
        }

        public void SetTextColor(ColorStateList colors)
        {
            // Only the default color is kept, unlike Android, which picks the list's color for the
            // view's current state.
            textColor = new Color(colors.DefaultColor);
        }

        /// <summary>The text size in pixels.</summary>
        public float TextSize
        {
            get => textSize;
            set => textSize = value * Context.Resources.DisplayMetrics.ScaledDensity;
        }

        public void SetTextSize(ComplexUnitType unit, float size)
        {
            var metrics = Context.Resources.DisplayMetrics;
            textSize = unit == ComplexUnitType.Sp ? size * metrics.ScaledDensity : unit == ComplexUnitType.Dip ? size * metrics.Density : size;
        }

        public TextPaint Paint => new TextPaint { TextSize = textSize, Flags = PaintFlags };

        public PaintFlags PaintFlags { get; set; }

        int maxLines = int.MaxValue;

        public void SetMaxLines(int maxLines)
        {
            this.maxLines = maxLines;
        }

        /// <summary>The keyboard's action key on this field (Done, Next, Search...).</summary>
        internal bool OnEditorAction(ImeAction action)
        {
            var args = new EditorActionEventArgs(true, action, null);
            if (EditorAction == null)
            {
                return false;
            }
            EditorAction(this, args);
            return args.Handled;
        }
    }

    public partial class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }

        public EditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public EditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public void SetSelection(int index)
        {
            if (index < 0 || index > Text.Length)
            {
                // Android throws IndexOutOfBoundsException here. This stub throws its base type
                // RuntimeException, so a catch of the narrower type misses it.
                throw new Java.Lang.RuntimeException("setSpan (" + index + " ... " + index + ") ends beyond length " + Text.Length);
            }
            SelectionStart = index;
        }

        public virtual bool OnKeyPreIme(Keycode keyCode, KeyEvent e)
        {
            return false;
        }

        /// <summary>A user typing: each character goes in at the cursor, one change at a time.</summary>
        internal void Type(string value)
        {
            foreach (char c in value)
            {
                int at = Math.Min(SelectionStart, Text.Length);
                Replace(Text.Insert(at, c.ToString()), at + 1);
            }
        }
    }

    public partial class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }

        public Button(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public Button(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    public partial class CompoundButton : Button
    {
        bool isChecked;

        public CompoundButton(Context context) : base(context)
        {
        }

        public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public partial class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }

        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked != value)
                {
                    isChecked = value;
                    CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                }
            }
        }

        internal override void OnClicked()
        {
            Checked = !Checked;
        }

        internal override bool PerformClick()
        {
            // Android's CompoundButton toggles on every click and then calls the listener. Here
            // the state flips only when no click listener handled the click, and the result is
            // true either way.
            bool handled = base.PerformClick();
            if (!handled)
            {
                OnClicked();
            }
            return true;
        }
    }

    public partial class Switch : CompoundButton
    {
        public Switch(Context context) : base(context)
        {
        }

        public Switch(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public partial class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Drawable Drawable { get; private set; }

        /// <summary>The tint set by SetColorFilter (null when cleared).</summary>
        Color? colorFilter;

        public void SetImageResource(int resId)
        {
            Drawable = Context.Resources.GetDrawable(resId);
        }

        public void SetImageDrawable(Drawable drawable)
        {
            Drawable = drawable;
        }

        public void SetImageBitmap(Bitmap bitmap)
        {
            Drawable = new BitmapDrawable(bitmap);
        }

        public void SetColorFilter(Color color)
        {
            colorFilter = color;
        }

        public void ClearColorFilter()
        {
            colorFilter = null;
        }
    }

    public partial class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context)
        {
        }

        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public partial class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context)
        {
        }

        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

    }

    public partial class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public FrameLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    public partial class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public partial class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context)
        {
        }

        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public enum ToastLength { Short = 0, Long = 1 }

    /// <summary>A short message over the screen; the device prints each one shown since its last screen.</summary>
    public partial class Toast : Java.Lang.Object
    {
        readonly string text;

        Toast(string text)
        {
            this.text = text;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            // The duration is ignored, and Show only records the text for the device's next screen
            // print.
            return new Toast(text);
        }

        public static Toast MakeText(Context context, int resId, ToastLength duration)
        {
            return new Toast(context.Resources.GetString(resId));
        }

        public void Show()
        {
            AndroidStub.Screen.Note("toast: \"" + text + "\"");
        }
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0, ClassText = 1, ClassNumber = 2, ClassPhone = 3, ClassDatetime = 4,
        TextVariationEmailAddress = 32, TextVariationPassword = 128, NumberVariationPassword = 16
    }

    /// <summary>The text a change event carries; ToString gives the text.</summary>
    class CharSequence : IEnumerable<char>
    {
        readonly string text;

        public CharSequence(string text)
        {
            this.text = text;
        }

        public IEnumerator<char> GetEnumerator() => text.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => text.GetEnumerator();

        public override string ToString() => text;
    }

    public partial class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int beforeCount, int afterCount)
        {
            Text = text;
            Start = start;
            BeforeCount = beforeCount;
            AfterCount = afterCount;
        }

        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    public partial class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEnumerable<char> editable)
        {
            Editable = editable;
        }

        public IEnumerable<char> Editable { get; }
    }

    public interface ISpanned : Java.Lang.ICharSequence
    {
    }

    public static class Html
    {
        sealed class Spanned : Java.Lang.Object, ISpanned
        {
            readonly string text;

            public Spanned(string text)
            {
                this.text = text;
            }

            public int Length() => text.Length;

            public char CharAt(int index) => text[index];

            public override string ToString() => text;
        }

        /// <summary>The text the HTML shows: paragraphs and line breaks as new lines, tags dropped, entities decoded.</summary>
        public static ISpanned FromHtml(string source)
        {
            var text = Regex.Replace(source ?? "", @"\s+", " ");
            text = Regex.Replace(text, @"<\s*(br|/p|/h\d|/li|/div)\s*/?>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]*>", "");
            return new Spanned(System.Net.WebUtility.HtmlDecode(text).Trim());
        }
    }

    public partial class TextPaint : Paint
    {
    }
}

namespace Android.Text.Format
{
    public static partial class DateUtils
    {
        public const long DayInMillis = 86400000;

        /// <summary>The time relative to now, in whole days: "Today", "Yesterday", "Tomorrow", "N days ago", "In N days".</summary>
        public static string GetRelativeTimeSpanString(long time, long now, long minResolution)
        {
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            long days = (long)(epoch.AddMilliseconds(now).ToLocalTime().Date - epoch.AddMilliseconds(time).ToLocalTime().Date).TotalDays;
            // minResolution is ignored and only whole local calendar days count, so a time 5
            // minutes ago gives "Today". Android, with a minute resolution, gives a minutes-ago
            // string instead.
            return days == 0 ? "Today" : days == 1 ? "Yesterday" : days == -1 ? "Tomorrow" : days > 0 ? days + " days ago" : "In " + (-days) + " days";
        }
    }
}
