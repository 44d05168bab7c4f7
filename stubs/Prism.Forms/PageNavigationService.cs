// Stands in for Prism.Navigation.PageNavigationService (Prism.Forms, not served): creates the pages
// named in a navigation URI with their view models, shows them through Xamarin.Forms (main page,
// navigation page stack, flyout detail or modal stack) and tells the pages and view models taking
// part, as Prism does.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.AppModel;
using Prism.Ioc;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Prism.Navigation
{
    public class PageNavigationService : INavigationService
    {
        /// <summary>
        /// The view types registered for navigation, by name.
        /// </summary>
        internal static readonly ConcurrentDictionary<string, Type> PageTypes = new ConcurrentDictionary<string, Type>();

        /// <summary>
        /// Set while a navigation service pops a modal page; it tells the pages itself.
        /// </summary>
        private static bool popping;

        public PageNavigationService(IContainerProvider container)
        {
            Container = container;
        }

        protected IContainerProvider Container { get; }

        /// <summary>
        /// The page whose view model holds this service; null for a service resolved elsewhere,
        /// which navigates from the page on top.
        /// </summary>
        public Page Page { get; set; }

        public Task<INavigationResult> NavigateAsync(string name) => NavigateAsync(name, null);

        public async Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters)
        {
            try
            {
                parameters ??= new NavigationParameters();
                var current = Page ?? GetTopPage();
                if (!CanNavigate(current, parameters))
                {
                    throw new InvalidOperationException($"Navigation from {current?.GetType().Name} was not confirmed.");
                }

                var pages = name.Split('/', StringSplitOptions.RemoveEmptyEntries).Select(CreatePage).ToList();
                if (pages.Count == 0)
                {
                    throw new ArgumentException($"'{name}' names no page.", nameof(name));
                }

                // Pages inside a navigation or flyout page are placed before it is shown, the
                // ones after a plain page (modal) once it is shown.
                for (var i = 1; i < pages.Count; i++)
                {
                    if (pages[i - 1] is NavigationPage || pages[i - 1] is FlyoutPage)
                    {
                        await PlaceAsync(pages[i - 1], pages[i]);
                    }
                }

                if (name.StartsWith("/"))
                {
                    // The new main page replaces the modal pages too.
                    var application = Application.Current;
                    for (var count = application.MainPage?.Navigation.ModalStack.Count ?? 0; count > 0; count--)
                    {
                        await PopModalAsync(false);
                    }

                    application.MainPage = pages[0];
                }
                else
                {
                    await PlaceAsync(current, pages[0]);
                }

                for (var i = 1; i < pages.Count; i++)
                {
                    if (!(pages[i - 1] is NavigationPage || pages[i - 1] is FlyoutPage))
                    {
                        await PlaceAsync(pages[i - 1], pages[i]);
                    }
                }

                Invoke<INavigatedAware>(current, aware => aware.OnNavigatedFrom(parameters));
                for (var i = pages.Count - 1; i >= 0; i--)
                {
                    Invoke<INavigatedAware>(pages[i], aware => aware.OnNavigatedTo(parameters));
                }

                return new NavigationResult { Success = true };
            }
            catch (Exception ex)
            {
                return new NavigationResult { Success = false, Exception = ex };
            }
        }

        public async Task<INavigationResult> GoBackAsync(INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            try
            {
                parameters ??= new NavigationParameters();
                var page = Page ?? GetTopPage();
                if (!CanNavigate(page, parameters))
                {
                    throw new InvalidOperationException($"Navigation from {page?.GetType().Name} was not confirmed.");
                }

                var navigationPage = page?.Parent as NavigationPage;
                var modal = useModalNavigation ?? !(navigationPage?.Navigation.NavigationStack.Count > 1);
                var mainNavigation = Application.Current.MainPage?.Navigation;
                if (modal ? !(mainNavigation?.ModalStack.Count > 0) : !(navigationPage?.Navigation.NavigationStack.Count > 1))
                {
                    throw new InvalidOperationException("There is no page to go back to.");
                }

                if (modal)
                {
                    await PopModalAsync(animated);
                }
                else
                {
                    await navigationPage.PopAsync(animated);
                }

                Invoke<INavigatedAware>(page, aware => aware.OnNavigatedFrom(parameters));
                Invoke<INavigatedAware>(GetTopPage(), aware => aware.OnNavigatedTo(parameters));
                return new NavigationResult { Success = true };
            }
            catch (Exception ex)
            {
                return new NavigationResult { Success = false, Exception = ex };
            }
        }

        /// <summary>
        /// Shows the page from the given one: in a navigation page's stack, as a flyout page's
        /// detail, next in the navigation page holding the given one, else on the modal stack.
        /// </summary>
        protected virtual async Task PlaceAsync(Page from, Page page)
        {
            switch (from)
            {
                case NavigationPage navigationPage:
                    await navigationPage.PushAsync(page);
                    break;
                case FlyoutPage flyoutPage:
                    flyoutPage.Detail = page;
                    flyoutPage.IsPresented = (flyoutPage as IMasterDetailPageOptions)?.IsPresentedAfterNavigation ?? false;
                    break;
                default:
                    if (from?.Parent is NavigationPage parent)
                    {
                        await parent.PushAsync(page);
                    }
                    else
                    {
                        await PushModalAsync(page);
                    }

                    break;
            }
        }

        protected static Task PushModalAsync(Page page) => Application.Current.MainPage.Navigation.PushModalAsync(page);

        private static async Task PopModalAsync(bool animated)
        {
            popping = true;
            try
            {
                await Application.Current.MainPage.Navigation.PopModalAsync(animated);
            }
            finally
            {
                popping = false;
            }
        }

        /// <summary>
        /// A modal page popped without a navigation service (its own close, the device's back):
        /// it and the page on top again are told, as after going back.
        /// </summary>
        internal static void OnModalPopped(Page page)
        {
            if (popping)
            {
                return;
            }

            var parameters = new NavigationParameters();
            Invoke<INavigatedAware>(page, aware => aware.OnNavigatedFrom(parameters));
            Invoke<INavigatedAware>(GetTopPage(), aware => aware.OnNavigatedTo(parameters));
        }

        /// <summary>
        /// The page the user sees: the top modal page, else the main page, followed down through
        /// flyout details and navigation stacks.
        /// </summary>
        internal static Page GetTopPage()
        {
            var page = Application.Current?.MainPage;
            var modalStack = page?.Navigation.ModalStack;
            if (modalStack?.Count > 0)
            {
                page = modalStack[modalStack.Count - 1];
            }

            while (true)
            {
                switch (page)
                {
                    case FlyoutPage flyoutPage when flyoutPage.Detail != null:
                        page = flyoutPage.Detail;
                        break;
                    case NavigationPage navigationPage when navigationPage.CurrentPage != null:
                        page = navigationPage.CurrentPage;
                        break;
                    default:
                        return page;
                }
            }
        }

        /// <summary>
        /// Creates the page registered under the name and, where one is found, its view model, which
        /// gets a navigation service of its own that navigates from this page.
        /// </summary>
        private Page CreatePage(string name)
        {
            if (!PageTypes.TryGetValue(name, out var pageType))
            {
                throw new KeyNotFoundException($"No page is registered for navigation as '{name}'.");
            }

            var page = (Page)Activator.CreateInstance(pageType);
            var viewModelType = ViewModelLocationProvider.GetViewModelType(pageType);
            if (viewModelType != null)
            {
                var navigationService = (INavigationService)Container.Resolve(typeof(INavigationService), PrismApplicationBase.NavigationServiceName);
                if (navigationService is PageNavigationService pageNavigationService)
                {
                    pageNavigationService.Page = page;
                }

                page.BindingContext = Container.Resolve(viewModelType, (typeof(INavigationService), navigationService));
            }

            page.Appearing += (sender, args) => Invoke<IPageLifecycleAware>(page, aware => aware.OnAppearing());
            page.Disappearing += (sender, args) => Invoke<IPageLifecycleAware>(page, aware => aware.OnDisappearing());
            return page;
        }

        private static bool CanNavigate(Page page, INavigationParameters parameters)
        {
            var canNavigate = true;
            Invoke<IConfirmNavigation>(page, confirm => canNavigate &= confirm.CanNavigate(parameters));
            return canNavigate;
        }

        /// <summary>
        /// Runs the action on the page and on its view model, where they implement T.
        /// </summary>
        private static void Invoke<T>(Page page, Action<T> action) where T : class
        {
            if (page is T pageAware)
            {
                action(pageAware);
            }

            if (page?.BindingContext is T viewModelAware && !ReferenceEquals(page.BindingContext, page))
            {
                action(viewModelAware);
            }
        }
    }
}
