// Stands in for Prism.Plugin.Popups (not served): page navigation that shows a popup page over the
// current page instead of pushing it into the current navigation page, and goes back from it.
using System.Threading.Tasks;
using Prism.Ioc;
using Prism.Navigation;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Prism.Plugin.Popups
{
    public class PopupPageNavigationService : PageNavigationService
    {
        public PopupPageNavigationService(IContainerProvider container) : base(container)
        {
        }

        protected override Task PlaceAsync(Page from, Page page) =>
            page is PopupPage ? PushModalAsync(page) : base.PlaceAsync(from, page);
    }

    public static class PopupNavigationServiceExtensions
    {
        /// <summary>
        /// Makes the popup-aware service the page navigation service, also under its name.
        /// </summary>
        public static IContainerRegistry RegisterPopupNavigationService(this IContainerRegistry registry) =>
            registry.Register(typeof(INavigationService), typeof(PopupPageNavigationService))
                .Register(typeof(INavigationService), typeof(PopupPageNavigationService), PrismApplicationBase.NavigationServiceName);
    }
}
