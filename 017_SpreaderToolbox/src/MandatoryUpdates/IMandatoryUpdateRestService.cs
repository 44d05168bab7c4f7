using System.Threading;
using System.Threading.Tasks;

namespace SpreaderToolbox.MandatoryUpdates
{
    /// <summary>
    /// Functionality related to version control
    /// </summary>
    public interface IMandatoryUpdateRestService
    {
        /// <summary>
        /// Retrieves version updates from the backend
        /// </summary>
        /// <param name="cancellationToken">Optional</param>
        /// <returns>Update status</returns>
        public Task<bool> AreVersionsCompatible(
            System.Version installedVersion,
            System.Version storeVersion,
            CancellationToken cancellationToken = default
        );
    }
}
