/*
 * Builds the settings screen as one flat list of section headers and cells, and routes taps on
 * those cells to page navigation, email composition or toggling report settings. When the page is
 * navigated to, CreateItemsList awaits the account section, whose content depends on whether the
 * authentication wrapper returns a user, then appends the support, legal and improvement sections
 * and raises a change notification so the bound list refreshes. Each cell carries its own tap or
 * switch command. The legal cells share one command shape and differ only in the LegalTextType
 * they pass. Switch cells flip the report service flags and then re-raise the matching properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using CommunityToolkit.Mvvm.Input;
using Prism.Navigation;
using Prism.Services;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Enum;
using SpreaderToolbox.Resx;
using Xamarin.Forms;
using SpreaderToolbox.Services.System;
using Selviria.IoM.AppFramework.Authentication;
using Selviria.IoM.AppFramework.Core.Logging;
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.Commands;
using Selviria.IoM.UIFramework.Enums;
using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.Services;
using Selviria.IoM.UIFramework.ViewModels;
using Selviria.IoM.UIFramework.ViewModels.Buttons;
using Selviria.IoM.UIFramework.ViewModels.Overlays;
using Selviria.IoM.UIFramework.ViewModels.Section;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.Services;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;
using ISectionHeaderCellViewModel = Selviria.IoM.UIFramework.ViewModels.Section.ISectionHeaderCellViewModel;
using SectionHeaderCellViewModel = Selviria.IoM.UIFramework.ViewModels.Section.SectionHeaderCellViewModel;
using SectionItemCellViewModel = Selviria.IoM.UIFramework.ViewModels.Section.SectionItemCellViewModel;

namespace SpreaderToolbox.ViewModels.SettingsFolder
{
    /// <summary>
    /// Settings page view model; it inherits back navigation, the page dialog service,
    /// ReportService, NavigateTo and the parameters collection from its base class.
    /// </summary>
    public class SettingsPageViewModel : BaseBackNavigationViewModel
    {
        private readonly ILogger _logger;
        private readonly IOverlayService _uiFrameworkDialogService;
        private readonly IAuthenticationServiceWrapper _authenticationServiceWrapper;
        private readonly IEmail _email;

        /// <summary>
        /// These three commands are created once in the constructor, so every rebuild of the list
        /// reuses the same instances.
        /// </summary>
        private ICommand NavigateToAccountDetailsCommand;
        private ICommand NavigateToLicensesCommand;
        private ICommand NavigateToLoginPageCommand;

        /// <summary>
        /// Each read of this property creates a new command, so every legal cell gets its own
        /// instance. The LegalTextType is written under TEXT_TYPE into the parameters collection
        /// before NavigateTo runs, which is why the assignment must come first.
        /// </summary>
        private ICommand NavigateToLegalPage =>
            new AsyncRelayCommand<LegalTextType>(async x =>
            {
                parameters = NavigationParameterService.AddOrUpdateParameter(parameters, "TEXT_TYPE", x);
                await NavigateTo(nameof(Views.SystemFolder.LegalTextPage));
            });

        #region Public properties

        public override string PageTitle => AppResources.Settings;

        /// <summary>
        /// A new arrow ImageSource is produced on each read, at size 24, unlike the 32-point
        /// leading icons.
        /// </summary>
        private ImageSource NavigateImageSource =>
            Selviria.IoM.UIFramework.Icons.ARROW_RIGHT.ToIconFont("UIFrameworkIcons", size: 24);

        /// <summary>
        /// Stays null until OnNavigatedTo assigns it; any binding read before then sees null.
        /// </summary>
        public IList<object> SectionItems { get; set; } = null!;

        /// <summary>
        /// Reads through to the report service on every get and is not cached, so raising
        /// PropertyChanged after a toggle shows the new value.
        /// </summary>
        public bool SendCrashReport => ReportService.CrashReportsEnabled;

        public bool SendAppAnalytics => ReportService.AnalyticsEnabled;

        /// <summary>
        /// Captured once at construction; it does not change while the view model lives.
        /// </summary>
        public string AppVersion { get; }

        #endregion

        public SettingsPageViewModel(IPageDialogService dialogService,
            INavigationStackService navigationStackService,
            ILoggerFactory loggerFactory,
            IReportService reportService,
            IOverlayService uiFrameworkDialogService,
            IAuthenticationServiceWrapper authenticationServiceWrapper,
            IBasicNavigationService basicNavigationService,
            IEmail email,
            IVersionTracking versionTracking)
            : base(dialogService, navigationStackService, reportService)
        {
            _logger = loggerFactory.CreateLogger(this);
            _uiFrameworkDialogService = uiFrameworkDialogService;
            _authenticationServiceWrapper = authenticationServiceWrapper;
            _email = email;
            AppVersion = versionTracking.CurrentVersion;

            NavigateToAccountDetailsCommand = new AsyncRelayCommand(NavigateToAccountDetails);
            NavigateToLicensesCommand = new AsyncRelayCommand(NavigateToLicenses);
            // The basic navigation service is only captured by this lambda and is not kept in a
            // field.
            NavigateToLoginPageCommand = new AsyncRelayCommand(async () => { await basicNavigationService.NavigateToLogin(); });
        }

        /// <summary>
        /// The list is rebuilt on every navigation to this page, so the account section follows
        /// login-state changes, for example after returning from the login page. SectionItems has a
        /// plain setter, so the explicit RaisePropertyChanged is what makes the view refresh.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            SectionItems = await CreateItemsList();
            RaisePropertyChanged(nameof(SectionItems));
        }

        /// <summary>
        /// Header style with top spacing and no divider; the logged-out account header uses the
        /// opposite settings.
        /// </summary>
        private static ISectionHeaderCellViewModel CreateHeader(string title)
        {
            return new SectionHeaderCellViewModel(title)
            {
                HasDivider = false,
                HasTopSpacing = true
            };
        }

        /// <summary>
        /// Leading icons use the app icon font at size 32 in the primary font color.
        /// </summary>
        private static ImageSource Icon(string glyph)
        {
            return glyph.ToIconFont("myspreader_iconfont", size: 32, color: Colors.FontPrimary);
        }

        /// <summary>
        /// Sections appear in a fixed order: account, support, legal, improvement. The
        /// ICellViewModel lists concatenate onto the object list through IEnumerable covariance. An
        /// empty account section still leaves the other three sections in place.
        /// </summary>
        private async Task<IList<object>> CreateItemsList()
        {
            return (await CreateAccountListItem()).Concat(CreateSettingsListItems())
                .Concat(CreateLegalListItems())
                .Concat(CreateImprovementListItems()).ToList();
        }

        /// <summary>
        /// Returns three items when a user is present (header, account details, licenses), two when
        /// GetUserAsync returns null (header, login button). If an exception occurs, it is logged
        /// and an alert is shown, and whatever items were added before the failure are returned,
        /// none if GetUserAsync itself threw.
        /// </summary>
        private async Task<List<object>> CreateAccountListItem()
        {
            var listItems = new List<object>();
            try
            {
                var user = await _authenticationServiceWrapper.GetUserAsync();
                if (user != null)
                {
                    listItems.Add(CreateHeader(AppResources.Settings_MyAccount_Header));

                    listItems.Add(new SectionItemCellViewModel(AppResources.AccountDetails, NavigateImageSource)
                    {
                        CellType = SectionCellTrailingType.IMAGE,
                        TapCommand = NavigateToAccountDetailsCommand,
                        LeadingImageSource = Icon(Core.Resources.MySpreaderIcons.USER)
                    });

                    listItems.Add(new SectionItemCellViewModel(AppResources.Licenses, NavigateImageSource)
                    {
                        CellType = SectionCellTrailingType.IMAGE,
                        TapCommand = NavigateToLicensesCommand,
                        TapCommandParameter = LegalTextType.LICENSES,
                        LeadingImageSource = Icon(Core.Resources.MySpreaderIcons.LICENSE)
                    });
                }
                else
                {
                    // The logged-out header differs from CreateHeader: it has a divider and no top
                    // spacing.
                    listItems.Add(new SectionHeaderCellViewModel(AppResources.Settings_MyAccount_Header)
                    {
                        HasTopSpacing = false,
                        HasDivider = true
                    });
                    // The login button invokes NavigateToLoginPageCommand, which delegates to the
                    // basic navigation service.
                    listItems.Add(new ButtonItemViewModel(AppResources.Login, null, true, null,
                        NavigateToLoginPageCommand));
                }
            }
            catch (Exception ex)
            {
                // The time, class name, message and stack trace are combined into one interpolated
                // log string.
                _logger.LogError(
                    $"Error : {DateTime.Now} || Error occured in {GetType().Name} || Error-Message: {ex.Message} || Stacktrace: {ex.StackTrace}");
                await pageDialogService.DisplayAlertAsync(
                    AppResources.DisplayAlertError,
                    AppResources.Errors_LoadingUserDataFailed,
                    AppResources.DisplayAlertOk);
            }

            return listItems;
        }

        /// <summary>
        /// Support section with four cells. Their commands are created anew on each build, unlike
        /// the account commands.
        /// </summary>
        private List<ICellViewModel> CreateSettingsListItems()
        {
            return new List<ICellViewModel>
            {
                CreateHeader(AppResources.Settings_Support_Header),
                new SectionItemCellViewModel(AppResources.CountrySpreadTable, NavigateImageSource)
                {
                    CellType = SectionCellTrailingType.IMAGE,
                    TapCommand = new AsyncRelayCommand(NavigateToSpreadTableSettings),
                    LeadingImageSource = Icon(Core.Resources.MySpreaderIcons.SPREADTABLE)
                },
                new SectionItemCellViewModel(AppResources.CustomerSupport, NavigateImageSource)
                {
                    CellType = SectionCellTrailingType.IMAGE,
                    TapCommand = new AsyncRelayCommand(SendEmail),
                    LeadingImageSource = Icon(Core.Resources.MySpreaderIcons.SUPPORT)
                },
                new SectionItemCellViewModel(AppResources.Settings_Support_WhatsNew, NavigateImageSource)
                {
                    CellType = SectionCellTrailingType.IMAGE,
                    LeadingImageSource = Icon(Core.Resources.MySpreaderIcons.NEW),
                    TapCommand = new AsyncRelayCommand(WhatsNewCommand)
                },
                new SectionItemCellViewModel(AppResources.Settings_Support_FeatureDescriptions, NavigateImageSource)
                {
                    CellType = SectionCellTrailingType.IMAGE,
                    LeadingImageSource = Icon(Core.Resources.MySpreaderIcons.INFO),
                    TapCommand = new AsyncRelayCommand(FeatureDescriptionsCommand)
                }
            };
        }

        /// <summary>
        /// Four of the five legal cells use NavigateToLegalPage with TERMS, IMPRESS, PRIVACY or
        /// LICENSES as the tap parameter. The app info cell instead uses a synchronous Command that
        /// opens the system settings page for this app through Xamarin.Essentials AppInfo.
        /// </summary>
        private List<ICellViewModel> CreateLegalListItems()
        {
            return new List<ICellViewModel>
            {
                CreateHeader(AppResources.Settings_Legal_Header),
                new SectionItemCellViewModel(AppResources.LegalPageConditionOfUseText, NavigateImageSource)
                {
                    CellType = SectionCellTrailingType.IMAGE,
                    TapCommand = NavigateToLegalPage,
                    TapCommandParameter = LegalTextType.TERMS
                },
                new SectionItemCellViewModel(AppResources.Impressum, NavigateImageSource)
                {
                    CellType = SectionCellTrailingType.IMAGE,
                    TapCommand = NavigateToLegalPage,
                    TapCommandParameter = LegalTextType.IMPRESS
                },
                new SectionItemCellViewModel(AppResources.LegalPagePrivacyText, NavigateImageSource)
                {
                    CellType = SectionCellTrailingType.IMAGE,
                    TapCommand = NavigateToLegalPage,
                    TapCommandParameter = LegalTextType.PRIVACY
                },
                new SectionItemCellViewModel(AppResources.showAppInfoText, NavigateImageSource)
                {
                    CellType = SectionCellTrailingType.IMAGE,
                    TapCommand = new Command(AppInfo.ShowSettingsUI)
                },
                new SectionItemCellViewModel(AppResources.Settings_SoftwareLicenses, NavigateImageSource)
                {
                    CellType = SectionCellTrailingType.IMAGE,
                    TapCommand = NavigateToLegalPage,
                    TapCommandParameter = LegalTextType.LICENSES
                }
            };
        }

        /// <summary>
        /// Each switch's initial state is read from the report service once, when the list is
        /// built. Toggling runs SwitchCommand, which updates the service.
        /// </summary>
        private List<ICellViewModel> CreateImprovementListItems()
        {
            return new List<ICellViewModel>
            {
                CreateHeader(AppResources.Settings_ImproveTheApp),
                new SectionItemCellViewModel(AppResources.CrashReport)
                {
                    CellType = SectionCellTrailingType.SWITCH,
                    IsSwitchedOn = SendCrashReport,
                    SwitchCommand = new AsyncRelayCommand(SetSendCrashReport)
                },
                new SectionItemCellViewModel(AppResources.AppAnalysis)
                {
                    CellType = SectionCellTrailingType.SWITCH,
                    IsSwitchedOn = SendAppAnalytics,
                    SwitchCommand = new AsyncRelayCommand(SetSendAppAnalytics)
                }
            };
        }

        private Task WhatsNewCommand()
        {
            return NavigateTo(nameof(Views.SettingsFolder.WhatsNewPage));
        }

        private Task FeatureDescriptionsCommand()
        {
            return NavigateTo(nameof(Views.SettingsFolder.FeatureDescriptionsPage));
        }

        /// <summary>
        /// The new value is the negation of the service's current flag, not the switch's own state,
        /// so it assumes both already agree. Example: the flag is true, so false is sent to the
        /// service and SendCrashReport is re-raised.
        /// </summary>
        private async Task SetSendCrashReport()
        {
            var crashReports = !SendCrashReport;
            await ReportService.SetCrashReportsEnabled(crashReports);
            RaisePropertyChanged(nameof(SendCrashReport));
        }

        /// <summary>
        /// Same negate, store and notify pattern as SetSendCrashReport, applied to the analytics
        /// flag.
        /// </summary>
        private async Task SetSendAppAnalytics()
        {
            var appAnalytics = !SendAppAnalytics;
            await ReportService.SetAnalyticsEnabled(appAnalytics);
            RaisePropertyChanged(nameof(SendAppAnalytics));
        }

        private async Task NavigateToSpreadTableSettings()
        {
            await NavigateTo(nameof(Views.SettingsFolder.SpreadTableSettingsPage));
        }

        private async Task NavigateToAccountDetails()
        {
            // No code follows the await, so leaving the captured context with
            // ConfigureAwait(false) changes nothing in this method.
            await NavigateTo(nameof(Views.UserFolder.AccountDetailsPage)).ConfigureAwait(false);
        }

        private async Task NavigateToLicenses()
        {
            await NavigateTo(nameof(Views.UserFolder.LicensesPage)).ConfigureAwait(false);
        }

        /// <summary>
        /// Opens the device mail composer with an empty subject and body and a single fixed
        /// recipient. Only FeatureNotSupportedException is caught here; any other exception from
        /// ComposeAsync propagates to the calling command.
        /// </summary>
        public async Task SendEmail()
        {
            try
            {
                var message = new EmailMessage
                {
                    Subject = string.Empty,
                    Body = string.Empty,
                    To = new List<string> { "support@mail.example" }
                };

                await _email.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException emailNotSupportedException) //Email is not supported on this device
            {
                // Shows an error overlay with a title, a mail error message and a single OK button
                // whose command closes the overlay after running. Buttons are laid out
                // horizontally and the texts are start-aligned.
                await _uiFrameworkDialogService.ShowOverlay(new DefaultDialogViewModel(
                    AppResources.DisplayAlertError,
                    AppResources.DisplayAlertMailError,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    AppResources.DisplayAlertOk,
                    new OverlayCommand(null, null, OverlayCloseType.CLOSE_AFTER),
                    null,
                    true,
                    true,
                    true,
                    true,
                    ButtonOrientationStyle.HORIZONTAL,
                    TextAlignment.Start,
                    TextAlignment.Start));
                // Logging happens after the overlay call returns, so the log entry follows the
                // dialog.
                _logger.LogError(emailNotSupportedException.Message);
            }
        }
    }
}
