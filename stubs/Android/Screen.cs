// Part of the Android device stand-in: the screen as text and the typed commands.
//   tap TEXT [N]  the Nth label, button or image file name matching TEXT: a button clicks, else the
//                 nearest tap gesture runs, else the list row is selected
//   type TEXT     writes TEXT into the search box (`type` alone empties it)
//   pick TEXT     picks TEXT in the language picker
//   back          the back key
//   scan TEXT     the QR code the camera reads next
//   offline, online   the network switch
//   wait TEXT     waits until TEXT is on the screen
//   quit
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;

namespace DeviceStandIn
{
    public sealed partial class Phone
    {
        private readonly ConditionalWeakTable<object, ViewCell> _cells = new ConditionalWeakTable<object, ViewCell>();
        private readonly ConditionalWeakTable<ScrollView, ScrollViewRenderer> _scrollRenderers = new ConditionalWeakTable<ScrollView, ScrollViewRenderer>();
        private List<(string Text, object Target)> _targets = new List<(string, object)>();
        private readonly Dictionary<Element, (ListView List, object Item)> _rows = new Dictionary<Element, (ListView, object)>();
        private string _nextScan;
        private string _printed;
        private Page _appeared;

        private void Drive(TextReader input)
        {
            new Timer(_ => Show(), null, 250, 250);
            string line;
            while ((line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0) continue;
                Event("typed", line);
                var space = line.IndexOf(' ');
                var command = space < 0 ? line : line.Substring(0, space);
                var argument = space < 0 ? "" : line.Substring(space + 1);
                if (command == "quit") break;
                if (command == "wait")
                {
                    Wait(argument);
                    continue;
                }
                var error = Invoke(() => Command(command, argument));
                if (error != null) Event("device", error);
                WaitIdle();
                Show();
            }
            WaitIdle();
            Quit();
        }

        private string Command(string command, string argument)
        {
            switch (command)
            {
                case "tap":
                    return Tap(argument);
                case "type":
                    var entry = Find<Entry>();
                    if (entry == null) return "no search box on the screen";
                    entry.Text = argument;
                    return null;
                case "pick":
                    var picker = Find<Picker>();
                    var index = picker?.ItemsSource?.Cast<object>().Select(x => x.ToString()).ToList().IndexOf(argument) ?? -1;
                    if (index < 0) return "nothing to pick named " + argument;
                    picker.SelectedIndex = index;
                    return null;
                case "back":
                    if (Scanner != null) Scanner.Cancel();
                    else if (FormsApplication?.MainPage?.SendBackButtonPressed() != true) Quit();
                    return null;
                case "scan":
                    if (Scanner != null) Scanner.Read(argument, ZXing.BarcodeFormat.QR_CODE);
                    else _nextScan = argument;
                    return null;
                case "offline":
                    Connectivity.NetworkAccess = NetworkAccess.None;
                    return null;
                case "online":
                    Connectivity.NetworkAccess = NetworkAccess.Internet;
                    return null;
                default:
                    return "unknown command " + command;
            }
        }

