using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;

namespace SpreaderToolbox.DependencyServices.ModelServiceInterfaces
{
    /// <summary>
    /// Interface for application filter element service.
    /// </summary>
    public interface IAppFilterElementService
    {

        /// <summary>
        /// Gets all application filter settings for a specific profile.
        /// </summary>
        /// <param name="profileId">The profile identifier.</param>
        /// <param name="filter">The filter expression.</param>
        /// <returns>All application filter settings matching the defined criteria.</returns>
        Task<IReadOnlyList<AppFilterElement>> GetAppFilterElements(string profileId, Expression<System.Func<AppFilterElement, bool>> filter = null);

        /// <summary>
        /// Clears the cache to fetch the latest information on later calls.
        /// </summary>
        void ClearCache();
    }
}
