/*
 * Holds the bindable state of a text input field. Setup values such as the icons, description,
 * keyboard and return key are given once to the constructor, while text, focus, error, visibility
 * and similar state raise PropertyChanged on change. Commands and their parameters are plain
 * settable properties that a view can invoke on focus change, trailing icon tap, text change,
 * completion or return; they raise no notification. IsReadOnly is derived from both the enabled
 * flag and its own stored flag.
 */
using System.ComponentModel;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.ViewModels
{
    public class TextFieldViewModel : ObservableObject, ITextFieldViewModel
    {
        /// <inheritdoc/>
        public ImageSource LeadingIconSource { get; }

        /// <inheritdoc/>
        public ImageSource TrailingIconSource
        {
            // The trailing icon stays settable after construction so an owner can swap it as state
            // changes, as the login screen does.
            get => _trailingIconSource;
            set => SetProperty(ref _trailingIconSource, value);
        }

        /// <inheritdoc/>
        public string Description { get; }

        /// <inheritdoc/>
        public string TrailingText { get; }

        /// <inheritdoc/>
        public string PreviousValue { get; }

        /// <inheritdoc/>
        public Keyboard Keyboard { get; }

        /// <inheritdoc/>
        public ReturnType ReturnType { get; }

        /// <inheritdoc/>
        public string Text
        {
            get => _text;
            set => SetProperty(ref _text, value);
        }

        /// <inheritdoc/>
        public string Placeholder
        {
            get => _placeholder;
            set => SetProperty(ref _placeholder, value);
        }

        /// <inheritdoc/>
        public string HelpText
        {
            get => _helpText;
            set => SetProperty(ref _helpText, value);
        }

        /// <inheritdoc/>
        public string ErrorText
        {
            get => _errorText;
            set => SetProperty(ref _errorText, value);
        }

        /// <inheritdoc/>
        public bool IsPassword
        {
            get => _isPassword;
            set => SetProperty(ref _isPassword, value);
        }

        /// <inheritdoc/>
        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                // IsReadOnly depends on this flag, so a real change also notifies IsReadOnly.
                if (SetProperty(ref _isEnabled, value))
                {
                    OnPropertyChanged(nameof(IsReadOnly));
                }
            }
        }

        /// <inheritdoc/>
        public bool IsFocused
        {
            get => _isFocused;
            set => SetProperty(ref _isFocused, value);
        }

        /// <inheritdoc/>
        public bool HasError
        {
            get => _hasError;
            set => SetProperty(ref _hasError, value);
        }

        /// <inheritdoc/>
        public bool IsReadOnly {
            // Read-only whenever the field is disabled or marked read-only: with IsEnabled false,
            // setting IsReadOnly to false still reads true, and enabling the field again exposes
            // the stored flag.
            get => !_isEnabled || _isReadOnly;
            set => SetProperty(ref _isReadOnly, value);
        }

        /// <inheritdoc/>
        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }

        /// <inheritdoc/>
        public ICommand FocusChangedCommand { get; set; }

        /// <inheritdoc/>
        public ICommand TrailingIconCommand { get; set; }

        /// <inheritdoc/>
        public ICommand TextChangedCommand { get; set; }

        /// <inheritdoc/>
        public ICommand TextCompletedCommand { get; set; }

        /// <inheritdoc/>
        public ICommand ReturnCommand { get; set; }

        /// <inheritdoc/>
        public object TrailingIconCommandParameter { get; set; }

        /// <inheritdoc/>
        public object TextChangedCommandParameter { get; set; }

        /// <inheritdoc/>
        public object TextCompletedCommandParameter { get; set; }

        /// <inheritdoc/>
        public object ReturnCommandParameter { get; set; }

        private ImageSource _trailingIconSource;
        private string _text;
        private string _placeholder;
        private string _helpText;
        private string _errorText;
        private bool _isPassword;
        /// <summary>
        /// Fields start enabled and visible, and all text values start null.
        /// </summary>
        private bool _isEnabled = true;
        private bool _isFocused;
        private bool _hasError;
        private bool _isReadOnly;
        private bool _isVisible = true;

        /// <summary>
        /// Every argument is optional; a null keyboard becomes Keyboard.Default, and the setup
        /// values cannot change afterwards because their properties have no setters.
        /// </summary>
        public TextFieldViewModel(
            ImageSource leadingIconSource = null,
            ImageSource trailingIconSource = null,
            string description = null,
            string trailingText = null,
            string previousValue = null,
            bool isPassword = false,
            Keyboard keyboard = null,
            ReturnType returnType = ReturnType.Default)
        {
            LeadingIconSource = leadingIconSource;
            TrailingIconSource = trailingIconSource;
            Description = description;
            TrailingText = trailingText;
            PreviousValue = previousValue;
            IsPassword = isPassword;
            Keyboard = keyboard ?? Keyboard.Default;
            ReturnType = returnType;
        }
    }
}
