// Stands in for a phone's screen and touch: prints the page on top as plain text and finds an element by the text it
// shows (an image by its name) to tap it, type into it or toggle it, swipes its carousel and opens its side menu, firing
// what a touch fires. Call these on any thread; they run on the main loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using PanCardView;

namespace Xamarin.Forms.Headless
{
    public static class Screen
    {
        static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> itemViews = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();

        /// <summary>The page a person sees: the top modal page, else the main page, opened down to its current page.</summary>
        public static Page TopPage => OnMain(() => Opened().LastOrDefault());

        /// <summary>The ☰: opens the side menu (the flyout) of the page shown, or closes it when open.</summary>
        public static void Menu() => OnMain(() =>
            (Opened().OfType<FlyoutPage>().LastOrDefault() ?? throw new InvalidOperationException("the page has no menu")).IsPresented ^= true);

        /// <summary>A finger's swipe over the carousel shown: to the left brings the next card, to the right the one before.</summary>
        public static void Swipe(bool left) => OnMain(() =>
        {
            var cards = Shown(TopPage).OfType<CardsView>().FirstOrDefault() ?? throw new InvalidOperationException("nothing on the page swipes");
            cards.IsUserInteractionRunning = true;
            cards.SelectedIndex += left ? 1 : -1;
            return cards.IsUserInteractionRunning = false;
        });

        /// <summary>The classes whose static strings are an icon font's glyphs: a font image shows by the name it has there.</summary>
        public static Type[] IconTables { get; set; } = Type.EmptyTypes;

        static IEnumerable<Page> Opened()
        {
            var page = Application.Current?.MainPage;
            for (page = page?.Navigation.ModalStack.LastOrDefault() ?? page; page != null;)
            {
                yield return page;
                page = page switch
                {
                    NavigationPage n => n.CurrentPage,
                    FlyoutPage f => f.IsPresented ? f.Flyout : f.Detail,
                    TabbedPage t => t.CurrentPage,
                    CarouselPage c => c.CurrentPage,
                    _ => null,
                };
            }
        }

        /// <summary>The page on top as text: its title, toolbar items, then one line per shown element or list item.</summary>
        public static string Render() => OnMain(() =>
        {
            var page = TopPage;
            if (page == null)
                return "(no page)";
            var text = new StringBuilder($"== {(string.IsNullOrEmpty(page.Title) ? page.GetType().Name : page.Title)} ==\n");
            if (page.ToolbarItems.Count > 0)
                text.AppendLine(string.Join(" ", page.ToolbarItems.Select(t => $"[{t.Text}]")));
            foreach (var child in Children(page))
                RenderLines(child, text);
            foreach (var dialog in HeadlessPlatform.PendingDialogs)
                text.AppendLine(dialog);
            return text.ToString().TrimEnd('\n');
        });

        /// <summary>The first shown element whose text is the given one (else contains it), or null.</summary>
        public static Element Find(string text) => OnMain(() =>
        {
            var page = TopPage;
            var shown = page == null ? new List<Element>() : page.ToolbarItems.Cast<Element>().Concat(Shown(page)).ToList();
            bool Matches(Element e, Func<string, bool> test) => ShownText(e).Any(test);
            return shown.FirstOrDefault(e => Matches(e, t => string.Equals(t.Trim(), text.Trim(), StringComparison.OrdinalIgnoreCase)))
                ?? shown.FirstOrDefault(e => Matches(e, t => t.IndexOf(text.Trim(), StringComparison.OrdinalIgnoreCase) >= 0));
        });

