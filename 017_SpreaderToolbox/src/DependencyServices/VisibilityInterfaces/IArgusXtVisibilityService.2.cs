/*
 * Two asynchronous checks for whether XT should be visible, one for the home page and one for the
 * user page.
 */
using System.Threading.Tasks;

namespace SpreaderToolbox.DependencyServices.VisibilityInterfaces
{
    public interface IArgusXtVisibilityService
    {
        Task<bool> CheckArgusXtVisibilityHomePage();
        Task<bool> CheckArgusXtVisibilityUserPage();
    }
}
