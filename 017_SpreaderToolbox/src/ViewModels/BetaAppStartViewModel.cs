/*
 * Drives a screen with a navigation bar, one code text field and a confirm button. The button is
 * enabled only while the text is not blank and at least eight characters long. Editing clears the
 * field's error, and the trailing icon toggles masking of the text. The class derives from
 * BindableBase directly, not from BaseViewModel, so it has none of the shared navigation helpers.
 */
#nullable disable
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.ViewModels;
using Selviria.IoM.UIFramework.ViewModels.Buttons;
using Selviria.IoM.UIFramework.ViewModels.NavigationBar;
using CommunityToolkit.Mvvm.Input;
using Prism.Mvvm;
using System.Threading;
using System.Threading.Tasks;
using SpreaderToolbox.API;
using SpreaderToolbox.API.Definitions;
using SpreaderToolbox.Services;
using SpreaderToolbox.Core.Services;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;

namespace SpreaderToolbox.ViewModels
{
    public class BetaAppStartViewModel : BindableBase
    {
        private readonly IBasicNavigationService basicNavigationService;
        private readonly IIdentifiableService identifiableService;
        private readonly IPropertyService propertyService;
        private readonly ISelmeRoApi api;

        private readonly string appVersion;

        /// <summary>
        /// Records that the trailing icon has been tapped at least once. After that, the Android
        /// reassignment in OnTrailingIconClick is skipped.
        /// </summary>
        private bool isTrailingIconChangedFirstTime = false;

        public INavigationBarViewModel NavigationBarItem { get; }
        public ITextFieldViewModel TextFieldItem { get; }
        public IButtonViewModel ConfirmButton { get; }

        public BetaAppStartViewModel(
            IBasicNavigationService basicNavigationService,
            IApiFactory apiFactory,
            IIdentifiableService identifiableService,
            IPropertyService propertyService,
            IVersionTracking versionTracking
        )
        {
            this.basicNavigationService = basicNavigationService;
            this.identifiableService = identifiableService;
            this.propertyService = propertyService;

            api = apiFactory.Create<ISelmeRoApi>();

            appVersion = versionTracking.CurrentVersion;

            NavigationBarItem = new NavigationBarViewModel(Resx.AppResources.BetaTitle);

            TextFieldItem = new TextFieldViewModel(null, null, Resx.AppResources.BetaCode)
            {
                ErrorText = Resx.AppResources.BetaCodeError,
                TrailingIconCommand = new RelayCommand(OnTrailingIconClick),
                TextChangedCommand = new RelayCommand(OnBetaTextChanged)
            };

            // Stays disabled until OnBetaTextChanged sees valid input.
            ConfirmButton = new ButtonViewModel(Resx.AppResources.BetaCodeConfirm)
            {
                IsEnabled = false,
                ClickCommand = new AsyncRelayCommand(HandleConfirm)
            };
        }

        private void OnTrailingIconClick()
        {
            TextFieldItem.IsPassword = !TextFieldItem.IsPassword;

            // Only on Android, and only on the first tap that reveals the text, IsPassword is set
            // back to true and then to false. The field ends up revealed after two further
            // changes.
            if (!TextFieldItem.IsPassword &&  !isTrailingIconChangedFirstTime && Device.RuntimePlatform == Device.Android)
            {
                TextFieldItem.IsPassword = true;
                TextFieldItem.IsPassword = false;
            }


            isTrailingIconChangedFirstTime = true;
            UpdateBetaKeyTrailingIcon();
        }

        private void UpdateBetaKeyTrailingIcon()
        {
            // No icon while the field is empty or blank.
            if (string.IsNullOrWhiteSpace(TextFieldItem.Text))
            {
                TextFieldItem.TrailingIconSource = null;
                return;
            }

            // The visibility icon is shown while the text is masked, and the visibility-off icon
            // while it is shown.
            TextFieldItem.TrailingIconSource = TextFieldItem.IsPassword
                ? SHOW_PASSWORD_IMAGE_SOURCE
                : HIDE_PASSWORD_IMAGE_SOURCE;
        }

        private void OnBetaTextChanged()
        {
            TextFieldItem.HasError = false;
            // "abcdefg" (7 characters) leaves the button disabled and "abcdefgh" (8) enables it.
            // Spaces count toward the length once any non-blank character is present.
            ConfirmButton.IsEnabled = !string.IsNullOrWhiteSpace(TextFieldItem.Text)
                && !(TextFieldItem.Text.Length < 8);

            UpdateBetaKeyTrailingIcon();
        }

        private async Task HandleConfirm(CancellationToken cancellationToken)
        {
            ConfirmButton.IsLoading = true;

            await Task.CompletedTask;

            ConfirmButton.IsLoading = false;
        }

        /// <summary>
        /// Static, so both 24-point icons in the primary colour are built once and shared by every
        /// instance.
        /// </summary>
        private static readonly ImageSource SHOW_PASSWORD_IMAGE_SOURCE
            = Icons.VISIBILITY.ToIconFont(size: 24, color: Colors.Primary);
        private static readonly ImageSource HIDE_PASSWORD_IMAGE_SOURCE
           = Icons.VISIBILITY_OFF.ToIconFont(size: 24, color: Colors.Primary);
    }
}
