/*
 * Common base for the app's Prism view models. It keeps the last navigation parameters it received
 * or sent. It routes every navigation through INavigationStackService, which holds the app's own
 * page stack alongside Prism's: NavigateTo records the route after a successful navigation,
 * NavigateBack drops the top entry and opens the one below, and NavigateHome clears the stack.
 * Each of these first records an analytics event with the current stack and parameters through
 * TrackNavigation. CanNavigate always allows leaving, and the remaining lifecycle hooks are left
 * for subclasses.
 */
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Exceptions;
using SpreaderToolbox.Core.Services;

namespace SpreaderToolbox.ViewModels
{
    public class BaseViewModel : BindableBase, INavigationAware, IConfirmNavigation
    {
        public BaseViewModel(
            IPageDialogService pageDialogService,
            INavigationStackService navigationStackService,
            IReportService reportService
        )
        {
            this.pageDialogService = pageDialogService;
            this.navigationStackService = navigationStackService;
            this.ReportService = reportService;
            parameters = new NavigationParameters();
        }

        // Older pages pass the navigation service first and have no report service.
        public BaseViewModel(INavigationService navigationService, IPageDialogService pageDialogService, INavigationStackService navigationStackService)
            : this(pageDialogService, navigationStackService, null) { }

        protected IReportService ReportService { get; }
        protected IPageDialogService pageDialogService { get; }
        protected INavigationStackService navigationStackService { get; }
        /// <summary>
        /// Overwritten by every navigation callback and by NavigateTo, then reused by NavigateBack
        /// and TrackNavigation.
        /// </summary>
        protected INavigationParameters parameters { get; set; }

        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {
            this.parameters = parameters;
        }

        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {
            this.parameters = parameters;
        }

        public virtual void OnNavigatingTo(INavigationParameters parameters)
        {
            this.parameters = parameters;
        }

        public virtual bool CanNavigate(INavigationParameters parameters)
        {
            return true;
        }

        public async Task NavigateTo(
            string page,
            INavigationParameters? parameters = null,
            bool existing = false,
            bool clearStack = false
        )
        {
            // Tracked before the parameters below replace this.parameters, so the event carries
            // the previous parameters.
            TrackNavigation();

            // apply internal parameters
            if (parameters != null)
            {
                this.parameters = parameters;
            }

            // Going to any page whose name contains HomePage (or with clearStack) starts a new stack.
            if (page.Contains("HomePage") || clearStack)
            {
                navigationStackService.ClearStack();
            }

            // With existing, the route is opened and, on success, the stack service is asked to go
            // to that page instead of pushing a new entry.
            if (existing)
            {
                try
                {
                    navigationStackService.NavigationParameters = this.parameters;
                    var request = await navigationStackService
                                        .NavigateTo("/" + page, this.parameters)
                                        .ConfigureAwait(true);

                    if (request.Success)
                    {
                        navigationStackService.GoToSpecificPage(page);
                    }
                }
                catch (PageNotFoundException ex)
                {
                    Dictionary<string, string> properties = new Dictionary<string, string>();
                    properties.Add("nav_page", page);
                    // The PageNotFoundException is reported with the requested page and the
                    // current top page, then swallowed.
                    properties.Add("actual_page", navigationStackService.GetLatestPage());
                    ReportService?.SendCrashReport(ex, properties);
                }
            }
            else
            {
                navigationStackService.NavigationParameters = this.parameters;
                var request = await navigationStackService
                                    .NavigateTo("/" + page,
                                         this.parameters)
                                    .ConfigureAwait(true);

                if (request.Success)
                {
                    // Stored as the route given, so a nested path can be navigated to again.
                    navigationStackService.StorePageToStack(page);
                }
            }
        }

        public async Task NavigateBack()
        {
            TrackNavigation(navigationDefiner: "NavigateBack");

            // The current page is removed first, so GetLatestPage returns the page to go back to.
            navigationStackService.DeleteLatestPage();

            var page = navigationStackService.GetLatestPage();

            // An entry named Home, in any casing, is opened through the full home route without
            // parameters.
            if (page.Equals("Home", StringComparison.OrdinalIgnoreCase))
            {
                await navigationStackService
                      .NavigateTo("/CustomMasterDetailPage/NavigationPage/HomePage")
                      .ConfigureAwait(true);
            }
            else
            {
                // Other pages get the parameters last stored here, which may come from an earlier
                // NavigateTo.
                navigationStackService.NavigationParameters = this.parameters;
                await navigationStackService
                      .NavigateTo("/" + page,
                           this.parameters)
                      .ConfigureAwait(true);
            }
        }

        public async Task NavigateHome()
        {
            TrackNavigation(navigationDefiner: "NavigateHome");
            navigationStackService.ClearStack();

            await navigationStackService
                  .NavigateTo("/CustomMasterDetailPage/NavigationPage/HomePage")
                  .ConfigureAwait(true);
        }

        /// <summary>
        /// Failures inside are sent as crash reports and swallowed, so tracking cannot stop a
        /// navigation.
        /// </summary>
        protected void TrackNavigation(string navigationDefiner = "NavigateTo")
        {
            try
            {
                Dictionary<string, string?> navigationProperties = new Dictionary<string, string?>
                {
                    { "actualPage", navigationStackService?.GetLatestPage()},
                };

                var navStack = String.Join(';', navigationStackService?.GetNavigationStack()!);
                if (!string.IsNullOrEmpty(navStack))
                {
                    // The joined stack is cut to 120 characters plus "...": a 150-character stack
                    // is sent as 123 characters.
                    if (navStack.Length > 120)
                    {
                        navStack = navStack.Substring(0, 120) + "...";
                    }

                    navigationProperties["NavStack"] = navStack;
                }

                // add initial navigationParameters to the dictionary
                if (parameters?.Keys?.Any() == true)
                {
                    foreach (var key in parameters.Keys)
                    {
                        if (!string.IsNullOrEmpty(key))
                        {
                            // Each parameter is stored as its string form. A key named actualPage
                            // or NavStack overwrites those entries.
                            navigationProperties[key] =
                                $"{parameters?.GetValue<object?>(key)}";
                        }
                    }
                }

                // Track the Navigation Parameters
                ReportService?.TrackAnalyticsEvent(
                    $"{navigationDefiner} ==> {navigationStackService?.GetLatestPage()}",
                    navigationProperties
                );
            }
            catch (Exception ex)
            {
                ReportService?.SendCrashReport(ex);
            }
        }

        public virtual void OnRemovedFromViewStack() { }

        public virtual void OnBackButtonPressed() { }
    }
}
