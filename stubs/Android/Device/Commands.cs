// The device's commands (screen, tap, type, row, ...) and the printed screen.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Activity = Android.App.Activity;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

namespace AndroidStub
{
    public static partial class Device
    {
        public const string Help =
            "screen | tap ID | type ID TEXT | row LIST N [CHILD] | longtap LIST N | longtap ID | drag LIST FROM TO | check ID | " +
            "pick SPINNER N | date YYYY-MM-DD | seek ID N | ime ID search|done|go|send|next | menu ITEM | button TEXT | back | wait SECONDS | log | " +
            "push KEY=VALUE ... | token | notification [N] | ended | rotate | network on|off | nearby ARTIST | SONG | ALBUM | COVER-URL | quit";

        // Runs one command, then the UI queue and background work until idle; returns what it prints.
        public static string Run(string commandLine)
        {
            uiThread = System.Environment.CurrentManagedThreadId;
            string line = (commandLine ?? "").Trim();
            int space = line.IndexOf(' ');
            string verb = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            string[] args = rest.Length == 0 ? new string[0] : Regex.Split(rest, @"\s+");
            int crashesBefore = CrashCount();
            string output = "";
            if (verb != "screen") Pump();
            Execute(() => output = Command(verb, rest, args));
            RequestLayout();
            if (verb != "quit") Pump();
            if (verb == "screen") output = Screen();
            var crashes = NewCrashes(crashesBefore);
            return string.Join("\n", new[] { output }.Concat(crashes).Where(s => !string.IsNullOrEmpty(s)));
        }

        static int CrashCount() { lock (Log) return Log.Count(l => l.StartsWith("crash: ")); }
        static IEnumerable<string> NewCrashes(int before) { lock (Log) return Log.Where(l => l.StartsWith("crash: ")).Skip(before).ToList(); }

        static string Command(string verb, string rest, string[] args)
        {
            switch (verb)
            {
                case "": case "screen": return "";
                case "help": return Help;
                case "tap": return WithView(args, 1, Tap);
                case "type": return TypeText(args, rest);
                case "row": return Row(args);
                case "longtap": return LongTap(args);
                case "drag": return Drag(args);
                case "check": return WithView(args, 1, v => v is CompoundButton ? Tap(v) : "not a check box: @" + args[0]);
                case "pick": return Pick(args);
                case "date": return SetDate(args);
                case "seek": return Seek(args);
                case "ime": return Ime(args);
                case "menu": return Menu(args);
                case "button": return Button(rest);
                case "back": return Back();
                case "wait": return Wait(args);
                case "log": return TakeLog();
                case "push": return Push(rest);
                case "token": return RefreshToken();
                case "notification": return OpenNotification(args);
                case "ended": RaiseMediaEnded(); return "";
                case "rotate": return Rotate();
                case "network": return Network(args);
                case "nearby": return SetNearby(rest);
                case "quit": KillApp(); return "";
                default: return "unknown command: " + verb + "\n" + Help;
            }
        }

        static string WithView(string[] args, int count, Func<View, string> action)
        {
            if (args.Length < count) return "usage: " + Help;
            var view = FindView(args[0]);
            if (view == null) return "no view @" + args[0].TrimStart('@');
            var top = TopWindow;
            if (top is PopupMenu popup) popup.Dismiss();
            else if (top is Dialog dialog && !Shown(dialog.Content).Contains(view)) return "@" + args[0].TrimStart('@') + " is behind a dialog";
            if (!view.IsShown) return "not visible: @" + args[0].TrimStart('@');
            return action(view);
        }

        // A touch goes to the view, or the nearest clickable view holding it; in an adapter view's row it is an item click.
        static string Tap(View view)
        {
            for (var v = view; v != null; v = v.Parent as View)
            {
                if (v.Clickable)
                {
                    if (!v.Enabled) return "disabled: " + Describe(v);
                    v.PerformClick();
                    return "";
                }
                if (v.Parent is AdapterView list && v.RowPosition >= 0)
                    return list.PerformItemClick(v, v.RowPosition, list.GetItemIdAtPosition(v.RowPosition)) ? "" : "nothing listens to the rows of " + Describe(list);
            }
            return "nothing happened: " + Describe(view) + " is not clickable";
        }

