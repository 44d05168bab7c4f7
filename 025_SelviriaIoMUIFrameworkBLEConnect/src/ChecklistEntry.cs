using System.Windows.Input;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.BLE.ConnectionEstablishment
{
    /// <summary>
    /// One line of the checklist: a busy indicator or the state icon, the message with an optional
    /// image, and the step's button, shown while it has a text.
    /// </summary>
    internal sealed class ChecklistEntry : ContentView
    {
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(ChecklistEntry), false);
        public static readonly BindableProperty MessageProperty = BindableProperty.Create(nameof(Message), typeof(string), typeof(ChecklistEntry), string.Empty);
        public static readonly BindableProperty IconSourceProperty = BindableProperty.Create(nameof(IconSource), typeof(ImageSource), typeof(ChecklistEntry));
        public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(ChecklistEntry));
        public static readonly BindableProperty ButtonCommandProperty = BindableProperty.Create(nameof(ButtonCommand), typeof(ICommand), typeof(ChecklistEntry));
        /// <summary>
        /// The button is visible only while ButtonText is neither null nor empty. The callback runs
        /// only when the value changes.
        /// </summary>
        public static readonly BindableProperty ButtonTextProperty = BindableProperty.Create(nameof(ButtonText), typeof(string), typeof(ChecklistEntry), string.Empty,
            propertyChanged: (bindable, oldValue, newValue) => ((ChecklistEntry)bindable).button.IsVisible = !string.IsNullOrEmpty((string)newValue));

        /// <summary>
        /// It starts hidden to match the empty default text, for which the visibility callback
        /// never runs.
        /// </summary>
        private readonly Button button = new() { IsVisible = false, VerticalOptions = LayoutOptions.Center };

        public ChecklistEntry()
        {
            // The indicator has the same 24 by 24 size as the icon, because both share the first
            // column.
            ActivityIndicator busy = new() { WidthRequest = 24, HeightRequest = 24, Color = Colors.Primary };
            // With source: this, every binding follows this entry's own properties and ignores its
            // BindingContext.
            busy.SetBinding(ActivityIndicator.IsRunningProperty, new Binding(nameof(IsBusy), source: this));
            // The indicator shows only while busy; otherwise it takes no space.
            busy.SetBinding(IsVisibleProperty, new Binding(nameof(IsBusy), source: this));
            Image icon = new() { WidthRequest = 24, HeightRequest = 24 };
            icon.SetBinding(Image.SourceProperty, new Binding(nameof(IconSource), source: this));
            Label message = new() { VerticalOptions = LayoutOptions.Center };
            message.SetBinding(Label.TextProperty, new Binding(nameof(Message), source: this));
            Image image = new();
            image.SetBinding(Image.SourceProperty, new Binding(nameof(ImageSource), source: this));
            button.SetBinding(Button.CommandProperty, new Binding(nameof(ButtonCommand), source: this));
            button.SetBinding(Button.TextProperty, new Binding(nameof(ButtonText), source: this));

            Grid grid = new()
            {
                Padding = new Thickness(16, 8),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                },
            };
            // The indicator and the icon occupy the same cell.
            grid.Children.Add(busy, 0, 0);
            // Added later, the icon is drawn above the indicator. Its visibility is not tied to
            // IsBusy.
            grid.Children.Add(icon, 0, 0);
            // The message and the optional image stack in the star column, which takes the width
            // the icon and the button leave.
            grid.Children.Add(new StackLayout { Children = { message, image } }, 1, 0);
            // The button sits in the last column, sized to its text, and is hidden while the text
            // is empty.
            grid.Children.Add(button, 2, 0);
            Content = grid;
        }

        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        public string Message
        {
            get => (string)GetValue(MessageProperty);
            set => SetValue(MessageProperty, value);
        }

        public ImageSource IconSource
        {
            get => (ImageSource)GetValue(IconSourceProperty);
            set => SetValue(IconSourceProperty, value);
        }

        public ImageSource ImageSource
        {
            get => (ImageSource)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        public ICommand ButtonCommand
        {
            get => (ICommand)GetValue(ButtonCommandProperty);
            set => SetValue(ButtonCommandProperty, value);
        }

        public string ButtonText
        {
            get => (string)GetValue(ButtonTextProperty);
            set => SetValue(ButtonTextProperty, value);
        }
    }
}
