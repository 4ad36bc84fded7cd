// Stands in for the Android device's resources, layout inflation and touch screen: the app's
// generated Resource class and Resources/ folder, and a text console that takes the commands a
// user would give (type, tap, item, date, time, pick, camera, net, gps, finger, task, back, wait)
// and prints the screen after each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using RecyclerView = Android.Support.V7.Widget.RecyclerView;

namespace HostDevice
{
    /// <summary>The app's resources: ids and layouts from its Resource class, texts from strings.xml.</summary>
    public static class Res
    {
        static Dictionary<string, Dictionary<string, int>> byName;
        static Dictionary<int, string> names;
        static Dictionary<string, string> strings;

        static void Load()
        {
            if (byName != null) return;
            byName = new Dictionary<string, Dictionary<string, int>>();
            names = new Dictionary<int, string>();
            var designer = Phone.App.GetCustomAttribute<Android.Runtime.ResourceDesignerAttribute>();
            var resource = Phone.App.GetType(designer.FullName);
            foreach (var kind in resource.GetNestedTypes())
            {
                var map = byName[kind.Name] = new Dictionary<string, int>();
                foreach (var f in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                {
                    map[f.Name] = (int)f.GetRawConstantValue();
                    names[map[f.Name]] = f.Name;
                }
            }
            names[Android.Resource.Id.Text1] = "text1";
            strings = new Dictionary<string, string>();
            // Only the default values folder is read, so qualified folders such as values-fr are
            // never used; Android chooses among them by the device's locale and configuration.
            var file = Path.Combine(Folder, "values", "strings.xml");
            if (File.Exists(file))
                foreach (var s in XDocument.Load(file).Root.Elements("string"))
                    strings[(string)s.Attribute("name")] = s.Value;
        }

        public static string Folder => Path.Combine(Path.GetDirectoryName(Phone.App.Location), "Resources");

        public static string Name(int id) { Load(); return names.TryGetValue(id, out var n) ? n : null; }

        public static int Id(string kind, string name)
        {
            Load();
            if (kind == "Id" && name == "text1") return Android.Resource.Id.Text1;
            return byName.TryGetValue(kind, out var map) && map.TryGetValue(name, out var id) ? id : 0;
        }

        /// <summary>A literal text, or the value of an @string/ reference.</summary>
        public static string Text(string value)
        {
            if (value == null || !value.StartsWith("@string/")) return value;
            Load();
            // An @string/ name that strings.xml does not define comes back as the reference text
            // itself; Android's build rejects a reference to an undefined string.
            return strings.TryGetValue(value.Substring(8), out var s) ? s : value;
        }
    }

    /// <summary>Builds views from the app's layout files.</summary>
    public static class Inflater
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";

        public static View Inflate(Context context, int layout)
        {
            if (layout == Android.Resource.Layout.SimpleListItem1)
                return new TextView(context) { Id = Android.Resource.Id.Text1 };
            var name = Res.Name(layout) ?? throw new InvalidOperationException("Unknown layout " + layout);
            var doc = XDocument.Load(Path.Combine(Res.Folder, "layout", name + ".xml"));
            return Build(context, doc.Root);
        }

        static readonly string[] widgetNamespaces = { "Android.Widget.", "Android.Views.", "Android.Support.V7.Widget." };

        static Type TypeOf(string element)
        {
            var assembly = typeof(View).Assembly;
            // A bare element name is looked up in the widget, view and support-widget namespaces.
            // Android's inflater resolves bare names only among its platform packages, so there a
            // support RecyclerView must be written with its full name.
            if (!element.Contains('.'))
                return widgetNamespaces.Select(ns => assembly.GetType(ns + element)).FirstOrDefault(t => t != null)
                    ?? throw new InvalidOperationException("Unknown view " + element);
            return assembly.GetTypes().FirstOrDefault(t => string.Equals(t.FullName, element, StringComparison.OrdinalIgnoreCase))
                ?? Phone.App.GetTypes().FirstOrDefault(t => string.Equals(t.FullName, element, StringComparison.OrdinalIgnoreCase))
                ?? throw new InvalidOperationException("Unknown view " + element);
        }

