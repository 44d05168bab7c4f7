/*
 * Keeps an app-side list of visited page names and routes Prism navigation calls through the main
 * thread. StorePageToStack, GetLatestPage, GoToSpecificPage and the delete methods only change
 * that list; they do not navigate. NavigateTo first asks the feature service whether a blocking
 * overlay is needed and only then navigates, while NavigateOnPlatform and GoBack navigate
 * directly. Each navigation failure is sent to the report service, and NavigateTo also turns
 * thrown exceptions into a failed result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Core.Logging;
using Microsoft.Extensions.Logging;
using Prism.Navigation;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.Exceptions;
using SpreaderToolbox.Services.Features;
using Xamarin.Essentials.Interfaces;

namespace SpreaderToolbox.Services.System
{
    public class NavigationStackService : INavigationStackService
    {
        /// <summary>
        /// Page names in push order; the last element is the top.
        /// </summary>
        private List<string> stack;

        /// <summary>
        /// Initializing a variable to avoid the loop that the c# stack is filled with homePages
        /// As long isHome is false GetLatestPage returns "Home" once the stack is empty and sets isHome back to true
        /// ... storing or reading a page from the stack sets isHome = false
        /// </summary>
        private bool isHome = true;

        private readonly INavigationService navigationService;

        private readonly IMainThread mainThread;

        private readonly IFeatureService featureService;

        private readonly IReportService reportService;

        private readonly Microsoft.Extensions.Logging.ILogger _logger;

        public NavigationStackService(
            INavigationService navigationService,
            IMainThread mainThread,
            IFeatureService featureService,
            IReportService reportService,
            ILoggerFactory loggerFactory
        )
        {
            stack = new List<string>();
            this.navigationService = navigationService;
            this.mainThread = mainThread;
            this.featureService = featureService;
            this.reportService = reportService;
            _logger = loggerFactory.CreateLogger(this);
            NavigationParameters = new NavigationParameters();
        }

		/// <summary>
		/// Starts as an empty set and can be replaced by callers.
		/// </summary>
		public INavigationParameters NavigationParameters { get; set; }

        public void StorePageToStack(string page)
        {
            isHome = false;
            stack.Add(page);
        }

        /// <summary>
        /// Trace: after StorePageToStack("A") and DeleteLatestPage, the first call returns "Home"
        /// and sets isHome. A second call returns an empty string until a page is stored again.
        /// </summary>
        public string GetLatestPage()
        {
            if (stack.Count > 0)
            {
                isHome = false;
                return stack.Last();
            }
            else
            {
                if (!isHome)
                {
                    isHome = true;
                    return "Home";
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Returns a copy, so callers cannot change the internal list through it.
        /// </summary>
        public List<string> GetNavigationStack()
        {
            return stack.Select(x => x).ToList();
        }

        /// <summary>
        /// Trims everything above the last occurrence of page and keeps that entry as the new top:
        /// [A, B, A, C] with A becomes [A, B, A]. The loop bound is recomputed on each pass but
        /// stays fixed, because only entries above it are removed. A page not in the list throws
        /// PageNotFoundException.
        /// </summary>
        public void GoToSpecificPage(string page)
        {
            if (stack.Contains(page))
            {
                for (int i = stack.Count - 1; i > stack.FindLastIndex((string s) => s.Equals(page)); i--)
                {
                    stack.RemoveAt(i);
                }
            }
            else
            {
                throw new PageNotFoundException("Inside of our stack the page u are looking for is not.", page);
            }
        }

        /// <summary>
        /// Does nothing on an empty list.
        /// </summary>
        public void DeleteLatestPage()
        {
            if (stack.Count > 0)
            {
                stack.RemoveAt(stack.Count - 1);
            }
        }

        public void ClearStack()
        {
            stack.Clear();
        }
        /// <summary>
        /// The leading slash makes this an absolute Prism navigation, which replaces the whole
        /// navigation stack, and it bypasses the feature-hiding check. The list kept by this class
        /// is not touched.
        /// </summary>
        public Task NavigateOnPlatform(string page, INavigationParameters parameters)
        {
            return mainThread.InvokeOnMainThreadAsync(
                async () =>
                {
                    var result = await navigationService.NavigateAsync($"/{page}", parameters);
                    if (!result.Success)
                    {
                        reportService.SendCrashReport(result.Exception);
                    }
                    return result;
                });
        }

        /// <summary>
        /// Any exception from the feature check or from navigation is logged, reported and returned
        /// as a failed result carrying it, so callers get a result instead of an exception.
        /// </summary>
        public async Task<INavigationResult> NavigateTo(string page, INavigationParameters parameters = null)
        {
            try
            {
                return await CheckAndShowFeatureHiding(page, parameters);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "exception while navigating to page {page}", page);
                reportService.SendCrashReport(ex);
                return new NavigationResult { Exception = ex, Success = false };
            }
        }

        private async Task<INavigationResult> CheckAndShowFeatureHiding(string page, INavigationParameters parameters)
        {
            // The feature check uses only the last path segment, so "Home/Settings" is checked as
            // "Settings".
            var pageName = page.Split("/").Last();
            var featureHidingIsShown = await featureService.ShowFeatureHidingIfRequired(pageName, parameters)
                .ConfigureAwait(false);
            _logger.LogDebug("[ThreadId={threadId}] feature hiding for page {pageName} has to be shown={isShown}", 
                Thread.CurrentThread.ManagedThreadId, page, featureHidingIsShown);
            // A shown overlay is returned as a failed result without an exception, and no
            // navigation happens.
            if (featureHidingIsShown)
            {
                return new NavigationResult { Success = false };
            }
            return await GoTo(page, parameters);
        }

        /// <summary>
        /// Navigates with the page path as given, so it is relative unless it starts with a slash.
        /// The Prism call is marshalled onto the main thread.
        /// </summary>
        private async Task<INavigationResult> GoTo(string page, INavigationParameters parameters)
        {
            _logger.LogDebug("[ThreadId={threadId}] navigating to page {pageName}", Thread.CurrentThread.ManagedThreadId, page);
            var result = await mainThread.InvokeOnMainThreadAsync(
                async () =>
                {
                    _logger.LogDebug("[ThreadId={threadId}] calling navigate for page {page}",
                        Thread.CurrentThread.ManagedThreadId, page);
                    return await navigationService.NavigateAsync(page, parameters);
                }).ConfigureAwait(false);

            if (!result.Success)
            {
                _logger.LogDebug("[ThreadId={threadId}] navigating to page {page} was not successful",
                    Thread.CurrentThread.ManagedThreadId, page);
                reportService.SendCrashReport(result.Exception);
            }

            _logger.LogDebug("[ThreadId={threadId}] returning navigation result for page {page}",
                Thread.CurrentThread.ManagedThreadId, page);
            return result;
        }

        /// <summary>
        /// Goes back on the main thread without any feature check, and passes the nullable modal
        /// flag to Prism unchanged.
        /// </summary>
        public Task GoBack(INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            return mainThread.InvokeOnMainThreadAsync(
                async () =>
                {
                    var result = await navigationService.GoBackAsync(parameters, useModalNavigation, animated);
                    if (!result.Success)
                    {
                        reportService.SendCrashReport(result.Exception);
                    }

                    return result;
                });
        }
    }
}
