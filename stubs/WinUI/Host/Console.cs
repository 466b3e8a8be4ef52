// Stand-in for the screen, mouse and keyboard of the WinUI host: a text console. Commands come line by line
// from standard input (so a file can be piped in) and run on the UI thread; `show` prints the visible tree of
// the open windows and popups. While an alert, action sheet or prompt is open, the next line answers it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.UI.Xaml;
using Windows.System;

namespace Microsoft.Maui
{
    static class HostConsole
    {
        const string Help = "show | tap NAME [N] | type NAME TEXT | enter NAME | select NAME INDEX | drag NAME FROM TO | drag SLIDER VALUE | key [NAME] KEY | open PAGE | wait MS | quit";
        static readonly List<(string Text, Action<string> Answer)> dialogs = new();
        static readonly HashSet<Element> popups = new();

        internal static void Start()
        {
            var input = TakeInput();
            new Thread(() => Read(input)) { IsBackground = true, Name = "console" }.Start();
        }

        /// <summary>
        /// The console keeps standard input to itself: the processes a Windows app starts (ffmpeg) have no console to
        /// read, so here they get /dev/null as their standard input instead of reading (and eating) the commands.
        /// </summary>
        static System.IO.TextReader TakeInput()
        {
            int own = OperatingSystem.IsWindows() ? -1 : dup(0);
            if (own < 0 || dup2(open("/dev/null", 0), 0) < 0)
                return Console.In;
            return new System.IO.StreamReader(new System.IO.FileStream(new Microsoft.Win32.SafeHandles.SafeFileHandle(own, true), System.IO.FileAccess.Read));
        }

        [System.Runtime.InteropServices.DllImport("libc")]
        static extern int dup(int fd);

        [System.Runtime.InteropServices.DllImport("libc")]
        static extern int dup2(int fd, int to);

        [System.Runtime.InteropServices.DllImport("libc")]
        static extern int open(string path, int flags);

        static void Read(System.IO.TextReader input)
        {
            string line;
            while ((line = input.ReadLine()?.Trim()) != null)
            {
                if (line.Length == 0 || line.StartsWith('#'))
                    continue;
                Console.WriteLine("> " + line);
                var (command, rest) = Split(line);
                if (command == "quit")
                    break;
                if (command == "wait" && int.TryParse(rest, out var ms))
                    Thread.Sleep(ms);
                else
                    OnUiThread(() => Run(command, rest, line));
                Settle();
            }
            OnUiThread(WinUIHost.Quit);
        }

        static void OnUiThread(Action action)
        {
            using var done = new ManualResetEventSlim();
            if (!WinUIHost.Queue.TryEnqueue(() =>
            {
                try { action(); }
                finally { done.Set(); }
            }))
                return;
            done.Wait();
        }

        /// <summary>Lets the work a command started settle (up to 300 ms) before the next line is read.</summary>
        static void Settle()
        {
            for (var i = 0; i < 6; i++)
            {
                var seen = WinUIHost.Queue.Processed;
                Thread.Sleep(50);
                if (seen == WinUIHost.Queue.Processed)
                    return;
            }
        }

        static (string, string) Split(string text)
        {
            var space = text.IndexOf(' ');
            return space < 0 ? (text, "") : (text[..space], text[(space + 1)..].Trim());
        }

        static void Run(string command, string rest, string line)
        {
            if (dialogs.Count > 0 && command != "show")
            {
                var dialog = dialogs[0];
                dialogs.RemoveAt(0);
                dialog.Answer(line);
                if (dialogs.Count > 0)
                    Console.WriteLine(dialogs[0].Text);
                return;
            }
            var (name, arg) = Split(rest);
            var (head, last) = SplitLast(rest);
            switch (command)
            {
                case "show": Show(); break;
                case "tap" when head.Length > 0 && int.TryParse(last, out var nth): Do(head, Tap, nth); break;
                case "tap": Do(rest, Tap); break;
                case "type": Do(name, e => TypeText(e, arg)); break;
                case "enter": Do(rest, Enter); break;
                case "select" when int.TryParse(last, out var index): Do(head, e => Select(e, index)); break;
                case "drag" when SplitLast(head) is var (list, from) && int.TryParse(from, out var source) && int.TryParse(last, out var target):
                    Do(list, e => Method(e, "DragItem", typeof(int), typeof(int)) is { } drag && Call(drag, e, source, target));
                    break;
                case "drag" when double.TryParse(last, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var value):
                    Do(head, e => Slide(e, value));
                    break;
                case "key" when head.Length > 0: Do(head, e => KeyOn(e, last)); break;
                case "key": Key(rest); break;
                case "open": Open(rest); break;
                default: Console.WriteLine("[console] commands: " + Help); break;
            }
        }

