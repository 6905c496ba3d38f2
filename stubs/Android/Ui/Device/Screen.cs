// Part of the device stand-in: what the phone's screen shows, as plain lines, and the notes (toasts, URLs handed to
// other apps, crashes) shown since the device last printed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace AndroidStub
{
    public static class Screen
    {
        internal const int TitleId = -2;
        internal const int MessageId = -3;
        static readonly List<string> notes = new List<string>();

        /// <summary>A line the device prints with its next output (a toast, an opened URL...).</summary>
        public static void Note(string line)
        {
            lock (notes)
            {
                notes.Add(line);
            }
        }

        internal static string TakeNotes()
        {
            lock (notes)
            {
                var text = string.Concat(notes.Select(n => n + "\n"));
                notes.Clear();
                return text;
            }
        }

        /// <summary>The screen: the activity (title, menu, views), a dialog or snackbar over it, the permission prompt.</summary>
        public static string Render()
        {
            var text = new StringBuilder();
            var top = Activities.Top;
            if (top == null)
            {
                text.Append("home\n");
            }
            else
            {
                text.Append("activity: " + top.GetType().Name + "\n");
                var bar = (top as Android.Support.V7.App.AppCompatActivity)?.SupportActionBar;
                if (bar != null && bar.DisplayShowTitle)
                {
                    text.Append("title: \"" + bar.Title + "\"\n");
                }
                if (bar != null && bar.DisplayHomeAsUp)
                {
                    text.Append("home-up\n");
                }
                var items = (top.OptionsMenu as Menu)?.Items.Where(i => i.IsVisible).ToList();
                if (items != null && items.Count > 0)
                {
                    text.Append("menu: " + string.Join(", ", items.Select(i => ResourceTable.IdName(i.ItemId) + (i.Title != null ? " \"" + i.Title + "\"" : "")
                        + (i.ActionView is Android.Support.V7.Widget.SearchView search && search.Query.Length > 0 ? " query=\"" + search.Query + "\"" : ""))) + "\n");
                }
                foreach (var view in top.Content.Children)
                {
                    Write(text, view);
                }
                foreach (var bar2 in Dialogs.Bars.Where(b => b.Owner == null || b.Owner == top))
                {
                    text.Append("snackbar:\n");
                    Write(text, bar2.View);
                }
                var dialog = Dialogs.Top;
                if (dialog != null)
                {
                    text.Append("dialog:\n");
                    Write(text, dialog.Root);
                }
            }
            if (top != null && PermissionPrompt.Asking != null)
            {
                text.Append("permission: " + PermissionPrompt.Asking + " (allow/deny)\n");
            }
            return text.ToString();
        }

        static string Name(View view)
        {
            return view.Id == TitleId ? "title" : view.Id == MessageId ? "message" : ResourceTable.IdName(view.Id);
        }

        /// <summary>One line per visible view with an id or a text, in tree order.</summary>
        static void Write(StringBuilder text, View view)
        {
            if (view.Visibility != ViewStates.Visible)
            {
                return;
            }
            var line = new StringBuilder();
            var name = Name(view);
            if (name != null)
            {
                line.Append(name + " ");
            }
            line.Append(view.GetType().Name);
            bool worth = name != null || view is AdapterView;
            if (view is TextView textView)
            {
                bool password = textView.InputType.HasFlag(Android.Text.InputTypes.TextVariationPassword);
                if (textView.Text.Length > 0)
                {
                    line.Append(" \"" + (password ? new string('•', textView.Text.Length) : textView.Text.Replace("\n", "\\n")) + "\"");
                    worth = true;
                }
                else if (textView.Hint != null)
                {
                    line.Append(" hint=\"" + textView.Hint + "\"");
                }
                if (textView.Error != null)
                {
                    line.Append(" error=\"" + textView.Error + "\"");
                }
            }
            if (view is CompoundButton compound)
            {
                line.Append(" checked=" + (compound.Checked ? "true" : "false"));
            }
            if (view is ImageView image && image.Drawable?.ResourceName != null)
            {
                line.Append(" src=" + image.Drawable.ResourceName);
            }
            if (!view.Enabled)
            {
                line.Append(" enabled=false");
            }
            if (worth)
            {
                text.Append(line + "\n");
            }
            switch (view)
            {
                case ListView list:
                    for (int i = 0; i < list.ChildCount; i++)
                    {
                        text.Append("row " + i + ": " + string.Join(" | ", Texts(list.GetChildAt(i))) + "\n");
                    }
                    return;
                case Android.Support.V4.View.ViewPager pager:
                    if (pager.CurrentPage != null)
                    {
                        Write(text, pager.CurrentPage);
                    }
                    return;
                case Android.Support.Design.Widget.TabLayout tabs:
                    for (int i = 0; i < tabs.TabCount; i++)
                    {
                        var tab = tabs.GetTabAt(i);
                        text.Append("tab " + i + (tab.IsSelected ? " selected" : "") + "\n");
                        if (tab.CustomView != null)
                        {
                            Write(text, tab.CustomView);
                        }
                    }
                    return;
                case WebView web:
                    text.Append("url: " + web.Url + "\n");
                    foreach (var paragraph in web.PageText.Split('\n').Where(p => p.Trim().Length > 0))
                    {
                        text.Append("page: " + paragraph.Trim() + "\n");
                    }
                    if (web.PageForm != null)
                    {
                        foreach (var field in web.PageForm.Fields.Where(f => f.Type != "hidden"))
                        {
                            text.Append("field " + field.Name + " \"" + (field.Type == "password" ? new string('•', field.Value.Length) : field.Value) + "\"\n");
                        }
                        text.Append("submit \"" + web.PageForm.Submit + "\"\n");
                    }
                    return;
                case ViewGroup group:
                    foreach (var child in group.Children.ToList())
                    {
                        Write(text, child);
                    }
                    return;
            }
        }

        /// <summary>The visible texts of a list row.</summary>
        static IEnumerable<string> Texts(View view)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
            {
                return Enumerable.Empty<string>();
            }
            if (view is TextView text)
            {
                return text.Text.Length > 0 ? new[] { text.Text } : Enumerable.Empty<string>();
            }
            return view is ViewGroup group ? group.Children.SelectMany(Texts).ToList() : Enumerable.Empty<string>();
        }
    }
}
