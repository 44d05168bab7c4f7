using System.Threading.Tasks;

namespace SpreaderToolbox.DependencyServices.VisibilityInterfaces
{
    /// <summary>
    /// Service for handling ArgusXt Spot UI visibility on homepage and profile settings page.
    /// </summary>
    public interface IArgusXtVisibilityService
    {
        /// <summary>
        /// Check if ArgusXt button should be displayed.
        /// </summary>
        /// <returns>Visibility state with current values (true = visible; false = collapsed).</returns>
        Task<bool> CheckArgusXtVisibilityHomePage();

        /// <summary>
        /// Check if ArgusXt settings should be displayed in profile settings page.
        /// </summary>
        /// <returns>Visibility state with current values (true = visible; false = collapsed).</returns>
        Task<bool> CheckArgusXtVisibilityUserPage();
    }
}