        /// <summary>Taps what shows the text: the button, gesture, list row or item, or toolbar item it is part of.</summary>
        public static void Tap(string text) => OnMain(() =>
        {
            for (var e = Get(text); e != null && !(e is Page); e = e.Parent)
            {
                if (e is VisualElement { IsEnabled: false } && (e is IButtonController || e is View { GestureRecognizers.Count: > 0 }))
                    throw new InvalidOperationException($"'{text}' is disabled");
                switch (e)
                {
                    case MenuItem item:
                        ((IMenuItemController)item).Activate();
                        return true;
                    case IButtonController button:
                        button.SendPressed();
                        button.SendReleased();
                        button.SendClicked();
                        return true;
                    case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any(t => t.NumberOfTapsRequired == 1):
                        foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().Where(t => t.NumberOfTapsRequired == 1).ToList())
                            tap.SendTapped(view);
                        return true;
                    case Cell cell when cell.Parent is ListView list:
                        var (group, index) = list.TemplatedItems.GetGroupAndIndexOfItem(cell.BindingContext);
                        if (list.IsGroupingEnabled)
                            list.NotifyRowTapped(group, index, cell);
                        else
                            list.NotifyRowTapped(index, cell);
                        return true;
                    case View view when view.Parent is SelectableItemsView items && items.SelectionMode != SelectionMode.None:
                        if (items.SelectionMode == SelectionMode.Single)
                            items.SelectedItem = view.BindingContext;
                        else if (!items.SelectedItems.Remove(view.BindingContext))
                            items.SelectedItems.Add(view.BindingContext);
                        return true;
                }
            }
            throw new InvalidOperationException($"'{text}' is shown but nothing there reacts to a tap");
        });

        /// <summary>Types text into the field shown by its placeholder, text or the label next to it, or at its position among
        /// the shown fields a person can type into (1 = first, as the page prints them), then presses return.</summary>
        public static void Enter(string field, string text) => OnMain(() =>
        {
            var target = int.TryParse(field, out var position)
                ? Shown(TopPage).OfType<InputView>().Where(i => i.IsEnabled && !i.IsReadOnly)
                    .ElementAtOrDefault(position - 1) ?? throw new InvalidOperationException($"no field at position {position}")
                : Enabled(Near(Get(field), e => e is InputView || e is EntryCell), field);
            switch (target)
            {
                case InputView { IsReadOnly: true }: throw new InvalidOperationException($"'{field}' is read-only");
                case InputView input: input.Text = text; (input as Entry)?.SendCompleted(); break;
                case EntryCell cell: cell.Text = text; break;
                default: throw new InvalidOperationException($"no field at '{field}'");
            }
            return true;
        });

        /// <summary>Flips the switch or check box shown by (or next to) the text; selects a radio button.</summary>
        public static void Toggle(string text) => OnMain(() =>
        {
            switch (Enabled(Near(Get(text), e => e is Switch || e is CheckBox || e is RadioButton || e is SwitchCell), text))
            {
                case Switch s: s.IsToggled = !s.IsToggled; break;
                case CheckBox c: c.IsChecked = !c.IsChecked; break;
                case RadioButton r: r.IsChecked = true; break;
                case SwitchCell c: c.On = !c.On; break;
                default: throw new InvalidOperationException($"nothing to toggle at '{text}'");
            }
            return true;
        });

