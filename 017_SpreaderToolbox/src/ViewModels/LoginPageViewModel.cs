/*
 * Handles sign-in. loginClickedCommand checks the connection first. When online, it asks the user
 * service for an id for the entered login and password, stores a session with the current time and
 * a true LoggedIn flag, and navigates home. Arriving with a logout parameter clears the LoggedIn
 * flag and replaces the stored API token. login and password are plain properties without change
 * notification, so only the view writes them.
 */
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Authentication.Models;
using Prism;
using Prism.Navigation;
using Prism.Services;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Resx;
using System;
using System.Threading.Tasks;
using SpreaderToolbox.Models.Intern;
using Xamarin.Forms;
using SpreaderToolbox.Services.System;

namespace SpreaderToolbox.ViewModels
{
    public class LoginPageViewModel : BaseViewModel
    {
        private readonly IPropertyService _propertyService;
        private readonly IUserService _userService;
        private readonly ILegacySyncBridge syncService;
        private readonly IConnectionService _connectionService;
        public Command loginClickedCommand { get; }
        public Command pvCommand { get; }
        public Command raCommand { get; }
        public string login { get; set; }
        public string password { get; set; }
        public string welcomeText => AppResources.Welcome;
        public string emailText => AppResources.EMail;
        public string passwordText => AppResources.Password;
        public string requestPassword => AppResources.RequestPassword;
        public string loginText => AppResources.Login;
        public string registerText => AppResources.Register;

        public ImageSource logoSource =>
            ImageSource.FromResource("SpreaderToolbox.Resources.Diverses.spreader_logo.png");

        public ImageSource speechBubbleSource =>
            ImageSource.FromResource("SpreaderToolbox.Resources.Diverses.icon_sprechblase.png");

        public LoginPageViewModel(
            INavigationService navigationService,
            IPropertyService propertyService,
            INavigationStackService navigationStackService,
            IUserService userService,
            IPageDialogService pageDialogService,
            IConnectionService connectionService)
            : base(navigationService, pageDialogService, navigationStackService)
        {
            _propertyService = propertyService;
            _userService = userService;
            _connectionService = connectionService;
            loginClickedCommand = new Command(LoginClicked);
            pvCommand = new Command(PVClick);
            raCommand = new Command(RegisterAccount);
        }

        /// <summary>
        /// async void because Prism calls this without awaiting it. The storage calls finish after
        /// navigation has already returned.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Only the presence of the key matters; its value is never read.
            if (parameters.ContainsKey("logout"))
            {
                await _propertyService.StoreBoolValue("LoggedIn", false);

                // Overwrites the stored access token with one whose time is
                // DateTimeOffset.MinValue.
                await _propertyService.StoreApiAccessToken(new Token("", DateTimeOffset.MinValue));
            }
        }

        private async void LoginClicked()
        {
            var invalid = false;

            // Only this branch contacts the user service.
            if (_connectionService.CheckConnectionState())
            {
                // ConfigureAwait(true) keeps the rest of the method, including the alert and
                // navigation, on the UI context.
                var userId = await _userService.CreateNewUserOrGetId(login, password).ConfigureAwait(true);

                // An empty id from the service counts as a failed login. The user gets the
                // no-connection alert, stays on the page, and nothing is stored.
                if (userId.Equals(""))
                {
                    await pageDialogService.DisplayAlertAsync(AppResources.DisplayAlertError,
                        AppResources.LoginNoConnection, AppResources.DisplayAlertOk);
                    return;
                }

                var session = new Session()
                {
                    lastLogin = DateTime.Now,
                    userId = userId
                };

                // The session is stored before the LoggedIn flag, and both are awaited before
                // NavigateHome.
                await _propertyService.StoreSession(session).ConfigureAwait(true);
                await _propertyService.StoreBoolValue("LoggedIn", true).ConfigureAwait(true);

                await NavigateHome();
            }
            else
            {
                var userId = "";

                if (!userId.Equals(""))
                {
                    await _propertyService.StoreBoolValue("LoggedIn", true);
                    var session = new Session()
                    {
                        lastLogin = DateTime.Now,
                        userId = userId
                    };

                    await _propertyService.StoreSession(session);

                    await pageDialogService.DisplayAlertAsync(AppResources.Hint, AppResources.LoginOfflineMode,
                        AppResources.DisplayAlertOk);

                    NavigateHome();
                }
                else
                {
                    invalid = true;
                }

                if (invalid)
                {
                    // Shown when there is no connection and no user id is available.
                    await pageDialogService.DisplayAlertAsync(AppResources.DisplayAlertError,
                        AppResources.LoginNoConnectionFirstUse, AppResources.DisplayAlertOk);
                }
            }
        }

        private async void PVClick()
        {
            Device.OpenUri(new Uri("https://google.com"));
        }

        private async void RegisterAccount()
        {
            Device.OpenUri(new Uri("https://google.com"));
        }
    }
}
