/*
 * Fills the base login view with this app's texts and wires its navigation-bar and three button
 * commands. Logging in sends the two text fields to the authentication wrapper. Success and the
 * Skip button both go through Continue, which sets the stored login flag and then moves to app
 * start. Registration and password recovery open addresses from the account service in the
 * browser, and each visit to the page schedules a promo check.
 */
using System;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Authentication.Exceptions;
using Selviria.IoM.UIFramework.ViewModels.Login;
using CommunityToolkit.Mvvm.Input;
using Prism.Navigation;
using Prism.Services;
using SpreaderToolbox.Core.Constants;
using SpreaderToolbox.Core.Resources;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.Services;
using SpreaderToolbox.Services.User;
using SpreaderToolbox.Services.Login;
using Xamarin.Forms;
using SpreaderToolbox.Services.Licenses;
using Xamarin.Essentials.Interfaces;

namespace SpreaderToolbox.ViewModels.UserFolder
{
    public class LoginPageViewModel : BaseLoginViewModel, INavigatedAware
    {
        private readonly IKeyBoardService keyBoardService;
        private readonly IBasicNavigationService basicNavigationService;
        private readonly IBrowser _browser;
        private readonly IAuthenticationServiceWrapper _authenticationServiceWrapper;
        private readonly IPropertyService propertyService;
        private readonly IAccountManagementService accountManagementService;
        private readonly ILoginService loginService;

        public override string Title => Resx.AppResources.Login;
        public override string Description => Resx.AppResources.LoginDescription;
        public override ImageSource LogoImageSource => ResourceLoader.MySelviriaLogo;
        public override string UsernameDescription => Resx.AppResources.LoginUsername;
        public override string PasswordDescription => Resx.AppResources.Password;
        public override string PrimaryButtonText => Resx.AppResources.LoginToMySelviria;
        public override string SecondaryButtonText => Resx.AppResources.CreateMySelviriaAccount;
        public override string TertiaryButtonText => Resx.AppResources.LoginForgotPassword;

        public LoginPageViewModel(IAuthenticationServiceWrapper authenticationServiceWrapper, ILoginService loginService,
            IPropertyService propertyService, IAccountManagementService accountManagementService,
            IKeyBoardService keyBoardService, IBasicNavigationService basicNavigationService, IBrowser browser)
        {
            _authenticationServiceWrapper = authenticationServiceWrapper;
            this.accountManagementService = accountManagementService;
            this.propertyService = propertyService;
            this.loginService = loginService;
            this.keyBoardService = keyBoardService;
            this.basicNavigationService = basicNavigationService;
            _browser = browser;

            NavigationBarItem.TrailingText = Resx.AppResources.Skip;
            NavigationBarItem.TrailingCommand = new AsyncRelayCommand(OnSkip);
            // The message text is set once here; a failed login only sets HasError to true to show
            // it.
            Error = Resx.AppResources.LoginValidationError;
            PrimaryButtonItem.ClickCommand = new AsyncRelayCommand(OnLogin);
            TertiaryButtonItem.ClickCommand = new AsyncRelayCommand(OnPasswordForgotten);
            SecondaryButtonItem.ClickCommand = new AsyncRelayCommand(OnCreateAccount);
        }

        private async Task OnLogin()
        {
            try
            {
                // IsLoading is cleared in finally, so the button stops loading on both success and
                // failure.
                PrimaryButtonItem.IsLoading = true;

                await _authenticationServiceWrapper.LoginAsync(UserTextField.Text, PasswordTextField.Text);
                // Continue sits inside the try, so a failure while storing the flag or navigating
                // also ends in HasError, even after a successful login.
                await Continue();
            }
            catch (Exception ex)
            {
                // The exception is only written to the console and is not reported elsewhere.
                Console.WriteLine(ex);

                HasError = true;
            }
            finally
            {
                PrimaryButtonItem.IsLoading = false;
            }
        }

        private async Task OnCreateAccount()
        {
            var url = await accountManagementService.GetAccountRegistrationUrl();

            await OpenBrowser(url);
        }

        private async Task OnPasswordForgotten()
        {
            var url = await accountManagementService.GetAccountRecoveryUrl();

            await OpenBrowser(url);
        }

        private async Task OpenBrowser(Uri uri)
        {
            // A null address from the service means nothing opens and the user gets no message.
            if (uri == null)
            {
                return;
            }

            await _browser.OpenAsync(uri, new Xamarin.Essentials.BrowserLaunchOptions
            {
                Flags = Xamarin.Essentials.BrowserLaunchFlags.None
            });
        }

        private Task OnSkip()
        {
            // The keyboard is closed first because Skip leaves the page without any login.
            keyBoardService.CloseKeyBoard();

            return Continue();
        }

        private async Task Continue()
        {
            // Skip also writes true here, so a skipped login sets the same flag as a real one.
            await propertyService.StoreBoolValue(PropertyConstants.Navigation.Login, true);
            await basicNavigationService.OnNavigateToAppStart();
        }

        /// <summary>
        /// Empty, and exists only to satisfy INavigatedAware.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters) { }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Nothing awaits this task, so OnNavigatedTo returns at once; the promo check runs on
            // the thread pool after a 200 ms delay and starts again on each visit.
            _ = Task.Run(async () =>
            {
                await Task.Delay(TimeSpan.FromMilliseconds(200));

                await loginService.ShowPromoIfNecessary();
            });
        }
    }
}
