using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework
{
    /// <summary>
    /// A search entry with a cancel button. <see cref="SearchCommand"/> runs with the text once
    /// typing has paused for <see cref="DebounceTime"/> milliseconds. The entry is named "Entry".
    /// </summary>
    public class SearchField : ContentView
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(SearchField), null, BindingMode.TwoWay);

        public static readonly BindableProperty PlaceholderProperty =
            BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(SearchField));

        public static readonly BindableProperty SearchCommandProperty =
            BindableProperty.Create(nameof(SearchCommand), typeof(ICommand), typeof(SearchField));

        public static readonly BindableProperty DebounceTimeProperty =
            BindableProperty.Create(nameof(DebounceTime), typeof(int), typeof(SearchField), 300);

        public static readonly BindableProperty CancelButtonTextProperty =
            BindableProperty.Create(nameof(CancelButtonText), typeof(string), typeof(SearchField));

        private readonly Entry entry;
        private CancellationTokenSource debounce;

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string Placeholder
        {
            get => (string)GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }

        public ICommand SearchCommand
        {
            get => (ICommand)GetValue(SearchCommandProperty);
            set => SetValue(SearchCommandProperty, value);
        }

        public int DebounceTime
        {
            get => (int)GetValue(DebounceTimeProperty);
            set => SetValue(DebounceTimeProperty, value);
        }

        public string CancelButtonText
        {
            get => (string)GetValue(CancelButtonTextProperty);
            set => SetValue(CancelButtonTextProperty, value);
        }

        public SearchField()
        {
            entry = new Entry { HorizontalOptions = LayoutOptions.FillAndExpand };
            // Two-way binding keeps Text and the entry's text equal, whichever one changes.
            entry.SetBinding(Entry.TextProperty, new Binding(nameof(Text), BindingMode.TwoWay, source: this));
            entry.SetBinding(Entry.PlaceholderProperty, new Binding(nameof(Placeholder), source: this));
            entry.TextChanged += (sender, e) => OnTextChanged(e.NewTextValue);

            var cancel = new Button { HorizontalOptions = LayoutOptions.End, Command = new Command(Cancel) };
            cancel.SetBinding(Button.TextProperty, new Binding(nameof(CancelButtonText), source: this));
            // The cancel button shows only while the entry has focus.
            cancel.SetBinding(IsVisibleProperty, new Binding(nameof(IsFocused), source: entry));

            var nameScope = new Xamarin.Forms.Internals.NameScope();
            // A name scope of its own lets FindByName("Entry") reach the inner entry.
            Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);
            ((Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("Entry", entry);

            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { entry, cancel } };
        }

        private async void OnTextChanged(string text)
        {
            // Each keystroke cancels the pending delay, so only the text left after a pause is
            // searched. Example: with the default 300 ms, keys typed 100 ms apart trigger one
            // search, 300 ms after the last key.
            debounce?.Cancel();
            var current = debounce = new CancellationTokenSource();
            try
            {
                // Resuming on the captured context keeps the command on the UI thread.
                await Task.Delay(DebounceTime, current.Token).ConfigureAwait(true);
            }
            catch (TaskCanceledException)
            {
                return;
            }
            if (SearchCommand?.CanExecute(text) == true)
                SearchCommand.Execute(text);
        }

        private void Cancel()
        {
            // Clearing Text also clears the entry, which fires TextChanged. A search with an empty
            // string then follows after the delay, if the command allows it.
            Text = string.Empty;
            entry.Unfocus();
        }
    }
}