        static (string, string) SplitLast(string text)
        {
            var space = text.LastIndexOf(' ');
            return space < 0 ? ("", text) : (text[..space].Trim(), text[(space + 1)..]);
        }

        /// <summary>The nth shown element (from 0) with that x:Name, else with that text, else of that type.</summary>
        static void Do(string name, Func<Element, bool> action, int nth = 0)
        {
            var shown = Roots().SelectMany(r => Visible(r.Root)).ToList();
            var element = new Func<Element, bool>[] { e => NameOf(e) == name, e => Text(e) == name, e => e.GetType().Name == name }
                .Select(match => shown.Where(match).ElementAtOrDefault(nth)).FirstOrDefault(e => e != null);
            // A control in a CollectionView's item (no platform view realizes items here): the item's view from its template.
            element ??= shown.OfType<ItemsView>().SelectMany(v => ItemsOf(v) ?? new List<object>(), Realize).Where(e => e != null)
                .SelectMany(Visible).Where(e => NameOf(e) == name).ElementAtOrDefault(nth);
            if (element == null)
                Console.WriteLine($"[console] nothing named {name} is shown");
            else if (element is VisualElement { IsEnabled: false })
                Console.WriteLine($"[console] {name} is disabled");
            else if (!action(element))
                Console.WriteLine($"[console] {name} ({element.GetType().Name}) does not take that");
        }

        // ---- what the console shows ----

        /// <summary>Open popups first (the topmost first), then the windows, the last opened first.</summary>
        static IEnumerable<(string Title, Element Root)> Roots()
        {
            foreach (var popup in HostPopups.Open().Reverse())
                yield return ($"popup: {popup.GetType().Name}", popup);
            for (var i = WinUIHost.Windows.Count - 1; i >= 0; i--)
            {
                var window = WinUIHost.Windows[i];
                var state = (((MauiWinUIWindow)window.Handler?.PlatformView)?.AppWindow.Presenter as Microsoft.UI.Windowing.OverlappedPresenter)?.State;
                yield return ($"window {i + 1}:{(string.IsNullOrEmpty(window.Title) ? "" : $" \"{window.Title}\"")} {state}", window);
            }
        }

        static IEnumerable<Element> Children(Element element) =>
            ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>();

        static IEnumerable<Element> Visible(Element element)
        {
            if (element is VisualElement { IsVisible: false })
                yield break;
            yield return element;
            foreach (var child in Children(element).SelectMany(Visible))
                yield return child;
        }

        static void Show()
        {
            var text = new StringBuilder();
            foreach (var (title, root) in Roots().Reverse())
            {
                text.AppendLine(title);
                foreach (var child in Children(root))
                    Print(text, child, 1);
            }
            if (dialogs.Count > 0)
                text.AppendLine(dialogs[0].Text);
            Console.Write(text);
        }

