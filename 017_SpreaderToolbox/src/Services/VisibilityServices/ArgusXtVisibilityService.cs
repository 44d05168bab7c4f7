/*
 * Decides whether ArgusXt elements appear on the home page and the profile settings page. Both
 * checks require the ARGUS_XT feature flag and then load the active profile, which must have both
 * bluetooth and argusXt set to true; the home page also requires online monitoring to be enabled.
 */
using SpreaderToolbox.Core.Services;
using System.Threading.Tasks;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Services;
using SpreaderToolbox.Configurations;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.DependencyServices.VisibilityInterfaces;

namespace SpreaderToolbox.Services.VisibilityServices
{
    /// <summary>
    /// Service implementation for ArgusXtVisibilityService.
    /// </summary>
    public class ArgusXtVisibilityService : IArgusXtVisibilityService
    {
        private readonly IPropertyService propertyService;
        private readonly IProfileService profileService;
        /// <summary>
        /// May be null; a null service makes the home page check return false without loading a
        /// profile.
        /// </summary>
        private readonly IOnlineMonitoringService? onlineMonitoringService;

        /// <summary>
        /// Instantiates the service for handling ArgusXt Spot UI visibilities.
        /// </summary>
        /// <param name="propertyService">Service for accessing current UI-states.</param>
        /// <param name="profileService">Service for loading current active profile.</param>
        /// <param name="onlineMonitoringService">Service for accessing online monitoring settings.</param>
        public ArgusXtVisibilityService(IPropertyService propertyService, IProfileService profileService,
            IOnlineMonitoringService? onlineMonitoringService)
        {
            this.propertyService = propertyService;
            this.profileService = profileService;
            this.onlineMonitoringService = onlineMonitoringService;
        }

        /// <inheritdoc cref="IArgusXtVisibilityService.CheckArgusXtVisibilityHomePage"/>
        public async Task<bool> CheckArgusXtVisibilityHomePage()
        {
            // The null-conditional yields null when the service is missing, and null never equals
            // true.
            if (FeatureFlags.ARGUS_XT && onlineMonitoringService?.Settings.IsMonitoringEnabled == true)
            {
                return await IsProfileXtCompatible();
            }

            return false;
        }

        /// <inheritdoc cref="IArgusXtVisibilityService.CheckArgusXtVisibilityUserPage"/>
        public async Task<bool> CheckArgusXtVisibilityUserPage()
        {
            // Unlike the home page, this ignores the monitoring setting.
            if (FeatureFlags.ARGUS_XT)
            {
                return await IsProfileXtCompatible();
            }

            return false;
        }

        private async Task<bool> IsProfileXtCompatible()
        {
            // The value from LoadProfiles is used as the profile id for the lookup.
            var profileId = propertyService.LoadProfiles();
            var profile = await profileService.GetOneById(profileId);
            // A null profile, spreader or configuration makes the first comparison false, so the
            // unguarded accesses after && only run on a non-null chain.
            return profile?.spreader?.configuration?.bluetooth ==
                   true && profile.spreader.configuration.argusXt == true;
        }
    }
}
