/*
 * Refit client declaring a single GET for the machine type set of a given type, with a Bearer
 * Authorization header on the interface.
 */
using System.Threading;
using System.Threading.Tasks;
using Refit;
using SpreaderToolbox.Models.Intern.EnhancedCommonTypes;

namespace SpreaderToolbox.DependencyServices.RestInterfaces
{
    [Headers("Authorization: Bearer")]
    public interface IMachineTypeRestService
    {
        /// <summary>
        /// Refit fills the {type} path segment from the type argument.
        /// </summary>
        [Get("/toolbox/api/machine-type-set/{type}")]
        public Task<MachineTypeSetEnhanced> GetByMachineType(
            string type,
            CancellationToken cancellationToken = default
        );
    }
}