        private string Tap(string argument)
        {
            var words = argument.Split(' ');
            var nth = words.Length > 1 && int.TryParse(words.Last(), out var n) ? n : 1;
            // A trailing number picks the Nth match and is cut from the text: "Save 2" gives nth 2
            // and text "Save", and "Save 1" gives nth 1 and "Save". So a label ending in a number,
            // such as "Chapter 3", must be tapped as "Chapter 3 1".
            var text = nth > 1 || words.Length > 1 && words.Last() == "1" ? string.Join(" ", words.Take(words.Length - 1)) : argument;
            Render();
            var matches = _targets.Where(x => x.Text == text).ToList();
            // Exact matches win; a case-insensitive substring match is tried only when there are
            // none.
            if (matches.Count == 0) matches = _targets.Where(x => x.Text.Contains(text, StringComparison.OrdinalIgnoreCase)).ToList();
            if (matches.Count < nth) return "nothing to tap named " + text;
            var target = matches[nth - 1].Target;

            if (target is AView view)
            {
                view.Tap();
                return null;
            }
            if (target is Button button)
            {
                if (button.IsEnabled) button.SendClicked();
                return null;
            }
            for (var element = (Element)target; element != null && !(element is Page); element = element.Parent)
            {
                if (_rows.TryGetValue(element, out var row))
                {
                    // Only SelectedItem is set, so ItemSelected handlers run but ItemTapped, which
                    // a real tap on a ListView row also raises, does not.
                    row.List.SelectedItem = row.Item;
                    return null;
                }
                // The first TapGestureRecognizer of the nearest view up the parent chain fires
                // once, whatever its NumberOfTapsRequired.
                if (element is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
                {
                    tap.SendTapped(v);
                    return null;
                }
            }
            return "nothing happens on " + text;
        }

        private T Find<T>() where T : Element
        {
            Render();
            return _targets.Select(x => x.Target).OfType<T>().FirstOrDefault();
        }

        private void Wait(string text)
        {
            var until = DateTime.Now.AddSeconds(30);
            while (!Invoke(Render).Contains(text))
            {
                if (DateTime.Now > until)
                {
                    Event("device", "still not on the screen: " + text);
                    break;
                }
                Thread.Sleep(100);
            }
            WaitIdle();
            Show();
        }

        private object ScreenKey() => (object)Scanner ?? (FormsApplication?.MainPage as NavigationPage)?.CurrentPage ?? FormsApplication?.MainPage;

        /// <summary>
        /// Prints the screen when it differs from the one printed last.
        /// </summary>
        private void Show()
        {
            var screen = Invoke(Render);
            lock (_queue)
            {
                if (screen != _printed) Console.WriteLine(screen);
                _printed = screen;
            }
        }

        /// <summary>
        /// The current screen as text; it also notes what can be tapped on it.
        /// </summary>
        private string Render()
        {
            _targets = new List<(string, object)>();
            _rows.Clear();
            IEnumerable<string> lines;
            string title;
            if (Scanner != null)
            {
                title = "Scanner";
                lines = RenderNative(Scanner.CustomOverlay);
            }
            else
            {
                var page = ScreenKey() as Page;
                if (page != _appeared)
                {
                    // As the platform does, the page that leaves the screen disappears and the one on it appears.
                    _appeared?.SendDisappearing();
                    _appeared = page;
                    page?.SendAppearing();
                }
                if (page == null) return "==== (no app on the screen) ====";
                title = page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? "" : ": " + page.Title);
                lines = RenderElement(page);
            }
            return "==== " + title + " ====\n" + string.Join("\n", lines.Select(x => x.TrimEnd()).Where(x => x.Length > 0)) + "\n====";
        }

        private List<string> Target(string text, object target)
        {
            _targets.Add((text, target));
            return new List<string> { text };
        }

        private IEnumerable<string> RenderNative(AView view)
        {
            switch (view)
            {
                case Android.Widget.Button button:
                    Target(button.Text, button);
                    return new[] { "[" + button.Text + "]" };
                case Android.Widget.TextView text:
                    return Target(text.Text, text);
                case Android.Widget.ImageView image:
                    var name = Resources.NameOf("Drawable", image.ImageResource) ?? "?";
                    Target(name, image);
                    return new[] { "{img " + name + "}" };
                default:
                    return view.Children.SelectMany(RenderNative);
            }
        }

        private List<string> RenderElement(Element element)
        {
            // Invisible elements and everything under them are neither shown nor tappable.
            if (element is VisualElement visual && !visual.IsVisible) return new List<string>();
            switch (element)
            {
                case NavigationPage navigation:
                    return RenderElement(navigation.CurrentPage);
                case ContentPage page:
                    return page.Content == null ? new List<string>() : RenderElement(page.Content);
                case Label label:
                    var text = label.Text ?? label.FormattedText?.ToString() ?? "";
                    Target(text, label);
                    return text.Split('\n').ToList();
                case Button button:
                    Target(button.Text, button);
                    var color = button.TextColor == Color.Default ? "" : " " + button.TextColor.ToHex().Substring(3);
                    return new List<string> { "[" + button.Text + "]" + color + (button.IsEnabled ? "" : " (disabled)") };
                case Entry entry:
                    Target("", entry);
                    return new List<string> { "<" + entry.Text + "_>" };
                case Picker picker:
                    Target(picker.Title ?? "", picker);
                    return new List<string> { "(" + (picker.SelectedItem?.ToString() ?? picker.Title) + " v)" };
                case Image image when image.Source == null:
                    return new List<string>();
                case Image image:
                    var name = ImageName(image.Source);
                    Target(name, image);
                    return new List<string> { "{img " + name + (ImageFound(image.Source) ? "" : " MISSING") + "}" };
                case MediaElement media:
                    return new List<string> { "{video " + Path.GetFileName(media.Source?.File) + " " + media.CurrentState + "}" };
                case ProgressBar progress:
                    return new List<string> { "[progress " + (int)Math.Round(progress.Progress * 100) + "%]" };
                case BoxView box:
                    if (box.WidthRequest > 0 && box.WidthRequest <= 2) return new List<string> { "|" };
                    return Grid.GetColumnSpan(box) == 1 && box.BackgroundColor != Color.Default ? new List<string> { "‾‾‾‾" } : new List<string>();
                case ListView list:
                    return RenderList(list);
                case ScrollView scroll:
                    AttachRenderer(scroll);
                    return scroll.Content == null ? new List<string>() : RenderElement(scroll.Content);
                case ContentView content:
                    return content.Content == null ? new List<string>() : RenderElement(content.Content);
                case Grid grid:
                    return RenderGrid(grid);
                case StackLayout stack when stack.Orientation == StackOrientation.Horizontal:
                    return Beside(stack.Children.Select(RenderElement).ToList());
                case Layout<View> layout:
                    return layout.Children.SelectMany(RenderElement).ToList();
                default:
                    return new List<string>();
            }
        }

