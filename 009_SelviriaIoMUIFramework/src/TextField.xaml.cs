/*
 * Binds a Grid of entry, label, frame and underline views to an ITextFieldViewModel and keeps the
 * two in step. When the binding context changes, the control unsubscribes from the cached view
 * model, subscribes to the new one and runs each Update method once to paint the starting state.
 * After that, PropertyChanged notifications re-run only the updates tied to the changed property.
 * The Entry's text, focus and completion events flow back to the view model as command calls and
 * IsFocused writes. Most updates do nothing while no view model is cached.
 */
using System;
using System.ComponentModel;
using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Selviria.IoM.UIFramework
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TextField : Grid
    {
        /// <summary>
        /// Defaults to white. A change repaints the frame through UpdateBackgroundColor, which has
        /// no effect until a view model is bound.
        /// </summary>
        public static readonly BindableProperty FieldBackgroundColorProperty =
            BindableProperty.Create("FieldBackgroundColor", typeof(Color), typeof(TextField), Color.White,
                propertyChanged: FieldBackgroundColorPropertyChanged);
        /// <summary>
        /// Text length at which the Entry last filled the width left beside PreviousValueLabel, or
        /// null when no such length is recorded; EntryOnTextChanged uses it to tell when shorter
        /// text needs a new measure.
        /// </summary>
        private int? maxTextLength;
        /// <summary>
        /// The view model whose PropertyChanged this control is subscribed to; every handler reads
        /// state through it.
        /// </summary>
        private ITextFieldViewModel viewModel;

        public Color FieldBackgroundColor
        {
            get => (Color) GetValue(FieldBackgroundColorProperty);
            set => SetValue(FieldBackgroundColorProperty, value);
        }

        private static void FieldBackgroundColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
            => ((TextField) bindable).UpdateBackgroundColor();

        public TextField()
        {
            this.InitializeComponent();
        }

        #region Lifetime

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Despite its name, oldViewModel holds the new binding context as the interface, and
            // is null when the helper finds no match.
            var oldViewModel = this.BindingContext.EnsureBindingContextOfType<ITextFieldViewModel>();
            if (this.viewModel != null)
            {
                // Unsubscribing before the null check means a view model that is being replaced
                // stops driving this control even when no new one is taken.
                this.viewModel.PropertyChanged -= this.ViewModelOnPropertyChanged;
            }
            if (oldViewModel == null)
            {
	            return;
            }
            this.viewModel = oldViewModel;
            this.viewModel.PropertyChanged += this.ViewModelOnPropertyChanged;
            this.UpdateMargins();
            this.UpdateHasError();
            this.UpdatePreviousValue();
            this.UpdateUnderline();
            // UpdateIsEnabled runs before UpdateReadonlyLabel, so for a read-only field the
            // placeholder or text colour chosen there overrides the enabled colour set on
            // ReadOnlyEntry.
            this.UpdateIsEnabled();
            this.UpdateReadonlyLabel();
        }

        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.viewModel == null)
            {
                return;
            }
            switch (e.PropertyName)
            {
                case nameof(ITextFieldViewModel.Text):
                    this.UpdatePreviousValue();
                    this.UpdateReadonlyLabel();
                    break;
                case nameof(ITextFieldViewModel.HasError):
                case nameof(ITextFieldViewModel.ErrorText):
                    this.UpdateHasError();
                    this.UpdateUnderline();
                    break;
                case nameof(ITextFieldViewModel.IsEnabled):
                    this.UpdateIsEnabled();
                    this.UpdateUnderline();
                    break;
                case nameof(ITextFieldViewModel.IsFocused):
                    // Keeps focus in sync both ways. EntryOnFocused and EntryOnUnfocused write
                    // IsFocused themselves, so when that write comes back here the two states
                    // already agree and neither branch runs, which stops a focus loop.
                    if (!this.viewModel.IsFocused && this.Entry.IsFocused)
                    {
                        this.Entry.Unfocus();
                    }
                    else if (this.viewModel.IsFocused && !this.Entry.IsFocused)
                    {
                        this.OnRequestFocus();
                    }

                    break;
            }
        }

        #endregion

        #region GUI Updates

        private void UpdateMargins()
        {
            if (this.viewModel == null)
            {
                return;
            }
            // With a trailing icon, the right padding shrinks from Scale1 to ScaleHalf, leaving
            // room for the icon.
            this.TextFieldFrame.Padding
                = this.viewModel.TrailingIconSource == null
                    ? new Thickness(Dimensions.Grid.Spacer.Scale1, 0, Dimensions.Grid.Spacer.Scale1, 0)
                    : new Thickness(Dimensions.Grid.Spacer.Scale1, 0, Dimensions.Grid.Spacer.ScaleHalf, 0);
        }

        private void UpdateHasError()
        {
            if (this.viewModel == null)
            {
                return;
            }

            this.DescriptionLabel.TextColor = this.viewModel.HasError ? Colors.Error : Colors.FontSecondary;
            if (this.viewModel.HasError)
            {
                this.HintLabel.Text = this.viewModel.ErrorText;
                this.HintLabel.HorizontalTextAlignment = TextAlignment.Start;
                this.HintLabel.TextColor = Colors.Error;
            }
            else
            {
                this.HintLabel.Text = this.viewModel.HelpText;
                this.HintLabel.HorizontalTextAlignment = TextAlignment.End;
                this.HintLabel.TextColor = Colors.FontSecondary;
            }
            // On iOS, an empty or blank hint keeps a fixed 14.5 height so the row does not
            // collapse; -1 returns the label to its natural height.
            if (Device.RuntimePlatform == Device.iOS)
            {
                this.HintLabel.HeightRequest = string.IsNullOrWhiteSpace(this.HintLabel.Text) ? 14.5 : -1;
            }
        }

        private void UpdatePreviousValue()
        {
            if (string.IsNullOrWhiteSpace(this.viewModel?.PreviousValue))
            {
                // Only widens the Entry when there is no previous value; nothing here narrows it
                // again once a previous value appears.
                this.Entry.HorizontalOptions = LayoutOptions.FillAndExpand;
            }
            // The previous value is shown only when it is not blank and differs from the current
            // text; object.Equals treats two nulls as equal.
            this.PreviousValueLabel.IsVisible = !string.IsNullOrWhiteSpace(this.viewModel?.PreviousValue) && !Equals(this.viewModel?.Text, this.viewModel?.PreviousValue);
        }

        private void UpdateIsEnabled()
        {
            if (this.viewModel == null)
            {
                return;
            }

            // Background alpha depends on IsEnabled, so it is repainted along with the text
            // colours.
            this.UpdateBackgroundColor();
            var newColor = this.viewModel.IsEnabled ? Colors.FontPrimary : Colors.FontSecondary;
            this.Entry.TextColor = newColor;
            this.ReadOnlyEntry.TextColor = newColor;
            this.Underline.IsVisible = this.viewModel.IsEnabled;
        }

        private void UpdateBackgroundColor()
        {
            if (this.viewModel == null)
            {
                return;
            }
            // The RGB of FieldBackgroundColor is kept and only the alpha changes: 1 when enabled,
            // 0.5 when disabled, and 0 when no colour has been set.
            var alpha = this.FieldBackgroundColor.IsDefault ? 0 : this.viewModel.IsEnabled ? 1 : 0.5;
            var newColor = new Color(this.FieldBackgroundColor.R, this.FieldBackgroundColor.G,
                this.FieldBackgroundColor.B, alpha);
            this.TextFieldFrame.Background = new SolidColorBrush(newColor);
        }

        private void UpdateUnderline()
        {
            if (this.viewModel == null)
            {
                return;
            }

            // Priority runs disabled, then error, then focus, then default. For example, a focused
            // field with an error gets the 2-high Error line rather than the black one.
            if (!this.viewModel.IsEnabled)
            {
                this.Underline.BackgroundColor = Colors.ShadowDefault;
                this.Underline.HeightRequest = 1;
            }
            else if (this.viewModel.HasError)
            {
                this.Underline.BackgroundColor = Colors.Error;
                this.Underline.HeightRequest = 2;
            }
            else if (this.Entry.IsFocused)
            {
                this.Underline.BackgroundColor = Color.Black;
                this.Underline.HeightRequest = 2;
            }
            else
            {
                this.Underline.BackgroundColor = Colors.ShadowDefault;
                this.Underline.HeightRequest = 1;
            }
        }

        private void UpdateReadonlyLabel()
        {
            // The read-only text is cleared whenever the field is not read-only.
            if (this.viewModel == null || !this.viewModel.IsReadOnly)
            {
                this.ReadOnlyEntry.Text = string.Empty;
                return;
            }

            if (string.IsNullOrWhiteSpace(this.viewModel.Text))
            {
                // Blank text shows the placeholder in the secondary colour, like a hint.
                this.ReadOnlyEntry.Text = this.viewModel.Placeholder ?? string.Empty;
                this.ReadOnlyEntry.TextColor = Colors.FontSecondary;
            }
            else
            {
                this.ReadOnlyEntry.Text = this.viewModel.Text ?? string.Empty;
                this.ReadOnlyEntry.TextColor = Colors.FontPrimary;
            }
        }

        #endregion

        #region Entry Callbacks

        private void EntryOnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.viewModel == null || !this.viewModel.IsEnabled)
            {
                return;
            }
            this.viewModel.TextChangedCommand?.Execute(this.viewModel.TextChangedCommandParameter);
            if (string.IsNullOrWhiteSpace(this.viewModel?.PreviousValue))
            {
                return;
            }

            // The space left for the Entry is TextInput's width minus the label's width and
            // margins. For example, 300 − (80 + 10 + 10) gives 200.
            double previousValueWidth = this.PreviousValueLabel.Width + this.PreviousValueLabel.Margin.Left + this.PreviousValueLabel.Margin.Right;
            double maxEntryLength = this.TextInput.Width - previousValueWidth;
            // With Entry margins of 0 and an Entry width of 200, the gap is 0, which is within
            // Scale1, so the Entry counts as full and the else branch records the current length,
            // say 12. If text later drops to 10 characters, 12 > 10 forces a new measure with
            // WidthRequest −1 so the Entry can shrink.
            if (Math.Abs(maxEntryLength - this.Entry.Margin.Left - this.Entry.Margin.Right - this.Entry.Width) > Dimensions.Grid.Spacer.Scale1
                || (this.maxTextLength != null && this.maxTextLength > this.viewModel.Text.Length))
            {
                this.Entry.WidthRequest = -1;
                this.Entry.InvalidateMeasureNonVirtual(InvalidationTrigger.SizeRequestChanged);
            }
            else
            {
                this.maxTextLength ??= this.viewModel.Text.Length;
            }

            // Once the text is shorter than the recorded length, the record is dropped so the next
            // fill is measured again.
            if (this.maxTextLength > this.viewModel.Text.Length)
            {
                this.maxTextLength = null;
            }
        }

        private void EntryOnFocused(object sender, FocusEventArgs e)
        {
            if (this.viewModel == null)
            {
                return;
            }
            // UpdateUnderline reads Entry.IsFocused, which already reflects the new focus state
            // when this event fires.
            this.UpdateUnderline();
            this.viewModel.IsFocused = true;
            // Focus commands get a null parameter, unlike the text commands, which pass their
            // configured parameters.
            this.viewModel.FocusChangedCommand?.Execute(null);
        }

        private void EntryOnUnfocused(object sender, FocusEventArgs e)
        {
            if (this.viewModel == null)
            {
                return;
            }
            this.UpdateUnderline();
            this.viewModel.IsFocused = false;
            this.viewModel.FocusChangedCommand?.Execute(null);
        }

        private void EntryOnCompleted(object sender, EventArgs e)
        {
            // Completion is ignored while the field is disabled, just as text changes are.
            if (this.viewModel == null || !this.viewModel.IsEnabled)
            {
                return;
            }
            this.viewModel.TextCompletedCommand?.Execute(this.viewModel.TextCompletedCommandParameter);
        }

        private void TextFieldOnTapped(object sender, EventArgs e)
            => this.OnRequestFocus();

        protected virtual void OnRequestFocus()
        {
            // An Entry with no width is given a small WidthRequest of 2 before Focus is called.
            if (this.Entry.Width <= 0.0)
            {
                this.Entry.WidthRequest = 2;
            }

            this.Entry.Focus();
        }

        #endregion
    }
}
