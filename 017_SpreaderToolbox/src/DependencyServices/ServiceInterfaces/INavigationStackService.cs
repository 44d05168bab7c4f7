/*
 * Keeps a stack of page names alongside Prism navigation, with members to push, read, jump to, pop
 * and clear it. It also holds shared NavigationParameters and offers navigation calls. NavigateTo
 * returns Prism's INavigationResult, so callers can check whether navigation took place.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Prism.Navigation;

namespace SpreaderToolbox.Core.Interfaces
{
    public interface INavigationStackService
    {
        INavigationParameters NavigationParameters { get; set; }

        void StorePageToStack(string page);

        string GetLatestPage();

        List<string> GetNavigationStack();

        void GoToSpecificPage(string page);

        void DeleteLatestPage();

        void ClearStack();

        Task NavigateOnPlatform(string page, INavigationParameters parameters);

        /// <summary>
        /// Navigates unless the page's feature is hidden (a dialog is shown instead).
        /// </summary>
        Task<INavigationResult> NavigateTo(string page, INavigationParameters parameters = null);

        /// <summary>
        /// useModalNavigation is nullable, so leaving it null passes no explicit modal choice.
        /// </summary>
        Task GoBack(INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true);
    }
}
