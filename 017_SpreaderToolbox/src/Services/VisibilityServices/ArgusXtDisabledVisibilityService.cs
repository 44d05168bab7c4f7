using System.Threading.Tasks;
using SpreaderToolbox.DependencyServices.VisibilityInterfaces;

namespace SpreaderToolbox.Services.VisibilityServices
{
    /// <summary>
    /// Service implementation for ArgusXtVisibilityService when app is in ArgusXt-Disabled Mode.
    /// </summary>
    public class ArgusXtDisabledVisibilityService : IArgusXtVisibilityService
    {
        /// <inheritdoc cref="IArgusXtVisibilityService.CheckArgusXtVisibilityHomePage"/>
        public Task<bool> CheckArgusXtVisibilityHomePage()
        {
            // Disabled mode hides the button no matter the feature flag, profile or monitoring
            // settings; no service is consulted.
            return Task.FromResult(false);
        }

        /// <inheritdoc cref="IArgusXtVisibilityService.CheckArgusXtVisibilityUserPage"/>
        public Task<bool> CheckArgusXtVisibilityUserPage()
        {
            // Profile settings stay hidden in the same way.
            return Task.FromResult(false);
        }
    }
}
