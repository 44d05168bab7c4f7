/*
 * Picks the page the app lands on and navigates there through the navigation stack service. At
 * start it sends the user to the disclaimer until one is stored as shown. After that it goes to
 * the login page when the login service says login is needed, and otherwise to the home page under
 * the master-detail and navigation pages. OnContinueAfterDisclaimer repeats only the login-or-home
 * choice, after the disclaimer has been handled.
 */
using System;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Core.Logging;
using Microsoft.Extensions.Logging;
using Prism.Navigation;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.Services.Login;

namespace SpreaderToolbox.Services
{
    public class BasicNavigationService : IBasicNavigationService
    {
        private readonly INavigationStackService navigationStackService;
        private readonly IPropertyService propertyService;
        private readonly ILoginService loginService;
        private readonly ILogger logger;
        /// <summary>
        /// Read once from version tracking in the constructor, so it holds the version that was
        /// current when this service was built.
        /// </summary>
        private readonly string appVersion;

        public BasicNavigationService(INavigationStackService navigationStackService, Xamarin.Essentials.Interfaces.IVersionTracking versionTracking, IPropertyService propertyService, ILoginService loginService, ILoggerFactory loggerFactory)
        {
            this.navigationStackService = navigationStackService;
            this.propertyService = propertyService;
            this.loginService = loginService;
            
            logger = loggerFactory.CreateLogger(this);
            appVersion = versionTracking.CurrentVersion;
        }

        public async Task OnNavigateToAppStart()
        {
            logger.LogDebug("on navigate to app start is called");
            await OnNavigateToStart();
        }

        public async Task OnContinueAfterDisclaimer()
        {
            // IsShowLoginRequired is read on each call, so the same login-or-home rule as in
            // OnNavigateToStart applies to the login service's current state.
            if (loginService.IsShowLoginRequired)
            {
                await OnNavigateToLogin();
            }
            else
            {
                await OnNavigateToHome();
            }
        }
        private async Task<INavigationResult> OnNavigateToHome()
        {
            logger.LogDebug("navigating to home page");
            return await navigationStackService.NavigateTo("/CustomMasterDetailPage/NavigationPage/HomePage").ConfigureAwait(true);
        }

        public async Task NavigateToLogin()
        {
            await OnNavigateToLogin();
        }

        private Task<INavigationResult> OnNavigateToLogin()
        {
            logger.LogDebug("navigating to login page");
            return navigationStackService.NavigateTo("/NavigationPage/LoginPage");
        }
        
        /// <summary>
        /// Handle with a predicate that returns true logs every inner exception and marks it
        /// handled, so no AggregateException is rethrown. A task without an exception leaves
        /// Exception null, and nothing runs.
        /// </summary>
        private void HandleShowDialogError(Task task) =>
            task.Exception?.Handle(exception =>
            {
                logger.LogError(exception, "Exception while showing dialog");
                return true;
            });

        private async Task<INavigationResult> OnNavigateToDisclaimer()
        {
            return await navigationStackService.NavigateTo("/NavigationPage/DisclaimerPage").ConfigureAwait(true);
        }

        private Task<INavigationResult> OnNavigateToStart()
        {
            // A null disclaimer and one whose IsShown is false both fail the != true test, so a
            // first launch with nothing stored lands on the disclaimer.
            if (propertyService.LoadDisclaimer()?.IsShown != true)
            {
                logger.LogDebug("disclaimer has to be shown");
                return OnNavigateToDisclaimer();
            }

            logger.LogDebug("disclaimer does not need to be shown");

            if (loginService.IsShowLoginRequired)
            {
                return OnNavigateToLogin();
            }

            return OnNavigateToHome();
        }
    }
}
