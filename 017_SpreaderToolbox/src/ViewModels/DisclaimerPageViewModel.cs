/*
 * Backs the disclaimer screen, where the user must tick both the privacy and the terms checkbox
 * before the continue button is enabled. Both checkboxes share one lazily built toggle command,
 * and the command parameter picks which box flips. Each checkbox's info icon opens one of two
 * legal-text bottom sheets, which are built once in the constructor and reused. Continue records
 * acceptance against the app version read at construction, and only then hands control to the
 * navigation service.
 */
using System;
using System.Windows.Input;
using Selviria.IoM.UIFramework;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Prism.Navigation;
using Prism.Services;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Resources;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.Enum;
using SpreaderToolbox.Services;
using SpreaderToolbox.ViewModels.SystemFolder;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;

namespace SpreaderToolbox.ViewModels
{
    using System.Threading.Tasks;
    using Selviria.IoM.UIFramework.Commands;
    using Selviria.IoM.UIFramework.Extensions;
    using Selviria.IoM.UIFramework.ViewModels;
    using Selviria.IoM.UIFramework.ViewModels.CheckboxAndRadio;
    using Selviria.IoM.UIFramework.ViewModels.NavigationBar;
    using Selviria.IoM.UIFramework.ViewModels.Overlays;
    using Selviria.IoM.UIFramework.Services;

    public class DisclaimerPageViewModel : ObservableObject
    {
        /// <summary>
        /// Backing field for ToggleCommand; it stays null until the getter first runs inside the
        /// constructor.
        /// </summary>
        private RelayCommand<LegalTextType> toggleCommand;

        private readonly IPropertyService propertyService;
        private readonly IBasicNavigationService basicNavigationService;
        private readonly IOverlayService _dialogService;
        /// <summary>
        /// Built once and reused every time the privacy info icon is tapped.
        /// </summary>
        private readonly LegalTextPageViewModel privacyPolicyBottomSheet;
        private readonly LegalTextPageViewModel termsOfUseBottomSheet;
        /// <summary>
        /// Read once from version tracking, so the stored acceptance is tied to the version that
        /// was running when this page was created.
        /// </summary>
        private readonly string appVersion;

        public ICheckboxViewModel PrivacyCheckBoxItem { get; }

        public ICheckboxViewModel TermOfUseCheckBoxItem { get; }

        public ImageSource LogoImageSource { get; set; }

        /// <summary>
        /// Computed with no backing field, so bindings only refresh it when OnToggle raises the
        /// notification for it.
        /// </summary>
        public bool EnabledButton => PrivacyCheckBoxItem.IsSelected && TermOfUseCheckBoxItem.IsSelected;

