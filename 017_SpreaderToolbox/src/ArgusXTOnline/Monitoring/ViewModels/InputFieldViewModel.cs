/*
 * Wraps an editable text in a ValidatableObject with a caption and unit, and tracks whether the
 * text differs from its starting value. With autoValidate on, every change of the wrapped Value
 * announces Modified and re-runs validation. Subclasses add rules through AddValidationRule and
 * react to results by overriding OnValidationFinished.
 */
using System.ComponentModel;
using System.Linq;
using SpreaderToolbox.ViewModels;
using Xamarin.Forms;
using SpreaderToolbox.ArgusXTOnline.Common.Validation;
using SpreaderToolbox.ArgusXTOnline.Common.Views;

namespace SpreaderToolbox.ArgusXTOnline.Monitoring.ViewModels
{
    public class InputFieldViewModel : Prism.Mvvm.BindableBase, IModifiable, IValidatable
    {
        private readonly bool _autoValidate;
        private string _initialText;

        public InputFieldViewModel(string caption, string text, string unit, bool autoValidate = true)
        {
            _caption = caption;
            Text = new ValidatableObject<string>(text);
            _initialText = text;

            _unit = unit;

            _autoValidate = autoValidate;
            // Subscribing after the initial text is set means construction itself does not trigger
            // validation.
            Text.PropertyChanged += OnTextChanged;
        }

        private void OnTextChanged(object sender, PropertyChangedEventArgs e)
        {
            // With autoValidate off, edits announce neither Modified nor the validation state, and
            // the owner has to call Validate itself.
            if (!_autoValidate)
                return;

            if (e.PropertyName != nameof(Text.Value))
                return;

            RaisePropertyChanged(nameof(Modified));
            Validate();
        }

        private string _caption;
        public string Caption
        {
            get => _caption;
            set => SetProperty(ref _caption, value);
        }

        public ValidatableObject<string> Text { get; }

        private string _unit;
        public string Unit
        {
            get => _unit;
            set => SetProperty(ref _unit, value);
        }

        public bool Modified => _initialText != Text.Value;

        public bool IsValid => Text.IsValid;

        public string ErrorText => Text.Errors.FirstOrDefault() ?? string.Empty;

        public bool Validate()
        {
            bool isValid = Text.Validate();

            // IsValid and ErrorText are computed from Text, so they are announced here after each
            // run.
            RaisePropertyChanged(nameof(IsValid));
            RaisePropertyChanged(nameof(ErrorText));

            OnValidationFinished(isValid);
            return isValid;
        }

        protected virtual void OnValidationFinished(bool isValid)
        {
        }

        protected void AddValidationRule(IValidationRule<string> rule)
        {
            Text.Validations.Add(rule);
        }
    }
}
