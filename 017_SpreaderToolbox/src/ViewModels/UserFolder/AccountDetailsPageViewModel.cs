/*
 * Shows the signed-in user's account details as a list of section cells and offers two browser
 * links, one to change the data and one to request account deletion. The user is fetched each time
 * the page is navigated to, and the cell list is rebuilt from that user and swapped in whole. If
 * fetching or building fails, a crash report is sent and an error dialog appears whose OK button
 * navigates back. The change-data address comes from the account management service, while the
 * deletion address is a fixed string.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Selviria.IoM.AppFramework.Authentication.Models;
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.Commands;
using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.ViewModels;
using Selviria.IoM.UIFramework.ViewModels.NavigationBar;
using Selviria.IoM.UIFramework.ViewModels.Overlays;
using Selviria.IoM.UIFramework.ViewModels.Section;
using Selviria.IoM.UIFramework.Services;
using Prism.Navigation;
using Prism.Services;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Services;
using CommunityToolkit.Mvvm.Input;
using Xamarin.Essentials.Interfaces;
using SpreaderToolbox.Services.User;

namespace SpreaderToolbox.ViewModels.UserFolder
{
    public class AccountDetailsPageViewModel : BaseBackNavigationViewModel
    {
        readonly IAuthenticationServiceWrapper _authenticationServiceWrapper;
        private readonly IOverlayService dialogService;
        private readonly IBrowser browser;
        private readonly IAccountManagementService accountManagementService;
        /// <summary>
        /// Set only in OnNavigatedTo and read by LoadUserDataSectionItems; it stays null until the
        /// first load.
        /// </summary>
        private User currentUser;

        /// <summary>
        /// Replaced as a whole list, never changed in place, so the view only sees new rows after
        /// the explicit property-changed call.
        /// </summary>
        public IList<ICellViewModel> SectionItems { get; private set; } = new List<ICellViewModel>();

        public ICommand ButtonCommand { get; }
        public ICommand DeleteButtonCommand { get; }

        public override string PageTitle => Resx.AppResources.AccountDetails;

        public string ButtonText => Resx.AppResources.UserData_ChangeUserData;
        public string DeleteButtonText => Resx.AppResources.UserData_DeleteAccount;

        public INavigationBarViewModel NavigationBarViewModel { get; }

        public AccountDetailsPageViewModel(IPageDialogService pageDialogService, INavigationStackService navigationStackService, IReportService reportService,
            IAuthenticationServiceWrapper authenticationServiceWrapper, IOverlayService dialogService, IBrowser browser, IAccountManagementService accountManagementService)
            : base(pageDialogService, navigationStackService, reportService)
        {
            _authenticationServiceWrapper = authenticationServiceWrapper;
            this.dialogService = dialogService;
            this.browser = browser;
            this.accountManagementService = accountManagementService;

            NavigationBarViewModel = new NavigationBarViewModel(Resx.AppResources.AccountDetails)
            {
                LeadingCommand = new AsyncRelayCommand(NavigateBack),
                LeadingImageSource = Icons.ARROW_LEFT.ToIconFont()
            };

            ButtonCommand = new AsyncRelayCommand(NavigateToChangeUserData);
            DeleteButtonCommand = new AsyncRelayCommand(NavigateToDelteUser);
        }

        /// <summary>
        /// Declared async void, so the caller cannot await it; the try/catch is the only handling
        /// for failures in the load.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            try
            {
                currentUser = await _authenticationServiceWrapper.GetUserAsync();
                // Must run after currentUser is assigned, because the list is built from that
                // field.
                SectionItems = LoadUserDataSectionItems();

                RaisePropertyChanged(nameof(SectionItems));
            }
            catch (System.Exception ex)
            {
                // The error is reported before the dialog is shown, so the report is sent even if
                // the user never taps OK.
                ReportService.SendCrashReport(ex);

                await dialogService.ShowOverlay(new DefaultDialogViewModel(
                    Resx.AppResources.DisplayAlertError,
                    Resx.AppResources.Errors_LoadingUserDataFailed,
                    primaryButtonText: Resx.AppResources.DisplayAlertOk,
                    primaryButtonCommand: new OverlayCommand(_ => NavigateBack())));
            }
        }

        private static ICellViewModel CreateCellViewModel(string title, string subTitle)
        {
            return new SectionItemCellViewModel(title)
            {
                SubTitle = subTitle
            };

        }

        private IList<ICellViewModel> LoadUserDataSectionItems()
        {
            // A null user gives an empty list, and the page shows no rows and no error.
            if (currentUser == null)
            {
                return new List<ICellViewModel>();
            }

            // The order is fixed: a header, then user name, last name, first name, email and
            // country code.
            return  new List<ICellViewModel>
            {
                new SectionHeaderCellViewModel(Resx.AppResources.UserData)
                {
                    // The header is the first row, so no spacing is added above it.
                    HasTopSpacing = false
                },
                CreateCellViewModel(Resx.AppResources.UserData_UserName, currentUser.UserName),
                CreateCellViewModel(Resx.AppResources.UserData_LastName, currentUser.FamilyName),
                CreateCellViewModel(Resx.AppResources.UserData_FirstName, currentUser.GivenName),
                CreateCellViewModel(Resx.AppResources.UserData_Email, currentUser.Email.Address),
                CreateCellViewModel(Resx.AppResources.UserData_CountryCode, currentUser.CountryCode)
            };
        }

        private async Task NavigateToChangeUserData()
        {
            // The address is requested again on every tap, so it is never cached.
            var url = await accountManagementService.GetChangeUserDataUrl();

            await browser.OpenAsync(url, new Xamarin.Essentials.BrowserLaunchOptions
            {
                Flags = Xamarin.Essentials.BrowserLaunchFlags.None
            });
        }
        private async Task NavigateToDelteUser()
        {
            // Unlike the change-data address, this one is not asked of any service.
            var url = "https://portal.example/base/account-deletion/request.jsf";

            await browser.OpenAsync(url, new Xamarin.Essentials.BrowserLaunchOptions
            {
                Flags = Xamarin.Essentials.BrowserLaunchFlags.None
            });
        }
    }
}