        static View Build(Context context, XElement element)
        {
            // The include and merge elements have no type here, so TypeOf throws for them;
            // Android's inflater handles both.
            var view = (View)Activator.CreateInstance(TypeOf(element.Name.LocalName), context);
            // Only id, visibility, enabled, inputType, hint, text and checked are read. Sizes,
            // margins, orientation, gravity and every other attribute Android applies are ignored.
            var id = (string)element.Attribute(android + "id");
            if (id != null) view.Id = Res.Id("Id", id.Substring(id.IndexOf('/') + 1));
            var visibility = (string)element.Attribute(android + "visibility");
            if (visibility == "gone") view.Visibility = ViewStates.Gone;
            if (visibility == "invisible") view.Visibility = ViewStates.Invisible;
            if ((string)element.Attribute(android + "enabled") == "false") view.Enabled = false;
            if (view is TextView text)
            {
                var inputType = (string)element.Attribute(android + "inputType") ?? "";
                // Any inputType containing Password sets the text password variation, even
                // numberPassword, and all other input types are dropped; Android maps each type to
                // its own flags.
                if (inputType.Contains("Password")) text.InputType |= Android.Text.InputTypes.TextVariationPassword;
                text.Hint = Res.Text((string)element.Attribute(android + "hint"));
                var value = Res.Text((string)element.Attribute(android + "text"));
                if (value != null) text.Text = value;
            }
            if (view is CompoundButton check && (string)element.Attribute(android + "checked") == "true") check.Checked = true;
            if (view is ViewGroup group)
                foreach (var child in element.Elements())
                    group.AddView(Build(context, child));
            return view;
        }
    }

    /// <summary>The console: commands in, the screen out.</summary>
    public static class Shell
    {
        /// <summary>Runs one command line and returns the screen printed after it.</summary>
        public static string Execute(string line)
        {
            var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return Screen();
            string result;
            if (parts[0] == "wait")
            {
                Thread.Sleep(TimeSpan.FromSeconds(double.Parse(parts[1], CultureInfo.InvariantCulture)));
                result = null;
            }
            else if (Phone.Ended && parts[0] != "screen")
                result = "the app is not running";
            else
                result = Phone.Ui.Call(() =>
                {
                    try { return Run(parts); }
                    catch (DeviceError e) { return e.Message; }
                });
            Phone.Ui.WaitIdle();
            var screen = Screen();
            return string.IsNullOrEmpty(result) ? screen : "! " + result + "\n" + screen;
        }

        sealed class DeviceError : Exception { public DeviceError(string m) : base(m) { } }

        static string Arg(string[] parts, int i) => parts.Length > i ? parts[i] : throw new DeviceError("missing argument to " + parts[0]);

