/*
 * Provides the shared state and behaviour of a login screen. Derived classes supply the texts
 * through abstract properties, and the base builds a navigation bar, a username field, a password
 * field and three buttons from them. The fields' commands call back into this class, so each text
 * edit clears the error flag, recomputes whether the primary button is enabled and refreshes that
 * field's trailing icon. HasError is the one shared flag: setting it copies the value to both
 * fields and re-evaluates the primary button. Derived screens can hook in by overriding the
 * virtual handlers, the validation and the enablement check.
 */
using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.Svg;
using Selviria.IoM.UIFramework.ViewModels.Buttons;
using Selviria.IoM.UIFramework.ViewModels.NavigationBar;
using CommunityToolkit.Mvvm.ComponentModel;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.ViewModels.Login
{
    public abstract class BaseLoginViewModel : ObservableObject, ILoginViewModel
    {
        public abstract string PrimaryButtonText { get; }
        public abstract string SecondaryButtonText { get; }
        public abstract string TertiaryButtonText { get; }
        public abstract string Title { get; }
        public abstract string Description { get; }
        public abstract string UsernameDescription { get; }
        public abstract string PasswordDescription { get; }

        /// <summary>
        /// A new icon image in the error colour is built on every read.
        /// </summary>
        public ImageSource ErrorImageSource => Icons.ERROR_TRIANGLE.ToIconFont("UIFrameworkIcons", Colors.Error);
        public IButtonViewModel PrimaryButtonItem { get; }
        public IButtonViewModel SecondaryButtonItem { get; }
        public IButtonViewModel TertiaryButtonItem { get; }

        /// <summary>
        /// Virtual so a derived screen can show another logo; the default loads the SVG from this
        /// class's assembly and builds a new source on each read.
        /// </summary>
        public virtual ImageSource LogoImageSource
        {
            get
            {
                const string path = "logo_my_selviria.svg";
                var assembly = typeof(BaseLoginViewModel).Assembly;

                return SvgImageSource.Create(path, null, null, assembly);
            }
        }

        public INavigationBarViewModel NavigationBarItem { get; }
        public ITextFieldViewModel UserTextField { get; }
        public ITextFieldViewModel PasswordTextField { get; }

        /// <summary>
        /// Static, so one pair of eye icons is shared by every login view model and is visible to
        /// derived classes.
        /// </summary>
        protected static readonly ImageSource SHOW_PASSWORD_IMAGE_SOURCE = Icons.VISIBILITY.ToIconFont("UIFrameworkIcons", Colors.Primary);
        protected static readonly ImageSource HIDE_PASSWORD_IMAGE_SOURCE = Icons.VISIBILITY_OFF.ToIconFont("UIFrameworkIcons", Colors.Primary);
        private readonly ImageSource clearImageSource = Icons.CLOSE.ToIconFont("UIFrameworkIcons", Colors.Primary);
        /// <summary>
        /// Starts false and becomes true after the first toggle of password visibility, which
        /// limits the Android step below to that first switch.
        /// </summary>
        private bool isPasswordChangedFirstTime;
        private string error = string.Empty;
        private bool hasError;

        public string Error
        {
            get => error;
            set => SetProperty(ref error, value);
        }

        public bool HasError
        {
            get => hasError;
            set
            {
                // SetProperty returns false when the value is unchanged, so the fields and the
                // button are only updated on a real change.
                if (!SetProperty(ref hasError, value))
                {
                    return;
                }

                PasswordTextField.HasError = hasError;
                UserTextField.HasError = hasError;
                UpdateIsPrimaryEnabled();
            }
        }

        /// <summary>
        /// The abstract texts are read here, during base construction, so overrides must return
        /// their values before the derived constructor body has run; the bar, fields and buttons
        /// keep these first values.
        /// </summary>
        protected BaseLoginViewModel()
        {
            NavigationBarItem = new NavigationBarViewModel(Title);

            UserTextField = new TextFieldViewModel(description: UsernameDescription,
                                                   returnType: ReturnType.Next)
            {
                TrailingIconCommand = new Command(OnClearUsername),
                TextChangedCommand = new Command(OnUsernameChanged),
                FocusChangedCommand = new Command(OnUsernameFocusChanged)
            };

            PasswordTextField = new TextFieldViewModel(description: PasswordDescription,
                                                       isPassword: true)
            {
                TrailingIconCommand = new Command(OnPasswordIsPasswordChanged),
                TextChangedCommand = new Command(OnPasswordTextChanged)
            };

            // The primary button starts disabled because both fields start empty;
            // UpdateIsPrimaryEnabled turns it on once both hold text.
            PrimaryButtonItem = new ButtonViewModel(PrimaryButtonText)
            {
                IsEnabled = false
            };
            SecondaryButtonItem = new ButtonViewModel(SecondaryButtonText);
            TertiaryButtonItem = new ButtonViewModel(TertiaryButtonText);
        }

        /// <summary>
        /// Order matters: clearing the error first lets the enablement check see HasError as false,
        /// and the icon update reads the new text.
        /// </summary>
        private void OnPasswordTextChanged()
        {
            ValidateOnTextChanged();
            UpdateIsPrimaryEnabled();
            UpdatePasswordTrailingIcon();
        }

        protected void OnPasswordIsPasswordChanged()
        {
            PasswordTextField.IsPassword = !PasswordTextField.IsPassword;

            // UPDATE CAN SHOW FEATURE NOT WORKING
            if (!PasswordTextField.IsPassword && !isPasswordChangedFirstTime && Device.RuntimePlatform == Device.Android)
            {
                // On Android the first switch to visible text is pushed through an extra true then
                // false assignment, giving the view two more change notifications; later toggles
                // skip it because the flag is set below.
                PasswordTextField.IsPassword = true;
                PasswordTextField.IsPassword = false;
            }

            isPasswordChangedFirstTime = true;
            UpdatePasswordTrailingIcon();
        }

        private void UpdatePasswordTrailingIcon()
        {
            // With blank text there is nothing to reveal, so no eye icon is shown.
            if (string.IsNullOrWhiteSpace(PasswordTextField.Text))
            {
                PasswordTextField.TrailingIconSource = null;
                return;
            }

            // Masked text shows the show icon and visible text shows the hide icon.
            PasswordTextField.TrailingIconSource = PasswordTextField.IsPassword ? SHOW_PASSWORD_IMAGE_SOURCE : HIDE_PASSWORD_IMAGE_SOURCE;
        }

        protected virtual void OnClearUsername()
        {
            UserTextField.Text = null;
        }

        protected virtual void OnUsernameChanged()
        {
            ValidateOnTextChanged();
            UpdateIsPrimaryEnabled();
            UpdateUsernameTrailingIcon();
        }

        protected virtual void OnUsernameFocusChanged()
        {
            UpdateUsernameTrailingIcon();
        }

        private void UpdateUsernameTrailingIcon()
        {
            // The clear icon appears only when the field is focused and holds non-blank text;
            // losing focus or blanking the value removes it.
            if (!UserTextField.IsFocused)
            {
                UserTextField.TrailingIconSource = null;
                return;
            }

            if (string.IsNullOrWhiteSpace(UserTextField.Text))
            {
                UserTextField.TrailingIconSource = null;
                return;
            }

            UserTextField.TrailingIconSource = clearImageSource;
        }

        /// <summary>
        /// The base rule only clears the error on each edit; overrides can set HasError from their
        /// own checks.
        /// </summary>
        protected virtual void ValidateOnTextChanged()
        {
            HasError = false;
        }

        protected virtual void UpdateIsPrimaryEnabled()
        {
            // All three conditions must hold: with username "user1" and password "  " the button
            // stays disabled, because whitespace-only text counts as empty.
            PrimaryButtonItem.IsEnabled = !HasError && !string.IsNullOrWhiteSpace(UserTextField.Text) && !string.IsNullOrWhiteSpace(PasswordTextField.Text);
        }
    }
}