        /// <summary>
        /// Prints what a user sees of the element: its type, name, text, state and requested width. Unnamed containers
        /// without text are left out (their children move up). A list prints its item count and its first three items,
        /// one line each.
        /// </summary>
        static void Print(StringBuilder text, Element element, int depth)
        {
            if (element is VisualElement { IsVisible: false })
                return;
            var items = ItemsOf(element);
            var line = Describe(element, items);
            if (line != null)
                text.Append(' ', depth++ * 2).AppendLine(line);
            if (items == null)
            {
                foreach (var child in Children(element))
                    Print(text, child, depth);
                return;
            }
            var views = element is ItemsView view ? items.Select(item => (object)Realize(view, item) ?? item) : ItemViews(element, items.Count);
            var shown = 0;
            foreach (var item in views.Take(3))
                text.Append(' ', depth * 2).AppendLine($"[{++shown}] {(item is Element e ? Summary(e) : $"\"{item}\"")}");
            if (items.Count > shown)
                text.Append(' ', depth * 2).AppendLine($"... {items.Count - shown} more");
        }

        /// <summary>The views a list made for its items: below the list, the first level that is not a lone container.</summary>
        static IEnumerable<object> ItemViews(Element list, int count)
        {
            var children = Children(list).ToList();
            while (children.Count == 1 && count != 1)
                children = Children(children[0]).ToList();
            return children.Where(c => c is not VisualElement { IsVisible: false });
        }

        /// <summary>One item of a list on one line: the texts and controls it shows.</summary>
        static string Summary(Element item) =>
            string.Join(" ", Visible(item).Select(e => e is Label && NameOf(e) == null ? $"\"{Text(e)}\"" : Describe(e, ItemsOf(e)))
                .Where(s => s is not null and not "\"\""));

        static string Describe(Element element, List<object> items)
        {
            var name = NameOf(element);
            var text = Text(element);
            var state = element switch
            {
                CheckBox c => c.IsChecked ? "[x]" : "[ ]",
                Switch s => s.IsToggled ? "on" : "off",
                RadioButton r => r.IsChecked ? "(x)" : "( )",
                InputView i when string.IsNullOrEmpty(i.Text) && !string.IsNullOrEmpty(i.Placeholder) => $"placeholder \"{i.Placeholder}\"",
                Picker p => $"selected \"{p.SelectedItem}\"",
                Slider slider => FormattableString.Invariant($"at {slider.Value:0.##} of {slider.Maximum:0.##}"),
                WebView => WebState(element),
                VisualElement { IsEnabled: false } => "disabled",
                _ => null,
            };
            if (name == null && text == null && state == null && items == null && !Actionable(element) && element is not Page)
                return null;
            var line = new StringBuilder(element.GetType().Name);
            if (name != null)
                line.Append(" #").Append(name);
            if (text != null)
                line.Append(" \"").Append(text.Replace("\n", "\\n")).Append('"');
            if (items != null)
                line.Append($" [{items.Count} items]");
            if (state != null)
                line.Append(' ').Append(state);
            if (element is VisualElement { WidthRequest: >= 0 } sized)
                line.Append(FormattableString.Invariant($" width {sized.WidthRequest:0.#}"));
            return line.ToString();
        }

        static string WebState(Element element) =>
            element is VisualElement { Handler: WebViewHandler { Url: { } url } handler } ? $"url {url} ({handler.Status})" : "url (none)";

        static bool Actionable(Element element) =>
            element is Button or ImageButton or InputView or Picker or CheckBox or Switch or RadioButton or WebView
            || element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any()
            || Method(element, "SendClicked") != null;

        /// <summary>
        /// x:Name: the name the enclosing XAML gave the element (its name scope), else its StyleId (x:Name inside
        /// the element's own XAML, or a StyleId set outright).
        /// </summary>
        static string NameOf(Element element)
        {
            for (var scope = element.Parent; scope != null; scope = scope.Parent)
            {
                if (NameScope.GetNameScope(scope) is NameScope names && Method(names, "NameOf", typeof(object)).Invoke(names, new object[] { element }) is string name)
                    return name;
            }
            return string.IsNullOrEmpty(element.StyleId) ? null : element.StyleId;
        }

        static string Text(Element element)
        {
            var text = element switch
            {
                Label label => label.FormattedText?.ToString() ?? label.Text,
                Button button => button.Text,
                InputView input => input.Text,
                RadioButton radio => radio.Content?.ToString(),
                Page page => page.Title,
                _ => element.GetType().GetProperty("Text", typeof(string))?.GetValue(element) as string,
            };
            return string.IsNullOrEmpty(text) ? null : text;
        }

        static List<object> ItemsOf(Element element) =>
            element.GetType().GetProperty("ItemsSource")?.GetValue(element) is IEnumerable items ? items.Cast<object>().ToList() : null;

        /// <summary>The view a CollectionView or CarouselView shows for one item: its template with the item bound.</summary>
        static View Realize(ItemsView view, object item)
        {
            // Each call builds a fresh view from the template and binds the item to it, but the
            // view is never added under the list, so its Parent stays unset and two calls for the
            // same item give two distinct views; a platform CollectionView creates, parents and
            // recycles its item views itself.
            var template = view.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, view) : view.ItemTemplate;
            if (template?.CreateContent() is not View content)
                return null;
            content.BindingContext = item;
            return content;
        }

        // ---- what the console does ----

        static MethodInfo Method(object target, string name, params Type[] types) =>
            target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, types.Length == 0 ? Type.EmptyTypes : types);

        static bool Call(MethodInfo method, object target, params object[] args)
        {
            method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            return true;
        }

        /// <summary>
        /// A click on the element: it takes it, or the first control inside it that does (a click on a container lands
        /// on what fills it), or the nearest container around it that takes taps.
        /// </summary>
        static bool Tap(Element element) =>
            Visible(element).Concat(Ancestors(element)).Any(TapOne);

        static IEnumerable<Element> Ancestors(Element element)
        {
            for (var parent = element.Parent; parent != null; parent = parent.Parent)
                yield return parent;
        }

        static bool TapOne(Element target)
        {
            if (Method(target, "SendClicked") is { } clicked)
            {
                foreach (var press in new[] { "SendPressed", "SendReleased" })
                    if (Method(target, press) is { } step)
                        Call(step, target);
                return Call(clicked, target);
            }
            switch (target)
            {
                case CheckBox check: check.IsChecked = !check.IsChecked; return true;
                case Switch toggle: toggle.IsToggled = !toggle.IsToggled; return true;
                case RadioButton radio: radio.IsChecked = true; return true;
            }
            return target is View view && SendTapped(view, view);
        }

        static bool SendTapped(View owner, View sender)
        {
            var taps = owner.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
            // Each tap recognizer gets a position function that answers Point.Zero for any
            // element, so a handler that asks where the tap landed always gets (0,0); MAUI on a
            // device reports the point where the pointer or finger actually touched.
            foreach (var tap in taps)
                Call(Method(tap, "SendTapped", typeof(View), typeof(Func<IElement, Microsoft.Maui.Graphics.Point?>)), tap, sender,
                    (Func<IElement, Microsoft.Maui.Graphics.Point?>)(_ => Microsoft.Maui.Graphics.Point.Zero));
            return taps.Count > 0;
        }

        /// <summary>A slider dragged by the user: drag started, the value moved, drag completed.</summary>
        static bool Slide(Element element, double value)
        {
            if (element is not Slider slider)
                return false;
            ((ISlider)slider).DragStarted();
            // The value jumps to its target in one assignment between DragStarted and
            // DragCompleted, so ValueChanged fires at most once; a drag on a platform slider
            // normally passes through intermediate values on the way.
            slider.Value = value;
            ((ISlider)slider).DragCompleted();
            return true;
        }

        static bool TypeText(Element element, string text)
        {
            if (element is InputView input)
                input.Text = text;
            else if (element.GetType().GetProperty("Text", typeof(string)) is { CanWrite: true } property)
                property.SetValue(element, text);
            else
                return false;
            return true;
        }

        static bool Enter(Element element)
        {
            switch (element)
            {
                case Entry entry: entry.SendCompleted(); return true;
                case Editor editor: editor.SendCompleted(); return true;
                case SearchBar search: search.OnSearchButtonPressed(); return true;
                default: return false;
            }
        }

        static bool Select(Element element, int index)
        {
            var items = ItemsOf(element);
            if (items != null && (index < 0 || index >= items.Count))
            {
                Console.WriteLine($"[console] {NameOf(element)} has no item {index} ({items.Count} items)");
                return true;
            }
            switch (element)
            {
                case Picker picker:
                    picker.SelectedIndex = index;
                    return true;
                case CarouselView carousel:
                    carousel.Position = index;
                    return true;
                case SelectableItemsView view:
                    var item = items[index];
                    if (view.SelectionMode == SelectionMode.Multiple && !view.SelectedItems.Remove(item))
                        view.SelectedItems.Add(item);
                    else if (view.SelectionMode == SelectionMode.Single)
                        view.SelectedItem = item;
                    else if (view.SelectionMode == SelectionMode.None && Realize(view, item) is { } itemView)
                        return Visible(itemView).OfType<View>().Any(v => SendTapped(v, v));
                    return true;
            }
            if (Method(element, "TapItem", typeof(int)) is { } tapItem)
                return Call(tapItem, element, index);
            if (element.GetType().GetProperty("SelectedIndex", typeof(int)) is { CanWrite: true } property)
                property.SetValue(element, index);
            else
                return false;
            return true;
        }

        /// <summary>
        /// A key pressed in the last opened window: the key events of every page in it that listens; with no listener,
        /// Back goes to MAUI's back handling of the page on top.
        /// </summary>
        static void Key(string name)
        {
            if (!Enum.TryParse<VirtualKey>(name, true, out var key) || WinUIHost.Windows.Count == 0)
            {
                Console.WriteLine($"[console] no key {name}");
                return;
            }
            // The key always goes to the last window in the list, not to the window that has focus
            // as it would on a real desktop.
            var window = WinUIHost.Windows[^1];
            var listeners = Visible(window).OfType<VisualElement>().Select(v => v.Handler?.PlatformView).OfType<UIElement>()
                .Where(e => e.HasKeyHandlers).ToList();
            foreach (var listener in listeners)
                listener.SendKey(key);
            if (listeners.Count == 0 && key == VirtualKey.Back)
                (window.Navigation.ModalStack.LastOrDefault() ?? window.Page)?.SendBackButtonPressed();
        }

        /// <summary>A key pressed on an element: End scrolls a list to its end, Escape closes the popup around it.</summary>
        static bool KeyOn(Element element, string key)
        {
            if (key == "End" && element is ItemsView items && ItemsOf(items) is { } shown)
            {
                // One Scrolled event claims the whole list is in view, with first index 0, centre
                // index Count / 2 and last index Count - 1 (10 items give 0, 5 and 9), and all
                // offsets and deltas left at zero. A platform CollectionView reports each scroll
                // step with its real offsets. The threshold event follows at once whenever
                // RemainingItemsThreshold is not negative, whatever the list's length.
                items.SendScrolled(new ItemsViewScrolledEventArgs { FirstVisibleItemIndex = 0, CenterItemIndex = shown.Count / 2, LastVisibleItemIndex = shown.Count - 1 });
                if (items.RemainingItemsThreshold >= 0)
                    items.SendRemainingItemsThresholdReached();
                return true;
            }
            var action = key switch { "End" => "ScrollToEnd", "Escape" => "TapOutside", _ => null };
            var target = action == null ? null : new[] { element }.Concat(Ancestors(element)).FirstOrDefault(e => Method(e, action) != null);
            return target != null && Call(Method(target, action), target);
        }

        /// <summary>A page (or a view, on a page of its own) of the app (from the DI container when registered) in a new window, or a popup over the top page.</summary>
        static void Open(string name)
        {
            var type = Assembly.GetEntryAssembly().GetTypes()
                .FirstOrDefault(t => (t.Name == name || t.FullName == name) && typeof(Element).IsAssignableFrom(t) && !t.IsAbstract);
            var instance = type == null ? null : ActivatorUtilities.GetServiceOrCreateInstance(WinUIHost.Context.Services, type);
            if (HostPopups.Show(instance))
                return;
            if ((instance as Page ?? (instance is View view ? new ContentPage { Content = view } : null)) is { } page)
                Microsoft.Maui.Controls.Application.Current.OpenWindow(new Window(page));
            else
                Console.WriteLine($"[console] no page or popup {name}");
        }

        // ---- dialogs ----

        static Task<T> Ask<T>(string text, Func<string, T> answer)
        {
            var result = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            dialogs.Add((text, line => result.TrySetResult(answer(line))));
            if (dialogs.Count == 1)
                Console.WriteLine(text);
            return result.Task;
        }

        internal static Task<bool> Alert(Page page, AlertArguments alert) =>
            Ask($"[alert] {alert.Title}: {alert.Message} [{alert.Accept} / {alert.Cancel}]",
                line => alert.Accept != null && (line.Equals(alert.Accept, StringComparison.OrdinalIgnoreCase) || line is "y" or "yes" or "ok"));

        internal static Task<string> ActionSheet(Page page, ActionSheetArguments sheet)
        {
            var buttons = sheet.Buttons.ToList();
            return Ask($"[actionsheet] {sheet.Title}: {string.Join(" ", buttons.Select((b, i) => $"{i + 1}) {b}"))} [{sheet.Destruction} / {sheet.Cancel}]",
                line => int.TryParse(line, out var n) && n >= 1 && n <= buttons.Count ? buttons[n - 1]
                    : buttons.Contains(line) || line == sheet.Destruction ? line : sheet.Cancel);
        }

        internal static Task<string> Prompt(Page page, PromptArguments prompt) =>
            Ask($"[prompt] {prompt.Title}: {prompt.Message} (\"{prompt.InitialValue}\")", line => line);

        // ---- popups ----

        /// <summary>
        /// Between two work items: popups that opened get their pages and WebViews attached, are announced, and a popup
        /// page outside the windows loads (and unloads when it closes) as the platform's popup layer makes it do.
        /// </summary>
        internal static void Idle()
        {
            var open = HostPopups.Open().ToList();
            foreach (var popup in open.Where(popups.Add))
            {
                foreach (var element in popup.GetVisualTreeDescendants().OfType<Element>())
                    WinUIHost.AttachView(element);
                popup.DescendantAdded += (s, e) => WinUIHost.AttachView(e.Element);
                Console.WriteLine($"[popup] opened: {popup.GetType().Name}");
                Load(popup, "SendLoaded");
            }
            foreach (var popup in popups.Where(p => !open.Contains(p)).ToList())
            {
                popups.Remove(popup);
                Console.WriteLine($"[popup] closed: {popup.GetType().Name}");
                Load(popup, "SendUnloaded");
            }
        }

        static void Load(Element popup, string send)
        {
            if (popup is Page { Window: null } page)
                Call(typeof(VisualElement).GetMethod(send, BindingFlags.Instance | BindingFlags.NonPublic, new[] { typeof(bool) }), page, false);
        }
    }
}