        static string Run(string[] parts)
        {
            var top = Phone.Top;
            var dialog = TopDialog;
            switch (parts[0])
            {
                case "screen": return null;
                case "type":
                    {
                        var view = Find(Arg(parts, 1)) as EditText ?? throw new DeviceError(parts[1] + " is not a text field");
                        top?.OnUserInteraction();
                        if (!view.Enabled) throw new DeviceError(parts[1] + " is disabled");
                        view.RequestFocus();
                        // The whole text is set in one step and replaces what was there, where a
                        // user on a device would type it key by key.
                        view.Text = parts.Length > 2 ? parts[2] : "";
                        return null;
                    }
                case "tap":
                    {
                        var name = line(parts);
                        top?.OnUserInteraction();
                        if (dialog != null && dialog.Press(name)) return null;
                        var view = Find(name);
                        // A disabled view gives an error message here; on Android, a tap on a
                        // disabled view does nothing and reports nothing.
                        if (!view.Enabled) throw new DeviceError(name + " is disabled");
                        view.PerformClick();
                        return null;
                    }
                case "item":
                    {
                        var view = Find(Arg(parts, 1));
                        int position = int.Parse(Arg(parts, 2));
                        top?.OnUserInteraction();
                        if (view is ListView list)
                        {
                            if (position < 0 || position >= list.Rows.Count) throw new DeviceError("no item " + position);
                            list.ClickItem(position);
                        }
                        else if (view is Spinner spinner)
                        {
                            if (spinner.Adapter == null || position < 0 || position >= spinner.Adapter.Count) throw new DeviceError("no item " + position);
                            if (!spinner.Enabled) throw new DeviceError(parts[1] + " is disabled");
                            spinner.Select(position);
                        }
                        else throw new DeviceError(parts[1] + " is not a list or spinner");
                        return null;
                    }
                case "date":
                    {
                        var picker = dialog as DatePickerDialog ?? throw new DeviceError("no date picker is open");
                        picker.Answer(DateTime.ParseExact(Arg(parts, 1), "yyyy-MM-dd", CultureInfo.InvariantCulture));
                        return null;
                    }
                case "time":
                    {
                        var picker = dialog as TimePickerDialog ?? throw new DeviceError("no time picker is open");
                        var t = TimeSpan.ParseExact(Arg(parts, 1), "h\\:mm", CultureInfo.InvariantCulture);
                        picker.Answer(t.Hours, t.Minutes);
                        return null;
                    }
                case "pick":
                    {
                        var request = Phone.Chooser ?? throw new DeviceError("no image chooser is open");
                        var files = string.Join(" ", parts.Skip(1)).Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        if (files.Length == 0) throw new DeviceError("pick needs a file");
                        foreach (var f in files) if (!File.Exists(f)) throw new DeviceError("no file " + f);
                        Phone.Chooser = null;
                        var uris = files.Select(Gallery.Add).ToList();
                        var data = new Intent();
                        if (uris.Count == 1) data.Data = uris[0];
                        else data.ClipData = new ClipData(uris);
                        Phone.AnswerRequest(request, Result.Ok, data);
                        return null;
                    }
                case "camera":
                    {
                        var request = Phone.Camera ?? throw new DeviceError("the camera is not open");
                        var file = Arg(parts, 1);
                        if (!File.Exists(file)) throw new DeviceError("no file " + file);
                        Phone.Camera = null;
                        var output = request.Intent.Extras.Values.TryGetValue(Android.Provider.MediaStore.ExtraOutput, out var o) ? o as Android.Net.Uri : null;
                        // Without EXTRA_OUTPUT, the picture is dropped and an empty intent comes
                        // back; an Android camera app then returns a small bitmap in the result's
                        // data extra instead.
                        if (output != null) File.Copy(file, Gallery.FileOf(output), true);
                        Phone.AnswerRequest(request, Result.Ok, new Intent());
                        return null;
                    }
                case "net":
                    Phone.SetNetwork(Arg(parts, 1) == "on");
                    return null;
                case "gps":
                    Phone.SetFix(double.Parse(Arg(parts, 1), CultureInfo.InvariantCulture), double.Parse(Arg(parts, 2), CultureInfo.InvariantCulture));
                    return null;
                case "finger":
                    {
                        var listener = Phone.FingerprintListener ?? throw new DeviceError("nothing is listening to the fingerprint sensor");
                        Phone.FingerprintListener = null;
                        listener(Arg(parts, 1) == "ok");
                        return null;
                    }
                case "task":
                    Phone.Event(Tasks.Run(Arg(parts, 1)));
                    return null;
                case "back":
                    top?.OnUserInteraction();
                    if (dialog != null)
                    {
                        if (dialog.Cancelable) dialog.Cancel();
                        return null;
                    }
                    if (Phone.Chooser != null || Phone.Camera != null)
                    {
                        var request = Phone.Chooser ?? Phone.Camera;
                        Phone.Chooser = Phone.Camera = null;
                        Phone.AnswerRequest(request, Result.Canceled, null);
                        return null;
                    }
                    if (top == null) throw new DeviceError("no app screen is open");
                    top.OnBackPressed();
                    return null;
                default:
                    throw new DeviceError("unknown command " + parts[0]);
            }
        }

        static string line(string[] parts) => string.Join(" ", parts.Skip(1));

        static Dialog TopDialog => Phone.Dialogs.LastOrDefault(d => d.Owner == null || d.Owner == Phone.Top);

        /// <summary>The activity's content, or nothing when no app screen is open.</summary>
        static IEnumerable<View> Content => Phone.Top?.Content == null ? Enumerable.Empty<View>() : new[] { Phone.Top.Content };

        /// <summary>The visible views under roots in order, each with the name it is printed under.</summary>
        static List<(string name, View view)> Visible(IEnumerable<View> roots)
        {
            var views = new List<View>();
            void Walk(View v)
            {
                if (v.Visibility != ViewStates.Visible) return;
                views.Add(v);
                foreach (var c in v.Children.ToList()) Walk(c);
            }
            foreach (var root in roots) Walk(root);
            var counts = views.Where(v => v.Id != 0).GroupBy(v => Res.Name(v.Id)).ToDictionary(g => g.Key ?? "", g => g.Count());
            var seen = new Dictionary<string, int>();
            var result = new List<(string, View)>();
            foreach (var v in views)
            {
                var name = v.Id != 0 ? Res.Name(v.Id) ?? v.Id.ToString() : null;
                if (name != null && counts.TryGetValue(name, out var n) && n > 1)
                {
                    seen.TryGetValue(name, out var k);
                    seen[name] = k + 1;
                    name = name + "#" + k;
                }
                result.Add((name, v));
            }
            return result;
        }