        public DisclaimerPageViewModel(
            IPageDialogService pageDialogService,
            INavigationStackService navigationStackService,
            IPropertyService propertyService,
            IReportService reportService,
            IBrowser browser,
            IEmail email,
            IBasicNavigationService basicNavigationService,
            IHtmlResourceLoader htmlResourceLoader,
            IVersionTracking versionTracking,
            IOverlayService dialogService)
        {
            this.propertyService = propertyService;
            this.basicNavigationService = basicNavigationService;
            _dialogService = dialogService;

            // The current version is stored with the acceptance in ContinueCommand.
            appVersion = versionTracking.CurrentVersion;

            LogoImageSource = ResourceLoader.Splash;
            // Privacy starts ticked and terms unticked, so EnabledButton begins false until the
            // user ticks terms.
            PrivacyCheckBoxItem =
                new CheckboxViewModel(
                    title: Resx.AppResources.LegalPagePrivacyText,
                    orientation: CheckboxOrRadioOrientation.LEADING,
                    trailingImageSource: Icons.INFO.ToIconFont())
                {
                    IsSelected = true,
                    TrailingImageCommand = new AsyncRelayCommand<LegalTextType>(OnShowBottomSheet),
                    TrailingImageCommandParameter = LegalTextType.PRIVACY,
                    ToggledCommand = ToggleCommand,
                    ToggledCommandParameter = LegalTextType.PRIVACY
                };

            TermOfUseCheckBoxItem =
                new CheckboxViewModel(
                    title: Resx.AppResources.LegalPageConditionOfUseText,
                    orientation: CheckboxOrRadioOrientation.LEADING,
                    trailingImageSource: Icons.INFO.ToIconFont())
                {
                    IsSelected = false,
                    TrailingImageCommand = new AsyncRelayCommand<LegalTextType>(OnShowBottomSheet),
                    TrailingImageCommandParameter = LegalTextType.TERMS,
                    ToggledCommand = ToggleCommand,
                    ToggledCommandParameter = LegalTextType.TERMS
                };

            // Both sheets get the same services, differ only in title and TextType, and have a
            // close icon in their navigation bar.
            privacyPolicyBottomSheet =
                new LegalTextPageViewModel(
                    pageDialogService,
                    navigationStackService,
                    basicNavigationService,
                    reportService,
                    browser,
                    email,
                    htmlResourceLoader,
                    dialogService)
                {
                    NavigationBarViewModel =
                    new NavigationBarViewModel(Resx.AppResources.LegalPagePrivacyText)
                    {
                        TrailingImageSource = Icons.CLOSE.ToIconFont(),
                        TrailingCommand = new OverlayCommand(null, null, OverlayCloseType.CLOSE_AFTER)
                    },
                    TextType = LegalTextType.PRIVACY
                };
            termsOfUseBottomSheet =
                new LegalTextPageViewModel(
                    pageDialogService,
                    navigationStackService,
                    basicNavigationService,
                    reportService,
                    browser,
                    email,
                    htmlResourceLoader,
                    dialogService)
                {
                    NavigationBarViewModel =
                    new NavigationBarViewModel(Resx.AppResources.LegalPageConditionOfUseText)
                    {
                        TrailingImageSource = Icons.CLOSE.ToIconFont(),
                        TrailingCommand = new OverlayCommand(null, null, OverlayCloseType.CLOSE_AFTER)
                    },
                    TextType = LegalTextType.TERMS
                };
        }

        public ICommand ToggleCommand
        {
            get
            {
                // The ??= creates the command on first read only, so both checkboxes receive the
                // same instance.
                return toggleCommand ??= new RelayCommand<LegalTextType>(type =>
                {
                    switch (type)
                    {
                        case LegalTextType.TERMS:
                            OnToggle(TermOfUseCheckBoxItem);
                            break;
                        case LegalTextType.PRIVACY:
                            OnToggle(PrivacyCheckBoxItem);
                            break;
                        // Any other LegalTextType value is ignored and changes no state.
                        default:
                            break;
                    }
                });
            }
        }

        private void OnToggle(ICheckboxViewModel item)
        {
            // A disabled checkbox keeps its state and raises no notification.
            if (!item.IsEnabled)
            {
                return;
            }

            item.IsSelected = !item.IsSelected;
            // Without this, the continue button would keep its old enabled state after a tick
            // changes.
            OnPropertyChanged(nameof(EnabledButton));
        }

        private Task OnShowBottomSheet(LegalTextType type)
        {
            // Every value other than PRIVACY, TERMS included, selects the terms sheet.
            LegalTextPageViewModel dialog = type == LegalTextType.PRIVACY ? privacyPolicyBottomSheet : termsOfUseBottomSheet;
            return _dialogService.ShowOverlay(dialog);
        }

        /// <summary>
        /// Each read of this property builds a new AsyncRelayCommand.
        /// </summary>
        public AsyncRelayCommand ContinueCommand => new AsyncRelayCommand(async () =>
        {
            // ConfigureAwait(true) resumes on the captured context, so navigation starts only
            // after the acceptance has been stored.
            await propertyService.StoreDisclaimer(appVersion, true).ConfigureAwait(true);
            await basicNavigationService.OnContinueAfterDisclaimer();
        });
    }
}