        private List<string> RenderList(ListView list)
        {
            var lines = new List<string>();
            if (list.ItemsSource == null) return lines;
            foreach (var item in list.ItemsSource)
            {
                var cell = _cells.GetValue(item, _ =>
                {
                    // The item template must make a ViewCell. One cell is made per item and reused
                    // for as long as the item object lives, with no row recycling.
                    var created = (ViewCell)list.ItemTemplate.CreateContent();
                    created.BindingContext = item;
                    created.Parent = list;
                    return created;
                });
                _rows[cell] = (list, item);
                var row = RenderElement(cell.View);
                lines.AddRange(row.Select((x, i) => (i == 0 ? "* " : "  ") + x));
            }
            return lines;
        }

        /// <summary>
        /// Children sharing a row of the grid stand side by side in column order.
        /// </summary>
        private List<string> RenderGrid(Grid grid)
        {
            var cells = grid.Children.ToLookup(x => (Row: Grid.GetRow(x), Column: Grid.GetColumn(x)), x => RenderElement(x));
            var columns = cells.Select(x => x.Key.Column).Distinct().OrderBy(x => x).ToList();
            var widths = columns.ToDictionary(x => x, x => cells.Where(c => c.Key.Column == x).SelectMany(c => c.SelectMany(l => l)).Select(l => l.Length).DefaultIfEmpty(0).Max());
            var lines = new List<string>();
            foreach (var row in cells.Select(x => x.Key.Row).Distinct().OrderBy(x => x))
                lines.AddRange(Beside(columns.Select(c => cells[(row, c)].SelectMany(x => x).ToList()).ToList(), columns.Select(c => widths[c]).ToList()));
            return lines;
        }

        /// <summary>
        /// Blocks of lines side by side, each as wide as given (else as its widest line); empty
        /// blocks take no room unless a width keeps their column.
        /// </summary>
        private static List<string> Beside(List<List<string>> blocks, List<int> widths = null)
        {
            widths ??= blocks.Select(x => x.Select(y => y.Length).DefaultIfEmpty(0).Max()).ToList();
            var kept = Enumerable.Range(0, blocks.Count).Where(i => widths[i] > 0).ToList();
            if (blocks.All(x => x.Count == 0)) return new List<string>();
            return Enumerable.Range(0, blocks.Max(x => x.Count))
                .Select(i => string.Join("  ", kept.Select(j => (i < blocks[j].Count ? blocks[j][i] : "").PadRight(widths[j]))))
                .ToList();
        }

        private void AttachRenderer(ScrollView scroll)
        {
            // A renderer is made only when the app exports one for ScrollView, and only once per
            // ScrollView; without an export, no renderer exists at all.
            if (_renderers.TryGetValue(typeof(ScrollView), out var type) && !_scrollRenderers.TryGetValue(scroll, out _))
            {
                var renderer = (ScrollViewRenderer)Activator.CreateInstance(type);
                _scrollRenderers.Add(scroll, renderer);
                renderer.SetElement(scroll);
            }
        }

        private static string ImageName(ImageSource source) => source switch
        {
            FileImageSource file => Path.GetFileName(file.File),
            UriImageSource uri => uri.Uri?.ToString(),
            StreamImageSource _ => "(image data)",
            _ => "(none)"
        };

        /// <summary>
        /// A bare file name is one of the app's drawables; a path is a file in its storage.
        /// </summary>
        private bool ImageFound(ImageSource source) => source switch
        {
            FileImageSource file when file.File.Contains('/') => File.Exists(file.File),
            FileImageSource file => Resources.HasDrawable(file.File),
            null => false,
            _ => true
        };
    }
}