        static View Find(string name)
        {
            // An open dialog is modal: only its own views can be reached.
            var views = Visible(TopDialog?.Views ?? Content);
            var hit = views.FirstOrDefault(v => v.name == name);
            if (hit.view == null) hit = views.FirstOrDefault(v => v.name == null && v.view is Button b && b.Text == name);
            return hit.view ?? throw new DeviceError("no visible view " + name);
        }

        /// <summary>What the screen shows now.</summary>
        public static string Screen()
        {
            return Phone.Ended ? "(the app is not running)\n" + (Phone.CrashText == null ? "" : OneLine(Phone.CrashText) + "\n") : Phone.Ui.Call(Render);
        }

        static string Render()
        {
            var s = new StringBuilder();
            var top = Phone.Top;
            if (Phone.InBackground || top == null) s.AppendLine("(home screen)");
            else
            {
                s.AppendLine("== " + top.Label + " ==");
                foreach (var (name, view) in Visible(Content)) Describe(s, name, view);
                foreach (var d in Phone.Dialogs.Where(d => d.Owner == null || d.Owner == top))
                {
                    s.AppendLine("--- " + d.Kind + " ---");
                    if (!string.IsNullOrEmpty(d.TitleText)) s.AppendLine(OneLine("  title: " + d.TitleText));
                    if (!string.IsNullOrEmpty(d.MessageText)) s.AppendLine(OneLine("  message: " + d.MessageText));
                    if (d.ButtonTexts.Any()) s.AppendLine("  buttons: " + string.Join(" ", d.ButtonTexts.Select(b => "[" + b + "]")));
                    foreach (var (name, view) in Visible(d.Views)) Describe(s, name, view);
                }
                if (Phone.Chooser != null) s.AppendLine("--- image chooser open (pick FILE...) ---");
                if (Phone.Camera != null) s.AppendLine("--- camera open (camera FILE) ---");
            }
            lock (Phone.Toasts)
            {
                foreach (var t in Phone.Toasts) s.AppendLine(OneLine("toast: " + t));
                Phone.Toasts.Clear();
            }
            lock (Phone.Events)
            {
                foreach (var e in Phone.Events) s.AppendLine(OneLine("log: " + e));
                Phone.Events.Clear();
            }
            return s.ToString();
        }

        /// <summary>Every printed item takes one line; a blank line ends a screen.</summary>
        static string OneLine(string text) => text.Replace("\r", "").Replace("\n", " | ");

        static void Describe(StringBuilder s, string name, View view)
        {
            string text = view switch
            {
                EditText e when e.InputType.HasFlag(Android.Text.InputTypes.TextVariationPassword) && e.Text.Length > 0 => "\"" + new string('•', e.Text.Length) + "\"",
                EditText e => e.Text.Length > 0 ? "\"" + e.Text + "\"" : "hint \"" + e.Hint + "\"",
                CompoundButton c => (c.Checked ? "[x] " : "[ ] ") + "\"" + c.Text + "\"",
                TextView t => "\"" + t.Text + "\"",
                ImageView i => i.Bitmap != null ? "(picture " + i.Bitmap.Width + "x" + i.Bitmap.Height + ")" : "",
                _ => null
            };
            if (view is Spinner sp)
            {
                var items = Enumerable.Range(0, sp.Adapter?.Count ?? 0).Select(i => i + ":" + sp.Adapter.GetItem(i));
                text = "selected " + sp.SelectedItemPosition + (sp.Open ? " (open)" : "") + " items [" + string.Join(", ", items) + "]";
            }
            if (view is ListView lv) text = lv.Rows.Count + " items";
            if (view is RecyclerView rv) text = (rv.GetAdapter()?.ItemCount ?? 0) + " items";
            if (name == null && (text == null || text == "" || view is ViewGroup)) return;
            var marks = view.Enabled ? "" : " (disabled)";
            s.AppendLine(OneLine("  " + (name ?? "-") + " " + view.GetType().Name + " " + text + marks));
        }
    }
}