        static string TypeText(string[] args, string rest)
        {
            if (args.Length < 1) return "usage: type ID TEXT";
            string text = rest.Substring(args[0].Length).TrimStart();
            return WithView(args, 1, v =>
            {
                if (!(v is TextView t)) return "not a text field: @" + args[0];
                if (!t.Enabled) return "disabled: " + Describe(t);
                t.Text = text;
                return "";
            });
        }

        static AdapterView List(string id, out string error)
        {
            error = null;
            var view = FindView(id);
            if (view is AdapterView list && list.IsShown) return list;
            error = view == null ? "no view @" + id : !(view is AdapterView) ? "not a list: @" + id : "not visible: @" + id;
            return null;
        }

        static View RowOf(AdapterView list, int n) => list.Rows.FirstOrDefault(r => r.RowPosition == n);

        static string Row(string[] args)
        {
            if (args.Length < 2 || !int.TryParse(args[1], out int n)) return "usage: row LIST-ID N [CHILD-ID]";
            var list = List(args[0], out string error);
            if (list == null) return error;
            var row = RowOf(list, n);
            if (row == null) return "no row " + n + " in @" + args[0] + " (" + list.Count + " rows)";
            if (args.Length > 2)
            {
                int childId = Res.Id("id", args[2].TrimStart('@'), false);
                var child = Shown(row).FirstOrDefault(v => v.Id == childId);
                return child == null ? "no visible @" + args[2] + " in row " + n : Tap(child);
            }
            if (row.Clickable && row.HasClickHandler) { row.PerformClick(); return ""; }
            return list.PerformItemClick(row, n, list.GetItemIdAtPosition(n)) ? "" : "nothing listens to the rows of @" + args[0];
        }

        static string LongTap(string[] args)
        {
            if (args.Length == 1)
                return WithView(args, 1, view =>
                {
                    for (var v = view; v != null; v = v.Parent as View)
                    {
                        if (v.HasLongClickHandler) { v.PerformLongClick(); return ""; }
                        if (v.Parent is AdapterView l && v.RowPosition >= 0)
                            return l.PerformItemLongClick(v, v.RowPosition, l.GetItemIdAtPosition(v.RowPosition)) ? "" : "nothing listens";
                    }
                    return "nothing listens to a long tap on " + Describe(view);
                });
            if (args.Length < 2 || !int.TryParse(args[1], out int n)) return "usage: longtap LIST-ID N";
            var list = List(args[0], out string error);
            if (list == null) return error;
            var row = RowOf(list, n);
            if (row == null) return "no row " + n + " in @" + args[0];
            if (row.HasLongClickHandler) { row.PerformLongClick(); return ""; }
            return list.PerformItemLongClick(row, n, list.GetItemIdAtPosition(n)) ? "" : "nothing listens to a long tap on the rows of @" + args[0];
        }