        /// <summary>The phone's back button: the page on top may handle it, else its navigation goes back one page.</summary>
        public static void Back() => OnMain(() =>
        {
            var app = Application.Current;
            var modal = app?.MainPage?.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed())
                    app.MainPage.Navigation.PopModalAsync();
            }
            else
                app?.MainPage?.SendBackButtonPressed();
            return true;
        });

        static T OnMain<T>(Func<T> func)
        {
            HeadlessPlatform.Init();
            return HeadlessPlatform.MainLoop.Invoke(func);
        }

        static Element Enabled(Element e, string text) =>
            e is VisualElement { IsEnabled: false } || e is Cell { IsEnabled: false } ? throw new InvalidOperationException($"'{text}' is disabled") : e;

        static Element Get(string text) => Find(text) ?? throw new InvalidOperationException($"nothing on the page shows '{text}'");

        /// <summary>The first element matching pred in the element itself, else in the smallest container around it that holds one.</summary>
        static Element Near(Element from, Func<Element, bool> pred)
        {
            for (var e = from; e != null; e = e.Parent)
            {
                var found = new[] { e }.Concat(Shown(e)).FirstOrDefault(pred);
                if (found != null || e is Page)
                    return found;
            }
            return null;
        }

        static IEnumerable<Element> Shown(Element root) =>
            Children(root).SelectMany(c => new[] { c }.Concat(Shown(c)));

        static IEnumerable<Element> Children(Element e)
        {
            IEnumerable<Element> children = e switch
            {
                ListView list => new[] { list.Header as View }
                    .Concat(list.ItemsSource == null ? Enumerable.Empty<Element>() : list.TemplatedItems.SelectMany(c => list.IsGroupingEnabled ? (IEnumerable<Cell>)c : new[] { c }).ToList())
                    .Concat(new[] { list.Footer as View }),
                ItemsView items => ItemViews(items),
                ViewCell cell => new[] { cell.View },
                Page page => new[] { NavigationPage.GetTitleView(page) }.Concat(((IElementController)page).LogicalChildren),
                _ => ((IElementController)e).LogicalChildren,
            };
            return children.Where(c => c != null && !(c is VisualElement { IsVisible: false }));
        }

        /// <summary>The items of a CollectionView or CarouselView, made from its ItemTemplate and kept for the next look.</summary>
        static IEnumerable<Element> ItemViews(ItemsView items)
        {
            var made = itemViews.GetOrCreateValue(items);
            var list = new List<Element>();
            foreach (var item in Flatten(items.ItemsSource, (items as GroupableItemsView)?.IsGrouped == true))
            {
                if (!made.TryGetValue(item, out var view))
                {
                    var template = items.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, items) : items.ItemTemplate;
                    view = template?.CreateContent() as View ?? new Label { Text = item?.ToString() };
                    view.BindingContext = item;
                    view.Parent = items;
                    made[item] = view;
                }
                list.Add(view);
            }
            return list;
        }

        static IEnumerable<object> Flatten(IEnumerable source, bool grouped) =>
            source == null ? Enumerable.Empty<object>() : grouped ? source.Cast<IEnumerable>().SelectMany(g => g.Cast<object>()) : source.Cast<object>();

        /// <summary>The texts an element shows, as a person reads them (for finding).</summary>
        static IEnumerable<string> ShownText(Element e)
        {
            var texts = e switch
            {
                Label l => new[] { l.FormattedText?.ToString() ?? l.Text },
                Button b => new[] { b.Text, ImageName(b.ImageSource) },
                ImageButton i => new[] { ImageName(i.Source) },
                InputView i => new[] { i.Text, Placeholder(i) },
                RadioButton r => new[] { r.Content?.ToString() },
                Picker p => new[] { p.Title, p.Items.ElementAtOrDefault(p.SelectedIndex) },
                MenuItem m => new[] { m.Text },
                TextCell c => new[] { c.Text, c.Detail },
                SwitchCell c => new[] { c.Text },
                EntryCell c => new[] { c.Label, c.Text, c.Placeholder },
                View v when v.GestureRecognizers.Count > 0 => new[] { IconName(v) },
                _ => new string[0],
            };
            return texts.Where(t => !string.IsNullOrEmpty(t));
        }

        /// <summary>One element as it looks: text as is, [button], [> field], [on]/[off] and so on.</summary>
        static string Look(Element e) => e switch
        {
            Label l => l.FormattedText?.ToString() ?? l.Text,
            Button b => $"[{(string.IsNullOrEmpty(b.Text) ? Picture(ImageName(b.ImageSource)) : b.Text)}]",
            ImageButton i => $"[{Picture(ImageName(i.Source))}]",
            Image i when i.GestureRecognizers.Count > 0 && i.Source != null => $"[{Picture(ImageName(i.Source))}]",
            Entry { IsPassword: true } i => $"[> {(string.IsNullOrEmpty(i.Text) ? "(" + i.Placeholder + ")" : new string('*', i.Text.Length))}]",
            InputView i => $"[> {(string.IsNullOrEmpty(i.Text) ? "(" + Placeholder(i) + ")" : i.Text)}]",
            Switch s => s.IsToggled ? "[on]" : "[off]",
            CheckBox c => c.IsChecked ? "[x]" : "[ ]",
            RadioButton r => $"({(r.IsChecked ? "o" : " ")}) {r.Content}",
            Picker p => $"[{p.Title}: {p.Items.ElementAtOrDefault(p.SelectedIndex)} v]",
            DatePicker d => $"[{d.Date.ToString(d.Format)}]",
            ActivityIndicator { IsRunning: true } => "(busy)",
            WebView { Source: HtmlWebViewSource h } => Regex.Replace(Regex.Replace(h.Html ?? "", "<style.*?</style>|<[^>]*>", " ", RegexOptions.Singleline), @"\s+", " ").Trim(),
            TextCell c => string.Join(" ", new[] { c.Text, c.Detail }.Where(t => !string.IsNullOrEmpty(t))),
            SwitchCell c => $"{c.Text} {(c.On ? "[on]" : "[off]")}",
            EntryCell c => $"{c.Label} [> {(string.IsNullOrEmpty(c.Text) ? "(" + c.Placeholder + ")" : c.Text)}]",
            View v when v.GestureRecognizers.Count > 0 && IconName(v) is string name => $"[{Picture(name)}]",
            _ => null,
        };

        static string Picture(string name) => name == null ? "(image)" : $"(image {name})";

        /// <summary>A tappable view that shows no text (an icon) is named by the image it shows.</summary>
        static string IconName(View v) =>
            Shown(v).Any(c => !(c is Image) && ShownText(c).Any()) ? null : ImageName(Shown(v).OfType<Image>().FirstOrDefault() ?? v);

        /// <summary>An image's name as a person would call it: its file or resource name without folder and extension, the name
        /// of a font glyph in the icon tables; a view of its own kind with nothing in it (a custom image) shows the image it names.</summary>
        static string ImageName(object image) => image switch
        {
            FileImageSource f => ImageName(f.File),
            UriImageSource u => ImageName(u.Uri?.AbsolutePath),
            FontImageSource f => IconTables.SelectMany(t => t.GetFields(BindingFlags.Public | BindingFlags.Static))
                .FirstOrDefault(field => f.Glyph != null && Equals(field.GetValue(null), f.Glyph))?.Name.ToLowerInvariant(),
            // From a resource or a stream the name is kept only by the delegate that loads it.
            StreamImageSource s => ImageName(s.Stream),
            Delegate d when d.Target?.GetType().Name.StartsWith("<>c__DisplayClass") == true =>
                d.Target.GetType().GetFields().Select(field => ImageName(field.GetValue(d.Target))).FirstOrDefault(n => n != null),
            string path when imageTypes.Contains(System.IO.Path.GetExtension(path).ToLowerInvariant()) => System.IO.Path.GetFileNameWithoutExtension(path).Split('.').Last(),
            Image i => ImageName(i.Source),
            View v when !Shown(v).Any() => v.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(p => p.GetIndexParameters().Length == 0)
                .Select(p => p.GetValue(v)).Where(value => value is ImageSource || value is string).Select(ImageName).FirstOrDefault(n => n != null),
            _ => null,
        };

        static readonly string[] imageTypes = { ".png", ".jpg", ".jpeg", ".gif", ".svg", ".webp" };

        static string Placeholder(InputView input) => input switch
        {
            Entry e => e.Placeholder, Editor e => e.Placeholder, SearchBar e => e.Placeholder, _ => null,
        };

        static void RenderLines(Element e, StringBuilder text)
        {
            var look = Look(e);
            if (!string.IsNullOrWhiteSpace(look))
                text.AppendLine(look);
            var children = Children(e);
            foreach (var child in children)
            {
                if (child is Cell || e is ItemsView)
                    text.AppendLine("- " + string.Join(" | ", new[] { child }.Concat(Shown(child)).Select(Look).Where(l => !string.IsNullOrWhiteSpace(l))));
                else
                    RenderLines(child, text);
            }
        }
    }
}
