// The device stand-in: the phone the app runs on. It boots the app in-process (the [Application] class, then the
// MainLauncher activity), holds the screen and takes the user's commands, one a line (see Help), each run on the main
// thread; it waits for the app to go quiet before printing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace AndroidStub
{
    public class Device
    {
        public const string Help = "commands: screen | tap ID [N]|TEXT | longtap ID [N] | type ID TEXT | row [ID] N | back | menu ITEM | key C | allow | deny"
            + " | start ACTIVITY|ACTION [URI] | send ACTION [KEY=VALUE ...] | wifi on|off [RSSI] | notification [ACTION] | background | foreground | wait MS | quit";

        readonly Assembly app;
        Type launcher;

        /// <summary>A device for the app in the given assembly (its res/ and assets/ folders lie next to it).</summary>
        public Device(Assembly app)
        {
            this.app = app;
        }

        public static Device Current { get; private set; }

        /// <summary>Starts the app as the phone does: the application object, its OnCreate, then the launcher activity.</summary>
        public string Boot()
        {
            if (Current == null)
            {
                MainThread.HostBusy = MainThread.Busy();
                Looper.UncaughtException += e => AndroidStub.Screen.Note("crash: " + Describe(e));
            }
            else
            {
                MainThread.Run(Activities.Reset);
            }
            Current = this;
            // The app's personal folder (its database, its terms files) is its own data folder, as on the phone.
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Path.GetFullPath(Phone.DataDir));
            ResourceTable.App = app;
            ResourceTable.BaseDir = Path.GetDirectoryName(app.Location);
            Phone.SetSystemService(Context.InputMethodService, new Android.Views.InputMethods.InputMethodManager());
            var types = app.GetTypes();
            var applicationType = types.FirstOrDefault(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
            launcher = types.First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Activities.AppAssembly = app;
            Activities.AppLabel = applicationType?.GetCustomAttribute<ApplicationAttribute>().Label;
            Activities.AppTheme = applicationType?.GetCustomAttribute<ApplicationAttribute>().Theme;
            return Do(() =>
            {
                // The ids are read (and the app's Resource.UpdateIdValues run) before any of the app's code.
                ResourceTable.Id("id", "");
                // On a device the runtime builds the Application object itself; here a type
                // without a parameterless constructor gets the Xamarin.Android activation
                // constructor (handle, ownership) with a zero handle.
                var application = applicationType == null ? new Application()
                    : (Application)Activator.CreateInstance(applicationType, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null,
                        applicationType.GetConstructor(System.Type.EmptyTypes) != null ? null : new object[] { IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer }, null);
                Activities.App = application;
                application.OnCreate();
                StartLauncher();
            });
        }

        void StartLauncher()
        {
            var intent = new Intent(Activities.App, launcher).SetAction(Intent.ActionMain).AddCategory(Intent.CategoryLauncher).AddFlags(ActivityFlags.NewTask);
            Activities.Start(intent);
        }

        static string Describe(Exception e)
        {
            e = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
            var at = e.StackTrace?.Split('\n').FirstOrDefault()?.Trim();
            return e.GetType().Name + ": " + e.Message + (at != null ? " " + at : "");
        }

        /// <summary>Runs the action on the main thread, lets the app settle, and gives the notes and the action's output.</summary>
        string Do(Func<string> action)
        {
            string output = null;
            try
            {
                MainThread.Run(() => output = action());
            }
            catch (Exception e)
            {
                output = "crash: " + Describe(e);
            }
            MainThread.WaitIdle();
            return AndroidStub.Screen.TakeNotes() + (string.IsNullOrEmpty(output) ? "" : output.EndsWith("\n") ? output : output + "\n");
        }

        string Do(Action action)
        {
            return Do(() =>
            {
                action();
                return null;
            });
        }

        /// <summary>What the screen shows now (with the notes since the last output).</summary>
        public string Screen()
        {
            return Run("screen");
        }

        /// <summary>Reads commands until `quit` or the end of the input, writing each one's output.</summary>
        public void Run(TextReader input, TextWriter output)
        {
            if (Current != this)
            {
                output.Write(Boot());
            }
            output.WriteLine(Help);
            string line;
            while ((line = input.ReadLine()) != null)
            {
                if (line.Trim() == "quit")
                {
                    break;
                }
                output.Write(Run(line));
                output.Flush();
            }
        }

        /// <summary>Runs one command and gives what it printed.</summary>
        public string Run(string line)
        {
            var words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return "";
            }
            string rest = words.Length > 1 ? line.Trim().Substring(words[0].Length).Trim() : "";
            switch (words[0])
            {
                case "screen": return Do(() => AndroidStub.Screen.Render());
                case "tap": return Do(() => Tap(rest, false));
                case "longtap": return Do(() => Tap(rest, true));
                case "type": return Do(() => Type(words.Length > 1 ? words[1] : "", words.Length > 2 ? rest.Substring(words[1].Length).TrimStart() : ""));
                case "row": return Do(() => Row(words));
                case "back": return Do(Back);
                case "menu": return Do(() => Menu(rest));
                case "key": return Do(() => Key(rest));
                case "allow":
                case "deny": return Do(() => Activities.Top != null && PermissionPrompt.Answer(words[0] == "allow") ? null : "error: no permission prompt");
                case "start": return Do(() => Start(rest));
                case "send": return Do(() => Send(words));
                case "wifi": return Do(() => Wifi(words));
                case "notification": return Do(() => PullDown(rest));
                case "background":
                    return Do(() =>
                    {
                        Activities.Foreground = false;
                        Activities.Settle();
                    });
                case "foreground":
                    return Do(() =>
                    {
                        Activities.Foreground = true;
                        if (Activities.Top == null)
                        {
                            StartLauncher();
                        }
                        Activities.Settle();
                    });
                case "wait":
                    Thread.Sleep(int.TryParse(rest, out var ms) ? ms : 0);
                    return Do(() => { });
                case "help": return Help + "\n";
                default: return "error: unknown command '" + words[0] + "'\n" + Help + "\n";
            }
        }

        /// <summary>The notification shade: each notification listed, or the action with that title tapped.</summary>
        static string PullDown(string action)
        {
            if (action == "")
            {
                return string.Concat(Phone.Notifications.Select(n => "notification " + n.Key + ": " + n.Value + "\n"));
            }
            var tapped = Phone.Notifications.Values.SelectMany(n => n.Actions).FirstOrDefault(a => a.Title == action);
            if (tapped == null)
            {
                return "error: no notification action '" + action + "'";
            }
            tapped.ActionIntent.Send();
            return null;
        }

        /// <summary>The views the user can reach: those of the dialog on top, else of the snackbars and the activity.</summary>
        static IEnumerable<View> Reachable()
        {
            var dialog = Dialogs.Top;
            if (dialog != null)
            {
                return Visible(dialog.Root);
            }
            var top = Activities.Top;
            if (top == null)
            {
                return Enumerable.Empty<View>();
            }
            return Dialogs.Bars.Where(b => b.Owner == null || b.Owner == top).SelectMany(b => Visible(b.View)).Concat(Visible(top.Content));
        }

        static IEnumerable<View> Visible(View view)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
            {
                yield break;
            }
            yield return view;
            var children = view is Android.Support.V4.View.ViewPager pager ? new[] { pager.CurrentPage } : view is ViewGroup group ? group.Children.ToList() : (IEnumerable<View>)new View[0];
            foreach (var child in children)
            {
                foreach (var found in Visible(child))
                {
                    yield return found;
                }
            }
        }

        /// <summary>The view with that id name on screen; "ID N" is the N-th of several (the same id in each list row).</summary>
        static View Find(string name)
        {
            var parts = name.Split(' ');
            int index = parts.Length == 2 && int.TryParse(parts[1], out var n) ? n : 0;
            name = index > 0 || parts.Length == 2 && parts[1] == "0" ? parts[0] : name;
            int id = ResourceTable.Id("id", name);
            return Reachable().Where(v => (id != 0 && v.Id == id) || ResourceTable.IdName(v.Id) == name).Skip(index).FirstOrDefault();
        }

        string Tap(string target, bool longPress)
        {
            var view = Find(target) ?? Reachable().FirstOrDefault(v => v is TextView t && t.Text == target && !(v is EditText));
            if (view == null)
            {
                var web = Reachable().OfType<WebView>().FirstOrDefault();
                return web != null && web.Submit(target) ? null : "error: nothing to tap named '" + target + "'";
            }
            // A touch that the view does not take goes to the view around it, as on the phone.
            while (view.ParentGroup != null && !view.HasClickHandlers && !view.HasTouchHandlers)
            {
                view = view.ParentGroup;
            }
            var down = new MotionEvent(MotionEventActions.Down, view) { LongPress = longPress };
            var up = new MotionEvent(MotionEventActions.Up, view);
            var top = Activities.Top;
            if (Dialogs.Top != null || top == null)
            {
                view.DispatchTouchEvent(down);
                view.DispatchTouchEvent(up);
            }
            else
            {
                top.DispatchTouchEvent(down);
                top.DispatchTouchEvent(up);
            }
            return null;
        }

        string Type(string name, string text)
        {
            var view = Find(name);
            if (view == null && Activities.Top?.OptionsMenu is Menu menu)
            {
                view = menu.Items.FirstOrDefault(i => i.IsVisible && ResourceTable.IdName(i.ItemId) == name)?.ActionView?.FindViewById(ResourceTable.Id("id", "search_src_text"));
            }
            if (view is EditText field)
            {
                field.RequestFocus();
                if (field.Text.Length > 0)
                {
                    field.Replace("", 0);
                }
                field.Type(text);
                return null;
            }
            var web = Reachable().OfType<WebView>().FirstOrDefault();
            return web != null && web.TypeInto(name, text) ? null : "error: no field named '" + name + "'";
        }

        string Row(string[] words)
        {
            if (words.Length < 2 || !int.TryParse(words[words.Length - 1], out var n))
            {
                return "error: row [ID] N";
            }
            var views = words.Length > 2 ? new[] { Find(words[1]) } : Reachable().OfType<ListView>().Cast<View>();
            switch (views.FirstOrDefault())
            {
                case ListView list when n < list.ChildCount:
                    list.PerformItemClick(list.GetChildAt(n), n, list.Adapter.GetItemId(n));
                    return null;
                case Android.Support.Design.Widget.TabLayout tabs when n < tabs.TabCount:
                    tabs.GetTabAt(n).Select();
                    return null;
                case Android.Support.V4.View.ViewPager pager:
                    pager.CurrentItem = n;
                    return null;
                default:
                    return "error: no row " + n;
            }
        }

        void Back()
        {
            if (Activities.Top != null && PermissionPrompt.Answer(false))
            {
                return;
            }
            var dialog = Dialogs.Top;
            if (dialog != null)
            {
                if (dialog.Cancelable)
                {
                    dialog.Cancel();
                }
                return;
            }
            // Back goes straight to OnBackPressed in this stub; on Android it is a key event
            // dispatched through the window and the focused views first, so their key listeners
            // and the activity's OnKeyDown/OnKeyUp can consume it before OnBackPressed runs.
            Activities.Top?.OnBackPressed();
        }

        string Menu(string name)
        {
            var top = Activities.Top;
            var item = (top?.OptionsMenu as Menu)?.Items.FirstOrDefault(i => i.IsVisible && (ResourceTable.IdName(i.ItemId) == name || i.Title == name));
            if (item == null && name == "home")
            {
                item = new MenuItem(Android.Resource.Id.Home, "home", true, null);
            }
            if (item == null)
            {
                return "error: no menu item '" + name + "'";
            }
            // Only the activity's OnOptionsItemSelected is called here; on Android the item's own
            // click listener and the fragments' menu handlers get the selection as well.
            top.OnOptionsItemSelected(item);
            return null;
        }

        string Key(string name)
        {
            var top = Activities.Top;
            if (top == null)
            {
                return "error: no activity";
            }
            var (code, label) = KeyEvent.Parse(name);
            var focused = top.CurrentFocus as TextView;
            if (focused != null && code == Keycode.Enter && focused.OnEditorAction(focused.ImeOptions))
            {
                return null;
            }
            if (focused is EditText field && label != '\0')
            {
                field.Type(label.ToString());
                return null;
            }
            // Other keys go straight to the activity's OnKeyDown and OnKeyUp in this stub; on
            // Android they are first dispatched to the focused view and its parents, and the
            // activity's handlers run only if no view consumes the event.
            top.OnKeyDown(code, new KeyEvent(KeyEventActions.Down, code, label));
            top.OnKeyUp(code, new KeyEvent(KeyEventActions.Up, code, label));
            return null;
        }

        /// <summary>`start NAME [URI]`, as `am start`: NAME is an activity's class name, or an action that one of the app's
        /// activities has an intent filter for (with the URI's scheme).</summary>
        string Start(string line)
        {
            var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var data = words.Length > 1 ? Android.Net.Uri.Parse(words[1]) : null;
            var type = words.Length > 0 ? Activities.Find(words[0]) : null;
            var intent = type != null ? new Intent(Activities.App, type) { Data = data } : null;
            if (type == null && words.Length > 0)
            {
                type = app.GetTypes().FirstOrDefault(t => t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(words[0])
                    && (f.DataScheme == null || f.DataScheme == data?.Scheme)));
                intent = type == null ? null : new Intent(words[0], data) { Component = new ComponentName(Activities.App, type) };
            }
            if (intent == null)
            {
                return "error: no activity for '" + line + "'";
            }
            Activities.Start(intent.AddFlags(ActivityFlags.NewTask));
            return null;
        }

        string Send(string[] words)
        {
            if (words.Length < 2)
            {
                return "error: send ACTION [KEY=VALUE ...]";
            }
            var extras = words.Skip(2).Select(w => w.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : "");
            Phone.Send(words[1], extras);
            return null;
        }

        string Wifi(string[] words)
        {
            if (words.Length < 2 || (words[1] != "on" && words[1] != "off"))
            {
                return "error: wifi on|off [RSSI]";
            }
            Phone.SetWifi(words[1] == "on", words.Length > 2 && int.TryParse(words[2], out var rssi) ? rssi : (int?)null);
            return null;
        }
    }
}