        // Long-taps row FROM (which starts the drag) and drops it over the middle of row TO, or at TO = 1.8 (rows down).
        static string Drag(string[] args)
        {
            if (args.Length < 3 || !int.TryParse(args[1], out int from) || !double.TryParse(args[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double to)) return "usage: drag LIST-ID FROM TO";
            CurrentDrag = null;
            string result = LongTap(new[] { args[0], args[1] });
            if (result != "") return result;
            var started = CurrentDrag;
            CurrentDrag = null;
            if (started == null) return "the long tap on row " + from + " started no drag";
            var list = List(args[0], out _);
            View target = list;
            while (target != null && !target.HasDragHandler) target = target.Parent as View;
            if (target == null) return "nothing listens to drops on @" + args[0];
            int h = RowOf(list, from)?.Height ?? 120;
            float x = 10, y = (float)(to == Math.Floor(to) ? to * h + h / 2f : to * h);
            // All five events go to one target, the nearest drag listener from the list upward;
            // Android sends the started and ended events to every view that has a drag listener.
            foreach (var action in new[] { DragAction.Started, DragAction.Entered, DragAction.Location, DragAction.Drop, DragAction.Ended })
                target.DispatchDrag(new DragEvent(action, action == DragAction.Started || action == DragAction.Ended ? 0 : x,
                    action == DragAction.Started || action == DragAction.Ended ? 0 : y, started.ClipData, started.LocalState));
            return "";
        }

        static string Pick(string[] args)
        {
            if (args.Length < 2 || !int.TryParse(args[1], out int n)) return "usage: pick SPINNER-ID N";
            var list = List(args[0], out string error);
            if (list == null) return error;
            if (n < 0 || n >= list.Count) return "no item " + n + " in @" + args[0] + " (" + list.Count + " items)";
            list.SetSelection(n);
            return "";
        }

        // Turns the shown date picker's wheels; its OK button then reports the date.
        static string SetDate(string[] args)
        {
            if (args.Length < 1 || !DateTime.TryParseExact(args[0], "yyyy-MM-dd", null, System.Globalization.DateTimeStyles.None, out DateTime date)) return "usage: date YYYY-MM-DD";
            if (!(TopWindow is DatePickerDialog picker)) return "no date picker is shown";
            picker.UpdateDate(date.Year, date.Month - 1, date.Day);
            return "";
        }

        static string Seek(string[] args)
        {
            if (args.Length < 2 || !int.TryParse(args[1], out int n)) return "usage: seek SEEKBAR-ID N";
            return WithView(args, 2, v => { if (!(v is SeekBar s)) return "not a seek bar: @" + args[0]; s.UserSeek(n); return ""; });
        }

        static string Ime(string[] args)
        {
            if (args.Length < 2 || !Enum.TryParse(args[1], true, out ImeAction action)) return "usage: ime ID search|done|go|send|next";
            return WithView(args, 2, v =>
            {
                if (!(v is TextView t) || !t.HasEditorAction) return "nothing listens to the keyboard's action on @" + args[0];
                t.OnEditorAction(action);
                return "";
            });
        }

        static string Menu(string[] args)
        {
            if (args.Length < 1) return "usage: menu ITEM-ID";
            int id = Res.Id("id", args[0].TrimStart('@'), false);
            if (TopWindow is PopupMenu popup)
            {
                var item = ((Android.Views.Menu)popup.Menu).Items.FirstOrDefault(i => i.ItemId == id && i.IsVisible);
                if (item == null) return "no visible item @" + args[0] + " in the popup menu";
                popup.Click(item);
                return "";
            }
            var top = Top;
            if (top == null) return "no activity";
            // A new options menu is built and passed to OnCreateOptionsMenu on every menu command,
            // whereas Android creates it once and calls only OnPrepareOptionsMenu each time it is
            // shown, until it is invalidated.
            var options = new Android.Views.Menu();
            top.OnCreateOptionsMenu(options);
            top.OnPrepareOptionsMenu(options);
            var option = options.Items.FirstOrDefault(i => i.ItemId == id && i.IsVisible);
            if (option == null) return "no popup menu is shown and the options menu has no @" + args[0];
            top.OnOptionsItemSelected(option);
            return "";
        }

        // A button of the shown alert, else a visible view with that text (in the dialog, else the screen).
        static string Button(string text)
        {
            var window = TopWindow;
            if (window is AlertDialog alert && alert.ClickButton(text)) return "";
            var roots = window is Dialog d ? new View[] { d.Content } : window == null ? Roots(Top).ToArray() : new View[0];
            var view = roots.SelectMany(Shown).OfType<TextView>().FirstOrDefault(t => string.Equals(t.Text, text, StringComparison.OrdinalIgnoreCase));
            return view != null ? Tap(view) : "no button \"" + text + "\"";
        }

        static string Back()
        {
            var window = TopWindow;
            if (window is PopupMenu popup) { popup.Dismiss(); return ""; }
            if (window is Dialog dialog)
            {
                bool was = dialog.IsShowing;
                dialog.OnBackPressed();
                return was && dialog.IsShowing ? "the dialog cannot be cancelled" : "";
            }
            var top = Top;
            if (top == null) return "no activity";
            top.OnBackPressed();
            return "";
        }

        static string Wait(string[] args)
        {
            if (args.Length < 1 || !double.TryParse(args[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double seconds))
                return "usage: wait SECONDS";
            var sw = Stopwatch.StartNew();
            while (sw.Elapsed.TotalSeconds < seconds)
            {
                Pump((int)Math.Max(1, seconds * 1000 - sw.ElapsedMilliseconds));
                Thread.Sleep(10);
            }
            return "";
        }

        static string TakeLog()
        {
            lock (Log)
            {
                string text = string.Join("\n", Log);
                Log.Clear();
                return text;
            }
        }

        // A GCM message: the app's GcmListenerService subclass hears it on a worker, as on a phone.
        static string Push(string rest)
        {
            var data = new Bundle();
            string from = "/topics/global";
            var keys = Regex.Matches(rest, @"(?:^|\s)([A-Za-z_][\w.]*)=").Cast<Match>().ToList();
            for (int i = 0; i < keys.Count; i++)
            {
                int start = keys[i].Index + keys[i].Length;
                int end = i + 1 < keys.Count ? keys[i + 1].Index : rest.Length;
                string value = rest.Substring(start, end - start).Trim();
                if (value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"') value = value.Substring(1, value.Length - 2);
                if (keys[i].Groups[1].Value == "from") from = value; else data.PutString(keys[i].Groups[1].Value, value);
            }
            return RunAppService("GcmListenerService", "OnMessageReceived", service => service.GetType()
                .GetMethod("OnMessageReceived", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(string), typeof(Bundle) }, null)
                .Invoke(service, new object[] { from, data }));
        }

        // The GCM registration token changes: the app's InstanceIDListenerService hears it.
        static string RefreshToken()
        {
            return RunAppService("InstanceIDListenerService", "OnTokenRefresh", service =>
            {
                Android.Gms.Gcm.Iid.InstanceID.Generation++;
                ((Android.Gms.Gcm.Iid.InstanceIDListenerService)service).OnTokenRefresh();
            });
        }

        // Creates the app's service of that kind and calls it on a worker the device waits for, as the system would.
        static string RunAppService(string baseName, string callback, Action<Service> call)
        {
            var type = AppTypes().FirstOrDefault(t => !t.IsAbstract && Derives(t, baseName));
            if (type == null) return "the app has no " + baseName;
            var service = (Service)Activator.CreateInstance(type, true);
            Track(System.Threading.Tasks.Task.Run(() =>
            {
                try { service.OnCreate(); call(service); }
                catch (Exception ex) { Crash(type.Name + "." + callback, ex); }
            }));
            return "";
        }

        static bool Derives(Type t, string baseName)
        {
            for (var b = t.BaseType; b != null; b = b.BaseType) if (b.Name == baseName) return true;
            return false;
        }

        static string OpenNotification(string[] args)
        {
            List<(string Text, PendingIntent Intent)> list;
            lock (notifications) list = notifications.ToList();
            if (list.Count == 0) return "no notification";
            int n = args.Length > 0 && int.TryParse(args[0], out int k) ? k : list.Count;
            if (n < 1 || n > list.Count) return "no notification " + n + " (" + list.Count + " posted)";
            var chosen = list[n - 1];
            if (chosen.Intent == null) return "the notification opens nothing";
            chosen.Intent.Send();
            return "";
        }

        static string Network(string[] args)
        {
            if (args.Length < 1 || (args[0] != "on" && args[0] != "off")) return "usage: network on|off";
            bool on = args[0] == "on";
            if (on == NetworkOn) return "";
            NetworkOn = on;
            Broadcast(ConnectivityIntent());
            return "";
        }

        static string SetNearby(string rest)
        {
            if (rest.Length == 0) { Nearby = null; return ""; }
            var parts = rest.Split('|').Select(p => p.Trim()).ToList();
            while (parts.Count < 4) parts.Add("");
            Nearby = parts.Take(4).ToArray();
            return "";
        }

        // ---- the screen ----

        public static string Screen()
        {
            var sb = new StringBuilder();
            var top = Top;
            if (top == null) return "(no activity)";
            sb.Append(top.GetType().Name).Append('\n');
            var bar = top.ActionBar;
            if (bar.IsShowing && !(bar.ShowCustom && bar.CustomView != null) && !string.IsNullOrEmpty(bar.Title))
                sb.Append("  ActionBar \"").Append(bar.Title).Append("\"\n");
            foreach (var root in Roots(top)) Print(sb, root, 1);
            foreach (var window in ShownWindows())
            {
                if (window is PopupMenu popup)
                {
                    sb.Append("popup menu\n");
                    foreach (var item in ((Android.Views.Menu)popup.Menu).Items.Where(i => i.IsVisible))
                        sb.Append("  ").Append(Id(item.ItemId)).Append(" \"").Append(item.Title).Append("\"\n");
                    continue;
                }
                var dialog = (Dialog)window;
                sb.Append("dialog ").Append(dialog.GetType().Name).Append('\n');
                if (dialog is AlertDialog alert && alert.MessageText != null) sb.Append("  \"").Append(alert.MessageText).Append("\"\n");
                Print(sb, dialog.Content, 1);
                if (dialog is AlertDialog a2 && a2.Buttons.Count > 0)
                    sb.Append("  buttons: ").Append(string.Join(" ", a2.Buttons.Values.Select(b => "[" + b.Text + "]"))).Append('\n');
            }
            return sb.ToString().TrimEnd('\n');
        }

        static void Print(StringBuilder sb, View view, int depth)
        {
            if (view.Visibility != ViewStates.Visible) return;
            bool worthALine = Id(view.Id).Length > 0 || (view is TextView t && t.Text.Length > 0)
                || view is ImageView iv && ShowsSource(iv) || view is AdapterView;
            if (worthALine)
            {
                sb.Append(' ', depth * 2).Append(Describe(view)).Append('\n');
                depth++;
            }
            if (view is AdapterView list)
            {
                foreach (var row in list.Rows)
                {
                    if (row.RowPosition < 0) { Print(sb, row, depth); continue; }
                    sb.Append(' ', depth * 2).Append("row ").Append(row.RowPosition).Append(":\n");
                    Print(sb, row, depth + 1);
                }
                return;
            }
            if (view is ViewGroup g)
                foreach (var child in g.ChildList.ToList()) Print(sb, child, depth);
        }

        static string Id(int id) => Res.IdName(id) is string name ? "@" + name : id > 0 && id < 0x01000000 ? "#" + id : "";

        // An image given its id in code (the player's song strip) shows its picture even when it is a resource.
        static bool ShowsSource(ImageView iv) => iv.Source != null && (!iv.Source.StartsWith("@") || Id(iv.Id).StartsWith("#"));

        // The phone turns between portrait and landscape; an activity that handles the change itself hears it.
        static string Rotate()
        {
            var config = Res.Resources.Configuration;
            config.Orientation = config.Orientation == Android.Content.Res.Orientation.Landscape ? Android.Content.Res.Orientation.Portrait : Android.Content.Res.Orientation.Landscape;
            var attribute = Top?.GetType().GetCustomAttribute<ActivityAttribute>();
            // An activity that does not declare the orientation change is left running and only
            // sees the new orientation when it next reads the configuration; Android would destroy
            // and recreate it.
            if (attribute != null && attribute.ConfigurationChanges.HasFlag(Android.Content.PM.ConfigChanges.Orientation)) Top.OnConfigurationChanged(config);
            return config.Orientation.ToString().ToLowerInvariant();
        }

        // Type @id "text" and what else a reader needs: hint, checked, disabled, image, progress, rows.
        static string Describe(View view)
        {
            var parts = new List<string> { view.GetType().Name };
            if (Id(view.Id) is string id && id.Length > 0) parts.Add(id);
            if (view is TextView t)
            {
                if (t.Text.Length > 0) parts.Add("\"" + t.Text.Replace("\n", "\\n") + "\"");
                else if (!string.IsNullOrEmpty(t.Hint)) parts.Add("hint=\"" + t.Hint + "\"");
            }
            if (view is CompoundButton c) parts.Add(c.Checked ? "[x]" : "[ ]");
            if (view is ImageView iv && ShowsSource(iv)) parts.Add("src=" + iv.Source);
            if (view is SeekBar s) parts.Add(s.Progress + "/" + s.Max);
            if (view is AbsSpinner sp) parts.Add("selected=" + sp.SelectedItemPosition);
            else if (view is AdapterView a) parts.Add("(" + a.Count + " rows)");
            if (!view.Enabled) parts.Add("(disabled)");
            return string.Join(" ", parts);
        }
    }
}
