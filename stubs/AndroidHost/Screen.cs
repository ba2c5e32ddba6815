// Stand-in for the device's screen and touch: a text screen. After each command it prints the
// current page, each visible named element with its text or state and each grid's rows; alerts,
// toasts, sounds and launched files are printed as they happen. Commands, one a line on standard
// input: tap NAME, type NAME TEXT, enter NAME, leave NAME, toggle NAME on|off, pick NAME VALUE,
// row NAME N, doubletap NAME N (rows count from 1), answer yes|no, back, wait MS, show.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public static class Screen
    {
        static readonly object consoleLock = new object();
        static readonly HashSet<VisualElement> watched = new HashSet<VisualElement>();
        static NavigationPage navigation;
        static Page shown;
        static VisualElement focused;
        static readonly Dictionary<Page, VisualElement> focusedOn = new Dictionary<Page, VisualElement>();
        static AlertArguments question;

        public static void Event(string kind, string text)
        {
            lock (consoleLock)
            {
                Console.WriteLine("[" + kind + "] " + text);
            }
        }

        // The entry of the program: creates the main activity, as Android does, then runs the
        // commands read from standard input until it ends.
        public static void Run(Assembly head)
        {
            // On the device the app's data folder always exists.
            System.IO.Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
            UiLoop.Current.Start();
            var type = head.GetTypes().First(t => t.GetCustomAttribute<global::Android.App.ActivityAttribute>()?.MainLauncher == true);
            UiLoop.Current.Run(() => ((global::Android.App.Activity)Activator.CreateInstance(type)).Create());
            Settle();
            Show();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "")
                {
                    continue;
                }
                Event("command", line);
                try
                {
                    Execute(line.Trim());
                }
                catch (Exception ex)
                {
                    Event("error", ex.Message);
                }
                Settle();
                Show();
            }
            Environment.Exit(0);
        }

        internal static void Attach(Application application)
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(application, Page.AlertSignalName, (page, args) =>
            {
                Event("alert", args.Title + " | " + args.Message + " | " + (args.Accept == null ? args.Cancel : args.Accept + "/" + args.Cancel));
                // A one-button alert is answered false at once, while on the device its task
                // completes only when the operator closes the dialog. An alert with two buttons
                // waits for an answer command.
                if (args.Accept == null)
                {
                    args.SetResult(false);
                }
                else
                {
                    question = args;
                }
            });
            navigation = application.MainPage as NavigationPage;
            if (navigation != null)
            {
                ((IVisualElementController)navigation).IsPlatformEnabled = true;
                navigation.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == NavigationPage.CurrentPageProperty.PropertyName)
                    {
                        PageChanged();
                    }
                };
            }
            PageChanged();
        }

        /// <summary>
        /// Only the NavigationPage's current page is followed, so a page pushed with PushModalAsync
        /// is never shown or sent Appearing here, unlike on the device.
        /// </summary>
        static Page Current => navigation != null ? navigation.CurrentPage : Application.Current.MainPage;

        // Raises Disappearing and Appearing whenever the page on top changes, as the renderer does.
        static void PageChanged()
        {
            var page = Current;
            if (page == shown || page == null)
            {
                return;
            }
            // Each page keeps its focused element, as the device does when a page comes back.
            var old = shown;
            if (old != null)
            {
                focusedOn[old] = focused;
            }
            shown = page;
            focusedOn.TryGetValue(page, out focused);
            ((IVisualElementController)page).IsPlatformEnabled = true;
            Watch(page);
            if (old != null)
            {
                ((IPageController)old).SendDisappearing();
            }
            ((IPageController)page).SendAppearing();
        }

        static void Execute(string line)
        {
            var parts = line.Split(new[] { ' ' }, 3);
            string verb = parts[0], name = parts.Length > 1 ? parts[1] : "", rest = parts.Length > 2 ? parts[2] : "";
            switch (verb)
            {
                case "wait":
                    Thread.Sleep(int.Parse(name));
                    return;
                case "show":
                    return;
                case "answer":
                    var args = question ?? throw new InvalidOperationException("no question is pending");
                    question = null;
                    UiLoop.Current.Run(() => args.SetResult(name == "yes"));
                    return;
                case "back":
                    UiLoop.Current.Run(() =>
                    {
                        // The page gets the first chance to handle back, as on the device. If it
                        // does not and only the root page is on the stack, nothing happens here,
                        // where Android would close the activity.
                        if (!Current.SendBackButtonPressed() && navigation.StackDepth > 1)
                        {
                            navigation.PopAsync();
                        }
                    });
                    return;
            }
            UiLoop.Current.Run(() =>
            {
                var element = Find(name);
                if (element is VisualElement visual && !visual.IsEnabled)
                {
                    throw new InvalidOperationException(name + " is disabled");
                }
                switch (verb)
                {
                    case "tap":
                        // Only buttons get a click. Tapping any other element just focuses it, so
                        // tap gesture recognizers on labels or images are never raised here.
                        if (element is Button button)
                        {
                            ((IButtonController)button).SendClicked();
                        }
                        else
                        {
                            Focus((VisualElement)element);
                        }
                        break;
                    // The whole text is set in one step, so TextChanged fires once with the final
                    // value, where typing on the device changes the text keystroke by keystroke.
                    case "type":
                        Focus((VisualElement)element);
                        ((InputView)element).Text = rest;
                        break;
                    case "enter":
                        Focus((VisualElement)element);
                        ((Entry)element).SendCompleted();
                        break;
                    case "leave":
                        Unfocus((VisualElement)element);
                        break;
                    case "toggle":
                        ((Switch)element).IsToggled = rest == "on";
                        break;
                    case "pick":
                        var combo = (SfComboBox)element;
                        var item = ((IEnumerable)combo.ComboBoxSource).Cast<object>().FirstOrDefault(o => o.ToString() == rest)
                            ?? throw new InvalidOperationException(rest + " is not in " + name);
                        combo.SelectedItem = item;
                        break;
                    case "row":
                        var grid = (SfDataGrid)element;
                        grid.SelectedItem = grid.RowItems()[int.Parse(rest) - 1];
                        break;
                    case "doubletap":
                        ((SfDataGrid)element).DoubleTapRow(int.Parse(rest) - 1);
                        break;
                    default:
                        throw new InvalidOperationException("unknown command " + verb);
                }
            });
        }

        static Element Find(string name)
        {
            // A button with no field name is found by its text, as the operator reads it.
            var field = Fields(Current).FirstOrDefault(f => f.Key == name);
            return field.Value ?? Buttons(Current).FirstOrDefault(b => b.Text == name && b.IsVisible)
                ?? throw new InvalidOperationException(name + " is not on " + Current.GetType().Name);
        }

        static IEnumerable<Button> Buttons(Element element)
        {
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                if (child is Button button)
                {
                    yield return button;
                }
                foreach (var inner in Buttons(child))
                {
                    yield return inner;
                }
            }
        }

        static IEnumerable<KeyValuePair<string, Element>> Fields(Page page)
        {
            for (var type = page.GetType(); type != typeof(ContentPage) && type != null; type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (field.GetValue(page) is Element element)
                    {
                        yield return new KeyValuePair<string, Element>(field.Name, element);
                    }
                }
            }
        }

        // Focus moves as on the device: the element that had it loses it first.
        static void Focus(VisualElement element)
        {
            if (focused != element)
            {
                if (focused != null)
                {
                    Unfocus(focused);
                }
                SetFocused(element, true);
            }
        }

        static void Unfocus(VisualElement element)
        {
            if (focused == element)
            {
                focused = null;
            }
            SetFocused(element, false);
        }

        static void SetFocused(VisualElement element, bool value)
        {
            if (value)
            {
                focused = element;
            }
            ((IElementController)element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, value);
        }

        // Focus requests of the page's elements (and of elements added later) reach the screen.
        static void Watch(Element element)
        {
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                Watch(child);
            }
            if (element is VisualElement visual && watched.Add(visual))
            {
                visual.FocusChangeRequested += (s, e) =>
                {
                    if (e.Focus)
                    {
                        Focus(visual);
                    }
                    else
                    {
                        Unfocus(visual);
                    }
                    e.Result = true;
                };
            }
        }

        // Waits until the UI thread is idle or, while a page polls with timers, until the page
        // stops changing.
        static void Settle()
        {
            if (UiLoop.Current.Settle(250, 500))
            {
                return;
            }
            int rounds = 0;
            for (string before = Render(), now = null; before != now && ++rounds < 20; before = now)
            {
                Thread.Sleep(250);
                now = Render();
            }
        }

        static void Show()
        {
            lock (consoleLock)
            {
                Console.Write(Render() + "==" + Environment.NewLine);
                Console.Out.Flush();
            }
        }

        static string Render()
        {
            var text = new StringBuilder();
            UiLoop.Current.Run(() =>
            {
                var page = Current;
                var names = new Dictionary<Element, string>();
                foreach (var field in Fields(page))
                {
                    if (!names.ContainsKey(field.Value))
                    {
                        names.Add(field.Value, field.Key);
                    }
                }
                Watch(page);
                text.AppendLine("== " + page.GetType().Name + (page.Title != null ? " \"" + page.Title + "\"" : ""));
                Describe(page, names, text);
            });
            return text.ToString();
        }

        static void Describe(Element element, Dictionary<Element, string> names, StringBuilder text)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            if (element is Button && !names.ContainsKey(element))
            {
                names.Add(element, "-");
            }
            if (names.TryGetValue(element, out var name) && !(element is Page))
            {
                text.Append(name).Append(' ').Append(element.GetType().Name);
                switch (element)
                {
                    case SfComboBox combo:
                        text.Append(" \"").Append(combo.Text).Append('"');
                        break;
                    case Switch toggle:
                        text.Append(toggle.IsToggled ? " on" : " off");
                        break;
                    case Label label:
                        text.Append(" \"").Append(label.Text).Append('"');
                        break;
                    case Button button:
                        text.Append(" \"").Append(button.Text).Append('"');
                        break;
                    case InputView input:
                        text.Append(" \"").Append(input.Text).Append('"');
                        break;
                }
                if (element is VisualElement v)
                {
                    if (!v.IsEnabled) text.Append(" [disabled]");
                    if (v == focused) text.Append(" [focused]");
                }
                if (element is Entry entry && entry.IsReadOnly) text.Append(" [readonly]");
                text.AppendLine();
                if (element is SfDataGrid grid)
                {
                    DescribeGrid(grid, text);
                }
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                Describe(child, names, text);
            }
        }

        static void DescribeGrid(SfDataGrid grid, StringBuilder text)
        {
            var items = grid.RowItems();
            var columns = grid.Columns.Where(c => !c.IsHidden).Select(c => c.MappingName).ToList();
            if (columns.Count == 0 && items.Count > 0)
            {
                columns = items[0].GetType().GetProperties().Select(p => p.Name).ToList();
            }
            text.Append("  | ").AppendLine(string.Join(" | ", grid.Columns.Where(c => !c.IsHidden).Select(c => c.HeaderText)));
            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];
                var values = columns.Select(c => Convert.ToString(item.GetType().GetProperty(c)?.GetValue(item)));
                var color = grid.RowBackground(i);
                text.Append("  ").Append(i + 1).Append(item == grid.SelectedItem ? "*" : "").Append("| ").Append(string.Join(" | ", values));
                if (color != Color.Default) text.Append("  (").Append(color.ToHex()).Append(')');
                text.AppendLine();
            }
        }
    }
}
