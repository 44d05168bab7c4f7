using System.Collections.Generic;
using Prism.Navigation;

namespace SpreaderToolbox.DependencyServices.ServiceInterfaces
{
    /// <summary>
    /// Page names are kept as strings on a stack; the latest page is the top.
    /// </summary>
    public interface INavigationStackService
    {
        /// <summary>
        /// A single settable slot, so one caller's parameters can be overwritten by another's.
        /// </summary>
        NavigationParameters navigationParameters { get; set; }

        void StorePageToStack(string page);

        string GetLatestPage();

        List<string> GetNavigationStack();

        void GoToSpecificPage(string page);

        void DeleteLatestPage();

        void ClearStack();

        void NavigateOnPlatform(string page, NavigationParameters parameters);
    }
}
