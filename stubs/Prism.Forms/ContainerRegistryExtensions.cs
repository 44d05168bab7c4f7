// Stands in for Prism's RegisterForNavigation extensions (Prism.Forms, not served): names a page
// type for navigation URIs, optionally with its view model type.
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Ioc
{
    public static class NavigationRegistryExtensions
    {
        /// <summary>
        /// The name defaults to the page type's name; the view model is found by convention.
        /// </summary>
        public static IContainerRegistry RegisterForNavigation<TView>(this IContainerRegistry registry, string name = null)
            where TView : Page
        {
            PageNavigationService.PageTypes[name ?? typeof(TView).Name] = typeof(TView);
            return registry;
        }

        public static IContainerRegistry RegisterForNavigation<TView, TViewModel>(this IContainerRegistry registry, string name = null)
            where TView : Page
            where TViewModel : class
        {
            ViewModelLocationProvider.Register(typeof(TView), typeof(TViewModel));
            return registry.RegisterForNavigation<TView>(name);
        }
    }
}
