/*
 * Gates first use on accepting two legal texts. Each toggle setter recomputes enabledButton, so
 * the button is on only while both toggles are on. navigateToPrivacyOrCondition opens
 * LegalTextPage with the chosen text type. nextCommand stores the disclaimer flag through the
 * property service and then goes home. Both command properties build a new Command on every read.
 */
using Prism.Navigation;
using Prism.Services;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Resx;
using SpreaderToolbox.Services.System;
using System;
using Xamarin.Forms;

namespace SpreaderToolbox.ViewModels
{
    public class LegalPageViewModel : BaseViewModel
    {
        private readonly IPropertyService _propertyService;

        public LegalPageViewModel(
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            INavigationStackService navigationStackService,
            IPropertyService propertyService)
            : base(navigationService, pageDialogService, navigationStackService)
        {
            _propertyService = propertyService;
        }

        public bool privacyToggled
        {
            get => _privacyToggled;
            set
            {
                SetProperty(ref _privacyToggled, value);
                // Runs after SetProperty so it reads the new value. For example, privacy on with
                // condition still off gives false, and turning condition on then gives true.
                enabledButton = conditionToggled && privacyToggled;
            }
        }

        public bool conditionToggled
        {
            get => _conditionToggled;
            set
            {
                SetProperty(ref _conditionToggled, value);
                enabledButton = conditionToggled && privacyToggled;
            }
        }

        public bool enabledButton
        {
            get => _enabledButton;
            set => SetProperty(ref _enabledButton, value);
        }

        public ImageSource logoSource =>
            ImageSource.FromResource("SpreaderToolbox.Resources.Diverses.myspreader_logo.png");

        public Command<int> navigateToPrivacyOrCondition
        {
            get
            {
                return new Command<int>(async (x) =>
                {
                    // x is the command parameter from the view and is passed on as text_type.
                    // is_initial is always true from this page.
                    parameters = NavigationParameterService.AddOrUpdateParameter(parameters, "text_type", x);
                    parameters = NavigationParameterService.AddOrUpdateParameter(parameters, "is_initial", true);
                    // The parameters field, shared through the base view model, carries these two
                    // values when NavigateTo runs.
                    await NavigateTo("LegalTextPage").ConfigureAwait(true);
                });
            }
        }

        public Command nextCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // The flag is stored under the localized DisclaimerText resource as its key.
                    // It is awaited before NavigateHome, so it is saved before the home page
                    // loads.
                    await _propertyService.StoreBoolValue(AppResources.DisclaimerText, true).ConfigureAwait(true);
                    await NavigateHome();
                });
            }
        }

        private bool _privacyToggled;
        private bool _conditionToggled;
        private bool _enabledButton;
    }
}
